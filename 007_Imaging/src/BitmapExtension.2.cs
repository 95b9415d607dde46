using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

namespace Imaging
{
    /// <summary>
    /// Bitmap object extensions, thanks to Emgu CV!
    /// http://www.emgu.com/wiki/index.php/Main_Page
    /// </summary>
    public static class BitmapExtension
    {
        public static void Rotate(this Bitmap bitmap, double angle)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    using (Image<Bgr, Byte> rotated = bgr.Rotate(angle, new Bgr(255.0, 0.0, 0.0), false))
                    {
                        int width_diff = rotated.Width - bgr.Width;
                        int height_diff = rotated.Height - bgr.Height;
                        rotated.ROI = new System.Drawing.Rectangle(width_diff * 2, height_diff * 2, bgr.Width - width_diff * 2, bgr.Height - height_diff * 2);
                        using (Image<Bgr, Byte> result = rotated.Resize(bgr.Width, bgr.Height, Emgu.CV.CvEnum.INTER.CV_INTER_LANCZOS4))
                        {
                            result.CopyTo(bgr);
                        }
                    }
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }
        public static Bitmap RawToColor(Int32 width, Int32 height, Int32 stride, IntPtr data)
        {
            if (width < 1)
            {
                throw new ArgumentException("Invalid width", "width");
            }
            if (height < 1)
            {
                throw new ArgumentException("Invalid height", "height");
            }
            if (0 != (stride % 4))
            {
                throw new ArgumentException("Invalid stride", "stride");
            }
            if (IntPtr.Zero == data)
            {
                throw new ArgumentException("Zero data point", "data");
            }

            Bitmap result = null;
            Bitmap clone = null;
            try
            {
                using (Image<Gray, Byte> raw_image = new Image<Gray, Byte>(width, height, stride, data))
                {
                    using (Image<Gray, Byte> gray = new Image<Gray, Byte>(width, height))
                    {
                        using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(width, height))
                        {
                            Emgu.CV.CvInvoke.cvCvtPixToPlane(raw_image.Ptr, gray.Ptr, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                            Emgu.CV.CvInvoke.cvCvtColor(gray.Ptr, bgr.Ptr, Emgu.CV.CvEnum.COLOR_CONVERSION.CV_BayerGR2BGR);
                            clone = (Bitmap)bgr.Bitmap.Clone();
                            result = clone;
                            clone = null;
                        }
                    }
                }
            }
            finally
            {
                if (null != clone)
                {
                    clone.Dispose();
                }
            }

            return result;
        }
        public static Bitmap RawToBitmap(Int32 width, Int32 height, Int32 stride, IntPtr data)
        {
            if (width < 1)
            {
                throw new ArgumentException("Invalid width", "width");
            }
            if (height < 1)
            {
                throw new ArgumentException("Invalid height", "height");
            }
            if (0 != (stride % 4))
            {
                throw new ArgumentException("Invalid stride", "stride");
            }
            if (IntPtr.Zero == data)
            {
                throw new ArgumentException("Zero data point", "data");
            }

            Bitmap result = null;
            Bitmap clone = null;
            try
            {
                using (Image<Gray, Byte> raw_image = new Image<Gray, Byte>(width, height, stride, data))
                {
                    clone = (Bitmap)raw_image.Bitmap.Clone();
                    result = clone;
                    clone = null;
                }
            }
            finally
            {
                if (null != clone)
                {
                    clone.Dispose();
                }
            }

            return result;
        }
        public static Bitmap RawToColor(this Bitmap raw)
        {
            if (null == raw)
            {
                throw new ArgumentNullException("raw");
            }
            if (System.Drawing.Imaging.PixelFormat.Format8bppIndexed != raw.PixelFormat)
            {
                throw new InvalidOperationException("Pixel format is not RAW");
            }
            if (System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid != raw.RawFormat.Guid)
            {
                throw new InvalidOperationException("Image format is not memory Bitmap");
            }

            Bitmap result = null;
            Bitmap clone = null;
            System.Drawing.Imaging.BitmapData raw_data = null;
            try
            {
                raw_data = raw.LockBits(new System.Drawing.Rectangle(0, 0, raw.Width, raw.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                using (Image<Gray, Byte> raw_image = new Image<Gray, Byte>(raw_data.Width, raw_data.Height, System.Math.Abs(raw_data.Stride), raw_data.Scan0))
                {
                    using (Image<Gray, Byte> gray = new Image<Gray, Byte>(raw.Width, raw.Height))
                    {
                        using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(raw.Width, raw.Height))
                        {
                            Emgu.CV.CvInvoke.cvCvtPixToPlane(raw_image.Ptr, gray.Ptr, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                            Emgu.CV.CvInvoke.cvCvtColor(gray.Ptr, bgr.Ptr, Emgu.CV.CvEnum.COLOR_CONVERSION.CV_BayerGR2BGR);
                            clone = (Bitmap)bgr.Bitmap.Clone();
                            result = clone;
                            clone = null;
                        }
                    }
                }
                raw.UnlockBits(raw_data);
                raw_data = null;
            }
            finally
            {
                if (null != raw_data)
                {
                    raw.UnlockBits(raw_data);
                }
                if (null != clone)
                {
                    clone.Dispose();
                }
            }

            return result;
        }
        public static void ColorAdjust(this Bitmap bitmap, int red, int green, int blue, bool negate)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }
            if (red < -40 ||
                red > 40 ||
                green < -40 ||
                green > 40 ||
                blue < -40 ||
                blue > 40)
            {
                throw new ArgumentException("Color adjustment out of bounds");
            }
            if (0 == red &&
                0 == green &&
                0 == blue &&
                !negate)
            {
                return;
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    if (negate)
                    {
                        bgr._Not();
                    }

                    using (Image<Bgr, Byte> result = bgr.Add(new Bgr(blue, green, red)))
                    {
                        result.CopyTo(bgr);
                    }
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }
        public static void VerticalFlip(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    bgr._Flip(FLIP.VERTICAL);
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }
        public static void HorizontalFlip(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    bgr._Flip(FLIP.HORIZONTAL);
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }
        public static void Equalize(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    using (Image<Hls, Byte> hls = bgr.Convert<Hls, Byte>())
                    {
                        hls[1]._EqualizeHist();
                        using (Image<Bgr, Byte> result = hls.Convert<Bgr, Byte>())
                        {
                            result.CopyTo(bgr);
                        }
                    }
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }

        public static void EqualizeAll(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    bgr._EqualizeHist();
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }

        public static void EqualizeHistogram(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    using (Image<Hsv, Byte> hsv = bgr.Convert<Hsv, Byte>())
                    {
                        using (Image<Gray, Byte> hist = hsv[2])
                        {
                            hist._EqualizeHist();
                            hsv[2] = hist;
                            using (Image<Bgr, Byte> result = hsv.Convert<Bgr, Byte>())
                            {
                                result.CopyTo(bgr);
                            }
                        }
                    }
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }

        public static void GammaAdjust(this Bitmap bitmap, double gamma)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }
            if (0.0 >= gamma)
            {
                throw new ArgumentException("Gamma may not be zero or less");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    bgr._GammaCorrect(gamma);
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }

