// Stand-in for the scanner host's plug-in SDK (PluggableScannerBase.ImageProcessing): image helpers
// and the HDR merging of scans taken at several exposures.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Common;

namespace PluggableScannerBase
{
    public static class ImageProcessing
    {
        /// <summary>The centre of an image, percentX by percentY of its size.</summary>
        public static Bitmap CropImageCenter(Bitmap bmp, int percentX, int percentY)
        {
            if (bmp == null) return null;
            int w = Math.Max(1, bmp.Width * percentX / 100), h = Math.Max(1, bmp.Height * percentY / 100);
            return bmp.Clone(new Rectangle((bmp.Width - w) / 2, (bmp.Height - h) / 2, w, h), bmp.PixelFormat);
        }

        internal static byte[] Pixels(Bitmap bmp, int width, int height)
        {
            using (var b = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(b)) g.DrawImage(bmp, 0, 0, width, height);
                var data = b.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                var bytes = new byte[width * 3 * height];
                for (int y = 0; y < height; y++) Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * width * 3, width * 3);
                b.UnlockBits(data);
                return bytes;
            }
        }

        internal static Bitmap ToBitmap(byte[] bytes, int width, int height)
        {
            var b = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            var data = b.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            for (int y = 0; y < height; y++) Marshal.Copy(bytes, y * width * 3, data.Scan0 + y * data.Stride, width * 3);
            b.UnlockBits(data);
            return b;
        }

        /// <summary>Merges images of one view taken at several exposures.</summary>
        public class ImageHDR
        {
            public enum HDRCombineMode { Average }
            public enum HDRNormalizeMode { ToRange }

            private readonly int width, height;
            private readonly double[] sum;
            private int count;

            public ImageHDR(int width, int height, HDRCombineMode mode)
            {
                this.width = width;
                this.height = height;
                sum = new double[width * height * 3];
            }

            public void AddImage(Bitmap bmp)
            {
                var p = Pixels(bmp, width, height);
                for (int i = 0; i < p.Length; i++) sum[i] += p[i];
                count++;
            }

            /// <summary>The average of the images, stretched to the full 0-255 range.</summary>
            public Bitmap GetImage(HDRNormalizeMode mode)
            {
                if (count == 0) return null;
                double lo = double.MaxValue, hi = double.MinValue;
                foreach (var v in sum) { lo = Math.Min(lo, v); hi = Math.Max(hi, v); }
                var bytes = new byte[sum.Length];
                for (int i = 0; i < sum.Length; i++) bytes[i] = (byte)(hi > lo ? 255 * (sum[i] - lo) / (hi - lo) : 0);
                return ToBitmap(bytes, width, height);
            }
        }

        /// <summary>
        /// Merges the scan images of several exposures, image by image: each pixel takes the value of the
        /// longest exposure at which the white image (whiteIndex) did not saturate there.
        /// </summary>
        public class ScanHDRManager
        {
            private readonly int width, height, numImages, whiteIndex;
            private byte[][] merged;
            private bool[] settled;

            public ScanHDRManager(int width, int height, int numImages, int whiteIndex, int firstPhaseIndex, int numPhaseImages)
            {
                this.width = width;
                this.height = height;
                this.numImages = numImages;
                this.whiteIndex = whiteIndex;
            }

            /// <summary>Adds one exposure's images, shortest exposure first.</summary>
            public void AddScan(List<Bitmap> images)
            {
                if (images.Count != numImages) return;
                var pixels = images.ConvertAll(b => Pixels(b, width, height));
                if (merged == null)
                {
                    merged = pixels.ToArray();
                    settled = new bool[width * height];
                    return;
                }
                var white = pixels[whiteIndex];
                for (int p = 0; p < width * height; p++)
                {
                    if (settled[p]) continue;
                    if (Math.Max(white[p * 3], Math.Max(white[p * 3 + 1], white[p * 3 + 2])) >= 250)
                    {
                        settled[p] = true;
                        continue;
                    }
                    for (int i = 0; i < numImages; i++)
                        for (int c = 0; c < 3; c++) merged[i][p * 3 + c] = pixels[i][p * 3 + c];
                }
            }

            public bool SaveImages(List<string> names)
            {
                if (merged == null || names.Count != numImages) return false;
                for (int i = 0; i < numImages; i++)
                    using (var b = ToBitmap(merged[i], width, height)) b.Save(names[i], Utility.GetImageFormat(names[i]));
                return true;
            }
        }
    }
}
