/*
 * Extension methods that sharpen a bitmap in place or scale an image into a new 24-bit bitmap.
 * SmartSharpen and Sharpen2 lock the pixel memory and wrap it in Emgu CV images, so the OpenCV
 * calls write straight into the bitmap. DumbSharpen instead copies the locked bytes into managed
 * arrays, filters them and copies them back. The two resize methods share the same sizing math,
 * choosing a centred source rectangle whose shape matches the target once the pixel aspect ratio
 * is applied. The crop variant then shrinks that rectangle by percentages, and the caller owns and
 * must dispose either returned bitmap.
 */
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
    public static partial class BitmapExtension
    {
        /// <summary>
        /// Sharpens only the lightness channel in Lab space with an unsharp mask, so colour is not
        /// boosted. A sharpness of 1.0 leaves the image unchanged, and larger values sharpen more.
        /// </summary>
        public static void SmartSharpen(this Bitmap bitmap, double sharpness)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = null;
            try
            {
                // Locking with the bitmap's own pixel format hands its raw layout to the wrapper
                // below, which reads each pixel as three bytes in BGR order.
                bitmap_data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap.PixelFormat);

                // This image shares the locked buffer instead of copying it, so writing into bgr
                // changes the bitmap. Abs is needed because a bottom-up bitmap reports a negative
                // stride.
                using (Image<Bgr, Byte> bgr = new Image<Bgr, Byte>(bitmap_data.Width, bitmap_data.Height, System.Math.Abs(bitmap_data.Stride), bitmap_data.Scan0))
                {
                    using (Image<Lab, Byte> lab = bgr.Convert<Lab, Byte>())
                    using (Image<Gray, Byte> lightness = lab[0])
                    {
                        using (Image<Gray, Byte> blurry = lightness.SmoothGaussian(5))
                        {
                            // Computes lightness*sharpness - blurry*(sharpness-1) in place and
                            // saturates to 0..255; for example, sharpness 1.5 with L=100 and
                            // blurred 80 gives 150-40=110.
                            CvInvoke.cvAddWeighted(lightness.Ptr, sharpness, blurry.Ptr, -(sharpness - 1.0), 0, lightness.Ptr);
                            // Writes the sharpened channel back into the Lab image, because lab[0]
                            // returned a separate image.
                            lab[0] = lightness;
                            using (Image<Bgr, Byte> result = lab.Convert<Bgr, Byte>())
                            {
                                // Copying into bgr is what puts the result into the bitmap's
                                // locked memory.
                                result.CopyTo(bgr);
                            }
                        }
                    }
                }
                // Unlocking here and clearing the reference keeps the finally block from unlocking
                // twice; that block unlocks only when an exception skipped these lines.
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

        /// <summary>
        /// Applies a fixed 3x3 filter and adds (source - filtered) back onto the source, repeating
        /// the whole pass 500 times on the locked pixels.
        /// </summary>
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

                // Only the middle column is non-zero, so each output sums the pixel with the ones
                // directly above and below, each weighted by 40.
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
                            // A fresh clone each pass gives cvFilter2D a destination of matching
                            // size and type. The anchor (-1,-1) selects the kernel centre.
                            using (Image<Bgr, Byte> bb = src.Clone())
                            {
                                // Every pass reads src, which the previous pass overwrote, so the
                                // passes compound.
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

        /// <summary>
        /// Boosts each interior pixel by its difference from the darkest value in its 3x3
        /// neighbourhood, one channel at a time. Locking as 32bpp ARGB fixes the layout at 4 bytes
        /// per pixel, whatever the bitmap's own format.
        /// </summary>
        public static void DumbSharpen(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            System.Drawing.Imaging.BitmapData bitmap_data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Both buffers cover the full stride, padding included, so the offset math matches the
            // locked memory.
            byte[] input_rgb = new byte[bitmap_data.Stride * bitmap_data.Height];
            byte[] output_rgb = new byte[bitmap_data.Stride * bitmap_data.Height];
            System.Runtime.InteropServices.Marshal.Copy(bitmap_data.Scan0, input_rgb, 0, input_rgb.Length);

            // Starting at 1 and stopping one short of each edge keeps every 3x3 neighbour index
            // inside the buffer.
            for (int row = 1; row < bitmap.Height - 1; row++)
            {
                for (int col = 1; col < bitmap.Width - 1; col++)
                {
                    int offset = row * bitmap_data.Stride + col * 4;
                    int r, g, b;
                    // Starting at 255 lets the loops below take the minimum of each of the first
                    // three bytes over all nine neighbours.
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

                    // Example: centre 100 with neighbourhood minimum 60 gives 40, then 140 once
                    // the centre is added back. Centre 200 with minimum 50 gives 350, which the
                    // clamp below cuts to 255.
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
                    // Alpha is forced to fully opaque for every written pixel.
                    output_rgb[offset + 3] = 255;
                }
            }

            // Writes the whole output buffer back, replacing every byte in the locked region.
            System.Runtime.InteropServices.Marshal.Copy(output_rgb, 0, bitmap_data.Scan0, output_rgb.Length);
            bitmap.UnlockBits(bitmap_data);
        }

        /// <summary>
        /// Scales a centred part of the source to exactly width x height, with no letterbox bars.
        /// It samples the widest region whose shape matches the target after the pixel aspect ratio
        /// is applied, so it fills the frame by cutting off excess.
        /// </summary>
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

            // The names are swapped relative to their inputs: pixel_height comes from the target
            // width and pixel_width from the target height. Their ratio is the source's
            // width-to-height ratio needed to fill the frame.
            int pixel_height = MakeEven((Int32)(width * pixelAspectRatio));
            int pixel_width = MakeEven((Int32)(height / pixelAspectRatio));
            // Example: target 720x480 at ratio 1.0 with a 1920x1080 source gives a raw sample
            // width of 720*1080/480 = 1620 before MakeEven, using the full source height.
            int sample_width = MakeEven((Int32)((double)pixel_height * (double)bitmap.Height / pixel_width));
            int sample_height = bitmap.Height;

            // If the source is too narrow for that width, use the full width and derive the height
            // from the same ratio instead.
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
                // The canvas is 24bpp RGB, so any alpha in the source is dropped.
                canvas = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(canvas))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                    // SourceCopy overwrites canvas pixels instead of blending with them.
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;

                    g.DrawImage(bitmap,
                                dest_roi,
                                source_roi,
                                GraphicsUnit.Pixel);
                }
                // Clearing canvas hands ownership to result, so finally disposes the bitmap only
                // if drawing threw.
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

        /// <summary>
        /// Same sizing as ResizeBitmapAlternateNoBorders, but it removes a further percentage of
        /// the sampled width and height before scaling, which zooms in on the centre.
        /// </summary>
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
            // Integer percents become fractions, so 10 means removing 10 percent of the sample
            // size.
            double hp = cropHeightPercent / 100.0;
            int cp_sample_width = sample_width - (int)(sample_width * wp);
            // Adding the remainder rounds an odd positive size up to even. Example: 1620 with 5
            // percent gives 1620-81 = 1539, which becomes 1540.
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
    }
}