        public static void ContrastAdjust(this Bitmap bitmap, double contrast)
        {
            System.Drawing.Imaging.BitmapData bitmap_data = null;
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            byte[] contrast_lookup = new byte[256];
            double temp = (100.0 + contrast) / 100.0;
            temp *= temp;
            for (int i = 0; i < 256; i++)
            {
                double value = (double)i;
                value /= 255.0;
                value -= 0.5;
                value *= temp;
                value += 0.5;
                value *= 255;
                if (0.0 > value)
                {
                    value = 0.0;
                }
                if (255.0 < value)
                {
                    value = 255.0;
                }
                contrast_lookup[i] = (byte)value;
            }

            try
            {
                bitmap_data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    using (Image<Bgr, Byte> contrast_image = bgr.Convert<Byte>(delegate(byte b) { return contrast_lookup[b]; }))
                    {
                        contrast_image.CopyTo(bgr);
                    }
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }

        public static void Sharpen(this Bitmap bitmap, double sharpness)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    using (Image<Bgr, Byte> blurry = bgr.SmoothGaussian(0, 0, 3.0, 0))
                    {
                        CvInvoke.cvAddWeighted(bgr.Ptr, sharpness, blurry.Ptr, -(sharpness - 1.0), 0, bgr.Ptr);
                    }
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }

