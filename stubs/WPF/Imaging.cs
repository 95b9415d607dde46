// Stand-in for WPF imaging (System.Windows.Media, .Media.Imaging), which Mono lacks: only the members
// ScalableImageControl uses. Pixels are kept as 32-bit BGRX in unmanaged memory; decoding hands on to System.Drawing.
namespace System.Windows.Media
{
    public class ImageSource
    {
        /// <summary>Raised when the pixels change.</summary>
        public event EventHandler Changed;

        protected void OnChanged()
        {
            this.Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public struct PixelFormat
    {
        internal PixelFormat(int bitsPerPixel)
        {
            this.BitsPerPixel = bitsPerPixel;
        }

        public int BitsPerPixel { get; }
    }

    public static class PixelFormats
    {
        public static PixelFormat Bgr32 { get; } = new PixelFormat(32);
    }
}

namespace System.Windows.Media.Imaging
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using PixelFormat = System.Windows.Media.PixelFormat;
    using PixelFormats = System.Windows.Media.PixelFormats;
    using System.Runtime.InteropServices;

    public sealed class BitmapPalette
    {
    }

    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
        public PixelFormat Format { get; protected set; }

        /// <summary>The pixels, 32-bit BGRX, PixelWidth * 4 bytes a row.</summary>
        internal byte[] Pixels { get; set; }

        /// <summary>
        /// Rows that don't fit in bufferSize are left out here, where WPF throws; every format is
        /// read as 4 bytes a pixel from Pixels.
        /// </summary>
        public void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            int rowBytes = sourceRect.Width * 4;
            for (int y = 0; y < sourceRect.Height && (y + 1) * stride <= bufferSize; y++)
            {
                int from = ((sourceRect.Y + y) * this.PixelWidth + sourceRect.X) * 4;
                Marshal.Copy(this.Pixels, from, buffer + y * stride, rowBytes);
            }
        }
    }

    public class BitmapImage : BitmapSource
    {
        public int DecodePixelWidth { get; set; }
        public int DecodePixelHeight { get; set; }
        public Stream StreamSource { get; set; }

        public void BeginInit()
        {
        }

        /// <summary>Decodes StreamSource at the decode size (the image's own where none is set).</summary>
        public void EndInit()
        {
            using (var decoded = new Bitmap(this.StreamSource))
            {
                int width = this.DecodePixelWidth > 0 ? this.DecodePixelWidth : decoded.Width;
                int height = this.DecodePixelHeight > 0 ? this.DecodePixelHeight : decoded.Height;
                using (var scaled = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
                {
                    using (var g = Graphics.FromImage(scaled))
                        g.DrawImage(decoded, 0, 0, width, height);

                    var data = scaled.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, scaled.PixelFormat);
                    this.Pixels = new byte[width * height * 4];
                    for (int y = 0; y < height; y++)
                        Marshal.Copy(data.Scan0 + y * data.Stride, this.Pixels, y * width * 4, width * 4);
                    scaled.UnlockBits(data);
                }

                this.PixelWidth = width;
                this.PixelHeight = height;
                this.Format = PixelFormats.Bgr32;
            }
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette)
        {
            this.PixelWidth = pixelWidth;
            this.PixelHeight = pixelHeight;
            this.Format = pixelFormat;
            this.BackBufferStride = pixelWidth * pixelFormat.BitsPerPixel / 8;
            this.BackBuffer = Marshal.AllocHGlobal(this.BackBufferStride * pixelHeight);
            for (int i = 0; i < this.BackBufferStride * pixelHeight; i++)
                Marshal.WriteByte(this.BackBuffer, i, 0);
        }

        ~WriteableBitmap()
        {
            Marshal.FreeHGlobal(this.BackBuffer);
        }

        public IntPtr BackBuffer { get; }
        public int BackBufferStride { get; }

        /// <summary>
        /// Lock and AddDirtyRect do nothing here, and Unlock raises Changed for the whole bitmap,
        /// where WPF updates only the dirty areas.
        /// </summary>
        public void Lock()
        {
        }

        public void AddDirtyRect(Int32Rect dirtyRect)
        {
        }

        /// <summary>Hands the back buffer on to whoever shows it.</summary>
        public void Unlock()
        {
            this.OnChanged();
        }
    }
}
