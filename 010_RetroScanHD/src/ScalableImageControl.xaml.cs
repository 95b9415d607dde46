/*
 * Hosts a WPF image that shows frames pushed in from outside, with text and graphic overlays
 * switched on and off above it. Initialize creates one reusable Bgr32 back buffer sized to the
 * frame and binds it to the image. Each ShowImage call decodes a frame into that buffer, so frames
 * arriving before Initialize are dropped. A System.Drawing image is first saved as BMP into memory
 * and then takes the stream path. The Show methods toggle overlays by opacity, so hidden overlays
 * keep their place in the layout.
 */
namespace RetroScanHD
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for ScalableImageControl.xaml
    /// </summary>
    /// @Note: Single thread only
    /// @Note: handles RGBX32 images only
    public partial class ScalableImageControl : UserControl
    {
        /// <summary>
        /// Null until Initialize runs, and both ShowImage overloads return early while it is null.
        /// Reusing one bitmap means later frames overwrite its pixels instead of replacing the
        /// image source.
        /// </summary>
        WriteableBitmap writeable; // don't keep exhuming it when we don't have to

        public ScalableImageControl()
        {
            this.InitializeComponent();
            this.writeable = null;
        }

        // @PRE: width > 0
        // @PRE: height > 0
        public void Initialize(int width, int height)
        {
            // Width and height fix the buffer size that every later frame is decoded to. Bgr32
            // gives four bytes per pixel, matching the stride arithmetic in ShowImage.
            this.writeable = new WriteableBitmap(width, height,
                96.0 /* dpiX */, 96.0 /* dpiY */, 
                System.Windows.Media.PixelFormats.Bgr32 /*super important */,
                null /* palette */);

            // Binding once here lets later writes to the back buffer reach the screen without
            // touching the image source again.
            this.img.Source = this.writeable;
        }

        public void ShowPaused(bool show)
        {
            this.paused.Opacity = show ? 1 : 0;
        }

        public void ShowSprocketHoles(bool show)
        {
            this.sprocket.Opacity = show ? 1 : 0;
        }

        /// <summary>
        /// Leaves at most one of the six calibration overlays visible. Hiding all six when show is
        /// false covers every case. With show true, the film type and trigger flag pick one
        /// overlay. For example, S8 with trigger shows TriggerCalibrateS8, while S8 or R8 without
        /// trigger shows calibrate.
        /// </summary>
        public void ShowCalibration(bool show, int type, bool trigger)
        {
            if (!show)
            {
                this.calibrate.Opacity = 0;
                this.calibrate9.Opacity = 0;
                TriggerCalibrateS8.Opacity = 0;
                TriggerCalibrateR8.Opacity = 0;
                TriggerCalibrate16.Opacity = 0;
                TriggerCalibrate09.Opacity = 0;
                return;
            }

            // With no film type, the trigger flag chooses between TriggerCalibrate09 and
            // calibrate9.
            if (type == (int)RebalanceDialog.Film.None)
            {
                if(trigger)
                {
                    this.calibrate9.Opacity = 0;
                    this.calibrate.Opacity = 0;
                    TriggerCalibrateS8.Opacity = 0;
                    TriggerCalibrateR8.Opacity = 0;
                    TriggerCalibrate16.Opacity = 0;
                    TriggerCalibrate09.Opacity = 1;
                    return;
                }
            }

            if (type == (int)RebalanceDialog.Film.None && !trigger)
            {
                this.calibrate9.Opacity = 1;
                this.calibrate.Opacity = 0;
                TriggerCalibrateS8.Opacity = 0;
                TriggerCalibrateR8.Opacity = 0;
                TriggerCalibrate16.Opacity = 0;
                TriggerCalibrate09.Opacity = 0;
                return;
            }

            if (type == (int)RebalanceDialog.Film.S8)
            {
                if (trigger)
                {
                    this.calibrate9.Opacity = 0;
                    this.calibrate.Opacity = 0;
                    TriggerCalibrateS8.Opacity = 1;
                    TriggerCalibrateR8.Opacity = 0;
                    TriggerCalibrate16.Opacity = 0;
                    TriggerCalibrate09.Opacity = 0;
                    return;
                }
            }

            if (type == (int)RebalanceDialog.Film.S8 && !trigger)
            {
                this.calibrate9.Opacity = 0;
                this.calibrate.Opacity = 1;
                TriggerCalibrateS8.Opacity = 0;
                TriggerCalibrateR8.Opacity = 0;
                TriggerCalibrate16.Opacity = 0;
                TriggerCalibrate09.Opacity = 0;
                return;
            }

            if (type == (int)RebalanceDialog.Film.R8)
            {
                if (trigger)
                {
                    this.calibrate9.Opacity = 0;
                    this.calibrate.Opacity = 0;
                    TriggerCalibrateS8.Opacity = 0;
                    TriggerCalibrateR8.Opacity = 1;
                    TriggerCalibrate16.Opacity = 0;
                    TriggerCalibrate09.Opacity = 0;
                    return;
                }
            }

            if (type == (int)RebalanceDialog.Film.R8 && !trigger)
            {
                this.calibrate9.Opacity = 0;
                this.calibrate.Opacity = 1;
                TriggerCalibrateS8.Opacity = 0;
                TriggerCalibrateR8.Opacity = 0;
                TriggerCalibrate16.Opacity = 0;
                TriggerCalibrate09.Opacity = 0;
                return;
            }

            // The two 16 film types share TriggerCalibrate16. Without trigger they fall through to
            // the default below.
            if (type == (int)RebalanceDialog.Film.R16 
                  || type == (int)RebalanceDialog.Film.S16)
            {
                if (trigger)
                {
                    this.calibrate9.Opacity = 0;
                    this.calibrate.Opacity = 0;
                    TriggerCalibrateS8.Opacity = 0;
                    TriggerCalibrateR8.Opacity = 0;
                    TriggerCalibrate16.Opacity = 1;
                    TriggerCalibrate09.Opacity = 0;
                    return;
                }
            }

            // Default for R16 or S16 without trigger and for any type value not matched above.
            this.calibrate.Opacity = 1;
            this.calibrate9.Opacity = 0;
            TriggerCalibrateS8.Opacity = 0;
            TriggerCalibrateR8.Opacity = 0;
            TriggerCalibrate16.Opacity = 0;
            TriggerCalibrate09.Opacity = 0;
        }

        public void ShowDiagnosticIndicator(bool show)
        {
            this.diagnostic.Opacity = show ? 1 : 0;
        }

        public void ShowSpeedCounter(bool show)
        {
            this.fps.Opacity = show ? 1 : 0;
        }

        public void ShowAnalysisIndicator(bool show)
        {
            this.analysis.Opacity = show ? 1 : 0;
        }

        public void ShowZoomIndicator(bool show)
        {
            this.zoom.Opacity = show ? 1 : 0;
        }

        /// <summary>
        /// The text shows only while ShowSpeedCounter has made the counter visible.
        /// </summary>
        public void SetSpeedCounter(string speed)
        {
            this.fps.Content = speed;
        }

        // @PRE: stream != null

        public void ShowImage(Stream stream)
        {
            if (stream == null)
                return;

            if (this.writeable == null)
                return;

            // @WARNING: This snippet has been compared to Microsoft's
            // examples.  It could require further research.

            BitmapImage image = new BitmapImage();

            image.BeginInit();
            // Setting both decode sizes scales the frame to the buffer, so the copy below matches
            // its dimensions.
            image.DecodePixelWidth = writeable.PixelWidth;
            image.DecodePixelHeight = writeable.PixelHeight;
            image.StreamSource = stream;
            image.EndInit();

            // Bytes per row come from the decoded image's own pixel format. For a 640x480 frame at
            // 32 bits per pixel, stride is 640*4 = 2560 and size is 2560*480 = 1,228,800 bytes.
            int stride = image.PixelWidth * (image.Format.BitsPerPixel / 8) /* 32 / 8 */;
            int size = stride * image.PixelHeight;

            // The back buffer may only be written between Lock and Unlock.
            this.writeable.Lock();

            image.CopyPixels(
                new System.Windows.Int32Rect(0, 0, image.PixelWidth, image.PixelHeight), 
                this.writeable.BackBuffer, size, stride);

            // Marks the whole frame as changed so the new pixels are drawn after Unlock.
            this.writeable.AddDirtyRect(
                new System.Windows.Int32Rect(0, 0, image.PixelWidth, image.PixelHeight));

            this.writeable.Unlock();
        }

        // @PRE: formsImage != null

        public void ShowImage(System.Drawing.Image formsImage)
        {
            if (formsImage == null)
                return;

            if (this.writeable == null)
                return;

            // The stream is disposed on leaving the block, after the synchronous decode and copy
            // in ShowImage have finished with it.
            using (MemoryStream inStream = new MemoryStream())
            {
                formsImage.Save(inStream, System.Drawing.Imaging.ImageFormat.Bmp);
                // Save leaves the position at the end, so it is rewound or the decoder would find
                // no data to read.
                inStream.Seek(0, SeekOrigin.Begin);

                this.ShowImage(inStream);
            }
        }
    }
}
