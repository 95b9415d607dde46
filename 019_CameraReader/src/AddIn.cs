/*
 * Captures film frames from a single FlyCapture2 camera, one software-triggered exposure at a
 * time, and turns each into a cropped, gamma-corrected Bitmap for the host. Open connects to the
 * camera, configures it, and picks the gauge and display mode. Each ReadFrame then pulls a frame
 * through GetOneFrame, which converts the previously triggered raw image and immediately starts
 * the next capture on FrameTask. Because RawImage and the camera are shared with that background
 * task, every path that touches the camera waits on it first. ParseFrame finds the sprocket hole
 * in a fixed pixel column, measures it, and places the film frame relative to the hole's corner
 * using the gauge parameters as shifted by GetFilmParameters. GenerateFrame applies the lookup
 * table from BuildLookUpTable, draws any overlays, crops the rectangle for the display mode and
 * tags the result with the gauge.
 */
using System;
using System.AddIn;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AddInViews;
using Common;
using FlyCapture2Managed;

namespace CameraReader
{
    /// <summary>
    /// Provides an add-in for using a PointGrey camera.
    /// </summary>
    [AddIn ("Camera Frame Reader", Version = "1.0.0.0", Description = "Camera frame reader")]
    public class AddIn :
        IFileReaderAddIn, IAddIn, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Fills the gauge table, builds the gamma lookup table and precomputes per-pixel byte
        /// offsets; no camera is touched until Open, and ReadFrame before Open throws because
        /// _camera stays null.
        /// </summary>
        public AddIn ()
        {
            FrameTask = null;
            RawImage = new ManagedImage ();
            ColorImage = new ManagedImage ();

            _displayMode = DisplayMode.Capture;
            _camera = null;
            _parameters = new Dictionary<FilmType, FilmParameters> ();
            _frameAdjust = 0;
            _isNegative = false;
            _sprocketHorizontalCenterOffset = 0;
            _showCalibrationArrow = false;
            _analysisMode = false;
            _zoomMode = false;

            // Each gauge's numbers drive ParseFrame and GetFilmParameters:
            // SprocketHorizontalCenter is the pixel column scanned for the hole,
            // SprocketVerticalTop the row a detected hole must span, SprocketTopDistance how far
            // above the hole's top the film frame starts, LeftOffset plus Width how far left of
            // the hole's left edge it starts, and FrameAdjustment scales each slider step.
            FilmParameters regular8 = new FilmParameters ()
            {
                LeftOffset = 16,
                SprocketTopDistance = 513,
                SprocketHorizontalCenter = 1060,
                SprocketVerticalTop = 814,
                Width = 800,
                Height = 584,
                FrameAdjustment = 1.0
            };

            FilmParameters sixteen = new FilmParameters ()
            {
                LeftOffset = 24,
                SprocketTopDistance = 631,
                SprocketHorizontalCenter = 1190,
                SprocketVerticalTop = 777,
                Width = 900,
                Height = 676,
                FrameAdjustment = 0.5
            };

            FilmParameters super8 = new FilmParameters ()
            {
                LeftOffset = 12,
                SprocketTopDistance = 266,
                SprocketHorizontalCenter = 1190,
                SprocketVerticalTop = 472,
                Width = 966,
                Height = 700,
                FrameAdjustment = 0.9
            };

            FilmParameters super16 = new FilmParameters ()
            {
                LeftOffset = 24,
                SprocketTopDistance = 631,
                SprocketHorizontalCenter = 1190,
                SprocketVerticalTop = 777,
                Width = 1024,
                Height = 676,
                FrameAdjustment = 0.5
            };

            // The negative LeftOffset puts the frame's left edge at hole X - (-488) - 780 = X -
            // 292, so for this gauge the crop straddles the sprocket column instead of lying
            // wholly to its left.
            FilmParameters nine = new FilmParameters ()
            {
                LeftOffset = -488,
                SprocketTopDistance = 585,
                SprocketHorizontalCenter = 650,
                SprocketVerticalTop = 768,
                Width = 780,
                Height = 566,
                FrameAdjustment = 0.1
            };

            _cameraGamma = 1.55f;
            _parameters.Add (FilmType.Regular8, regular8);
            _parameters.Add (FilmType.Super8, super8);
            _parameters.Add (FilmType.Sixteen, sixteen);
            _parameters.Add (FilmType.Super, super16);
            _parameters.Add (FilmType.Nine, nine);
            // Super 8 stays the gauge until Open picks one from its sprocketTopDistance argument.
            _filmType = FilmType.Super8;
            _timer = new Stopwatch ();
            _manager = new ManagedBusManager ();
            // The table must exist before BuildLookUpTable fills it; the defaults ramp gamma from
            // 1.8 down to 1.55 over the first 85 input levels.
            _lut = new Byte [_lutSize];
            _gammaStart = 1.8;
            _gammaFinal = 1.55;
            _shadowRangeEnd = 85;
            BuildLookUpTable ();

            // 1249344 equals MaxWidth × MaxHeight (1296 × 964), one entry per pixel of the full
            // image; entry i is byte offset i × 3 in 24-bit data, which holds because a row of
            // 1296 × 3 = 3888 bytes is already a multiple of four and carries no padding.
            _offsets = new Int32 [1249344];
            for (Int32 index = 0; index < 1249344; index++)
            {
                _offsets [index] = index * 3;
            }

            // Column offsets for the sprocket scan are built lazily on the first FindSprocketLine
            // call, once the image stride is known.
            _scanOffsets = null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name of the file system type for the file used by the supporting media
        /// reader.
        /// </summary>
        public string FileTypeDescription
        {
            get { return "Camera (.cam)"; }
        }

        /// <summary>
        /// Gets the file extension associated with the file format used by the supporting
        /// media reader association.
        /// </summary>
        public string FileExtension
        {
            get { return "cam"; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the add-in.
        /// </summary>
        /// <param name="host">An object, defined in the host, used by the add-in to
        /// communicate with the host.</param>
        /// <remarks>
        /// If the add-in does not require communication with the host, the method body
        /// should not be altered since the call is made for the sake of maintaining add-in
        /// flexibility.
        /// </remarks>
        public void Initialize (IHost host)
        {
            //Do nothing for now.
        }

        /// <summary>
        /// Connects to the camera and starts capturing.
        /// </summary>
        /// <param name="source">The media source that is to be loaded. Must not be empty.
        /// </param>
        /// <param name="leftOffset">A non-zero value selects the negative film settings.
        /// </param>
        /// <param name="sprocketTopDistance">Selects the film type: 1 for Regular 8, 2 for
        /// 16mm, 3 for Super 16, 4 for 9.5mm; any other value selects Super 8.</param>
        /// <param name="sprocketHorizontalCenter">The initial horizontal center offset.
        /// </param>
        /// <param name="sprocketVerticalTop">The shutter speed as the denominator of a
        /// second; zero keeps the current shutter speed.</param>
        /// <param name="width">Selects the display mode: -1 diagnostic, -2 sprocket view,
        /// -3 calibration, -4 analysis, -5 zoom; any other value selects capture.</param>
        /// <param name="height">Not used.</param>
        /// <param name="threshold">Not used.</param>
        /// <param name="stabilization">Not used.</param>
        /// <param name="autoExposure">Not used.</param>
        public void Open (string source, Int32 leftOffset, Int32 sprocketTopDistance,
            Int32 sprocketHorizontalCenter, Int32 sprocketVerticalTop, Int32 width,
            Int32 height, Color threshold, Boolean stabilization, Boolean autoExposure)
        {
            // The source string is only checked here; nothing else in Open reads it.
            if (string.IsNullOrWhiteSpace (source))
            {
                throw new ArgumentException ("Invalid argument", "source");
            }

            // Negative stock also makes GenerateFrame skip the lookup-table pass on every frame.
            _isNegative = leftOffset != 0;

            // Zero keeps the previous denominator, initially 2481. The shutter property takes
            // milliseconds, so 2481 gives 1000 / 2481 ≈ 0.403 ms.
            _shutterSpeed = sprocketVerticalTop==0 ? _shutterSpeed : sprocketVerticalTop;
            var shutterInMs = (1f/_shutterSpeed)*1000f;
            _sprocketHorizontalCenterOffset = sprocketHorizontalCenter;
            _camera = new ManagedCamera ();
            if (null == _camera)
            {
                _camera.Dispose ();
                _camera = null;
                throw new InvalidOperationException ("Managed Camera instance could not be created");
            }
            // Stopping and resetting the timer keeps its elapsed time at zero until ReadFrame
            // accepts its first frame, so ThrowOnTimeout cannot fire while the first frame is
            // being sought.
            _timer.Stop ();
            _timer.Reset ();
            switch (sprocketTopDistance)
            {
                case 1:
                    _filmType = FilmType.Regular8;
                    break;
                case 2:
                    _filmType = FilmType.Sixteen;
                    break;
                case 3:
                    _filmType = FilmType.Super;
                    break;
                case 4:
                    _filmType = FilmType.Nine;
                    break;
                default:
                    _filmType = FilmType.Super8;
                    break;
            }

            // Exactly one camera must be attached, because index 0 is connected with no further
            // selection; with zero or several cameras, the new instance is disposed before
            // throwing.
            var numCameras = _manager.GetNumOfCameras ();
            if (1 != numCameras)
            {
                _camera.Dispose ();
                _camera = null;
                throw new InvalidOperationException ("No camera, or too many cameras connected");
            }

            var cameraId = _manager.GetCameraFromIndex (0);
            _camera.Connect (cameraId);
            // Power is switched on only after Connect, because AdjustCameraPower refuses a camera
            // that is not connected; PowerCamera gives up after two seconds without reporting
            // failure.
            PowerCamera (true);

            // Trigger mode is set before the Format7 setup so that exposures are driven by
            // FireSoftwareTrigger; PollForTriggerReady then waits until the trigger register shows
            // the camera can take one.
            var settings = _camera.GetTriggerMode ();
            settings.onOff = true;
            settings.mode = 0;
            settings.parameter = 0;
            settings.source = 7; //Magic numbers!  Software trigger!
            _camera.SetTriggerMode (settings);
            PollForTriggerReady ();

            // Mode0 at offset 0,0 with MaxWidth × MaxHeight covers the whole 1296 × 964 image as
            // 8-bit raw data; GetOneFrame later converts it to BGR, the byte order every pixel
            // read in this class assumes.
            var videoMode = new Format7ImageSettings ()
            {
                mode = Mode.Mode0, //Zero is full resolution.
                offsetX = 0,
                offsetY = 0,
                width = MaxWidth,
                height = MaxHeight,
                pixelFormat = PixelFormat.PixelFormatRaw8
            };

            // These flags and _displayMode both come from the width argument: the flags steer
            // ReadFrame's acceptance and timeout rules, while _displayMode steers cropping and
            // overlays in GenerateFrame.
            _showCalibrationArrow = (width == -3);
            _analysisMode = (width == -4);
            _zoomMode = (width == -5);
            switch (width)
            {
                case -1:
                    _displayMode = DisplayMode.Diagnostic;
                    break;
                case -2:
                    _displayMode = DisplayMode.SprocketView;
                    break;
                case -3:
                    _displayMode = DisplayMode.Calibration;
                    break;
                case -4:
                    _displayMode = DisplayMode.Analysis;
                    break;
                case -5:
                    _displayMode = DisplayMode.Zoom;
                    break;
                default:
                    _displayMode = DisplayMode.Capture;
                    break;
            }
            var valid = false;
            // The packet size passed to SetFormat7Configuration is the one the camera recommends
            // for these settings.
            var setting = _camera.ValidateFormat7Settings (videoMode, ref valid);
            var bpp = setting.recommendedBytesPerPacket;
            // This is a static setting, so it applies to every ManagedImage conversion in the
            // process, including RawImage.Convert in GetOneFrame.
            ManagedImage.defaultColorProcessingAlgorithm = ColorProcessingAlgorithm.IPP;
            _camera.SetFormat7Configuration (videoMode, bpp);
            //Set the gamma, exposure, shutter properties, etc.

            CameraProperty gammaProp;
            CameraProperty async;
            CameraProperty gain;
            CameraProperty wb;
            CameraProperty bri;
            CameraProperty autoExposureProp;
            CameraProperty fre;

            // Positive and negative settings differ only in gain (0 versus 2.006) and the
            // white-balance pair (720/720 versus 419/1023); gamma, shutter, brightness, auto
            // exposure and frame rate are the same in both branches.
            if (!_isNegative)
            {
                gammaProp = new CameraProperty (PropertyType.Gamma)
                {
                    absControl = true,
                    onOff = true,
                    absValue = (float) _cameraGamma
                };
                async = new CameraProperty (PropertyType.Shutter)
                {
                    absControl = true,
                    absValue = shutterInMs,
                    autoManualMode = false,
                    onOff = true
                };
                gain = new CameraProperty (PropertyType.Gain)
                {
                    absControl = true,
                    autoManualMode = false,
                    onOff = true,
                    absValue = 0
                };
                wb = new CameraProperty (PropertyType.WhiteBalance)
                {
                    absControl = false,
                    autoManualMode = false,
                    onOff = true,
                    valueA = 720,
                    valueB = 720
                };
                bri = new CameraProperty (PropertyType.Brightness)
                {
                    absControl = true,
                    absValue = 0,
                    autoManualMode = false
                };
                autoExposureProp = new CameraProperty (PropertyType.AutoExposure)
                {
                    autoManualMode = false
                };
                fre = new CameraProperty (PropertyType.FrameRate)
                {
                    autoManualMode = false,
                    onOff = false
                };
            }
            else
            {
                gammaProp = new CameraProperty (PropertyType.Gamma)
                {
                    absControl = true,
                    onOff = true,
                    absValue = (float) _cameraGamma
                };
                async = new CameraProperty (PropertyType.Shutter)
                {
                    absControl = true,
                    absValue = shutterInMs,
                    autoManualMode = false,
                    onOff = true
                };
                gain = new CameraProperty (PropertyType.Gain)
                {
                    absControl = true,
                    autoManualMode = false,
                    onOff = true,
                    absValue = 2.006f
                };
                wb = new CameraProperty (PropertyType.WhiteBalance)
                {
                    absControl = false,
                    autoManualMode = false,
                    onOff = true,
                    valueA = 419,
                    valueB = 1023
                };
                bri = new CameraProperty (PropertyType.Brightness)
                {
                    absControl = true,
                    absValue = 0,
                    autoManualMode = false
                };
                autoExposureProp = new CameraProperty (PropertyType.AutoExposure)
                {
                    autoManualMode = false
                };
                fre = new CameraProperty (PropertyType.FrameRate)
                {
                    autoManualMode = false,
                    onOff = false
                };
            }

            // Properties are applied one by one after the video mode is set, and capture starts
            // only after all of them and the register write below.
            _camera.SetProperty (gammaProp);
            _camera.SetProperty (async);
            _camera.SetProperty (gain);
            _camera.SetProperty (wb);
            _camera.SetProperty (bri);
            _camera.SetProperty (autoExposureProp);
            _camera.SetProperty (fre);
            //Magic Numbers.
            _camera.WriteRegister (0X00000614, 0x80000000);
            // Capture starts here, but no image arrives until ReadFrame fires the first software
            // trigger through GetRawFrame.
            _camera.StartCapture ();
        }

        /// <summary>
        /// Pauses or resumes the frame capture.
        /// </summary>
        /// <param name="pause">If true, pauses the ability to get frames; otherwise, will
        /// resume the ability to get frames.</param>
        public void PauseCapture (Boolean pause)
        {
            // Interlocked writes the flag as 1 or 0 so that the thread looping in ReadFrame, which
            // compares it with 1, sees the change; pausing stops triggering but keeps the camera
            // connected.
            Interlocked.Exchange (ref _paused, pause ? 1 : 0);
        }

        /// <summary>
        /// Adjusts the vertical offset from the sprocket instrument frame to the top of the
        /// sprocket.
        /// </summary>
        /// <param name="adjustment">The amount to adjust the offset. This can be a negative
        /// value.</param>
        public void AdjustSprocketTopDistance (Int32 adjustment)
        {
            // Values beyond ±SliderMax (30) are ignored silently. An accepted value takes effect
            // on the next ReadFrame call, because GetFilmParameters reads _frameAdjust once per
            // call.
            if ((adjustment < -SliderMax) || (adjustment > SliderMax))
            {
                return;
            }

            Interlocked.Exchange (ref _frameAdjust, adjustment);
        }

        /// <summary>
        /// Adjusts the horizontal offset from the sprocket instrument frame to the center of
        /// the sprocket.
        /// </summary>
        /// <param name="adjustment">The amount to adjust the offset. This can be a negative
        /// value.</param>
        public void AdjustSprocketHorizontalCenter (Int32 adjustment)
        {
            if ((adjustment < -6) || (adjustment > 6))
            {
                return;
            }

            // Only values from -6 to 6 are stored; anything else leaves the previous offset in
            // place.
            Interlocked.Exchange (ref _sprocketHorizontalCenterOffset, adjustment);
        }

        /// <summary>
        /// Stores the four gamma settings and rebuilds the table at once. The cast to byte keeps
        /// the low eight bits, so a shadowRangeEnd of 300 becomes 44. cameraGamma reaches the
        /// camera only on the next Open.
        /// </summary>
        public void SetGammaInformation (double cameraGamma, double shadowGamma, double finalGamma,
            int shadowRangeEnd)
        {
            _cameraGamma = cameraGamma;
            _gammaStart = shadowGamma;
            _gammaFinal = finalGamma;
            _shadowRangeEnd = (byte) shadowRangeEnd;
            BuildLookUpTable ();
        }

        public void SetExposureLevel (double level)
        {
        }

        public void SetGainLevel (double gain)
        {
        }

        /// <summary>
        /// Reads a video frame from the camera.
        /// </summary>
        /// <returns>A <see cref="Bitmap"/> object representing the frame of video.</returns>
        public Bitmap ReadFrame (CancellationTokenSource tokenSource)
        {
            // Waits for any pending background capture and checks the camera and token before the
            // loop; a lost connection or a null tokenSource releases the camera and throws.
            ThrowOnInvalidConditions (tokenSource);
            // Calibration view never times out. Calibration, analysis and zoom views accept the
            // very next frame whatever ParseFrame finds, so they also show frames where no
            // sprocket was detected.
            var enforceTimeout = !_showCalibrationArrow;
            var takeAnyAt = _showCalibrationArrow || _analysisMode || _zoomMode;
            var anyAllowed = false;
            // Parameters are computed once per call, so slider changes made while this call loops
            // apply from the next call.
            var activeParameters = GetFilmParameters (_filmType);
            FrameDescriptor descriptor;
            while (true)
            {
                ThrowOnCancellation (tokenSource);
                // While paused, the loop sleeps in 10 ms steps and never triggers the camera;
                // stopping the timer freezes its elapsed time so the pause does not count toward
                // the idle limit.
                if (1 == _paused)
                {
                    Thread.Sleep (10); //Throttle the loop, but keep this thread alive.
                    if (_timer.IsRunning)
                    {
                        _timer.Stop (); //When first starting the reader, don't time.
                    }
                    continue;
                }
                // The image parsed below is the one triggered during the previous call, while the
                // next exposure is already being captured in the background.
                GetOneFrame ();
                if (enforceTimeout)
                {
                    // Ends the stream with EndOfStreamException once 60 seconds of timed running
                    // pass without an accepted frame.
                    ThrowOnTimeout ();
                }
                descriptor = ParseFrame (ColorImage, activeParameters);
                // anyAllowed turns true the first time an unusable frame is seen in this call. In
                // capture, sprocket and diagnostic views a usable frame is accepted only after
                // that, so a call that starts on a usable frame keeps reading until detection
                // fails once and then succeeds again.
                if (!anyAllowed && !descriptor.IsFrameUsable)
                {
                    anyAllowed = true;
                }
                var takeIt = takeAnyAt || (anyAllowed && descriptor.IsFrameUsable);
                if (takeIt)
                {
                    break;
                }
            } //while
            // Restarted after every accepted frame, also after a pause, so the idle limit measures
            // the gap between accepted frames.
            _timer.Restart ();
            // The returned Bitmap is new and owned by the caller; ColorImage is reused for the
            // next frame.
            return GenerateFrame (ColorImage, activeParameters, descriptor, _displayMode);
        }

        /// <summary>
        /// Closes the camera and cleans up any resources used.
        /// </summary>
        /// <remarks>
        /// This method must prepare the object for garbage collection. Typically this will
        /// involve disposing of any private fields that implement the IDisposable
        /// interface.
        /// </remarks>
        public void Close ()
        {
            // Clearing the cached column offsets makes the next scan rebuild them for whatever
            // gauge and stride are then in use.
            _scanOffsets = null;
            try
            {
                // The background capture must finish before the camera is disconnected, because it
                // is still using _camera and RawImage.
                if (FrameTask != null)
                    FrameTask.Wait ();
                if (_camera == null)
                    return;
                if (_camera.IsConnected ())
                    _camera.Disconnect ();
                _camera.Dispose ();
                _camera = null;
            }
                //Ignore any FlyCapture2 exceptions that might happen to arise if the camera was disconnected
            catch (FC2Exception)
            {
            }
            finally
            {
                // If Disconnect threw, _camera is still set here, so it is disposed anyway and
                // Close leaves _camera null on every path.
                if (null != _camera)
                {
                    _camera.Dispose ();
                    _camera = null;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Walks the single column at SprocketHorizontalCenter from top to bottom, looking for a
        /// run of rows within Tolerance of that column's brightest value that spans
        /// SprocketVerticalTop; that run is taken as the sprocket hole. FillOutTotalWidth and
        /// FindRealSprocketTop then refine the line it returns, and null means no run qualified.
        /// </summary>
        private unsafe Line FindSprocketLine (ManagedImage image, FilmParameters parameters)
        {
            // Look for the sprocket in the top of the image.
            var line = (Line) null;
            var x = parameters.SprocketHorizontalCenter;
            var lineCount = 15;

            //Sets a line down the middle of the image to determine sprocket location
            var bytes = (int) image.bitsPerPixel/8;
            // Byte offset of column x within a row; at 3 bytes per pixel, column 1190 starts at
            // byte 3570.
            var fixedOffset = x*bytes;

            // Offsets are built once from the x and stride seen on the first call and reused by
            // every later call until Close clears them, so later calls scan that same column.
            if (_scanOffsets == null)
            {
                _scanOffsets = new List<int> ();

                for (var row = 0; row < (long) image.rows; ++row)
                {
                    _scanOffsets.Add (fixedOffset);
                    fixedOffset += (int) image.stride;
                }
            }

            // The brightest point in the column sets the reference. Brightness is
            // Color.GetBrightness scaled to 0–100 and rounded, so a BGR pixel of (200, 220, 240)
            // gives (240 + 200) / 2 / 255 ≈ 0.863, which is 86.
            var max = _scanOffsets.AsParallel().Max (o =>
            {
                //Get the brightness for the point in question.
                var color = Color.FromArgb (image.data[o + 2], image.data[o + 1], image.data[o]);
                var brightness = (int) (color.GetBrightness () * 100 + .5);
                return brightness;
            });

            // Rewinds to the first row of the column for the top-to-bottom walk.
            fixedOffset = x*bytes;

            var lowestFoundY = -1;

            for (var y = 0; y < (long) image.rows; ++y)
            {
                var rawBrightness =
                    Color.FromArgb (image.data[fixedOffset + 2], image.data[fixedOffset + 1],
                        image.data[fixedOffset]).GetBrightness ();
                var brightness = (int) (rawBrightness*100 + .5);

                fixedOffset += (int) image.stride;
                // Rows within Tolerance (8) of the maximum count as hole: with a maximum of 92,
                // any row at 84 or above extends the line, and lowestFoundY records the deepest
                // such row.
                if (brightness >= max - Tolerance)
                {
                    lowestFoundY = y;
                    if (line == null)
                    {
                        line = new Line {Brightness = max, Point1 = new Point (x, y), Point2 = new Point (x, y)};
                    }
                    // Line changes: horizontal alignment, no more gap
                    else
                        line.Point2 = new Point (x, y);
                    continue;
                }

                // Horizontal line fix - stop capturing end point once a change in Brightness is seen:
                //If a line was found...
                if (line != null)
                {
                    //Last line check... do an additional 15 checks and call it good.
                    if (lineCount > 0)
                    {
                        // The first 15 darker rows after a run still stretch Point2 down to them;
                        // lineCount is never reset, so these extra rows are granted only once per
                        // call, even if the line is later dropped.
                        line.Point2 = new Point (x, y);
                        lineCount--;
                        continue;
                    }
                    //If the sprocket hole's top isn't in the bounds above, drop the line.
                    if (parameters.SprocketVerticalTop < line.Point1.Y ||
                        parameters.SprocketVerticalTop > lowestFoundY)
                    {
                        //Clean it out and keep looking
                        line = null;
                        // A run starting below SprocketVerticalTop or ending above it is discarded
                        // and the walk keeps looking further down; with an expected top of 476, a
                        // run from 300 to 450 is dropped and one from 320 to 510 is kept.
                        continue;
                    }
                    //In the case that the top is found, we've hit the real bottom.
                    line.Point2 = new Point (x, lowestFoundY);
                    // Point2 is pulled back from the padding rows to the deepest bright row, and
                    // the scan stops at the first run that passes.
                    break;
                }
            } //for..loop
            // A line still open when the last row is reached is returned as it stands, without the
            // SprocketVerticalTop check.
            return line;
        }

        /// <summary>
        /// Measures the hole's horizontal extent on rows sampled every 20 pixels, starting 10 rows
        /// below its top. For each row it walks left and right from the scanned column while pixels
        /// stay within Tolerance of line.Brightness, then keeps the widest span as TotalWidth and a
        /// left edge as AverageLeftExtent.
        /// </summary>
        private static unsafe void FillOutTotalWidth (ManagedImage image, Line line)
        {
            //To find the long axis of the frame, we just start at the top of the hole and
            //walk over until we hit the other edge.  May not work in the case that you
            //landed on a particularly bad scratch.

            if (null == image || 0 == (long) image.data)
            {
                throw new ArgumentNullException ("image");
            }
            if (null == line)
            {
                throw new ArgumentNullException ("line");
            }
            // Rows are scanned in parallel and finish in any order, so results go into a
            // ConcurrentBag and are ranked afterwards.
            var bytes = image.bitsPerPixel/8;
            // Search every 20th row ... then use widest found:

            var widths = new ConcurrentBag<Tuple<int, int>> ();

            var queue = new List<int> ();
            
            // A line from row 300 to row 480 samples rows 310, 330, … 470, which is nine rows; a
            // line spanning fewer than 10 rows samples none.
            for (var y = line.Point1.Y + 10; y <= line.Point2.Y; y += 20)
            {
                queue.Add (y);
            }

            Parallel.ForEach (queue, y =>
            {
                var testPoint = new Point (line.Point1.X, y);
                var incrementalLeftX = 0;

                var offset = testPoint.Y*image.stride + testPoint.X*bytes;
                var leftColor =
                    Color.FromArgb (image.data[offset + 2], image.data[offset + 1],
                        image.data[offset]);
                var leftBrightness = (int) (leftColor.GetBrightness ()*100 + .5);

                // Each step left adds one to incrementalLeftX, including the step onto the first
                // darker pixel, and the walk stops at column 0.
                while (leftBrightness >= (line.Brightness - Tolerance))
                {
                    ++incrementalLeftX;
                    if ((testPoint.X - incrementalLeftX) < 0)
                    {
                        break;
                    }
                    offset -= bytes;
                    var rightColor =
                        Color.FromArgb (image.data[offset + 2], image.data[offset + 1],
                            image.data[offset]);
                    leftBrightness = (int) (rightColor.GetBrightness ()*100 + .5);
                }
                // leftX is the first column left of the hole that failed the brightness test, or
                // -1 when the walk ran off the left edge.
                var leftX = testPoint.X - incrementalLeftX;

                offset = testPoint.Y*image.stride + testPoint.X*bytes;
                var rightColor2 =
                    Color.FromArgb (image.data[offset + 2], image.data[offset + 1],
                        image.data[offset]);
                leftBrightness = (int) (rightColor2.GetBrightness ()*100 + .5);
                var incrementalRightX = 0;

                // The right walk mirrors the left one but stops before column MaxWidth - 1,
                // whatever the image width.
                while (leftBrightness >= (line.Brightness - Tolerance))
                {
                    ++incrementalRightX;
                    if ((testPoint.X + incrementalRightX) >= (MaxWidth - 1))
                    {
                        break;
                    }
                    offset += bytes;
                    var rightColor =
                        Color.FromArgb (image.data[offset + 2], image.data[offset + 1],
                            image.data[offset]);
                    leftBrightness = (int) (rightColor.GetBrightness ()*100 + .5);
                }

                // The stored width is the sum of both step counts: for a hole bright from column
                // 1100 through 1250 scanned at 1190, the left walk takes 91 steps and the right
                // 61, giving 152.
                widths.Add (new Tuple<int, int> (leftX, incrementalLeftX + incrementalRightX));
            });

            // When no row was sampled, TotalWidth ends as -1 and AverageLeftExtent keeps whatever
            // value it had.
            var candidate = new Tuple<int, int> (-1, -1);
            foreach (var width in widths)
            {
                if (width.Item2 > candidate.Item2)
                {
                    candidate = width;
                }
            }

            // Left edges are sorted ascending, so the value finally stored in AverageLeftExtent is
            // the second leftmost edge when two or more were found, otherwise the only one.
            var sorted = widths.OrderBy (t => t.Item1).Select (t => t.Item1).ToArray ();

            line.TotalWidth = candidate.Item2;
            if (sorted.Length < 1)
            {
                return;
            }
            if (sorted.Length >= 2)
            {
                line.AverageLeftExtent = sorted[1];
            }
            else
            {
                line.AverageLeftExtent = sorted[0];
            }
        }

        /// <summary>
        /// By building the LUT table, we create a way to have a dynamic, non-linear gamma
        /// curve applied to each frame with a simple table lookup, saving time spent in a
        /// conversion process in the display of the frame.
        /// </summary>
        private void BuildLookUpTable ()
        {
            // The shadow gamma moves linearly from _gammaStart toward _gammaFinal by
            // gammaIncrement per level; with the defaults the step is (1.55 - 1.8) / 85 ≈
            // -0.00294.
            var progressive = _gammaStart;
            var gammaIncrement = (_gammaFinal - _gammaStart)/_shadowRangeEnd;

            for (var index = 0; index < _lutSize; index++)
            {
                //Get either the shadow gamma, or the final gamma
                var gamma = (index > _shadowRangeEnd) ? _gammaFinal : progressive;

                //Set the LUT value based on rounding the gamma value
                _lut[index] = (byte) Math.Min (255.0, (int) (255.0*Math.Pow (index/255.0, 1.0/gamma) + 0.5));
                progressive += gammaIncrement;
            } //for
        }

        /// <summary>
        /// Gets the source rectangle to be copied into the target image.
        /// </summary>
        /// <param name="descriptor">The descriptor for the image.</param>
        /// <param name="mode">The display mode to use to get the source rectangle.
        /// </param>
        /// <returns>The new source rectangle.</returns>
        private Rectangle GetSourceRectangle (FrameDescriptor descriptor, DisplayMode mode)
        {
            // Only capture (the default) and sprocket view depend on where the sprocket was found;
            // the other modes build their rectangle from constants and the gauge size alone.
            switch (mode)
            {
                // A film-sized crop against the right edge, centred vertically; for Super 8 it is
                // (330, 132, 966, 700).
                case DisplayMode.Calibration:
                    return new Rectangle (MaxWidth - _parameters[_filmType].Width, (MaxHeight - _parameters[_filmType].Height)/2,
                        _parameters[_filmType].Width, _parameters[_filmType].Height);
                case DisplayMode.Analysis:
                    return new Rectangle (0, 0, MaxWidth, MaxHeight);
                // The 9.5 mm view shifts the detected film frame down 80 rows. Other gauges place
                // the crop so its right edge lies 40 columns right of the detected sprocket
                // corner, keeping the hole's left edge in view.
                case DisplayMode.SprocketView:
                    if (_filmType == FilmType.Nine)
                        return new Rectangle(
                            descriptor.FilmFrame.Left,
                            descriptor.FilmFrame.Top + 80,
                            descriptor.FilmFrame.Width,
                            descriptor.FilmFrame.Height);
                    else
                        return new Rectangle(
                            descriptor.SprocketCorner.X + 40 - descriptor.FilmFrame.Width,
                            descriptor.FilmFrame.Top,
                            descriptor.FilmFrame.Width,
                            descriptor.FilmFrame.Height);

                case DisplayMode.Diagnostic:
                    return new Rectangle (0, 0, MaxWidth, MaxHeight);
                // A quarter of the gauge's film size; for Super 8 the size is 241 × 175 at ((1296
                // - 120) / 4, (964 - 87) / 4) = (294, 219).
                case DisplayMode.Zoom:
                    var size = new Size(_parameters[_filmType].Width / 4, _parameters[_filmType].Height / 4);
                    var point = new Point((MaxWidth - size.Width / 2)/4, (MaxHeight - size.Height / 2)/4);
                    return new Rectangle(point.X, point.Y, size.Width, size.Height);
                default:
                    return descriptor.FilmFrame;
            }
        }

        /// <summary>
        /// Generates the target image from the given data.
        /// </summary>
        /// <param name="image">The manage image to use.</param>
        /// <param name="parameters">The film parameters to use when clipping the image.
        /// </param>
        /// <param name="descriptor">The frame descriptor to use in generating the image.
        /// </param>
        /// <param name="mode">The display mode to use to generate the image.</param>
        /// <returns>The new bitmap object.</returns>
        private unsafe Bitmap GenerateFrame (ManagedImage image, FilmParameters parameters, FrameDescriptor descriptor,
            DisplayMode mode)
        {
            // The crop is chosen before any drawing but cut from the bitmap after the overlays are
            // drawn, so overlays inside the rectangle appear in the output.
            var sourceRectangle = GetSourceRectangle (descriptor, mode);

            //Lock bits
            if (!_isNegative)
            {
                // For positive stock only, every byte of the full image goes through _lut in
                // place. The image must be MaxWidth × MaxHeight at 24 bits, since _offsets covers
                // exactly that many pixels.
                var bmpData = image.bitmap.LockBits (new Rectangle (0, 0, (int) image.cols, (int) image.rows),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                var ptr = (byte*) bmpData.Scan0.ToPointer ();

                var test = new Stopwatch ();
                test.Start ();
                // Each pixel is handled by exactly one iteration, so the parallel writes never
                // overlap.
                Parallel.ForEach (_offsets, o =>
                {
                    var c = ptr[o];
                    var k = ptr[o + 1];
                    var b = ptr[o + 2];
                    ptr[o] = _lut[c];
                    ptr[o + 1] = _lut[k];
                    ptr[o + 2] = _lut[b];
                });
                test.Stop ();
                image.bitmap.UnlockBits (bmpData);
            }


            var unsafeMemory = new UnsafeNativeMethodsFacade ();
            Bitmap resampled = null;
            try
            {
                // Overlays are drawn onto the shared full image before cropping. Each dot is a 20
                // × 20 circle offset by SliderMax / 3 = 10, so it is centred on its point.
                if (mode == DisplayMode.Analysis ||
                    mode == DisplayMode.Diagnostic)
                {
                    using (Graphics gfx = Graphics.FromImage (image.bitmap))
                    {
                        if (mode == DisplayMode.Analysis)
                        {
                            // The cyan dot marks the expected sprocket position from the adjusted
                            // parameters; the white frame and red dot for the detected position
                            // are drawn only when the frame is usable.
                            gfx.FillEllipse (
                                Brushes.DarkCyan,
                                new Rectangle (
                                    parameters.SprocketHorizontalCenter - SliderMax / 3,
                                    parameters.SprocketVerticalTop - SliderMax / 3,
                                    20, 20));
                            if (descriptor.IsFrameUsable)
                            {
                                using (var pen = new Pen (Brushes.White))
                                {
                                    pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                                    pen.Width = 5;
                                    gfx.DrawRectangle (pen, descriptor.FilmFrame);
                                }

                                gfx.FillEllipse (
                                    Brushes.Red,
                                    new Rectangle (
                                        descriptor.SprocketCorner.X - SliderMax / 3,
                                        descriptor.SprocketCorner.Y - SliderMax / 3,
                                        20, 20));
                            }
                        }
                        // Diagnostic view draws the detected frame and corner without checking
                        // IsFrameUsable.
                        if (mode == DisplayMode.Diagnostic)
                        {
                            using (var pen = new Pen (Brushes.White))
                            {
                                pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                                pen.Width = 5;
                                gfx.DrawRectangle (pen, descriptor.FilmFrame);
                            }

                            gfx.FillEllipse (
                                Brushes.Red,
                                new Rectangle (
                                    descriptor.SprocketCorner.X - SliderMax / 3,
                                    descriptor.SprocketCorner.Y - SliderMax / 3,
                                    20, 20));
                        }
                    }
                }
                // Clone copies the chosen region into its own bitmap; the rectangle must lie
                // inside the image, or Clone throws.
                var target = image.bitmap.Clone (sourceRectangle, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                resampled = new Bitmap (sourceRectangle.Width, sourceRectangle.Height,
                    System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                // Both bitmaps share width and 24-bit format, so their strides match and one block
                // copy of Stride × Height bytes moves the whole crop.
                var ts = target.LockBits (new Rectangle (0, 0, target.Width, target.Height),
                    System.Drawing.Imaging.ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                var rs = resampled.LockBits (new Rectangle (0, 0, target.Width, target.Height),
                    System.Drawing.Imaging.ImageLockMode.WriteOnly,
                    System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                //Use the unsafe native API
                unsafeMemory.MemoryCopy (rs.Scan0, ts.Scan0, rs.Stride*target.Height);

                resampled.UnlockBits (rs);
                target.UnlockBits (ts);
                // The clone is only a staging copy and is released as soon as its pixels are
                // copied.
                target.Dispose ();
                // The Tag carries a short gauge code to the host alongside the image.
                switch (_filmType)
                {
                    case FilmType.Regular8:
                        resampled.Tag = "R8,";
                        break;
                    case FilmType.Sixteen:
                        resampled.Tag = "16,";
                        break;
                    case FilmType.Super:
                        resampled.Tag = "S16,";
                        break;
                    case FilmType.Nine:
                        resampled.Tag = "9M,";
                        break;
                    default:
                        resampled.Tag = "S8,";
                        break;
                }
                // Ownership of the bitmap passes to the caller here.
                var result = resampled;
                resampled = null;
                return result;
            }
            finally
            {
                //Only dispose the resampled image when it was not handed to the caller.
                if (null != resampled)
                {
                    resampled.Dispose ();
                }
            }
        }

        /// <summary>
        /// Refines the hole's top by probing columns at 10-pixel steps within ±SliderMax of
        /// start.X, skipping start.X itself. Each probe walks up from start.Y for at most 20 rows
        /// while pixels stay within Tolerance of brightest, and reports the highest bright row.
        /// </summary>
        private static unsafe int FindRealSprocketTop (ManagedImage image, Point start, int brightest)
        {
            var cases = new List<int>();
            // With start.X at 1190 the probed columns are 1160, 1170, 1180, 1200, 1210 and 1220,
            // always six of them.
            for (var x = start.X-SliderMax; x <= start.X+SliderMax; x += 10)
            {
                if (x == start.X)
                    continue;
                cases.Add(x);
            }

            var tops = new ConcurrentBag<int> ();

            Parallel.ForEach (cases, x =>
            {
                var top = new Point (x, start.Y);
                long offset = image.stride*top.Y + (image.bitsPerPixel/8)*top.X;
                // Scan upwards for top of sprocket:
                while (top.Y > start.Y - 20)
                {
                    var color =
                        Color.FromArgb (image.data[offset + 2], image.data[offset + 1],
                            image.data[offset]);
                    var shade = (int) (color.GetBrightness ()*100 + .5);
                    if (shade < brightest - Tolerance)
                        break;
                    --top.Y;
                    offset -= image.stride;
                }
                // top.Y + 1 is the last row that passed: a column already dark at start.Y reports
                // start.Y + 1, and one bright for all 20 rows reports start.Y - 19.
                tops.Add (top.Y + 1);
            });
            var sorted = tops.OrderBy (v => v).ToArray ();

            // Sorted ascending, index 1 is the second-highest top, so a single column reaching
            // higher than the rest is ignored; with six probes, index 1 always exists.
            return sorted [1];
        }

        /// <summary>
        /// Turns one image into a FrameDescriptor. It finds the sprocket line, checks its length
        /// and width against the gauge's expected hole size, refines the top, and places the film
        /// frame relative to the hole corner. Any failed check returns the new descriptor with no
        /// corner or frame set.
        /// </summary>
        private FrameDescriptor ParseFrame (ManagedImage image, FilmParameters parameters)
        {
            var result = new FrameDescriptor ();

            //This is the first critical step
            var line = FindSprocketLine (image, parameters);
            if (null == line)
                return result;

            var panel = new Point (parameters.SprocketHorizontalCenter,
                parameters.SprocketVerticalTop);

            //This little lookup is super necessary because without it, the app would seem entirely broken.
            int testWidth;
            int testLength;
            // Expected hole size in pixels per gauge, with testLength for the vertical run and
            // testWidth for the horizontal span; a Super 8 hole must be 155–215 rows long and at
            // most 175 wide.
            switch (_filmType)
            {
                case FilmType.Regular8:
                    testWidth = 300;
                    testLength = 200;
                    break;
                case FilmType.Sixteen:
                    testWidth = 155;
                    testLength = 100;
                    break;
                case FilmType.Super:
                    testWidth = 155;
                    testLength = 100;
                    break;
                case FilmType.Nine:
                    testWidth = 220;
                    testLength = 94;
                    break;
                default:
                    testWidth = 145;
                    testLength = 175;
                    break;
            }
            // TotalWidth and AverageLeftExtent are set only by this call, and both the size checks
            // and the corner placement below rely on them.
            FillOutTotalWidth (image, line);

            //if has not started scanning to the end
            if (line.Point2.Y < 963)// Fixes falsely reporting end of stream in edge cases. Allows 4 max scaning loss.
            {
                // A line ending above the last rows gets the full test: length from testLength -
                // 20 to testLength + 40, and width at most testWidth + 30. A 9.5 mm line must also
                // be at least testWidth - 30 wide, so 190 to 250 columns.
                switch (_filmType)
                {
                    case FilmType.Nine:
                        if (line.Length > testLength + 40 || line.Length < testLength - 20 ||
                            line.TotalWidth < testWidth - SliderMax || line.TotalWidth > testWidth + SliderMax)
                        {
                            return result;
                        }
                        break;
                    default:
                        if (line.Length > testLength + 40 || line.Length < testLength - 20 ||
                            line.TotalWidth > testWidth + SliderMax)
                        {
                            return result;
                        }
                        break;
                }
            }
            //normal check up
            else if (line.Length > testLength + 40 || line.Length < 60 || line.TotalWidth > testWidth+SliderMax)
            {
                // This branch handles a line reaching row 963 or below, which the image bottom may
                // cut short; its length need only be 60 or more, with the same upper bounds on
                // length and width.
                return result;
            }

            // The refinement starts 10 rows below the line's top, in the expected sprocket column
            // rather than at the measured left edge.
            var searchStart = new Point (parameters.SprocketHorizontalCenter, line.Point1.Y + 10);

            var leftmost = line.AverageLeftExtent;
            var top = FindRealSprocketTop (image, searchStart, line.Brightness);
            // panel is built from the parameters, so this rejects only a gauge whose expected
            // sprocket point is (0, 0).
            if (Point.Empty == panel)
            {
                return result;
            }
            // A refined top lower in the image than the expected SprocketVerticalTop rejects the
            // frame.
            if (parameters.SprocketVerticalTop < top)
            {
                return result;
            }
            result.SprocketCorner = new Point (leftmost, top);
            result.VideoFrame = new Rectangle (0, 0, MaxWidth, MaxHeight);
            // The film frame sits left of the hole: for Super 8 with no slider adjustment and a
            // corner at (1100, 400), left = 1100 - 12 - 966 = 122 and top = 400 - 266 = 134.
            var filmLeft = result.SprocketCorner.X - parameters.LeftOffset - parameters.Width;
            var filmTop = result.SprocketCorner.Y - parameters.SprocketTopDistance;
            result.FilmFrame = new Rectangle (filmLeft, filmTop, parameters.Width, parameters.Height);
            return result;
        }

        /// <summary>
        /// Returns a copy of the gauge's parameters with SprocketTopDistance and
        /// SprocketVerticalTop shifted by the slider value, so the base table is never changed.
        /// </summary>
        private FilmParameters GetFilmParameters (FilmType type)
        {
            //Get the local copy of the volatile adjustment.
            var frameAdjust = _frameAdjust;
            //Calculate the basic step used to crop extracted image
            var frameStep = frameAdjust*SteadyScopeStep;
            // Rounding adds 0.5 and then truncates toward zero. For Super 8 (0.9), a slider of 10
            // gives 50 × 0.9 + 0.5 → 45, and a slider of -10 gives -45 + 0.5 = -44.5 → -44.
            frameStep = (int) (frameStep*_parameters[_filmType].FrameAdjustment + 0.5);
            //Offset the top distance, so that frame starts above sprocket hole by offset.
            var frameTop = _parameters[_filmType].SprocketVerticalTop -
                           (_parameters[_filmType].SprocketTopDistance + frameStep);

            // Bottom barrier check down
            var difference = 960 - (frameTop + _parameters[_filmType].Height);
            // If the frame would extend past row 960, the expected sprocket top is raised by the
            // overshoot.
            var sprocketVerticalTop = (difference < 0)
                ? _parameters[_filmType].SprocketVerticalTop + difference
                : _parameters[_filmType].SprocketVerticalTop;

            // Top barrier check up
            var offset = frameTop - TopBarrier;
            // If the frame would start above TopBarrier (210), the expected top is moved down by
            // the shortfall, replacing any bottom correction. For Super 8 at slider 0, frameTop =
            // 472 - 266 = 206, which is 4 rows short, so SprocketVerticalTop becomes 476.
            sprocketVerticalTop = (offset < 0)
                ? _parameters[_filmType].SprocketVerticalTop - offset
                : sprocketVerticalTop;

            // A larger slider value moves the film frame further above the hole, since ParseFrame
            // subtracts this distance from the hole's top.
            var sprocketTopDistance = _parameters[_filmType].SprocketTopDistance + frameStep;
            var result = new FilmParameters (_parameters[type])
            {
                SprocketVerticalTop = sprocketVerticalTop, SprocketTopDistance = sprocketTopDistance
            };
            return result;
        }

        /// <summary>
        /// Ends the stream once the timer has run for EndOfStreamAfterIdleSeconds (60 s) without an
        /// accepted frame: it waits for the background capture, releases the camera and throws
        /// EndOfStreamException.
        /// </summary>
        private void ThrowOnTimeout ()
        {
            if (_timer.Elapsed < TimeSpan.FromSeconds (EndOfStreamAfterIdleSeconds))
                return;

            if (FrameTask != null)
                FrameTask.Wait ();

            _camera.Disconnect ();
            _camera.Dispose ();
            _camera = null;
            throw new EndOfStreamException ();
        }

        /// <summary>
        /// Reads the raw image from the camera and stores it in the argument provided.
        /// </summary>
        /// <param name="raw">The managed image that can be populated with data read from
        /// the camera attached to this reader.</param>
        private void GetRawFrame (ManagedImage raw)
        {
            // Retry until the camera accepts the trigger and delivers a frame:
            var captured = false;
            // This runs inside FrameTask, so the exception it throws for a lost camera is carried
            // by that task; any other FC2Exception just triggers another attempt, with no limit on
            // retries.
            while (!captured)
            {
                try
                {
                    // The order matters: wait until the camera can take a trigger, fire it, then
                    // block in RetrieveBuffer for the resulting image.
                    PollForTriggerReady ();
                    //For trigger mode:
                    FireSoftwareTrigger ();
                    //Now take the image like it would be otherwise.
                    _camera.RetrieveBuffer (raw);
                    captured = true;
                }
                catch (FC2Exception e)
                {
                    if (e.Type == ErrorType.DisconnectedCamera || e.Type == ErrorType.ImageConsistencyError)
                        //ImageConsistencyError when the camera is unplugged.
                    {
                        throw new InvalidOperationException ("Camera was disconnected.");
                    }
                    captured = false; //Try again.
                }
            }
        }

        /// <summary>
        /// Convert reads RawImage only after the capture into it has finished, and the next capture
        /// starts only after Convert has copied the pixels into ColorImage, so the two never
        /// overlap.
        /// </summary>
        private void GetOneFrame ()
        {
            //This method immediately requests a new frame, but returns the one that was
            //already there (on the first pass, this called twice)
            if (FrameTask == null)
            {
                FrameTask = new Task (() => { GetRawFrame (RawImage); });
                // On the first call no capture is in flight, so one runs synchronously on this
                // thread before converting.
                FrameTask.RunSynchronously ();
            }
            else
                FrameTask.Wait ();
            RawImage.Convert (PixelFormat.PixelFormatBgr, ColorImage);

            //The dispose prevents memory leaks
            FrameTask.Dispose ();
            // The new capture runs while the caller parses and renders ColorImage; every path that
            // closes the camera waits for it first.
            FrameTask = new Task (() => { GetRawFrame (RawImage); });
            FrameTask.Start ();
        }

        /// <summary>
        /// Cancellation ends the stream the same way a timeout does: the pending capture is
        /// awaited, the camera is released, and EndOfStreamException is thrown.
        /// </summary>
        private void ThrowOnCancellation (CancellationTokenSource tokenSource)
        {
            if (!tokenSource.Token.IsCancellationRequested)
                return;
            if (FrameTask != null)
                FrameTask.Wait ();
            _camera.Disconnect ();
            _camera.Dispose ();
            _camera = null;
            throw new EndOfStreamException ();
        }

        /// <summary>
        /// The camera is checked for null before waiting, and the pending capture finishes before
        /// the connection state is queried; the token is checked last.
        /// </summary>
        private void ThrowOnInvalidConditions (CancellationTokenSource tokenSource)
        {
            if (null == _camera)
            {
                throw new InvalidOperationException ("Camera is not connected");
            }
            if (FrameTask != null)
                FrameTask.Wait ();
            if (!_camera.IsConnected ())
            {
                _camera.Dispose ();
                _camera = null;
                throw new InvalidOperationException ("Camera is not connected");
            }
            if (tokenSource == null)
            {
                _camera.Disconnect ();
                _camera.Dispose ();
                _camera = null;
                throw new ArgumentNullException ("tokenSource");
            }
        }

        /// <summary>
        /// Provides a thread main that can turn the camera power on or off.
        /// </summary>
        /// <param name="arg">True, if power is to be ON, false indicates power is to be
        /// turned off.</param>
        private void AdjustCameraPower (Object arg)
        {
            //Provides the camera main to power the camera on or off.
            var on = (bool) arg;
            // This runs on the thread started by PowerCamera; FC2Exceptions are swallowed, so a
            // failed power change goes unreported.
            try
            {
                if (null == _camera)
                {
                    throw new InvalidOperationException ("Camera not initialized");
                }
                if (!_camera.IsConnected ())
                {
                    throw new InvalidOperationException ("Camera not connected");
                }
                // Powering on writes 0x80000000 to register 0x610 and powering off writes 0; when
                // turning on, a register that already reads exactly 0x80000000 is left alone.
                var setting = on ? unchecked((UInt32) 0x80000000) : 0x00000000;
                if (on)
                {
                    var mode = _camera.ReadRegister (0x610);
                    if (0x80000000 == mode)
                    {
                        //Already turned ON.
                        return;
                    }
                }
                _camera.WriteRegister (0x610, setting);
            }
            catch (FC2Exception)
            {
                //Could not change the camera power.
            }
        }

        /// <summary>
        /// Exposes the ability to turn the camera power on and off, giving up after two
        /// seconds.
        /// </summary>
        /// <param name="on">True, if the power is to be on, false when the
        /// power is to be turned off.</param>
        private void PowerCamera (Boolean on)
        {
            // The power change runs on its own thread, so a register access that hangs holds Open
            // for at most two seconds before the thread is aborted and Open carries on.
            var t = new Thread (AdjustCameraPower);
            t.Start (on);
            if (t.Join (2000))
            {
                //thread has finished
            }
            else
            {
                t.Abort ();
            }
        }

        /// <summary>
        ///     This method determines if the camera is ready to process a new trigger.
        /// </summary>

        private void PollForTriggerReady ()
        {
            if (null == _camera)
            {
                throw new InvalidOperationException ("Camera not initialized");
            }
            if (!_camera.IsConnected ())
            {
                throw new InvalidOperationException ("Camera not connected");
            }
            //Polling. See TriggerModeOnOFF register in the manual.
            var regVal = _camera.ReadRegister (0x62C); //Read the camera for a signal
            // Bit 31 of register 0x62C stays set until the camera is ready for another trigger;
            // the loop rechecks every 10 ms with no time limit.
            while (0 != (regVal >> 31))
            {
                Thread.Sleep (10);
                regVal = _camera.ReadRegister (0x62C);
            }
        }

        /// <summary>
        ///     To trigger the camera via software, set bit 31 of the register to 1 during
        ///     trigger mode
        /// </summary>
        /// <remarks>
        ///     Do not write to the register while the camera is possibly in the middle of a
        ///     trigger read.  Basically set this as the absolute last step before reading
        ///     the buffer when you want a new frame.  Also, because WriteRegister implicitly
        ///     uses the Broadcast method, no need to use broadcast.
        /// </remarks>

        private void FireSoftwareTrigger ()
        {
            if (null == _camera)
            {
                throw new InvalidOperationException ("Camera not initialized");
            }
            if (!_camera.IsConnected ())
            {
                throw new InvalidOperationException ("Camera not connected");
            }
            _camera.WriteRegister (0x62C, 0x80000000);
        } //SoftwareTrigger

        #endregion

        #region Private Fields

        /// <summary>
        /// Full image size in pixels, used for the Format7 mode, crops, overlays and the _offsets
        /// table; the 1249344 count in the constructor is their product.
        /// </summary>
        private const Int32 MaxWidth = 1296;
        private const Int32 MaxHeight = 964;
        private const Int32 BottomBarrier = 4;
        /// <summary>
        /// Smallest row a film frame may start on; GetFilmParameters moves the expected sprocket
        /// top to respect it.
        /// </summary>
        private const Int32 TopBarrier = 210;
        /// <summary>
        /// Serves both as the slider range (±30) and as a pixel distance: it sets the hole-width
        /// tolerance and the column span in FindRealSprocketTop, and a third of it is the overlay
        /// dot offset.
        /// </summary>
        private const Int32 SliderMax = 30;
        /// <summary>
        /// Pixels of film-frame shift per slider unit, before scaling by FrameAdjustment.
        /// </summary>
        private const Int32 SteadyScopeStep = 5;
        private const Int32 _lutSize = 256;
        private const Double EndOfStreamAfterIdleSeconds = 60;
        /// <summary>
        /// Brightness margin on the 0–100 scale: a pixel counts as sprocket hole when it is at most
        /// 8 below the reference brightness.
        /// </summary>
        private const Int32 Tolerance = 8;
        private bool _disposed;
        private ManagedCamera _camera;
        private ManagedBusManager _manager;
        private Dictionary<FilmType, FilmParameters> _parameters;
        private FilmType _filmType;
        private Stopwatch _timer;
        /// <summary>
        /// Slider value written through Interlocked in AdjustSprocketTopDistance and read once per
        /// ReadFrame by GetFilmParameters.
        /// </summary>
        private int _frameAdjust;
        /// <summary>
        /// Shutter speed as the denominator of a second; Open keeps this value when passed zero.
        /// </summary>
        private int _shutterSpeed = 2481;
        private bool _isNegative;
        private int _sprocketHorizontalCenterOffset;
        private bool _showCalibrationArrow;
        private bool _analysisMode;
        private bool _zoomMode;
        private DisplayMode _displayMode;
        private double _cameraGamma;
        private Byte[] _lut;
        private double _gammaStart;
        private double _gammaFinal;
        private byte _shadowRangeEnd;
        /// <summary>
        /// Byte offset of each pixel in the full 24-bit image, used by the lookup-table pass in
        /// GenerateFrame.
        /// </summary>
        private int[] _offsets;


        /// <summary>
        /// 1 while paused and 0 otherwise; it is an int so Interlocked.Exchange can set it.
        /// </summary>
        private int _paused;
        /// <summary>
        /// Byte offsets of the scanned column in each row, cached across frames and cleared by
        /// Close.
        /// </summary>
        private List<int> _scanOffsets;
        /// <summary>
        /// Background capture into RawImage; it must be waited on before RawImage is read or the
        /// camera is closed.
        /// </summary>
        private Task FrameTask;
        /// <summary>
        /// RawImage receives raw camera data and ColorImage its BGR conversion; both live as long
        /// as the add-in and are released in Dispose.
        /// </summary>
        private readonly ManagedImage RawImage;
        private readonly ManagedImage ColorImage;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        ///     <c>true</c> to release both managed and unmanaged resources;
        ///     <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose (bool disposing)
        {
            // Calls after the first do nothing.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // The capture task is awaited before the camera and images it uses are disposed.
                if (FrameTask != null)
                {
                    FrameTask.Wait ();
                    FrameTask.Dispose ();
                }
                
                if (null != _camera)
                {
                    // After Close or an end-of-stream throw, _camera is already null and this
                    // block is skipped.
                    _camera.StopCapture ();
                    if (_camera.IsConnected ())
                    {
                        _camera.Disconnect ();
                    }
                    _camera.Dispose ();
                }
                if (null != _manager)
                {
                    _manager.Dispose ();
                }
                if (null != ColorImage)
                {
                    ColorImage.Dispose ();
                }
                if (null != RawImage)
                {
                    RawImage.Dispose ();
                }
            }

            _disposed = true;
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Performs tasks associated with freeing, releasing, or resetting unmanaged
        /// resources.
        /// </summary>
        public void Dispose ()
        {
            Dispose (true);
            GC.SuppressFinalize (this);
        }

        #endregion
    }
}
