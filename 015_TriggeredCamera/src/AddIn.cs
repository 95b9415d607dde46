/*
 * Turns a hardware-triggered camera into a stream of cropped film-frame bitmaps for a host that
 * uses it as a file reader. Open configures and starts the camera, and its capture callback queues
 * a copy of each image in a bounded queue. ReadFrame takes one image at a time, converts it to BGR
 * in the shared ColorImage, finds the frame by scanning for the sprocket hole or from fixed
 * per-gauge coordinates, and passes the result to GenerateFrame for gamma correction and cropping.
 * A stopwatch restarted after every returned frame ends the stream after 90 idle seconds, and
 * cancellation or Close ends it early. ReadFrame must follow Open, and Close must come before
 * Dispose for the queue to be released.
 */
using System;
using System.AddIn;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.Drawing.Imaging;
using AddInViews;
using Common;
using FlyCapture2Managed;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Size = System.Drawing.Size;

namespace TriggeredCamera
{
    /// <summary>
    /// The attribute lets System.AddIn discover the class as an add-in that implements
    /// IFileReaderAddIn.
    /// </summary>
    [AddIn("Triggered Camera Frame Reader", Version = "1.0.0.0", Description = "Triggered camera frame reader")]
    public class AddIn : IFileReaderAddIn
    {
        /// <summary>
        /// Full sensor size, used for the Format7 region, the full-frame rectangles and the
        /// fallback frame; 1296 × 964 pixels is the 1249344-entry pixel table built in the
        /// constructor.
        /// </summary>
        private const int _maxWidth = 1296;
        private const int _maxHeight = 964;
        /// <summary>
        /// Half-width of the column window probed by FindRealSprocketBottom (±30 pixels), and the
        /// slack added to the allowed sprocket width in ParseFrame.
        /// </summary>
        private const int SLIDER_MAX = 30;
        /// <summary>
        /// Pixels moved per unit of the sprocket-top adjustment, so an adjustment of 30 shifts the
        /// frame by 60 rows.
        /// </summary>
        private const int STEP_AMOUNT = 2;

        private bool _disposed;

        /// <summary>
        /// Null whenever no camera is open; set by Open and cleared by Close, by Dispose and by
        /// every path that throws EndOfStreamException or a connection error.
        /// </summary>
        private ManagedCamera _camera;
        private readonly ManagedBusManager _manager;

        /// <summary>
        /// Calibrated geometry per film gauge, filled once in the constructor; GetFilmParameters
        /// hands out adjusted copies, so these entries stay as built.
        /// </summary>
        private readonly Dictionary<FilmType, FilmParameters> _parameters;
        private FilmType _filmType;
        /// <summary>
        /// Measures the time since ReadFrame last returned a frame; it is stopped while paused, so
        /// a pause never counts toward the idle timeout.
        /// </summary>
        private readonly Stopwatch _timer;
        /// <summary>
        /// Operator adjustment in steps, range -30..30, written with Interlocked by
        /// AdjustSprocketTopDistance and read at the start of each ReadFrame.
        /// </summary>
        private int _frameAdjust;
        /// <summary>
        /// Set by Open when leftOffset is non-zero; selects the negative-film camera settings and
        /// skips the lookup-table pass in GenerateFrame.
        /// </summary>
        private bool _isNegative;
        /// <summary>
        /// Range -6..6, reset to zero on every Open.
        /// </summary>
        private int _sprocketHorizontalCenterOffset;
        private bool _showCalibrationArrow;
        /// <summary>
        /// Decides which region of the sensor GenerateFrame crops; chosen from the negative width
        /// codes passed to Open.
        /// </summary>
        private DisplayMode _displayMode;
        private double _cameraGamma;
        private const int _lutSize = 256;
        /// <summary>
        /// Gamma curve applied to every color byte of positive film, indexed by the original value
        /// 0..255; _gammaStart and _gammaFinal are the gammas at its two ends.
        /// </summary>
        private readonly byte[] _lut;
        private double _gammaStart;
        private double _gammaFinal;
        /// <summary>
        /// Last input value that still uses the shadow gamma ramp; larger values use _gammaFinal.
        /// </summary>
        private byte _shadowRangeEnd;
        /// <summary>
        /// Byte offset of every pixel in a 24-bit 1296×964 buffer without row padding (1296 × 3 =
        /// 3888 is already a multiple of 4), used to run the lookup table in parallel.
        /// </summary>
        private readonly int[] _offsets;
        /// <summary>
        /// ThrowOnTimeout ends the stream once this many seconds pass without a frame; GetOneFrame
        /// also uses it as the queue wait in milliseconds × 1000.
        /// </summary>
        private const double EndOfStreamAfterIdleSeconds = 90.0;
        /// <summary>
        /// 1 while paused, 0 otherwise; an int so that Interlocked.Exchange can set it from another
        /// thread.
        /// </summary>
        private int _paused;
        /// <summary>
        /// Byte offsets of the scanned column's pixels from ScanTop to ScanBottom, computed on the
        /// first FindSprocketLine call and kept until Close clears them.
        /// </summary>
        private List<int> _scanOffsets;

        private readonly ManagedImage RawImage;
        /// <summary>
        /// Shared target of the BGR conversion in GetOneFrame; both parsers and GenerateFrame read
        /// the latest image from here, so frames are handled one at a time on the ReadFrame thread.
        /// </summary>
        private readonly ManagedImage ColorImage;
        /// <summary>
        /// Hand-off between the camera callback thread and ReadFrame; the bound of 25 caps how many
        /// unread images are held.
        /// </summary>
        private BlockingCollection<ManagedImage> incomingImages;

        /// <summary>
        /// Taken from the first ReadFrame call; until then OnIncomingImage drops every image.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Shared constant with several roles: brightness tolerance in percent, sleep interval in
        /// milliseconds, column step in FindRealSprocketBottom and row offset in the sprocket
        /// search.
        /// </summary>
        private const int Tolerance = 10;

        /// <summary>
        /// Turned on when Open gets a non-zero sprocketHorizontalCenter; Open then creates the
        /// discard folder.
        /// </summary>
        private bool SaveDiscardedFrames { get; set; }
        private bool Stabilization { get; set; }
        private bool AutoExposure { get; set; }

        /// <summary>
        /// Frame rectangle of the last usable parse, used when a later image cannot be parsed; it
        /// starts with a bottom of zero, so ReadFrame uses its default crop until a frame is found.
        /// </summary>
        private Rectangle LastFilmFrame = new Rectangle(0, 0, 0, 0);

        /// <summary>
        /// Only a non-blank source path is required by Open, which uses just its root for the
        /// discard folder.
        /// </summary>
        public string FileTypeDescription
        {
            get { return "Triggered (.trg)"; }
        }

        public string FileExtension
        {
            get { return "trg"; }
        }

