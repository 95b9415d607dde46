/*
 * Wraps System.Drawing bitmaps and raw sensor buffers as Emgu CV images so that OpenCV routines
 * can work on them. Most in-place methods follow the same sequence: lock the bitmap's pixels, wrap
 * the locked memory as a 3-byte BGR image, run the operation or copy its result back into that
 * wrapper so the change lands in the bitmap, then unlock. If an exception is thrown, a finally
 * block does the unlock instead. The raw-data methods take a single 8-bit channel and either
 * search it for a right-angled sprocket shape or demosaic it into a new colour bitmap that the
 * caller owns. The three resize methods share one letterbox calculation built on MakeEven, and
 * differ in the source region they use and in whether OpenCV or GDI+ does the scaling.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Imaging
{
    /// <summary>
    /// Holds only static methods and keeps no state between calls. Every in-place method calls
    /// LockBits on the whole image, so the bitmap must not already be locked when one of them is
    /// called.
    /// </summary>
    public static partial class BitmapExtension
    {
        /// <summary>
        /// Sprockets in scanned images are taken to be between 140 and 160 pixels wide and 180 and 200 pixels high
        /// </summary>
        public static Rectangle FindSprocket(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            BitmapData bd = null;
            Rectangle rc = new Rectangle(0, 0, 0, 0);
            
            try
            {
                // Locked ReadWrite because the match is drawn back into the wrapped pixels. The
                // BGR wrapper reads three bytes per pixel, so the bitmap is expected to use that
                // layout.
                bd = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
                Gray color = new Gray(180);
                Gray zero = new Gray(0);

                // The gray copy and its edge map are separate images. Only image shares memory
                // with the bitmap.
                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, Math.Abs(bd.Stride), bd.Scan0))
                using (Image<Gray, Byte> gray = image.Convert<Gray, Byte>())
                using (Image<Gray, byte> canny = gray.Canny(color, zero))
                using (MemStorage storage = new MemStorage())
                {
                    // Walks the contour sequence through HNext; null marks the end of the
                    // sequence.
                    for (Contour<Point> contours = canny.FindContours(); null != contours; contours = contours.HNext)
                    {
                        // Simplifies the outline with a tolerance of 5% of its perimeter. A 150 by
                        // 190 outline has a perimeter of 680, giving a 34-pixel tolerance, so
                        // small jitter along its sides drops out and its corners remain.
                        Contour<Point> asCountour = contours.ApproxPoly(contours.Perimeter * 0.05, storage);
                        // Only four-vertex polygons go on to the position, size and angle tests.
                        if (4 == asCountour.Total)
                        {
                            Rectangle boundingBox = asCountour.BoundingRectangle;

                            // Shapes whose box starts left of x 1000 are skipped, so only the
                            // right-hand part of the frame can yield a match.
                            if (boundingBox.Left < 1000)
                            {
                                continue;
                            }

                            boundingBox = asCountour.BoundingRectangle;
                            // Both bounds are inclusive: widths of 140 and 160 pass, and 139
                            // fails.
                            if (boundingBox.Width < 140 || boundingBox.Width > 160)
                            {
                                continue;
                            }

                            boundingBox = asCountour.BoundingRectangle;
                            if (boundingBox.Height < 180 || boundingBox.Height > 200)
                            {
                                continue;
                            }

                            Point[] points = asCountour.ToArray();
                            LineSegment2D[] edges = PointCollection.PolyLine(points, true);
                            // Each edge is compared with the next one, wrapping from the last edge
                            // back to the first. Every absolute exterior angle must lie between 80
                            // and 100 degrees, so a corner that turns 85 degrees passes and one
                            // that turns 120 fails. Taking the absolute value lets clockwise and
                            // anticlockwise outlines pass alike.
                            bool all90Degree = edges.Select((t, i) => Math.Abs(edges[(i + 1) % edges.Length].GetExteriorAngleDegree(t))).All(angle => angle >= 80 && angle <= 100);
                            if (!all90Degree)
                            {
                                continue;
                            }

                            // MinAreaRect turns the rotated minimum box into its upright bounding
                            // rectangle. When the shape is tilted, this can differ slightly from
                            // the polygon's own bounding box.
                            rc = asCountour.GetMinAreaRect().MinAreaRect();
                            // Because image wraps the locked bitmap, this 4-pixel outline is
                            // written into the caller's bitmap.
                            image.Draw(asCountour.BoundingRectangle, new Bgr(200, 140, 50), 4);
                            // The first qualifying contour wins, and later contours are never
                            // examined.
                            break;                        
                        }
                    }
                }

                // Unlocking here and then clearing bd stops the finally block from unlocking a
                // second time. The finally unlock runs only when an exception left the bits
                // locked.
                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }

            return rc;
        }

        /// <summary>
        /// Sprockets in raw images are taken to be between 300 and 320 pixels wide and 180 and 220 pixels high
        /// </summary>
        public static Rectangle FindSprocket(int width, int height, int stride, IntPtr data)
        {
            // Rejects sizes below 1, a stride that is not a multiple of 4 and a zero pointer
            // before the caller's buffer is wrapped.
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

            // The size and position limits below are divided by scaleFactor, and the found
            // rectangle is multiplied by it. With 1, both steps leave values unchanged. Integer
            // division applies to the limits, so 320 / 3 would give 106.
            int scaleFactor = 1;
            Rectangle rc = new Rectangle(0, 0, 0, 0);
            // Both Canny thresholds are 100 here, where the bitmap overload uses 180 and 0.
            Gray color = new Gray(100);
            Gray zero = new Gray(100);

            // image wraps the caller's buffer without taking a copy, so the outlines drawn below
            // change the caller's pixels. canny is computed before any drawing, so those outlines
            // do not affect which contours are found.
            using (Image<Gray, Byte> image = new Image<Gray, byte>(width, height, stride, data))
            using (Image<Gray, byte> canny = image.Canny(color, zero))
            using (MemStorage storage = new MemStorage())
            {
                for (Contour<Point> contours = canny.FindContours(); null != contours; contours = contours.HNext)
                {
                    Contour<Point> asCountour = contours.ApproxPoly(contours.Perimeter * 0.05, storage);

                    // Any simplified shape wider than 300 and taller than 180 is outlined in
                    // white. This happens before the four-vertex test and regardless of its
                    // result.
                    if (asCountour.BoundingRectangle.Width > 300 && asCountour.BoundingRectangle.Height > 180)
                    {
                        image.Draw(asCountour.BoundingRectangle, new Gray(255), 4);
                    }

                    if (4 != asCountour.Total)
                    {
                        continue;
                    }

                    Rectangle boundingBox = asCountour.BoundingRectangle;
                    // With scaleFactor 1 the width must be 300 to 320 inclusive and the height 180
                    // to 220 inclusive.
                    if (boundingBox.Width < 300/scaleFactor || boundingBox.Width> 320/scaleFactor)
                    {
                        continue;
                    }

                    boundingBox = asCountour.BoundingRectangle;
                    if (boundingBox.Height < 180/scaleFactor || boundingBox.Height > 220/scaleFactor)
                    {
                        continue;
                    }

                    boundingBox = asCountour.BoundingRectangle;
                    // The box must start at x 700 or more; the bitmap overload requires 1000.
                    if (boundingBox.Left < 700/scaleFactor)
                    {
                        continue;
                    }

                    Point[] points = asCountour.ToArray();
                    LineSegment2D[] edges = PointCollection.PolyLine(points, true);
                    // Uses the same right-angle test as the bitmap overload: every turn between
                    // neighbouring edges must measure 80 to 100 degrees.
                    bool all90Degree = edges.Select((t, i) => Math.Abs(edges[(i + 1) % edges.Length].GetExteriorAngleDegree(t))).All(angle => angle >= 80 && angle <= 100);
                    if (!all90Degree)
                    {
                        continue;
                    }
                    rc = asCountour.GetMinAreaRect().MinAreaRect();
                    // Scales the upright box back up by scaleFactor. With 1, the rectangle is
                    // returned as found.
                    rc = new Rectangle(rc.Left * scaleFactor, rc.Top * scaleFactor, rc.Width * scaleFactor, rc.Height * scaleFactor);

                    break;
                }
            }

            return rc;
        }

        /// <summary>
        /// Rotate Bitmap
        /// </summary>
        /// <param name="bitmap">The Bitmap to rotate</param>
        /// <param name="angle">The angle by which to rotate the Bitmap</param>
        public static void Rotate(this Bitmap bitmap, double angle)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            BitmapData bd = null;

            try
            {
                bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                // Rotating with crop set to false returns a larger canvas that holds the whole
                // rotated frame. Uncovered corners are filled with the Bgr(255,0,0) background.
                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, Math.Abs(bd.Stride), bd.Scan0))
                using (Image<Bgr, byte> angledImage = image.Rotate(angle, new Bgr(255.0, 0.0, 0.0), false))
                {
                    //cut off the excess image space added in the rotate - so you have back the original sized image.
                    int cropX = angledImage.Width - image.Width;
                    int cropY = angledImage.Height - image.Height;

                    // cropX and cropY measure how much the canvas grew. The ROI starts half that
                    // amount in from the left and top, and its size is the original size. For
                    // example, a 1000x800 frame on a 1100x900 canvas gives 100 and 100, so the ROI
                    // is (50, 50, 1000, 800).
                    angledImage.ROI = new Rectangle(cropX / 2, cropY / 2, image.Width, image.Height);

                    // The trimmed region is passed through a Lanczos resize to the original size.
                    // The result is then copied into the wrapper over the bitmap's pixels.
                    using (Image<Bgr, byte> resized = angledImage.Resize(image.Width, image.Height, INTER.CV_INTER_LANCZOS4))
                    {
                        resized.CopyTo(image);
                    }
                }

                // Same unlock hand-off as FindSprocket: the finally block unlocks only after a
                // failure.
                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }
        }

        /// <summary>
        /// Demosaics a single-channel GR Bayer buffer into a new three-channel bitmap of the same
        /// size. The caller owns the result and must dispose it.
        /// </summary>
        public static Bitmap RawToColor(int width, int height, int stride, IntPtr data)
        {
            if (width < 1)
            {
                throw new ArgumentException("Invalid width", "width");
            }

            if (height < 1)
            {
                throw new ArgumentException("Invalid height", "height");
            }

            // Uses the same stride rule as the raw FindSprocket: a stride that is not a multiple
            // of 4 is rejected.
            if (0 != (stride % 4))
            {
                throw new ArgumentException("Invalid stride", "stride");
            }

            if (IntPtr.Zero == data)
            {
                throw new ArgumentException("Zero data point", "data");
            }

            Bitmap clone = null;
            Bitmap colorCorrection = null;

            try
            {
                using (Image<Gray, Byte> image = new Image<Gray, byte>(width, height, stride, data))
                using (Image<Gray, Byte> gray = new Image<Gray, Byte>(width, height))
                using (Image<Bgr, Byte> color = new Image<Bgr, Byte>(width, height))
                {
                    // Copies the single plane of the wrapped buffer into gray, an image with its
                    // own memory. The demosaic then reads from that copy, and the caller's buffer
                    // is only read.
                    CvInvoke.cvCvtPixToPlane(image.Ptr, gray.Ptr, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                    // CV_BayerGR2BGR reads the mosaic according to the GR layout and interpolates
                    // the two missing colours at each pixel.
                    CvInvoke.cvCvtColor(gray.Ptr, color.Ptr, Emgu.CV.CvEnum.COLOR_CONVERSION.CV_BayerGR2BGR);
                    // Cloning detaches the result from color, whose memory is released when the
                    // using block ends.
                    clone = (Bitmap)color.Bitmap.Clone();
                    // Ownership moves to colorCorrection and clone is cleared. The finally block
                    // therefore disposes only a bitmap that was cloned but never handed over.
                    colorCorrection = clone;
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

            return colorCorrection;
        }

        /// <summary>
        /// Copies a single-channel 8-bit buffer into a new bitmap owned by the caller, with no
        /// colour conversion. It applies the same argument checks as RawToColor.
        /// </summary>
        public static Bitmap RawToBitmap(int width, int height, int stride, IntPtr data)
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

            Bitmap clone = null;
            Bitmap copy = null;

            try
            {
                using (Image<Gray, Byte> image = new Image<Gray, byte>(width, height, stride, data))
                {
                    // The clone outlives image, which is disposed at the end of the using block.
                    clone = (Bitmap)image.Bitmap.Clone();
                    // Same ownership hand-off as RawToColor: clone is non-null in the finally
                    // block only after a failure.
                    copy = clone;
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

            return copy;
        }

        /// <summary>
        /// Applies the same Bayer GR demosaic as the pointer overload, but reads from an 8-bit
        /// indexed bitmap and returns a new colour bitmap owned by the caller.
        /// </summary>
        public static Bitmap RawToColor(this Bitmap raw)
        {
            if (null == raw)
            {
                throw new ArgumentNullException("raw");
            }

            // Only 8-bit indexed bitmaps pass. The palette is ignored, and each index byte is used
            // as the sensor value.
            if (PixelFormat.Format8bppIndexed != raw.PixelFormat)
            {
                throw new InvalidOperationException("Pixel format is not RAW");
            }

            // MemoryBmp is the raw format of a bitmap built in memory rather than decoded from a
            // file, so a loaded file is rejected even when it is 8-bit indexed.
            if (ImageFormat.MemoryBmp.Guid != raw.RawFormat.Guid)
            {
                throw new InvalidOperationException("Image format is not memory Bitmap");
            }

            Bitmap clone = null;
            Bitmap colorCorrection = null;
            BitmapData bd = null;

            try
            {
                // Locked read-only, so the source bitmap is never changed.
                bd = raw.LockBits(new System.Drawing.Rectangle(0, 0, raw.Width, raw.Height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);

                using (Image<Gray, Byte> image = new Image<Gray, byte>(bd.Width, bd.Height, Math.Abs(bd.Stride), bd.Scan0))
                using (Image<Gray, Byte> gray = new Image<Gray, Byte>(raw.Width, raw.Height))
                using (Image<Bgr, Byte> color = new Image<Bgr, Byte>(raw.Width, raw.Height))
                {
                    CvInvoke.cvCvtPixToPlane(image.Ptr, gray.Ptr, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                    CvInvoke.cvCvtColor(gray.Ptr, color.Ptr, Emgu.CV.CvEnum.COLOR_CONVERSION.CV_BayerGR2BGR);
                    clone = (Bitmap)color.Bitmap.Clone();
                    colorCorrection = clone;
                    clone = null;
                }

                // Unlocks as soon as the work succeeds. The finally block checks bd and clone
                // separately, so a failure releases the lock and any orphaned clone independently.
                raw.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    raw.UnlockBits(bd);
                }

                if (null != clone)
                {
                    clone.Dispose();
                }
            }

            return colorCorrection;
        }

        /// <summary>
        /// Adjust the brightness of a Bitmap
        /// </summary>
        /// <remarks>
        /// The adjustment parameter should contain a value between -40 (dark) to 40 (shiny)
        /// Set to 0 for no adjustment
        /// </remarks>
        /// <param name="bitmap">The Bitmap to adjust</param>
        /// <param name="red">The amount to adjust red</param>
        /// <param name="green">The amount to adjust green</param>
        /// <param name="blue">The amount to adjust blue</param>
        /// <param name="negate">Negate</param>
        public static void ColorAdjust(this Bitmap bitmap, int red, int green, int blue, bool negate)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            // Each offset must lie between -40 and 40. A single value outside that range rejects
            // the whole call before the bitmap is locked.
            if (red < -40 || red > 40 || green < -40 || green > 40 || blue < -40 || blue > 40)
            {
                throw new ArgumentException("Color adjustment out of bounds");
            }

            // With nothing to add and no negation, the method returns without locking the bitmap.
            if (0 == red && 0 == green && 0 == blue && false == negate) return;

            BitmapData bd = null;

            try
            {
                bd = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, Math.Abs(bd.Stride), bd.Scan0))
                {
                    if (negate)
                    {
                        // Negation runs first and in place, turning every byte into 255 minus its
                        // value, so the offsets then apply to the inverted image.
                        image._Not();
                    }

                    // Bgr takes blue first, hence the reordered arguments. Byte addition
                    // saturates: red 250 plus 10 stays 255, and 20 plus -40 becomes 0. With negate
                    // set, red 30 becomes 225 and then 235 after adding 10.
                    using (Image<Bgr, byte> adjusted = image.Add(new Bgr(blue, green, red)))
                    {
                        // Add returns a new image, so its result is copied back into the wrapper
                        // to reach the bitmap.
                        adjusted.CopyTo(image);
                    }
                }

                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }
        }

        /// <summary>
        /// Flip a bitmap vertically
        /// </summary>
        /// <param name="bitmap">The Bitmap to flip</param>
        public static void VerticalFlip(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            BitmapData bd = null;

            try
            {
                bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, Math.Abs(bd.Stride), bd.Scan0))
                {
                    // Flips in place on the wrapper, mirroring row order directly in the bitmap's
                    // memory with no copy step.
                    image._Flip(FLIP.VERTICAL);
                }

                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }
        }
        /// <summary>
        /// Mirrors the bitmap left to right in place, using the same lock, wrap and unlock sequence
        /// as VerticalFlip.
        /// </summary>
        public static void HorizontalFlip(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            BitmapData bd = null;

            try
            {
                bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, Math.Abs(bd.Stride), bd.Scan0))
                {
                    image._Flip(FLIP.HORIZONTAL);
                }

                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }
        }

        /// <summary>
        /// Equalize a Bitmap so that high colors equal more brightness
        /// </summary>
        /// <param name="bitmap">The Bitmap to equalize</param>
        public static void Equalize(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            BitmapData bd = null;

            try
            {
                bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, System.Math.Abs(bd.Stride), bd.Scan0))
                using (Image<Hls, byte> bgr = image.Convert<Hls, byte>())
                {
                    // In HLS, channel index 1 is lightness. Only that channel is equalised, so hue
                    // and saturation are kept while brightness is spread over the full 0 to 255
                    // range.
                    using (Image<Gray, byte> lightness = bgr[1])
                    {
                        lightness._EqualizeHist();
                        bgr[1] = lightness;
                    }

                    // Converting back produces a new image, which is copied into the wrapper so
                    // the result reaches the bitmap.
                    using (Image<Bgr, byte> converted = bgr.Convert<Bgr, byte>())
                    {
                        converted.CopyTo(image);
                    }
                }

                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }
        }

        /// <summary>
        /// Equalize a Bitmap so that high colors equal more brightness
        /// </summary>
        /// <param name="bitmap">The Bitmap to equalize</param>
        public static void EqualizeAll(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            BitmapData bd = null;

            try
            {
                bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, System.Math.Abs(bd.Stride), bd.Scan0))
                {
                    // Equalises the three-channel image with a single library call, without first
                    // isolating a brightness channel as Equalize and EqualizeHistogram do.
                    image._EqualizeHist();
                }

                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }
        }

        /// <summary>
        /// Equalize a Bitmap so that high colors equal more brightness
        /// </summary>
        /// <param name="bitmap">The Bitmap to equalize</param>
        public static void EqualizeHistogram(this Bitmap bitmap)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            BitmapData bd = null;

            try
            {
                bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, System.Math.Abs(bd.Stride), bd.Scan0))
                using (Image<Hsv, byte> bgr = image.Convert<Hsv, byte>())
                using (Image<Gray, byte> v = bgr[2])
                {
                    v._EqualizeHist();
                    bgr[2] = v;

                    using (Image<Bgr, byte> converted = bgr.Convert<Bgr, byte>())
                    {
                        converted.CopyTo(image);
                    }
                }

                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }
        }

        /// <summary>
        /// Adjust gamma of the Bitmap
        /// </summary>
        /// <param name="bitmap">The Bitmap to gamma correct</param>
        /// <param name="gamma">Gamma setting from 0 up</param>
        public static void GammaAdjust(this Bitmap bitmap, double gamma)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }
            // Zero and negative gamma are rejected. A gamma of 1.0 leaves pixels as they are,
            // because raising a normalised value to the power 1 changes nothing.
            if (gamma <= 0.0)
            {
                throw new ArgumentException("Gamma may not be zero or less");
            }

            BitmapData bd = null;

            try
            {
                bd = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, Math.Abs(bd.Stride), bd.Scan0))
                {
                    // Gamma correction runs in place on the wrapped pixels, so it lands directly
                    // in the bitmap without a copy step.
                    image._GammaCorrect(gamma);
                }

                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }
        }

        /// <summary>
        /// Adjust the contrast of a Bitmap
        /// </summary>
        /// <remarks>
        /// Contrast is a value from -100 to 100
        /// </remarks>
        /// <param name="bitmap">The Bitmap to contrast adjust</param>
        /// <param name="contrast">The amount of contrast adjustment</param>
        public static void ContrastAdjust(this Bitmap bitmap, double contrast)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            BitmapData bd = null;
            byte[] contrast_lookup = new byte[256];

            // cf is the squared scale: contrast 50 gives 1.5 squared, which is 2.25; contrast 0
            // gives 1; contrast -100 gives 0. Because of the squaring, cf is never negative.
            double cf = (100.0 + contrast) / 100.0;
            cf *= cf;
            // Each table entry scales its byte about mid-grey: normalise to 0..1, centre on 0.5,
            // multiply by cf, shift back, then return to 0..255 and clamp. With cf 2.25, input 200
            // gives about 290.7, which is clamped to 255, while 128 gives about 128.6, which the
            // cast truncates to 128. With cf 0, every entry becomes 127.
            for (int i = 0; i < 256; ++i)
            {
                double x = i;
                x /= 255.0;
                x -= 0.5;
                x *= cf;
                x += 0.5;
                x *= 255.0;
                if (x < 0.0) x = 0.0;
                if (x > 255.0) x = 255.0;
                contrast_lookup[i] = (byte)x;
            }

            // The table is built before locking, so the bitmap stays locked only for the
            // conversion itself.
            try
            {
                bd = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, Math.Abs(bd.Stride), bd.Scan0))
                using (Image<Bgr, byte> converted = image.Convert<Byte>(x => contrast_lookup[x]))
                {
                    // Convert looks up every channel byte in the table, producing a new image that
                    // is copied back into the wrapper.
                    converted.CopyTo(image);
                }

                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }
        }

        /// <summary>
        /// Sharpen a Bitmap
        /// </summary>
        /// <param name="bitmap">The Bitmap to sharpen</param>
        /// <param name="sharpness">The amount to sharpen</param>
        public static void Sharpen(this Bitmap bitmap, double sharpness)
        {
            if (null == bitmap)
            {
                throw new ArgumentNullException("bitmap");
            }

            BitmapData bd = null;

            try
            {
                bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                // A kernel width and height of 0 with sigma 3 lets the library derive the Gaussian
                // kernel size from sigma.
                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, Math.Abs(bd.Stride), bd.Scan0))
                using (Image<Bgr, byte> smooth = image.SmoothGaussian(0, 0, 3, 0))                        //first filtering
                {
                    // Works as an unsharp mask: the result is sharpness times the original plus (1
                    // - sharpness) times the blur, written back into image. With 1.5, a pixel of
                    // 100 whose blurred value is 80 becomes 150 - 40 = 110, pushed away from its
                    // surroundings. A sharpness of 1.0 returns the original, and values below 1
                    // mix in blur. Results saturate to 0..255.
                    CvInvoke.cvAddWeighted(image.Ptr, sharpness, smooth.Ptr, -(sharpness - 1.0), 0.0, image.Ptr);   //second weighting
                }

                bitmap.UnlockBits(bd);
                bd = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }
            }
        }

        /// <summary>
        /// Resize a Bitmap to the target size, with aspect ration maintained, and image fit inside target with letter boxing on top, bottom, or sides
        /// </summary>
        /// <param name="bitmap">System.Drawing.Bitmap</param>
        /// <param name="width">Target width</param>
        /// <param name="height">Target Height</param>
        /// <param name="pixelAspectRatio">
        /// Resize plugin does not these about pixel aspect ratio - assumes pixel aspect ratio is 1.0 (square, such as HD and 3 chip HDV)
        /// Using a pixel aspect ration of 0.9 would be typical for DVD
        /// With aspect ratio equal 1, it is detected the input is not HD (1280x720) or 3 chip HDV (1440x1080), and assumed to be 960x720 (and it might not be, could be 768x576 (PAL) or 720x480 (NTSC)
        /// Follows this rule - if noninteger result recalculate with other parameter as start point
        /// If aspect ratio is > 1.25 but < 1.5, vertical resolution of 720 is assumes results in letter boxing (Cinemascope)
        /// If ratio is somewhere between 1.36 (4.3) and 1.78 (16.9), if it with 19 pixels of 0, 1440, 1920, vertical pillar boxing results
        /// 
        /// Suggest pixelAspectRatio uses the same numerator and denominator - e.g. 720/720 rather than 1/1, to ensure letterboxing detection works
        /// </param>
        public static Bitmap ResizeBitmap(this Bitmap bitmap, int width, int height, double pixelAspectRatio)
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

            // The first attempt fits the target width. tentativeWidth is width scaled by
            // pixelAspectRatio, and tentativeHeight follows the source proportions with integer
            // division, with both rounded up to even. For example, a 1920x800 source into 1280x720
            // with ratio 1 gives a height of 533, which becomes 534.
            int tentativeWidth = MakeEven((int)((double)width * pixelAspectRatio));
            int tentativeHeight = MakeEven(tentativeWidth * bitmap.Height / bitmap.Width);

            // Half the spare height goes above the image, so 720 - 534 gives an offset of 93. This
            // ROI spans the full target width.
            int pillarBox = (height - tentativeHeight) / 2;
            Rectangle roi = new Rectangle(0, pillarBox, width, tentativeHeight);
            // A negative offset means the width-fitted image is too tall, so the fit switches to
            // the target height. For example, a 2000x1500 source into 1280x720 first gives a
            // height of 960 and an offset of -120. Refitting gives a height of 720, a width of 720
            // * 2000 / 1500 = 960 and side margins of 160, so roi becomes (160, 0, 960, 720).
            if (pillarBox < 0)
            {
                tentativeHeight = MakeEven((int)((double)height / pixelAspectRatio));
                tentativeWidth = MakeEven(tentativeHeight * bitmap.Width / bitmap.Height);

                pillarBox = (width - tentativeWidth) / 2;
                roi = new Rectangle(pillarBox, 0, tentativeWidth, height);
            }

            Bitmap resized = null;
            BitmapData bd = null;

            try
            {
                // Locked read-only; the scaled frame is built in the separate output image.
                bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, bd.Stride, bd.Scan0))
                using (Image<Bgr, byte> output = new Image<Bgr, byte>(width, height))
                {
                    // With the ROI set first, the copy below writes only into the letterboxed area
                    // of output. Pixels outside the ROI keep output's initial content.
                    output.ROI = roi;
                    using (Image<Bgr, byte> step1 = image.Resize(roi.Width, roi.Height, INTER.CV_INTER_LANCZOS4))
                    {
                        step1.CopyTo(output);
                        // Resetting the ROI restores output to the whole target frame, borders
                        // included, before it is cloned.
                        output.ROI = new Rectangle(0, 0, width, height);
                        resized = (Bitmap)output.Bitmap.Clone();
                    }
                }

                bitmap.UnlockBits(bd);
                bd = null;

                // Handing the bitmap over and clearing resized means the finally block disposes it
                // only when a failure came earlier. The return runs after finally, which then has
                // nothing to release.
                Bitmap clone = resized;
                resized = null;

                return clone;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }

                if (null != resized)
                {
                    resized.Dispose();
                }
            }

        }

        /// <summary>
        /// Resize a Bitmap to the target size, with aspect ratio maintained, and image fit inside target with letter boxing on top, bottom, or sides
        /// </summary>
        /// <param name="bitmap">System.Drawing.Bitmap</param>
        /// <param name="width">Target width</param>
        /// <param name="height">Target Height</param>
        /// <param name="pixelAspectRatio">
        /// Resize plugin does not these about pixel aspect ratio - assumes pixel aspect ratio is 1.0 (square, such as HD and 3 chip HDV)
        /// Using a pixel aspect ration of 0.9 would be typical for DVD
        /// With aspect ratio equal 1, it is detected the input is not HD (1280x720) or 3 chip HDV (1440x1080), and assumed to be 960x720 (and it might not be, could be 768x576 (PAL) or 720x480 (NTSC)
        /// Follows this rule - if noninteger result recalculate with other parameter as start point
        /// If aspect ratio is > 1.25 but < 1.5, vertical resolution of 720 is assumes results in letter boxing (Cinemascope)
        /// If ratio is somewhere between 1.36 (4.3) and 1.78 (16.9), if it with 19 pixels of 0, 1440, 1920, vertical pillar boxing results
        /// 
        /// Suggest pixelAspectRatio uses the same numerator and denominator - e.g. 720/720 rather than 1/1, to ensure letterboxing detection works
        /// </param>
        public static Bitmap ResizeBitmapAlternate(this Image bitmap, int width, int height, double pixelAspectRatio)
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

            // Uses the same letterbox calculation as ResizeBitmap, but accepts any Image and
            // scales with GDI+ instead of OpenCV.
            int tentativeWidth = MakeEven((int)((double)width * pixelAspectRatio));
            int tentativeHeight = MakeEven(tentativeWidth * bitmap.Height / bitmap.Width);

            int pillarBox = (height - tentativeHeight) / 2;
            Rectangle roi = new Rectangle(0, pillarBox, width, tentativeHeight);
            if (pillarBox < 0)
            {
                tentativeHeight = MakeEven((int)((double)height / pixelAspectRatio));
                tentativeWidth = MakeEven(tentativeHeight * bitmap.Width / bitmap.Height);

                pillarBox = (width - tentativeWidth) / 2;
                roi = new Rectangle(pillarBox, 0, tentativeWidth, height);
            }

            Bitmap clone = null;

            try
            {
                // The target is a new 24-bit RGB bitmap of the requested size. Only roi is drawn,
                // so the margins keep the new bitmap's initial pixels.
                clone = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                using (Graphics graphics = Graphics.FromImage(clone))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
                    // DrawImage maps the whole source rectangle onto roi with bilinear filtering,
                    // doing the scaling and placement in one step.
                    graphics.DrawImage(bitmap, roi, new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
                }

                // Ownership passes to copy, so the finally block disposes clone only when drawing
                // failed.
                Bitmap copy = clone;
                clone = null;

                return copy;
            }
            finally
            {
                if (null != clone)
                {
                    clone.Dispose();
                }
            }
        }

        /// <summary>
        /// Crop an image to the desired percentage of crop, then resize a Bitmap to the target size, with aspect ratio maintained, and image fit inside target with letter boxing on top, bottom, or sides
        /// </summary>
        /// <param name="bitmap">System.Drawing.Bitmap</param>
        /// <param name="width">Target width</param>
        /// <param name="height">Target Height</param>
        /// <param name="pixelAspectRatio">
        /// Resize plugin does not these about pixel aspect ratio - assumes pixel aspect ratio is 1.0 (square, such as HD and 3 chip HDV)
        /// Using a pixel aspect ration of 0.9 would be typical for DVD
        /// With aspect ratio equal 1, it is detected the input is not HD (1280x720) or 3 chip HDV (1440x1080), and assumed to be 960x720 (and it might not be, could be 768x576 (PAL) or 720x480 (NTSC)
        /// Follows this rule - if noninteger result recalculate with other parameter as start point
        /// If aspect ratio is > 1.25 but < 1.5, vertical resolution of 720 is assumes results in letter boxing (Cinemascope)
        /// If ratio is somewhere between 1.36 (4.3) and 1.78 (16.9), if it with 19 pixels of 0, 1440, 1920, vertical pillar boxing results
        /// 
        /// Suggest pixelAspectRatio uses the same numerator and denominator - e.g. 720/720 rather than 1/1, to ensure letterboxing detection works
        /// </param>
        public static Bitmap CropAndResize(this Image bitmap, int width, int height, double pixelAspectRatio, int cropWidthPercent, int cropHeightPercent)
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
            // Crop percentages are limited to 0..20 on each axis; 0 keeps that axis whole.
            if (cropWidthPercent < 0 || cropWidthPercent > 20)
            {
                throw new ArgumentException("Invalid width cropping percentage");
            }
            if (cropHeightPercent < 0 || cropHeightPercent > 20)
            {
                throw new ArgumentException("Invalid height cropping percentage");
            }


            double cropWidth = cropWidthPercent / 100.0;
            double cropHeight = cropHeightPercent / 100.0;
            // cropped is the width left after removing the percentage, rounded up to even. The
            // crop is centred by putting half the removed width on each side. For example, width
            // 1001 at 15% loses 150, leaving 851, which becomes 852, with an x offset of (1001 -
            // 852) / 2 = 74.
            int cropped = bitmap.Width - (int)((double)bitmap.Width * cropWidth);
            cropped += cropped % 2;
            // Height is cropped, rounded up to even and centred the same way as the width.
            int croppedHeight = bitmap.Height - (int)((double)bitmap.Height * cropHeight);
            croppedHeight += croppedHeight % 2;
            Rectangle cropping = new Rectangle((bitmap.Width - cropped) / 2, (bitmap.Height - croppedHeight) / 2, cropped, croppedHeight);

            //done cropping

            int tentativeWidth = MakeEven((int)((double)width * pixelAspectRatio));
            // The letterbox calculation uses the cropped size rather than the full image, so the
            // drawn area keeps the crop's proportions.
            int tentativeHeight = MakeEven(tentativeWidth * cropping.Height / cropping.Width);

            int pillarBox = (height - tentativeHeight) / 2;
            Rectangle roi = new Rectangle(0, pillarBox, width, tentativeHeight);
            if (pillarBox < 0)
            {
                tentativeHeight = MakeEven((int)((double)height / pixelAspectRatio));
                tentativeWidth = MakeEven(tentativeHeight * cropping.Width / cropping.Height);

                pillarBox = (width - tentativeWidth) / 2;
                roi = new Rectangle(pillarBox, 0, tentativeWidth, height);
            }

            Bitmap clone = null;

            try
            {
                clone = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                using (Graphics graphics = Graphics.FromImage(clone))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
                    // Only the cropping rectangle of the source is read, and it is scaled into
                    // roi.
                    graphics.DrawImage(bitmap, roi, cropping, GraphicsUnit.Pixel); 
                }

                // Same hand-off as ResizeBitmapAlternate: the new bitmap is disposed here only on
                // failure.
                Bitmap copy = clone;
                clone = null;

                return copy;
            }
            finally
            {
                if (null != clone)
                {
                    clone.Dispose();
                }
            }
        }

        /// <summary>
        /// Repair Bad Pixels.
        /// </summary>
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

            BitmapData bd = null;
            BitmapData md = null;

            try
            {
                bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
                // The mask is locked read-only. The bitmap stays locked while this happens, so a
                // failure here is still covered by the finally block.
                md = mask.LockBits(new Rectangle(0, 0, mask.Width, mask.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);

                // Inpainting rebuilds every pixel marked non-zero in onlyBad from its neighbours
                // within radius 3 and leaves all other pixels unchanged. The mask must match the
                // image's width and height.
                using (Image<Bgr, byte> image = new Image<Bgr, byte>(bd.Width, bd.Height, Math.Abs(bd.Stride), bd.Scan0))
                using (Image<Bgr, byte> maskImage = new Image<Bgr, byte>(md.Width, md.Height, Math.Abs(md.Stride), md.Scan0))
                using (Image<Gray, byte> onlyBad = maskImage.Convert<Gray, byte>())
                using (Image<Bgr, byte> restored = image.InPaint(onlyBad, 3))
                {
                    // InPaint returns a new image, so the repaired pixels are copied into the
                    // wrapper to reach the bitmap.
                    restored.CopyTo(image);
                }

                // On success both locks are released in order. The finally block checks each lock
                // separately, so a failure while locking the mask still unlocks the bitmap.
                bitmap.UnlockBits(bd);
                bd = null;

                mask.UnlockBits(md);
                md = null;
            }
            finally
            {
                if (null != bd)
                {
                    bitmap.UnlockBits(bd);
                }

                if (null != md)
                {
                    mask.UnlockBits(md);
                }
            }
        }

        /// <summary>
        /// Rounds an odd number up to the next even one and returns even numbers unchanged, so 533
        /// becomes 534 and 720 stays 720. Odd negatives move toward zero, so -3 becomes -2, because
        /// % keeps the sign of the dividend.
        /// </summary>
        static int MakeEven(int number)
        {
            return 0 == (number % 2) ? number : number + 1;
        }

    }
}