        public static void SmartSharpen(this Bitmap bitmap, double sharpness)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    using (Image<Lab, Byte> lab = bgr.Convert<Lab, Byte>())
                    {
                        using (Image<Gray, Byte> blurry = lab[0].SmoothGaussian(5))
                        {
                            CvInvoke.cvAddWeighted(lab[0].Ptr, sharpness, blurry.Ptr, -(sharpness - 1.0), 0, lab[0].Ptr);
                            using (Image<Bgr, Byte> result = lab.Convert<Bgr, Byte>())
                            {
                                result.CopyTo(bgr);
                            }
                        }
                    }
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body", Justification = "Graphics API requires multi-dimensional array rather than jagged.")]
        public static void Sharpen2(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                double[,] a = new double[,]{
                    {0, 40, 0},
                    {0, 40, 0},
                    {0, 40, 0}
                };
                using (Matrix<double> kernel = new Matrix<double>(a))
                {
                    using (Image<Bgr, Byte> src = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                    {
                        // this seems to have a performance hit.  loop for a while to get more obvious results
                        for (int i = 0; i < 500; i++)
                        {
                            using (Image<Bgr, Byte> bb = src.Clone())
                            {
                                CvInvoke.cvFilter2D(src, bb, kernel, new System.Drawing.Point(-1, -1));
                                using (Image<Bgr, Byte> out1 = new Image<Bgr, Byte>(src.Width, src.Height))
                                {
                                    using (Image<Bgr, Byte> out2 = new Image<Bgr, Byte>(src.Width, src.Height))
                                    {
                                        // subtract the blur
                                        CvInvoke.cvSub(src, bb, out1, IntPtr.Zero);
                                        // add the blur image to image, then the result is screwy
                                        CvInvoke.cvAdd(src, out1, out2, IntPtr.Zero);
                                        // copy the result from out2 into src
                                        CvInvoke.cvCopy(out2, src, IntPtr.Zero);
                                    }
                                }
                            }
                        }
                    }
                }

                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
            }
        }

        public static void DumbSharpen(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            byte[] input_rgb = new byte[bitmap_data.Stride * bitmap_data.Height];
            byte[] output_rgb = new byte[bitmap_data.Stride * bitmap_data.Height];
            System.Runtime.InteropServices.Marshal.Copy(bitmap_data.Scan0, input_rgb, 0, input_rgb.Length);

            for (int row = 1; row < bitmap.Height - 1; row++)
            {
                for (int col = 1; col < bitmap.Width - 1; col++)
                {
                    int offset = row * bitmap_data.Stride + col * 4;
                    int r, g, b;
                    r = 255; g = 255; b = 255;

                    for (int row_offset = -1; row_offset <= 1; row_offset++)
                    {
                        for (int col_offset = -1; col_offset <= 1; col_offset++)
                        {
                            int current_offset = offset + col_offset * 4 + row_offset * bitmap_data.Stride;
                            if (input_rgb[current_offset] < r)
                            {
                                r = input_rgb[current_offset];
                            }
                            if (input_rgb[current_offset + 1] < g)
                            {
                                g = input_rgb[current_offset + 1];
                            }
                            if (input_rgb[current_offset + 2] < b)
                            {
                                b = input_rgb[current_offset + 2];
                            }
                        }
                    }

                    r = input_rgb[offset] - r;
                    g = input_rgb[offset + 1] - g;
                    b = input_rgb[offset + 2] - b;

                    r += input_rgb[offset];
                    g += input_rgb[offset + 1];
                    b += input_rgb[offset + 2];

                    r = (r > 255) ? 255 : ((r < 0) ? 0 : r);
                    g = (g > 255) ? 255 : ((g < 0) ? 0 : g);
                    b = (b > 255) ? 255 : ((b < 0) ? 0 : b);

                    output_rgb[offset] = (byte)r;
                    output_rgb[offset + 1] = (byte)g;
                    output_rgb[offset + 2] = (byte)b;
                    output_rgb[offset + 3] = 255;
                }
            }

            System.Runtime.InteropServices.Marshal.Copy(output_rgb, 0, bitmap_data.Scan0, output_rgb.Length);
            bitmap.UnlockBits(bitmap_data);
        }