        /// <summary>
        /// Sets up fixed state only; the camera is not touched until Open.
        /// </summary>
        public AddIn()
        {
            SaveDiscardedFrames = false;
            cancellationTokenSource = null;
            RawImage = new ManagedImage();
            ColorImage = new ManagedImage();
            _displayMode = DisplayMode.Capture;

            _camera = null;
            _parameters = new Dictionary<FilmType, FilmParameters>();
            _frameAdjust = 0;
            _isNegative = false;
            _sprocketHorizontalCenterOffset = 0;
            _showCalibrationArrow = false;
            // Capacity 25: when that many images are waiting, OnIncomingImage's TryAdd fails at
            // once and the new image is not queued.
            incomingImages = new BlockingCollection<ManagedImage>(25);

            // Sensor-pixel geometry per gauge: SprocketCorner is the fixed corner that
            // HardwareParseFrame uses, ScanTop.Y..ScanBottom.Y is the row range FindSprocketLine
            // searches at column SprocketHorizontalCenter, and Width × Height is the output size.
            // The frame's left edge lies LeftOffset + Width pixels left of the sprocket corner,
            // and its top lies SprocketTopDistance rows above it.
            var regular8Parameters = new FilmParameters
                                         {
                                             LeftOffset = 38,
                                             SprocketTopDistance = 42,
                                             SprocketHorizontalCenter = 1050,
                                             SprocketVerticalTop = 82,
                                             Width = 734,
                                             Height = 534,
                                             FrameAdjustment = 1.0,
                                             ScanTop = new Point(1050, 0),
                                             ScanBottom = new Point(1050, 320),
                                             SprocketCorner = new Point(896, 294)
                                         };
            var sixteenParameters = new FilmParameters
                                        {
                                            LeftOffset = 28,
                                            SprocketTopDistance = 22,
                                            SprocketHorizontalCenter = 1184,
                                            SprocketVerticalTop = 96,
                                            Width = 854,
                                            Height = 624,
                                            FrameAdjustment = 0.5,
                                            ScanTop = new Point(1184, 55),
                                            ScanBottom = new Point(1184, 235),
                                            SprocketCorner = new Point(1096, 213)
                                        };
            var superEightParameters = new FilmParameters
                                           {
                                               LeftOffset = 28,
                                               SprocketTopDistance = 402,
                                               SprocketHorizontalCenter = 1180,
                                               SprocketVerticalTop = 416,
                                               Width = 904,
                                               Height = 644,
                                               FrameAdjustment = 0.9,
                                               ScanTop = new Point(1180, 240),
                                               ScanBottom = new Point(1180, 680),
                                               SprocketCorner = new Point(1087, 604)
                                           };
            var superParameters = new FilmParameters
                                      {
                                          LeftOffset = 28,
                                          SprocketTopDistance = 22,
                                          SprocketHorizontalCenter = 1184,
                                          SprocketVerticalTop = 96,
                                          Width = 1016,
                                          Height = 624,
                                          FrameAdjustment = 0.5,
                                          ScanTop = new Point(1184, 55),
                                          ScanBottom = new Point(1184, 235),
                                          SprocketCorner = new Point(1096, 213)
                                      };
            // With LeftOffset -456 the fixed corner gives left = 516 + 456 - 718 = 254 and top =
            // 874 - 650 = 224 for this gauge.
            var nineParameters = new FilmParameters
                                     {
                                         LeftOffset = -456,
                                         SprocketTopDistance = 650,
                                         SprocketHorizontalCenter = 620,
                                         SprocketVerticalTop = 788,
                                         Width = 718,
                                         Height = 526,
                                         FrameAdjustment = 0.1,
                                         ScanTop = new Point(620, 730),
                                         ScanBottom = new Point(620, 963),
                                         SprocketCorner = new Point(516, 874)
                                     };
            // Default camera gamma; Open replaces it with 2.0 when stabilization is off, and
            // SetGammaInformation can replace it at any time.
            _cameraGamma = 1.55f;
            _parameters.Add(FilmType.Regular8, regular8Parameters);
            _parameters.Add(FilmType.Super8, superEightParameters);
            _parameters.Add(FilmType.Sixteen, sixteenParameters);
            _parameters.Add(FilmType.Super, superParameters);
            _parameters.Add(FilmType.Nine, nineParameters);
            // Super8 is the default, and Open also picks it for any sprocketTopDistance code
            // outside 1..4.
            _filmType = FilmType.Super8;

            _timer = new Stopwatch();
            _manager = new ManagedBusManager();

            // Built here with the default ramp so frames are corrected even if SetGammaInformation
            // is never called.
            _lut = new byte[_lutSize];
            _gammaStart = 1.8;
            _gammaFinal = 1.55;
            _shadowRangeEnd = 85;
            BuildLookUpTable();

            {
                // One entry per pixel of the 1296×964 sensor; entry i is 3·i, the first byte of
                // pixel i.
                _offsets = new int[1249344];
                for (var i = 0; i < 1249344; i++)
                {
                    _offsets[i] = i*3;
                }
            }

            {
                _scanOffsets = null;
            }
        }

        /// <summary>
        /// Nothing is done with the host, and no reference to it is kept.
        /// </summary>
        public void Initialize(IHost host)
        {
        }