        public static Bitmap ResizeBitmap(this Bitmap bitmap, Int32 width, Int32 height, double pixelAspectRatio)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            if (width < 1)
            {
                throw new ArgumentException("Width too small", "width");
            }
            if (height < 1)
            {
                throw new ArgumentException("Height too small", "height");
            }
            if (pixelAspectRatio <= 0.0)
            {
                throw new ArgumentException("Invalid pixel aspect ration");
            }

            int output_width = MakeEven((Int32)(width * pixelAspectRatio));
            int output_height = MakeEven((output_width * bitmap.Height) / bitmap.Width);
            int offset_y = (height - output_height) / 2;
            Rectangle output_roi = new Rectangle(0, offset_y, width, output_height);

            if (offset_y < 0)
            {
                output_height = MakeEven((Int32)(height / pixelAspectRatio));
                output_width = MakeEven((output_height * bitmap.Width) / bitmap.Height);
                offset_y = (width - output_width) / 2;
                output_roi = new Rectangle(offset_y, 0, output_width, height);
            }

            Bitmap result = null;
            Bitmap clone = null;
            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {

                bitmap_data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);

                using (Image<Bgr, Byte> source = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, bitmap_data.Stride, bitmap_data.Scan0))
                {
                    using (Image<Bgr, Byte> dest = new Image<Bgr, Byte>(width, height))
                    {
                        dest.ROI = output_roi;
                        using (Image<Bgr, Byte> resize = source.Resize(output_roi.Width, output_roi.Height, INTER.CV_INTER_LANCZOS4))
                        {
                            resize.CopyTo(dest);
                            dest.ROI = new Rectangle(0, 0, width, height);
                            clone = (Bitmap)dest.Bitmap.Clone();
                        }
                    }
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
                result = clone;
                clone = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
                if (null != clone)
                {
                    clone.Dispose();
                }
            }
            return result;
        }

        public static Bitmap ResizeBitmapAlternate(this System.Drawing.Image bitmap, Int32 width, Int32 height, double pixelAspectRatio)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            if (width < 1)
            {
                throw new ArgumentException("Width too small", "width");
            }
            if (height < 1)
            {
                throw new ArgumentException("Height too small", "height");
            }
            if (pixelAspectRatio <= 0.0)
            {
                throw new ArgumentException("Invalid pixel aspect ration");
            }

            int output_width = MakeEven((Int32)(width * pixelAspectRatio));
            int output_height = MakeEven((output_width * bitmap.Height) / bitmap.Width);
            int offset_y = (height - output_height) / 2;
            Rectangle output_roi = new Rectangle(0, offset_y, width, output_height);

            if (offset_y < 0)
            {
                output_height = MakeEven((Int32)(height / pixelAspectRatio));
                output_width = MakeEven((output_height * bitmap.Width) / bitmap.Height);
                offset_y = (width - output_width) / 2;
                output_roi = new Rectangle(offset_y, 0, output_width, height);
            }

            Bitmap result = null;
            Bitmap canvas = null;
            try
            {
                canvas = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(canvas))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;

                    g.DrawImage(bitmap,
                                output_roi,                                // destination rectangle 
                                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                GraphicsUnit.Pixel);
                }
                result = canvas;
                canvas = null;
            }
            finally
            {
                if (null != canvas)
                {
                    canvas.Dispose();
                }
            }
            return result;
        }

        public static Bitmap ResizeBitmapAlternateNoBorders(this System.Drawing.Image bitmap, Int32 width, Int32 height, double pixelAspectRatio)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            if (width < 1)
            {
                throw new ArgumentException("Width too small", "width");
            }
            if (height < 1)
            {
                throw new ArgumentException("Height too small", "height");
            }
            if (pixelAspectRatio <= 0.0)
            {
                throw new ArgumentException("Invalid pixel aspect ration");
            }

            int pixel_height = MakeEven((Int32)(width * pixelAspectRatio));
            int pixel_width = MakeEven((Int32)(height / pixelAspectRatio));
            int sample_width = MakeEven((Int32)((double)pixel_height * (double)bitmap.Height / pixel_width));
            int sample_height = bitmap.Height;

            if (sample_width > bitmap.Width)
            {
                sample_height = MakeEven((Int32)((double)pixel_width * (double)bitmap.Width / pixel_height));
                sample_width = bitmap.Width;
            }

            // no destination offset
            Rectangle dest_roi = new Rectangle(0, 0, width, height);
            // current center source
            Rectangle source_roi = new Rectangle((bitmap.Width - sample_width) / 2, (bitmap.Height - sample_height) / 2, sample_width, sample_height);

            Bitmap result = null;
            Bitmap canvas = null;
            try
            {
                canvas = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(canvas))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;

                    g.DrawImage(bitmap,
                                dest_roi,
                                source_roi,
                                GraphicsUnit.Pixel);
                }
                result = canvas;
                canvas = null;
            }
            finally
            {
                if (null != canvas)
                {
                    canvas.Dispose();
                }
            }
            return result;
        }

        public static Bitmap ResizeBitmapAlternateNoBordersCrop(this System.Drawing.Image bitmap, Int32 width, Int32 height, double pixelAspectRatio, Int32 cropWidthPercent, Int32 cropHeightPercent)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            if (width < 1)
            {
                throw new ArgumentException("Width too small", "width");
            }
            if (height < 1)
            {
                throw new ArgumentException("Height too small", "height");
            }
            if (pixelAspectRatio <= 0.0)
            {
                throw new ArgumentException("Invalid pixel aspect ration");
            }

            int pixel_height = MakeEven((Int32)(width * pixelAspectRatio));
            int pixel_width = MakeEven((Int32)(height / pixelAspectRatio));
            int sample_width = MakeEven((Int32)((double)pixel_height * (double)bitmap.Height / pixel_width));
            int sample_height = bitmap.Height;

            if (sample_width > bitmap.Width)
            {
                sample_height = MakeEven((Int32)((double)pixel_width * (double)bitmap.Width / pixel_height));
                sample_width = bitmap.Width;
            }

            // no destination offset
            Rectangle dest_roi = new Rectangle(0, 0, width, height);

            // adjust for crop
            double wp = cropWidthPercent / 100.0;
            double hp = cropHeightPercent / 100.0;
            int cp_sample_width = sample_width - (int)(sample_width * wp);
            cp_sample_width += (cp_sample_width % 2);
            int cp_sample_height = sample_height - (int)(sample_height * hp);
            cp_sample_height += (cp_sample_height % 2);

            // current center source
            Rectangle source_roi = new Rectangle((bitmap.Width - cp_sample_width) / 2, (bitmap.Height - cp_sample_height) / 2, cp_sample_width, cp_sample_height);

            Bitmap result = null;
            Bitmap canvas = null;
            try
            {
                canvas = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(canvas))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;

                    g.DrawImage(bitmap,
                                dest_roi,
                                source_roi,
                                GraphicsUnit.Pixel);
                }
                result = canvas;
                canvas = null;
            }
            finally
            {
                if (null != canvas)
                {
                    canvas.Dispose();
                }
            }
            return result;
        }

        public static Bitmap CropAndResize(this System.Drawing.Image bitmap, int width, int height, double pixelAspectRatio, int cropWidthPercent, int cropHeightPercent)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            if (width < 1)
            {
                throw new ArgumentException("Width too small", "width");
            }

            if (height < 1)
            {
                throw new ArgumentException("Height too small", "height");
            }

            if (pixelAspectRatio <= 0.0)
            {
                throw new ArgumentException("Invalid pixel aspect ration");
            }

            if (cropWidthPercent < 0 || cropWidthPercent > 20)
            {
                throw new ArgumentException("Invalid width cropping percentage");
            }

            if (cropHeightPercent < 0 || cropHeightPercent > 20)
            {
                throw new ArgumentException("Invalid height cropping percentage");
            }

            // adjust for crop
            double wp = cropWidthPercent / 100.0;
            double hp = cropHeightPercent / 100.0;
            int cp_sample_width = bitmap.Width - (int)(bitmap.Width * wp);
            cp_sample_width += (cp_sample_width % 2);
            int cp_sample_height = bitmap.Height - (int)(bitmap.Height * hp);
            cp_sample_height += (cp_sample_height % 2);

            // current center source
            Rectangle source_roi = new Rectangle((bitmap.Width - cp_sample_width) / 2, (bitmap.Height - cp_sample_height) / 2, cp_sample_width, cp_sample_height);

            int output_width = MakeEven((Int32)(width * pixelAspectRatio));
            int output_height = MakeEven((output_width * source_roi.Height) / source_roi.Width);
            int offset_y = (height - output_height) / 2;
            Rectangle output_roi = new Rectangle(0, offset_y, width, output_height);

            if (offset_y < 0)
            {
                output_height = MakeEven((Int32)(height / pixelAspectRatio));
                output_width = MakeEven((output_height * source_roi.Width) / source_roi.Height);
                offset_y = (width - output_width) / 2;
                output_roi = new Rectangle(offset_y, 0, output_width, height);
            }

            Bitmap result = null;
            Bitmap canvas = null;
            try
            {
                canvas = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(canvas))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;

                    g.DrawImage(bitmap,
                                output_roi,                                // destination rectangle 
                                source_roi,
                                GraphicsUnit.Pixel);
                }
                result = canvas;
                canvas = null;
            }
            finally
            {
                if (null != canvas)
                {
                    canvas.Dispose();
                }
            }
            return result;
        }

        public static void RepairPixels(this Bitmap bitmap, Bitmap mask)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }
            if (null == mask)
            {
                throw new ArgumentNullException("mask");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            System.Drawing.Imaging.BitmapData mask_data = null;
            try
            {
                bitmap_data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);
                mask_data = mask.LockBits(new Rectangle(0, 0, mask.Width, mask.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);

                // convert to Emgu and impaint
                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    using (Image<Gray, Byte> pixel_mask = new Image<Gray, Byte>(mask_data.Width, mask_data.Height, System.Math.Abs(mask_data.Stride), mask_data.Scan0))
                    {
                        using (Image<Bgr, byte> inpaint = bgr.InPaint(pixel_mask, 3))
                        {
                            inpaint.CopyTo(bgr);
                        }
                    }
                }
                bitmap.UnlockBits(bitmap_data);
                bitmap_data = null;
                mask.UnlockBits(mask_data);
                mask_data = null;
            }
            finally
            {
                if (null != bitmap_data)
                {
                    bitmap.UnlockBits(bitmap_data);
                }
                if (null != mask_data)
                {
                    mask.UnlockBits(mask_data);
                }
            }
        }


        private static int MakeEven(int number)
        {
            if (number % 2 != 0)
            {
                return number + 1;
            }
            return number;
        }
    }
}