        /// <summary>
        /// The host's parameter list carries control codes: a non-zero leftOffset means negative
        /// film, sprocketTopDistance 1..4 selects the gauge, a non-zero sprocketHorizontalCenter
        /// enables saving discarded frames, and a negative width selects a display mode. The camera
        /// is then found, connected, powered, switched to external trigger, sized to the full
        /// sensor, given its exposure settings and started, in that order.
        /// </summary>
        public void Open(string source, int leftOffset, int sprocketTopDistance,
            int sprocketHorizontalCenter, int sprocketVerticalTop,
            int width, int height, Color threshold, bool stabilization,
            bool autoExposure)
        {
            // Only blankness is checked; the path itself is used just for its root when the
            // discard folder is created.
            if (String.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentException("Invalid argument", "source");
            }

            _isNegative = false;
            if (0 != leftOffset)
            {
                _isNegative = true;
            }

            Stabilization = stabilization;
            AutoExposure = autoExposure;

            SaveDiscardedFrames = 0 != sprocketHorizontalCenter;

            {
                if (SaveDiscardedFrames)
                {
                    // The discard folder goes at the root of the source path, so it sits on the
                    // same drive as the source.
                    var driveLetter = Path.GetPathRoot(source);
                    var discardDirectory = Path.Combine(driveLetter, "RetroScanDiscarded");
                    if (!Directory.Exists(discardDirectory))
                    {
                        Directory.CreateDirectory(discardDirectory);
                    }
                }

                // The horizontal adjustment restarts at zero on every Open.
                _sprocketHorizontalCenterOffset = 0;

                _camera = new ManagedCamera();
                if (null == _camera)
                {
                    _camera.Dispose();
                    _camera = null;
                    throw new InvalidOperationException("Managed Camera instance could not be created");
                }

                // The idle clock starts stopped, so GetOneFrame waits for the first frame without
                // a time limit.
                _timer.Stop();
                _timer.Reset();

                if (incomingImages.IsAddingCompleted)
                {
                    incomingImages.Dispose();
                    incomingImages = new BlockingCollection<ManagedImage>(25);
                }

                // Gauge codes: 1 Regular8, 2 Sixteen, 3 Super, 4 Nine; anything else gives Super8.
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

                // Exactly one camera must be on the bus, so that index 0 names it without
                // ambiguity.
                var numCameras = _manager.GetNumOfCameras();
                if (1 != numCameras)
                {
                    _camera.Dispose();
                    _camera = null;
                    throw new InvalidOperationException("No camera, or too many cameras connected");
                }

                var guid = _manager.GetCameraFromIndex(0);
                _camera.Connect(guid);
                // Power-up runs on a helper thread limited to two seconds, so a hung register
                // access cannot stall Open indefinitely.
                PowerCamera(true);

                // Switches the camera to external triggering with the given mode and source
                // numbers, then waits until bit 31 of the software trigger register clears before
                // the image is configured.
                var triggerMode = _camera.GetTriggerMode();
                triggerMode.onOff = true;
                triggerMode.mode = 14;
                triggerMode.parameter = 0;
                triggerMode.source = 0;
                _camera.SetTriggerMode(triggerMode);
                PollForTriggerReady();

                // Full 1296×964 sensor in 8-bit raw; cropping happens in software afterwards,
                // which is why all geometry is in full-sensor coordinates.
                var imageSettings = new Format7ImageSettings
                                        {
                                            mode = Mode.Mode0,
                                            offsetX = 0,
                                            offsetY = 0,
                                            width = _maxWidth,
                                            height = _maxHeight,
                                            pixelFormat = FlyCapture2Managed.PixelFormat.PixelFormatRaw8
                                        };

                {
                    // The arrow flag is tied to calibration mode (-3), which also turns off the
                    // idle timeout and the retry on unusable frames in ReadFrame.
                    _showCalibrationArrow = (-3 == width);
                    // Width codes: -1 Diagnostic, -2 SprocketView, -3 Calibration, -4 Analysis, -5
                    // Zoom; anything else gives Capture.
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
                    // Validation supplies the recommended bytes per packet, which the
                    // configuration call below uses.
                    var format7Information = _camera.ValidateFormat7Settings(imageSettings, ref valid);
                    var perPacketSize = format7Information.recommendedBytesPerPacket;

                    // This is a static setting, so it applies to every ManagedImage conversion in
                    // the process, including the Convert call in GetOneFrame.
                    ManagedImage.defaultColorProcessingAlgorithm = ColorProcessingAlgorithm.IPP;
                    _camera.SetFormat7Configuration(imageSettings, perPacketSize);

                    // Without stabilization a fixed camera gamma of 2.0 replaces the current
                    // value.
                    if (!Stabilization)
                    {
                        _cameraGamma = 2.0;
                    }

                    // Each variable holds the property given by its PropertyType, not the one its
                    // name suggests: gainProperty holds Gamma, gammaProperty holds Shutter,
                    // shutterProperty holds Gain and saturationProperty holds WhiteBalance.
                    CameraProperty gainProperty;
                    CameraProperty exposureProperty;
                    CameraProperty gammaProperty;
                    CameraProperty shutterProperty;
                    CameraProperty brightnessProperty;
                    CameraProperty saturationProperty;
                    CameraProperty frameRateProperty;
                    // For positive film, gain is automatic when AutoExposure is on, and the
                    // auto-exposure property is switched by the same flag. Negative film uses a
                    // fixed manual gain of 2.006 and a different white balance.
                    if (!_isNegative)
                    {
                        brightnessProperty = new CameraProperty(PropertyType.Brightness)
                                                 {
                                                     absControl = true,
                                                     absValue = 0.0f,
                                                     autoManualMode = false
                                                 };
                        exposureProperty = new CameraProperty(PropertyType.AutoExposure)
                                               {
                                                   absControl = true,
                                                   autoManualMode = false,
                                                   onOff = AutoExposure,
                                                   absValue = -2.585f
                                               };
                        gainProperty = new CameraProperty(PropertyType.Gamma)
                                           {
                                               absControl = true,
                                               onOff = true,
                                               absValue = (float)_cameraGamma
                                           };
                        gammaProperty = new CameraProperty(PropertyType.Shutter)
                                            {
                                                absControl = true,
                                                onOff = true,
                                                absValue = 0.2020202f,
                                                autoManualMode = false
                                            };
                        shutterProperty = new CameraProperty(PropertyType.Gain)
                                              {
                                                  absControl = true,
                                                  autoManualMode = AutoExposure,
                                                  onOff = true,
                                                  absValue = 0
                                              };
                        saturationProperty = new CameraProperty(PropertyType.WhiteBalance)
                                                 {
                                                     absControl = false,
                                                     autoManualMode = false,
                                                     onOff = true,
                                                     valueA = 720,
                                                     valueB = 720,
                                                 };
                        frameRateProperty = new CameraProperty(PropertyType.FrameRate)
                                                   {
                                                       autoManualMode = false,
                                                       onOff = false
                                                   };
                    }
                    else
                    {
                        gainProperty = new CameraProperty(PropertyType.Gamma)
                                           {
                                               absControl = true,
                                               onOff = true,
                                               absValue = (float)_cameraGamma
                                           };
                        gammaProperty = new CameraProperty(PropertyType.Shutter)
                                            {
                                                absControl = true,
                                                onOff = true,
                                                absValue = 0.2020202f,
                                                autoManualMode = false
                                            };
                        shutterProperty = new CameraProperty(PropertyType.Gain)
                                              {
                                                  absControl = true,
                                                  autoManualMode = false,
                                                  onOff = true,
                                                  absValue = 2.006f
                                              };
                        saturationProperty = new CameraProperty(PropertyType.WhiteBalance)
                                                 {
                                                     absControl = false,
                                                     autoManualMode = false,
                                                     onOff = true,
                                                     valueA = 419,
                                                     valueB = 1023,
                                                 };
                        brightnessProperty = new CameraProperty(PropertyType.Brightness)
                                                 {
                                                     absControl = true,
                                                     absValue = 0.0f,
                                                     autoManualMode = false
                                                 };
                        exposureProperty = new CameraProperty(PropertyType.AutoExposure)
                                               {
                                                   autoManualMode = false
                                               };
                        frameRateProperty = new CameraProperty(PropertyType.FrameRate)
                                                   {
                                                       autoManualMode = false,
                                                       onOff = false
                                                   };
                    }

                    // Turns on the embedded frame counter so that GetOneFrame can tag each bitmap
                    // with it; the counter ends up after the gauge code in the output Tag.
                    var image = _camera.GetEmbeddedImageInfo();
                    image.frameCounter.onOff = true;

                    _camera.SetEmbeddedImageInfo(image);
                    // All properties are applied after the Format7 configuration and before
                    // capture starts.
                    _camera.SetProperty(gainProperty);
                    _camera.SetProperty(gammaProperty);
                    _camera.SetProperty(shutterProperty);
                    _camera.SetProperty(saturationProperty);
                    _camera.SetProperty(brightnessProperty);
                    _camera.SetProperty(exposureProperty);
                    _camera.SetProperty(frameRateProperty);

                    // Sets bit 31 of the register named isoEnableRegister before capture is
                    // started.
                    const uint isoEnableRegister = 0x614;
                    {
                        const uint enable = 0x80000000;
                        _camera.WriteRegister(isoEnableRegister, enable);
                    }
                    // From here on, OnIncomingImage runs on the camera's callback thread for every
                    // triggered image.
                    _camera.StartCapture(OnIncomingImage);
                }
            }
        }

        /// <summary>
        /// Only sets the flag; ReadFrame sees it on its next loop pass, then sleeps in 10 ms steps
        /// and keeps the idle clock stopped while paused.
        /// </summary>
        public void PauseCapture(bool pause)
        {
            Interlocked.Exchange(ref _paused, pause ? 1 : 0);
        }

        /// <summary>
        /// Values outside -30..30 are ignored and keep the previous adjustment; a new value takes
        /// effect at the next ReadFrame call, which copies the parameters once.
        /// </summary>
        public void AdjustSprocketTopDistance(int adjustment)
        {
            if (adjustment < -30 || adjustment > 30)
            {
                return;
            }

            Interlocked.Exchange(ref _frameAdjust, adjustment);
        }

        /// <summary>
        /// Accepts -6..6, which is three steps of two; other values are ignored.
        /// </summary>
        public void AdjustSprocketHorizontalCenter(int adjustment)
        {
            if (adjustment < -STEP_AMOUNT*3 || adjustment > STEP_AMOUNT*3)
            {
                return;
            }

            Interlocked.Exchange(ref _sprocketHorizontalCenterOffset, adjustment);
        }

        /// <summary>
        /// The camera gamma goes to the camera at once if one is open, while the shadow and final
        /// gammas only change the lookup table. shadowRangeEnd is cast to byte, so in an unchecked
        /// context values above 255 wrap around, for example 300 becomes 44.
        /// </summary>
        public void SetGammaInformation(double cameraGamma, double shadowGamma, double finalGamma, int shadowRangeEnd)
        {
            _cameraGamma = cameraGamma;
            _gammaStart = shadowGamma;
            _gammaFinal = finalGamma;
            _shadowRangeEnd = (byte)shadowRangeEnd;
            var gammaProperty = new CameraProperty(PropertyType.Gamma)
                                    {
                                        absControl = true,
                                        onOff = true,
                                        absValue = (float) _cameraGamma
                                    };
            if (null != _camera)
            {
                _camera.SetProperty(gammaProperty);
            }
            BuildLookUpTable();
        }

        /// <summary>
        /// Ignored before Open; the on/off state still follows the AutoExposure flag given to Open,
        /// and only the level changes.
        /// </summary>
        public void SetExposureLevel(double level)
        {
            if (null == _camera)
            {
                return;
            }
            var exposureProperty = new CameraProperty(PropertyType.AutoExposure)
                                       {
                                           absControl = true,
                                           autoManualMode = false,
                                           onOff = AutoExposure,
                                           absValue = (float) level,
                                       };
            _camera.SetProperty(exposureProperty);
        }

        /// <summary>
        /// Sends a fixed Gain value with autoManualMode false; ignored before Open.
        /// </summary>
        public void SetGainLevel(double gain)
        {
            if (null == _camera) return;
            var shutterProperty = new CameraProperty(PropertyType.Gain)
                                      {
                                          absControl = true,
                                          autoManualMode = false,
                                          onOff = true,
                                          absValue = (float) gain
                                      };
            _camera.SetProperty(shutterProperty);
        }

        /// <summary>
        /// Blocks until an image yields a frame, the stream times out, or cancellation is
        /// requested; the last two are reported as EndOfStreamException. Each pass takes the next
        /// queued image and parses it with ParseFrame when stabilization is on, or with
        /// HardwareParseFrame otherwise.
        /// </summary>
        public Bitmap ReadFrame(CancellationTokenSource tokenSource)
        {
            // The first token source is kept for the callback and the queue waits; later calls use
            // their own token only for the cancellation checks in this method.
            if (null == cancellationTokenSource)
            {
                cancellationTokenSource = tokenSource;
            }
            ThrowOnInvalidConditions(tokenSource);
            // Calibration mode skips the idle timeout, so that view can stay up indefinitely.
            var checkTimeout = _showCalibrationArrow == false;
            {
                // Taken once per call, so an adjustment made while waiting applies to the next
                // frame.
                var parameters = GetFilmParameters(_filmType);
                FrameDescriptor descriptor;
                while (true)
                {
                    ThrowOnCancellation(tokenSource);
                    // While paused no image is taken; the loop sleeps and keeps the idle clock
                    // stopped.
                    if (1 == _paused)
                    {
                        Thread.Sleep(Tolerance);
                        if (_timer.IsRunning)
                        {
                            _timer.Stop();
                        }
                        continue;
                    }

                    // If GetOneFrame returns without a new image, ColorImage still holds the
                    // previous one; the cancellation check below ends the loop when that was the
                    // cause.
                    GetOneFrame();
                    if (checkTimeout)
                    {
                        ThrowOnTimeout();
                    }
                    ThrowOnCancellation(tokenSource);

                    {
                        {
                            // With stabilization off, every image gets the same fixed placement.
                            descriptor = (Stabilization) ? ParseFrame(ColorImage, parameters) : HardwareParseFrame(parameters);
                            if (descriptor.IsFrameUsable)
                            {
                                break;
                            }
                        }

                        // An unusable parse with a non-empty frame rectangle is replaced by the
                        // last good rectangle; an empty one sends the loop on to the next image.
                        // Calibration accepts whatever was parsed.
                        if (!_showCalibrationArrow)
                        {
                            if (Rectangle.Empty != descriptor.FilmFrame)
                            {
                                descriptor.FilmFrame = LastFilmFrame;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // A bottom of 0 means no frame has been located, so a default crop is placed
                // against the right edge and centered vertically: for Super8, x = 1296 − 904 − 1 =
                // 391 and y = (964 − 644) / 2 = 160.
                if (0 == descriptor.FilmFrame.Bottom)
                {
                    var width = _parameters[_filmType].Width;
                    var height = _parameters[_filmType].Height;
                    descriptor.VideoFrame = new Rectangle(0, 0, _maxWidth, _maxHeight);
                    descriptor.FilmFrame = new Rectangle(_maxWidth - width - 1, (_maxHeight - height)/2, width, height);
                }
                else
                {
                    // Kept so it can be used when a later image cannot be parsed.
                    LastFilmFrame = descriptor.FilmFrame;
                }

                // Restarted after every returned frame, so the 90-second idle limit counts from
                // the last delivery.
                _timer.Restart();

                {
                    // The crop uses the parameters taken at the start of this call.
                    return GenerateFrame(ColorImage, parameters, descriptor, _displayMode);
                }
            }
        }

        /// <summary>
        /// CompleteAdding comes first, so the callback stops queuing and later GetOneFrame calls
        /// return at once before the camera is torn down. Library errors during shutdown are
        /// swallowed, and the finally block still releases the camera if the normal path did not
        /// get that far.
        /// </summary>
        public void Close()
        {
            // Cleared so that the next FindSprocketLine rebuilds the column offsets for whatever
            // gauge is open then.
            _scanOffsets = null;
            try
            {
                incomingImages.CompleteAdding();
                ManagedImage queuedImage;
                while (incomingImages.TryTake(out queuedImage))
                {
                    queuedImage.bitmap.Dispose();
                    queuedImage.Dispose();
                }
                if (null == _camera) return;
                _camera.StopCapture();
                if (_camera.IsConnected())
                {
                    _camera.Disconnect();
                }
                _camera.Dispose();
                _camera = null;
            }
            catch (FC2Exception)
            {
            }
            finally
            {
                if (null != _camera)
                {
                    _camera.Dispose();
                    _camera = null;
                }
            }
        }

        /// <summary>
        /// Finds the sprocket hole as a vertical run of bright rows in column
        /// SprocketHorizontalCenter, between ScanTop.Y and ScanBottom.Y. Brightness is HSL
        /// brightness scaled to 0..100. A row counts as bright when the brightest of the center
        /// pixel and the pixels 42 bytes to each side (14 pixels in a 3-byte BGR image) is within
        /// 10 of the column maximum. Returns null when no run remains.
        /// </summary>
        private unsafe Line FindSprocketLine(ManagedImage image, FilmParameters parameters)
        {
            Line sprocketLine = null;
            var homeX = parameters.SprocketHorizontalCenter;

            const int sideOffset = 42;
            int homeY;
            int tolerance;
            int gapAllowance;
            uint bytes;
            int offset;
            int lines;
            int maxBrightness;
            int lineNumber;
            {
                // Example for Super8: rows 240..680 at column 1180, so 441 rows are scanned.
                homeY = parameters.ScanTop.Y;
                tolerance = Tolerance;
                gapAllowance = 15;

                // Bytes per pixel, 3 for the BGR images produced by GetOneFrame.
                bytes = image.bitsPerPixel/8;
                offset = (homeY*(int) image.stride) + (homeX*(int) bytes);

                lines = parameters.ScanBottom.Y - parameters.ScanTop.Y + 1;

                // The offsets depend only on stride and scan range, so they are computed once; the
                // peak brightness below is taken over them in parallel.
                if (null == _scanOffsets)
                {
                    _scanOffsets = new List<int>();
                    unsafe
                    {
                        for (var i = 0; i < lines; i++)
                        {
                            _scanOffsets.Add(offset);
                            offset += (int) image.stride;
                        }
                    }
                }
                {
                    // The column's peak brightness is the reference, so the threshold follows the
                    // exposure of each image instead of being a fixed level.
                    maxBrightness = _scanOffsets.AsParallel().Max(o => (int) (Color.FromArgb(image.data[o + 2], image.data[o + 1], image.data[o]).GetBrightness()*100f + 0.5));
                }

                // Recomputed because the caching loop above advanced offset.
                offset = (homeY*(int) image.stride) + (homeX*(int) bytes);
                lineNumber = -1;
                for (var currentLine = 0; currentLine < lines; currentLine++)
                {
                    Color color;
                    {
                        color = Color.FromArgb(image.data[offset + 2], image.data[offset + 1], image.data[offset]);
                    }
                    var centerBrightness = (int) (color.GetBrightness()*100f + 0.5);

                    //Check for possible minimum brightness exceptions at far left and right

                    var innerLeftOffset = offset - sideOffset;
                    var innerLeftColor = Color.FromArgb(image.data[innerLeftOffset + 2], image.data[innerLeftOffset + 1], image.data[innerLeftOffset]);
                    var innerLeftBrightness = (int) (innerLeftColor.GetBrightness()*100f + 0.5);

                    var innerRightOffset = offset + sideOffset;
                    var innerRightColor = Color.FromArgb(image.data[innerRightOffset + 2], image.data[innerRightOffset + 1], image.data[innerRightOffset]);
                    var innerRightBrightness = (int) (innerRightColor.GetBrightness()*100f + 0.5);

                    // With the maximum of three samples, a row counts as bright when any one of
                    // the three points is bright.
                    centerBrightness = Math.Max(innerRightBrightness, Math.Max(centerBrightness, innerLeftBrightness));

                    // Advanced before the test so that every continue below moves on to the next
                    // row.
                    offset += (int) image.stride;
                    if (centerBrightness < maxBrightness - tolerance)
                    {
                        // Dark rows before a run starts are skipped.
                        if (null == sprocketLine)
                        {
                            continue;
                        }
                        // Up to 15 dark rows in total are bridged into the run; the allowance is
                        // shared by the whole scan and is not restored when a run is dropped.
                        if (0 < gapAllowance)
                        {
                            sprocketLine.Point2 = new Point(homeX, currentLine + homeY);
                            gapAllowance--;
                            continue;
                        }
                        // Once the allowance is spent, the run's end moves back to the last bright
                        // row; a run of at least 100 rows (75 for Nine) ends the search, and a
                        // shorter one is dropped while the search goes on.
                        sprocketLine.Point2 = new Point(homeX, lineNumber + homeY);
                        var minimumLength = (FilmType.Nine == _filmType) ? 75 : 100;
                        if (sprocketLine.Length >= minimumLength)
                        {
                            break;
                        }
                        sprocketLine = null;
                        continue;
                    }

                    // A bright row becomes the latest bright row and extends the current run,
                    // starting one if needed. A run still open when the scan ends is returned at
                    // whatever length it has.
                    lineNumber = currentLine;
                    if (null == sprocketLine)
                    {
                        sprocketLine = new Line
                                           {
                                               Brightness = maxBrightness,
                                               Point1 = new Point(homeX, currentLine + homeY),
                                               Point2 = new Point(homeX, currentLine + homeY)
                                           };
                    }
                    else
                    {
                        sprocketLine.Point2 = new Point(homeX, currentLine + homeY);
                    }
                }
            }

            return sprocketLine;
        }

        /// <summary>
        /// Measures the hole's horizontal extent on sampled rows of the run: from the line's column
        /// it walks left and right while brightness stays within 10 of the line's reference
        /// brightness. TotalWidth becomes the widest sample and AverageLeftExtent the smallest left
        /// edge found. If the run is too short for any sample, TotalWidth is -1 and
        /// AverageLeftExtent is left unchanged.
        /// </summary>
        private static unsafe void FillOutTotalWidth(ManagedImage image, Line line)
        {
            if (null == image || IntPtr.Zero == (IntPtr) image.data)
            {
                throw new ArgumentNullException("image");
            }
            if (null == line)
            {
                throw new ArgumentNullException("line");
            }

            var bytes = image.bitsPerPixel/8;

            var widths = new ConcurrentBag<Tuple<int, int>>();
            var verticalLinesToCheck = new List<int>();

            //Only check every 20th line in the range, instead of the complete range

            {
                // Sampling starts 10 rows below the top and takes every 20th row: a run from 300
                // to 400 is sampled at rows 310, 330, 350, 370 and 390.
                var currentLine = line.Point1.Y + Tolerance;
                while (currentLine <= line.Point2.Y)
                {
                    verticalLinesToCheck.Add(currentLine);
                    currentLine += 20;
                }
            }

            // Rows are measured in parallel and arrive in the bag in no fixed order, so the code
            // below sorts or scans the results instead of relying on their order.
            Parallel.ForEach(verticalLinesToCheck, (y) =>
                                                       {
                                                           //Unsafe pixel buffer access

                                                           var point = new Point(line.Point1.X, y);
                                                           // If the left walk passes column 0, it stops with
                                                           // left = -1.
                                                           var leftThreshold = 0;
                                                           var offset = (point.Y*image.stride) + (point.X*bytes);
                                                           unsafe
                                                           {
                                                               var pixelColor = Color.FromArgb(
                                                                   image.data[offset + 2],
                                                                   image.data[offset + 1],
                                                                   image.data[offset]);

                                                               var centerBrightness = (int) (pixelColor.GetBrightness()*100f + 0.5);
                                                               while (centerBrightness >= line.Brightness - Tolerance)
                                                               {
                                                                   if (point.X - ++leftThreshold < 0)
                                                                   {
                                                                       break;
                                                                   }
                                                                   offset = (point.Y*image.stride) + ((point.X - leftThreshold)*bytes);
                                                                   var color = Color.FromArgb(
                                                                       image.data[offset + 2],
                                                                       image.data[offset + 1],
                                                                       image.data[offset]);
                                                                   centerBrightness = (int) (color.GetBrightness()*100f + 0.5);
                                                               }
                                                           }

                                                           // left is the first dark column, one past the bright
                                                           // span.
                                                           var left = point.X - leftThreshold;

                                                           unsafe
                                                           {
                                                               offset = (point.Y*image.stride) + (point.X*bytes);
                                                               var color = Color.FromArgb(
                                                                   image.data[offset + 2],
                                                                   image.data[offset + 1],
                                                                   image.data[offset]);

                                                               var centerBrightness = (int) (color.GetBrightness()*100f + 0.5);

                                                               // The right walk stops at column 1295 at the latest,
                                                               // the last column of the 1296-wide sensor, so right
                                                               // is the first dark column or that edge.
                                                               var rightThreshold = 0;
                                                               while (centerBrightness >= line.Brightness - Tolerance)
                                                               {
                                                                   if (++rightThreshold + point.X >= 1295)
                                                                   {
                                                                       break;
                                                                   }
                                                                   offset += bytes;
                                                                   var pixelColor =
                                                                       Color.FromArgb(
                                                                           image.data[offset + 2],
                                                                           image.data[offset + 1],
                                                                           image.data[offset]);
                                                                   centerBrightness = (int) (pixelColor.GetBrightness()*100f + 0.5);
                                                               }

                                                               var right = point.X + rightThreshold;

                                                               // Each sample records its left edge and its width,
                                                               // right − left.
                                                               widths.Add(new Tuple<int, int>(left, right - left));
                                                           }
                                                       }
                );

            {
                // Keeps the first widest sample met; a later tie does not replace it.
                var max = new Tuple<int, int>(-1, -1);
                foreach (var width in widths)
                {
                    if (width.Item2 > max.Item2)
                    {
                        max = width;
                    }
                }
                // Left edges are sorted ascending, and the final assignment leaves the smallest
                // one in AverageLeftExtent.
                var o = widths.OrderBy(t => t.Item1).Select(t => t.Item1).ToArray();
                line.TotalWidth = max.Item2;
                if (o.Length < 1)
                {
                    return;
                }
                if (o.Length >= 2)
                {
                    line.AverageLeftExtent = o[1];
                }
                line.AverageLeftExtent = o[0];
            }
        }

        /// <summary>
        /// Gamma ramps linearly from _gammaStart at input 0 to _gammaFinal at _shadowRangeEnd, then
        /// stays at _gammaFinal; each output is 255·(i/255)^(1/γ), rounded and capped at 255. With
        /// the defaults 1.8, 1.55 and 85, the step is −0.25/85 ≈ −0.0029 per entry, and input 128
        /// maps to 255·(0.502)^(1/1.55) ≈ 163.
        /// </summary>
        private void BuildLookUpTable()
        {
            const double max = 255.0;
            var gamma = _gammaStart;
            var increment = (_gammaFinal - _gammaStart)/_shadowRangeEnd;
            for (var i = 0; i < _lutSize; i++)
            {
                // With _shadowRangeEnd 0, only input 0 uses the start gamma, so the infinite or
                // NaN step from the division is never applied.
                var currentGamma = (i > _shadowRangeEnd) ? _gammaFinal : gamma;
                var value = Math.Min(max, (int) (max*Math.Pow(i/max, 1.0/currentGamma) + 0.5));
                _lut[i] = (byte) value;
                gamma += increment;
            }
        }

        /// <summary>
        /// Chooses the sensor region to crop for each display mode, all in full-sensor coordinates;
        /// Capture uses the parsed frame.
        /// </summary>
        private Rectangle GetSourceRectangle(FrameDescriptor descriptor, DisplayMode mode)
        {
            switch (mode)
            {
                // Calibration ignores the parse: a gauge-sized box sits against the right edge,
                // centered vertically, for example at x = 1296 − 904 = 392, y = 160 for Super8.
                // Nine is instead centered horizontally and placed at the bottom: x = (1296 −
                // 718)/2 = 289, y = 964 − 526 − 1 = 437.
                case DisplayMode.Calibration:
                    {
                        if (_filmType == FilmType.Nine)
                        {
                            return new Rectangle((_maxWidth - _parameters[_filmType].Width)/2, (_maxHeight - _parameters[_filmType].Height - 1), _parameters[_filmType].Width, _parameters[_filmType].Height);
                        }
                        return new Rectangle(_maxWidth - _parameters[_filmType].Width, (_maxHeight - _parameters[_filmType].Height)/2, _parameters[_filmType].Width, _parameters[_filmType].Height);
                    }
                case DisplayMode.Analysis:
                    {
                        return new Rectangle(0, 0, _maxWidth, _maxHeight);
                    }
                // A frame-sized box whose right edge lies 40 pixels right of the detected sprocket
                // corner; for Nine, the parsed frame is shifted 80 rows down instead.
                case DisplayMode.SprocketView:
                    {
                        if (_filmType == FilmType.Nine)
                        {
                            return new Rectangle(descriptor.FilmFrame.Left, descriptor.FilmFrame.Top + 80, descriptor.FilmFrame.Width, descriptor.FilmFrame.Height);
                        }
                        return new Rectangle(descriptor.SprocketCorner.X + 40 - descriptor.FilmFrame.Width, descriptor.FilmFrame.Top, descriptor.FilmFrame.Width, descriptor.FilmFrame.Height);
                    }
                case DisplayMode.Diagnostic:
                    {
                        return new Rectangle(0, 0, _maxWidth, _maxHeight);
                    }
                // A quarter-size box: for Super8 the size is 226 × 161, and with integer division
                // the corner is ((1296 − 113)/4, (964 − 80)/4) = (295, 221).
                case DisplayMode.Zoom:
                    {
                        var size = new Size(_parameters[_filmType].Width/4, _parameters[_filmType].Height/4);
                        var point = new Point(((_maxWidth - (size.Width/2))/4), ((_maxHeight - (size.Height/2))/4));
                        return new Rectangle(point.X, point.Y, size.Width, size.Height);
                    }
                default:
                    {
                        return descriptor.FilmFrame;
                    }
            }
        }

        /// <summary>
        /// Crops the chosen region into a new bitmap of the gauge's output size (of the region's, when larger) and tags it. For
        /// positive film the lookup table is first applied in place to the whole image, so the
        /// source image changes. The caller owns the returned bitmap.
        /// </summary>
        private unsafe Bitmap GenerateFrame(ManagedImage image, FilmParameters parameters,
            FrameDescriptor descriptor, DisplayMode mode)
        {
            var source = GetSourceRectangle(descriptor, mode);
            // A region that runs off the sensor is clipped to it, which can leave it smaller than
            // the output bitmap.
            if (!descriptor.VideoFrame.Contains(source))
            {
                source.Intersect(descriptor.VideoFrame);
            }

            // adjust for gamma smooth
            if (!_isNegative)
            {
                // The pass locks the whole 24-bit bitmap and rewrites the three bytes of every
                // pixel through _lut, in parallel over _offsets. This relies on the bitmap being
                // 1296×964 with rows exactly 3888 bytes apart.
                var data = image.bitmap.LockBits(
                    new Rectangle(0, 0, (int)image.cols, (int)image.rows),
                    ImageLockMode.ReadWrite,
                    PixelFormat.Format24bppRgb);

                var buffer = (byte*)data.Scan0.ToPointer();
                var sw = new Stopwatch();
                sw.Start();
                {
                    Parallel.ForEach(_offsets,
                                     o =>
                                         {
                                             var b = buffer[o];
                                             var gr = buffer[o + 1];
                                             var r = buffer[o + 2];
                                             buffer[o] = _lut[b];
                                             buffer[o + 1] = _lut[gr];
                                             buffer[o + 2] = _lut[r];
                                         });
                }
                sw.Stop();

                image.bitmap.UnlockBits(data);
            }

            // cull to film area
            var fc2Helper = new UnsafeNativeMethodsFacade();

            Bitmap targetBitmap = null;
            try
            {
                // Copies just the source region into its own bitmap, so its rows start at zero.
                var sourceImage = image.bitmap.Clone(source, PixelFormat.Format24bppRgb);
                targetBitmap = new Bitmap(Math.Max(parameters.Width, source.Width), Math.Max(parameters.Height, source.Height), PixelFormat.Format24bppRgb);
                // When the region was clipped at the top, it is placed lower in the output so its
                // bottom meets the output's bottom: a 600-row region in a 644-row output starts at
                // row 44.
                var offset = source.Y == 0 && source.Height < parameters.Height
                                 ? parameters.Height - source.Height
                                 : 0;

                var sourceData = sourceImage.LockBits(new Rectangle(0, 0, sourceImage.Width, sourceImage.Height),
                                                      ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                // The target is locked only over the region's size at the computed row offset, and
                // the copy below moves it row by row, as the target's rows can be longer.
                var targetData = targetBitmap.LockBits(new Rectangle(0, offset, sourceImage.Width, sourceImage.Height),
                                                       ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                for (var row = 0; row < sourceImage.Height; row++)
                {
                    fc2Helper.MemoryCopy(IntPtr.Add(targetData.Scan0, row*targetData.Stride), IntPtr.Add(sourceData.Scan0, row*sourceData.Stride), sourceImage.Width*3);
                }

                targetBitmap.UnlockBits(targetData);
                sourceImage.UnlockBits(sourceData);
                sourceImage.Dispose();

                // The Tag is the gauge code, a comma, then the embedded frame counter that
                // GetOneFrame stored on the image, for example "S8," followed by the counter.
                switch (_filmType)
                {
                    case FilmType.Regular8:
                        targetBitmap.Tag = "R8,";
                        break;
                    case FilmType.Sixteen:
                        targetBitmap.Tag = "16,";
                        break;
                    case FilmType.Super:
                        targetBitmap.Tag = "S16,";
                        break;
                    case FilmType.Nine:
                        targetBitmap.Tag = "9M,";
                        break;
                    default:
                        targetBitmap.Tag = "S8,";
                        break;
                }
                targetBitmap.Tag += image.bitmap.Tag.ToString();
                // Ownership passes to the caller here; clearing targetBitmap keeps the finally
                // block from disposing the returned bitmap, so it disposes only when something
                // above threw.
                var outputBitmap = targetBitmap;
                targetBitmap = null;
                return outputBitmap;
            }
            finally
            {
                if (null != targetBitmap)
                {
                    targetBitmap.Dispose();
                }
            }
        }

        /// <summary>
        /// Refines the sprocket's bottom edge by probing six columns beside the line column
        /// (start.X ± 10, 20, 30; start.X itself is skipped). Each probe walks down at most 20 rows
        /// from start.Y while brightness stays within 10 of brightest, and reports its last bright
        /// row: start.Y − 1 if the first pixel is already dark, or start.Y + 19 if all 20 rows are
        /// bright. The second-smallest of the six is returned, so the single highest edge is
        /// ignored.
        /// </summary>
        private static unsafe int FindRealSprocketBottom(ManagedImage image, Point start, int brightest)
        {
            //Only use every Tolerance-th column in a range, instead of the complete range

            var starters = new List<int>();
            {
                // With X = 1180 the probed columns are 1150, 1160, 1170, 1190, 1200 and 1210.
                var currentPosition = (start.X - SLIDER_MAX);
                while (currentPosition <= (start.X + SLIDER_MAX))
                {
                    if (currentPosition != start.X)
                    {
                        starters.Add(currentPosition);
                    }
                    currentPosition += Tolerance;
                }
            }

            var bottoms = new ConcurrentBag<int>();
            Parallel.ForEach(starters, (x) =>
                                           {
                                               var point = new Point(x, start.Y);
                                               unsafe
                                               {
                                                   var stride = image.stride;
                                                   var offset = (stride*point.Y) + ((image.bitsPerPixel/8)*point.X);

                                                   while (point.Y < start.Y + 20)
                                                   {
                                                       var color = Color.FromArgb(image.data[offset + 2], image.data[offset + 1],
                                                                                  image.data[offset]);
                                                       var brightness = (int) (color.GetBrightness()*100f + 0.5);

                                                       if (brightness < brightest - Tolerance)
                                                       {
                                                           break;
                                                       }

                                                       point.Y += 1;
                                                       offset += (int) stride;
                                                   }
                                               }
                                               {
                                                   // point.Y − 1 is the last bright row, because the
                                                   // walk stops on the first dark one or one past the
                                                   // 20-row limit.
                                                   bottoms.Add(point.Y - 1);
                                               }
                                           });

            {
                // The bag is filled in parallel, so the values are sorted before one is picked.
                var sorted = bottoms.OrderBy(v => v).ToArray();
                {
                    return sorted[1];
                }
            }
        }

        /// <summary>
        /// Used when stabilization is off: there is no image analysis, and the frame is placed from
        /// the gauge's fixed SprocketCorner. For Super8 with no adjustment, left = 1087 − 28 − 904
        /// = 155 and top = 604 − 402 = 202, giving a 904 × 644 frame at (155, 202).
        /// </summary>
        private FrameDescriptor HardwareParseFrame(FilmParameters parameters)
        {
            var descriptor = new FrameDescriptor();

            var corner = parameters.SprocketCorner;
            var x = corner.X;
            var y = corner.Y;
            descriptor.SprocketCorner = new Point(x, y);
            descriptor.VideoFrame = new Rectangle(0, 0, _maxWidth, _maxHeight);

            var left = descriptor.SprocketCorner.X - parameters.LeftOffset - parameters.Width;
            int top;
            // Every gauge computes top the same way; only the parameters differ.
            switch (_filmType)
            {
                case FilmType.Regular8:
                    top = y - parameters.SprocketTopDistance;
                    break;
                case FilmType.Sixteen:
                    top = y - parameters.SprocketTopDistance;
                    break;
                case FilmType.Super:
                    top = y - parameters.SprocketTopDistance;
                    break;
                case FilmType.Nine:
                    top = y - parameters.SprocketTopDistance;
                    break;
                default:
                    top = y - parameters.SprocketTopDistance;
                    break;
            }

            descriptor.FilmFrame = new Rectangle(left, top, parameters.Width, parameters.Height);

            return descriptor;
        }

        /// <summary>
        /// Finds the frame from the image: locates the bright sprocket run, measures its width and
        /// left edge, and refines its bottom. The frame is then placed LeftOffset + Width left of
        /// that edge and SprocketTopDistance above the bottom. Every rejection returns the
        /// descriptor exactly as it was constructed, without a frame.
        /// </summary>
        private FrameDescriptor ParseFrame(ManagedImage image, FilmParameters parameters)
        {
            var descriptor = new FrameDescriptor();

            var sprocketLine = FindSprocketLine(image, parameters);
            if (null == sprocketLine)
            {
                return descriptor;
            }

            if (sprocketLine.Point1.Y < 20 && sprocketLine.Length < 30)
            {
                return descriptor;
            }

            var home = new Point(parameters.SprocketHorizontalCenter, parameters.SprocketVerticalTop);
            int maximumLineLength;
            int consistentSize;
            // Limits per gauge, used only when the run reaches the bottom row: for Super8 such a
            // run is rejected if it is longer than 240 rows, shorter than 60, or wider than 190
            // pixels.
            switch (_filmType)
            {
                case FilmType.Regular8:
                    maximumLineLength = 300;
                    consistentSize = 210;
                    break;
                case FilmType.Sixteen:
                    maximumLineLength = 150;
                    consistentSize = 100;
                    break;
                case FilmType.Super:
                    maximumLineLength = 150;
                    consistentSize = 100;
                    break;
                case FilmType.Nine:
                    maximumLineLength = 214;
                    consistentSize = 80;
                    break;
                default:
                    maximumLineLength = 160;
                    consistentSize = 200;
                    break;
            }

            // Must run before the width check below and before AverageLeftExtent is read as the
            // left edge.
            FillOutTotalWidth(image, sprocketLine);

            if (sprocketLine.Point2.Y >= (_maxHeight - 1))
            {
                if (sprocketLine.Length > consistentSize + 40 ||
                    sprocketLine.Length < 60 ||
                    sprocketLine.TotalWidth > (maximumLineLength + SLIDER_MAX))
                {
                    return descriptor;
                }
            }

            var sprocketCenter = home;
            var sprocketLeft = sprocketLine.AverageLeftExtent;
            // The bottom search starts 10 rows above the run's end and uses the run's reference
            // brightness.
            var sprocketBottom = FindRealSprocketBottom(image, new Point(parameters.SprocketHorizontalCenter, sprocketLine.Point2.Y - Tolerance), sprocketLine.Brightness);
            {
                // home comes from the parameters, so this rejects only a gauge whose
                // SprocketHorizontalCenter and SprocketVerticalTop are both zero.
                if (Point.Empty == sprocketCenter)
                {
                    return descriptor;
                }

                // The corner is the detected left edge of the hole plus the refined bottom; a
                // corner of (1087, 604) gives Super8 the same (155, 202) frame as the fixed
                // placement.
                descriptor.SprocketCorner = new Point(sprocketLeft, sprocketBottom);

                descriptor.VideoFrame = new Rectangle(0, 0, _maxWidth, _maxHeight);

                var left = descriptor.SprocketCorner.X - parameters.LeftOffset - parameters.Width;
                int top;
                switch (_filmType)
                {
                    case FilmType.Regular8:
                        top = sprocketBottom - parameters.SprocketTopDistance;
                        break;
                    case FilmType.Sixteen:
                        top = sprocketBottom - parameters.SprocketTopDistance;
                        break;
                    case FilmType.Super:
                        top = sprocketBottom - parameters.SprocketTopDistance;
                        break;
                    case FilmType.Nine:
                        top = sprocketBottom - parameters.SprocketTopDistance;
                        break;
                    default:
                        top = sprocketBottom - parameters.SprocketTopDistance;
                        break;
                }

                descriptor.FilmFrame = new Rectangle(left, top, parameters.Width, parameters.Height);
            }

            return descriptor;
        }

        /// <summary>
        /// Returns a copy, so the shared table keeps its values; only SprocketTopDistance differs,
        /// by _frameAdjust × 2. An adjustment of 5 turns Super8's 402 into 412, which moves the
        /// frame top 10 rows up.
        /// </summary>
        private FilmParameters GetFilmParameters(FilmType type)
        {
            var frameAdjust = _frameAdjust;
            var stepAdjust = frameAdjust*STEP_AMOUNT;
            var adjust = new FilmParameters(_parameters[type]) {SprocketTopDistance = _parameters[type].SprocketTopDistance + stepAdjust};
            return adjust;
        }

        /// <summary>
        /// Ends the stream once 90 seconds have passed since the last returned frame, releasing the
        /// camera before it throws EndOfStreamException; elapsed time does not grow while the clock
        /// is stopped.
        /// </summary>
        private void ThrowOnTimeout()
        {
            if (_timer.Elapsed < TimeSpan.FromSeconds(EndOfStreamAfterIdleSeconds)) return;
            _camera.StopCapture();
            _camera.Disconnect();
            _camera.Dispose();
            _camera = null;
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Runs on the camera's callback thread. Images that arrive before ReadFrame has supplied a
        /// token source, or after Close, are dropped; otherwise a copy is queued, and TryAdd
        /// without a timeout never blocks the callback.
        /// </summary>
        private void OnIncomingImage(ManagedImage image)
        {
            if (incomingImages.IsAddingCompleted) return;
            if (null == cancellationTokenSource) return;
            var clonedImage = CloneManagedImage(image);
            if (!incomingImages.TryAdd(clonedImage))
            {
                clonedImage.bitmap.Dispose();
                clonedImage.Dispose();
            }
        }

        /// <summary>
        /// Copies the image and returns the copy to the caller, who must dispose it; the finally
        /// block disposes the copy only if it was never handed over.
        /// </summary>
        private static ManagedImage CloneManagedImage(ManagedImage image)
        {
            ManagedImage clonedImage = null;
            {
                try
                {
                    clonedImage = new ManagedImage(image);
                    var result = clonedImage;
                    clonedImage = null;
                    return result;
                }
                finally
                {
                    if (null != clonedImage)
                    {
                        clonedImage.bitmap.Dispose();
                        clonedImage.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Moves one queued image into ColorImage. The wait has no limit before the first frame and
        /// after a pause, and is 90 seconds otherwise, followed by the timeout check. Cancellation,
        /// a closed queue or a wait that ends without an image leave ColorImage unchanged.
        /// </summary>
        private void GetOneFrame()
        {
            if (cancellationTokenSource.IsCancellationRequested) return;
            if (incomingImages.IsAddingCompleted) return;
            ManagedImage image;
            try
            {
                if (_timer.IsRunning)
                {
                    incomingImages.TryTake(out image, (int) (EndOfStreamAfterIdleSeconds*1000), cancellationTokenSource.Token);
                    ThrowOnTimeout();
                }
                else
                {
                    image = incomingImages.Take(cancellationTokenSource.Token);
                }
            }
            catch (OperationCanceledException)
            {
                image = null;
            }
            catch (InvalidOperationException)
            {
                throw new EndOfStreamException();
            }
            if (null == image)
            {
                return;
            }

            // The queued copy is converted into the shared ColorImage and then disposed, so only
            // ColorImage holds the frame afterwards.
            image.Convert(FlyCapture2Managed.PixelFormat.PixelFormatBgr, ColorImage);
            // The counter is stored as the bitmap tag and later appended to the output Tag.
            ColorImage.bitmap.Tag = image.imageMetadata.embeddedFrameCounter;
            image.bitmap.Dispose();
            image.Dispose();
        }

        /// <summary>
        /// Releases the camera before it reports the cancellation as end of stream.
        /// </summary>
        private void ThrowOnCancellation(CancellationTokenSource tokenSource)
        {
            if (!tokenSource.Token.IsCancellationRequested) return;
            _camera.StopCapture();
            _camera.Disconnect();
            _camera.Dispose();
            _camera = null;
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Checks what ReadFrame needs: an open, connected camera and a token source. A
        /// disconnected camera or a missing token source also releases the camera before the throw.
        /// </summary>
        private void ThrowOnInvalidConditions(CancellationTokenSource tokenSource)
        {
            if (null == _camera)
            {
                throw new InvalidOperationException("Camera is not connected");
            }
            if (!_camera.IsConnected())
            {
                _camera.StopCapture();
                _camera.Dispose();
                _camera = null;
                throw new InvalidOperationException("Camera is not connected");
            }
            if (null == tokenSource)
            {
                _camera.StopCapture();
                _camera.Disconnect();
                _camera.Dispose();
                _camera = null;
                throw new ArgumentNullException("tokenSource");
            }
        }

        /// <summary>
        /// Runs on the helper thread from PowerCamera, with the on/off state passed as an object.
        /// Power-on is skipped when the register named cameraPowerRegister already reads exactly
        /// 0x80000000. Library errors are swallowed, so a failed write goes unreported.
        /// </summary>
        private void AdjustCameraPower(object arg)
        {
            var on = (bool) arg;
            try
            {
                {
                    if (null == _camera)
                    {
                        throw new InvalidOperationException("Camera not initialized");
                    }

                    if (!_camera.IsConnected())
                    {
                        throw new InvalidOperationException("Camera not connected");
                    }

                    const uint cameraPowerRegister = 0x610;
                    const uint on_power = 0x80000000;
                    const uint off_power = 0x00000000;
                    var powerState = (on) ? on_power : off_power;
                    {
                        if (on)
                        {
                            // Only the power-on path reads the register first; power-off always
                            // writes.
                            var power = _camera.ReadRegister(cameraPowerRegister);
                            if (on_power == power)
                            {
                                return;
                            }
                        }
                        _camera.WriteRegister(cameraPowerRegister, powerState);
                    }
                }
            }
            catch (FC2Exception)
            {
            }
        }

        /// <summary>
        /// Waits up to 2000 ms for the power thread, then aborts it so that Open can continue.
        /// </summary>
        private void PowerCamera(bool on)
        {
            var powerThread = new Thread(AdjustCameraPower);
            powerThread.Start(on);
            if (powerThread.Join(2000))
            {
                return;
            }
            powerThread.Abort();
        }

        /// <summary>
        /// Polls every 10 ms until bit 31 of register 0x62C reads zero; the wait has no upper
        /// limit.
        /// </summary>
        private void PollForTriggerReady()
        {
            if (null == _camera)
            {
                throw new InvalidOperationException("Camera not initialized");
            }

            if (!_camera.IsConnected())
            {
                throw new InvalidOperationException("Camera not connected");
            }

            var softwareTriggerRegister = _camera.ReadRegister(0x62C);
            while ((softwareTriggerRegister >> 31) != 0)
            {
                Thread.Sleep(Tolerance);
                softwareTriggerRegister = _camera.ReadRegister(0x62C);
            }
        }

        /// <summary>
        /// Runs once; later calls return at the flag. The queue is disposed only if Close has
        /// already completed adding to it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                if (incomingImages.IsAddingCompleted)
                {
                    incomingImages.Dispose();
                }
                if (null != _camera)
                {
                    _camera.StopCapture();
                    if (_camera.IsConnected())
                    {
                        _camera.Disconnect();
                    }
                    _camera.Dispose();
                }
                if (null != _manager)
                {
                    _manager.Dispose();
                }
                if (null != ColorImage)
                {
                    ColorImage.Dispose();
                }
                if (null != RawImage)
                {
                    RawImage.Dispose();
                }
            }

            _disposed = true;
        }

        /// <summary>
        /// Releases the managed resources and skips finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
