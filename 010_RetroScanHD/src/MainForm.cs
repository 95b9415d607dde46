#define CODE_ANALYSIS
namespace RetroScanHD
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using AlbumLibrary;
    using Common;
    using Controls;
    using Imaging;
    using Properties;
    using HostViews;
    using IOwnerDrawListBoxItem = AlbumLibrary.IOwnerDrawListBoxItem;

    /// <summary>
    /// Utility main form for Retro Scan High Definition.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Number of frames between updating frame rate display.
        /// </summary>
        private const int playbackFpsUpdateFrequency = 10;

        /// <summary>
        /// Sharpening value for a light grain filter.
        /// </summary>
        private const double grainLight = 2.4;

        /// <summary>
        /// Sharpening value for a heavy grain filter.
        /// </summary>
        private const double grainHeavy = 1.8;

        /// <summary>
        /// Sharpening value for no filter enabled.
        /// </summary>
        private const double grainNone = 3.0;

        /// <summary>
        /// Playback frame rate in frames per second.
        /// </summary>
        private const double playbackFrameRate = 17.0;

        /// <summary>
        /// Indicates that the form should close as soon as it is loaded.
        /// </summary>
        private readonly bool shouldClose;

        /// <summary>
        /// Represents an external process to issue a system shut down command.
        /// </summary>
        private readonly ProcessStartInfo shutdown =
            new ProcessStartInfo("shutdown", "-s -f -t 30")
            {
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
            };

        /// <summary>
        /// Represents an external process to cancel a previously issued system
        /// shut down command.
        /// </summary>
        private readonly ProcessStartInfo cancelShutdown =
            new ProcessStartInfo("shutdown", "-a")
            {
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
            };

        /// <summary>
        /// Indicates whether the scan performance indicator should be shown.
        /// </summary>
        private bool showSpeedCounter;

        /// <summary>
        /// Indicates whether the album close screen should be shown.
        /// </summary>
        private bool showAlbumClose;

        /// <summary>
        /// Represents the album library that is physically stored on disk.
        /// </summary>
        private readonly IAlbumPhysical albumPhysical;

        /// <summary>
        /// Represents the album library that is kept in memory while the
        /// application is running.
        /// </summary>
        private readonly IAlbumLibraryMemory albumLibrary;

        /// <summary>
        /// Represents the album display operations.
        /// </summary>
        private readonly IAlbumDisplay albumDisplay;

        /// <summary>
        /// Represents an album of scanned frames.
        /// </summary>
        private FilmFile filmRepresentation;

        /// <summary>
        /// Provides a player for frame representations in separate threads.
        /// </summary>
        private BackgroundPlayer player;

        /// <summary>
        /// Keeps track of the time between frames.
        /// </summary>
        private readonly Stopwatch fpsTimer;

        /// <summary>
        /// Represents the frequency in frames between frame rate updates.
        /// </summary>
        private int fpsUpdateFrequency;

        /// <summary>
        /// Counts the number of frames scanned between frame rate updates.
        /// </summary>
        private int fpsUpdateRequests;

        /// <summary>
        /// Represents the frame rate computed over the last series of frame
        /// scans.
        /// </summary>
        private double fpsAverage;

        /// <summary>
        /// Represents a container for multiple external add-ins.
        /// </summary>
        private readonly Host host;

        /// <summary>
        /// Represents the image pipeline worker.
        /// </summary>
        private ImagePipeline pipeline;

        /// <summary>
        /// Keeps track of the number of Regular 8 frames scanned.
        /// </summary>
        private int framesRegular;

        /// <summary>
        /// Keeps track of the number of Super 8 frames scanned.
        /// </summary>
        private int framesSuper8;

        /// <summary>
        /// Keeps track of the number of 16 mm frames scanned.
        /// </summary>
        private int frames16;

        /// <summary>
        /// Keeps track of the number of Super 16 mm frames scanned.
        /// </summary>
        private int framesSuper;

        /// <summary>
        /// Keeps track of the number of 9.5 mm frames scanned.
        /// </summary>
        private int framesNine;

        /// <summary>
        /// Represents a pop-up initial window containing a logo and version
        /// number.
        /// </summary>
        private SplashScreen splashScreen;

        /// <summary>
        /// Represents an asynchronous track that closes the splash screen
        /// after a specified interval.
        /// </summary>
        private BackgroundWorker splashWorker;

        /// <summary>
        /// Record whether the <see cref="CaptureFullFrame"/> property has been
        /// toggled.
        /// </summary>
        private bool captureFullFrame;

        /// <summary>
        /// Record whether the <see cref="CaptureSprocketHole"/> property has
        /// been toggled.
        /// </summary>
        private bool captureSprocketHole;

        /// <summary>
        /// Record whether the <see cref="CalibrateMode"/> property has been
        /// toggled.
        /// </summary>
        private bool calibrateMode;

        /// <summary>
        /// Record whether the <see cref="AnalysisMode"/> property has been
        /// toggled.
        /// </summary>
        private bool analysisMode;

        /// <summary>
        /// Record whether the <see cref="ZoomMode"/> property has been
        /// toggled.
        /// </summary>
        private bool zoomMode;

        /// <summary>
        /// See if we are doing an initial image adjustment, so that
        /// chkSetup_CheckedChanged won't step on itself.
        /// </summary>     
        private int doingSetup;

        /// <summary>
        /// Record the current offset for all colors.
        /// </summary>
        private ColorAdjustment colorOffset;

        /// <summary>
        /// Record the current rotation setting.
        /// </summary>
        private int rotation;

        /// <summary>
        /// Record the current film type index.
        /// </summary>
        private int currentFilmType;

        /// <summary>
        /// Main user interface for Retro Scan high definition.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "I'm too lazy to figure out all exceptions that " + 
                "might be thrown during Add-In initialization.")]
        public MainForm()
        {
            this.InitializeComponent();

            // Make sure there's a configuration file to be found.
            MainForm.DeployConfigurationFile();

            // Set up all state-sensitive UI resources.
            this.ShowSpeedCounter = false;
            this.ShowAlbumClose = false;
            this.CaptureFullFrame = false;
            this.CaptureSprocketHole = false;
            this.CalibrateMode = false;
            this.AnalysisMode = false;
            this.ZoomMode = false;
            this.fpsTimer = new Stopwatch();

            // Adjust scan colors.
            this.rbPositive.Checked = true;
            this.doingSetup = 0;
            this.tbrRed.Value = RetroScanConfiguration.RedAdjustment;
            this.tbrGreen.Value = RetroScanConfiguration.GreenAdjustment;
            this.tbrBlue.Value = RetroScanConfiguration.BlueAdjustment;
            this.tbrGamma.Value = RetroScanConfiguration.GammaAdjustment;
            this.currentFilmType = RetroScanConfiguration.FilmType;
            this.cbxFilmType.SelectedIndex = this.currentFilmType;
            this.chkGrain.Checked = RetroScanConfiguration.GrainReduction;

            // Set up background operations.
            this.fpsUpdateFrequency = playbackFpsUpdateFrequency;
            this.fpsUpdateRequests = 0;
            ValidateSelectedDrives();

            // Make sure all capture drives have a RetroScan Capture folder.
            string root = Path.Combine(
                RetroScanConfiguration.CaptureDrive,
                Resources.RetroScan_CaptureFolder);
            if (!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }

            this.SetupMainFormControlLogic();
            this.SetupScanPageControlLogic();
            this.SetupViewPageControlLogic();
            this.SetupExportPageControlLogic();

            // Set up album display.
            this.albumDisplay = this.lbxAlbum;
            this.albumPhysical = new AlbumPhysical();
            this.albumLibrary = new AlbumLibraryMemory();
            this.albumDisplay.Initialize(this.albumLibrary);
            this.InitialScanOfAlbums();

            // Start the player.
            this.SetupPlayer();

            // Show the diagnostic splash screen.
            this.scalableImageControl.Initialize(
                this.ehostImage.Width,
                this.ehostImage.Height);

            this.scalableImageControl.ShowImage(Resources.retroscan_screen_big);

            // Initialize display related variables.
            this.albumDisplay.ActiveAlbum = null;
            this.filmRepresentation = null;
            this.tbarFraming.Value = RetroScanConfiguration.FrameAdjustment;

            this.shouldClose = false;
            
            // Create the video add-in host.
            try
            {
                this.host = new Host(true);
            }
            catch (Exception ex)
            {
                var message = string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.MainForm_Error_Loading_PlugIns,
                    ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                FlatForm.ShowMessage(message);

                this.shouldClose = true;
            }
            
            this.pipeline = null;
            this.ColorOffset = new ColorAdjustment(
                RetroScanConfiguration.RedAdjustment,
                RetroScanConfiguration.GreenAdjustment,
                RetroScanConfiguration.BlueAdjustment,
                RetroScanConfiguration.GammaAdjustment,
                false);
            this.Rotation = RetroScanConfiguration.Rotation;

            this.chkEnhance.Checked = RetroScanConfiguration.Enhance;

            // Push rotation control and displays to record.
            this.tbrRotation.Value = Rotation;
            this.scalableImageControl.ShowPaused(false);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the scan performance
        /// indicator should be shown.
        /// </summary>
        private bool ShowSpeedCounter
        {
            get
            {
                return this.showSpeedCounter;
            }

            set
            {
                this.showSpeedCounter = value;
                if (value)
                {
                    if (this.fpsTimer != null)
                    {
                        this.fpsTimer.Start();
                    }
                }
                else
                {
                    if (this.fpsTimer != null)
                    {
                        this.fpsTimer.Stop();
                    }
                }

                this.scalableImageControl.ShowSpeedCounter(value);
                RedrawControls();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Close
        /// button used on the album page should be visible.
        /// </summary>
        private bool ShowAlbumClose
        {
            get
            {
                return this.showAlbumClose;
            }

            set
            {
                this.showAlbumClose = value;
                RedrawControls(true);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether full frame capture is
        /// diagnosed.
        /// </summary>
        private bool CaptureFullFrame
        {
            get
            {
                return this.captureFullFrame;
            }

            set
            {
                this.captureFullFrame = value;
                this.scalableImageControl.ShowDiagnosticIndicator(value);
                RedrawControls();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether sprocket hole capture is
        /// diagnosed.
        /// </summary>
        private bool CaptureSprocketHole
        {
            get
            {
                return this.captureSprocketHole;
            }

            set
            {
                this.captureSprocketHole = value;
                this.scalableImageControl.ShowSprocketHoles(value);
                RedrawControls();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we are diagnosing calibration.
        /// </summary>
        private bool CalibrateMode
        {
            get
            {
                return this.calibrateMode;
            }

            set
            {
                this.calibrateMode = value;
                this.scalableImageControl.ShowCalibration(
                    value,
                    this.currentFilmType,
                    RetroScanConfiguration.TriggerMode && RetroScanConfiguration.HardwareTrigger);
                RedrawControls();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we are diagnosing analysis.
        /// </summary>
        private bool AnalysisMode
        {
            get
            {
                return this.analysisMode;
            }

            set
            {
                this.analysisMode = value;
                this.scalableImageControl.ShowAnalysisIndicator(value);
                RedrawControls();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating color value adjustments.
        /// </summary>
        private ColorAdjustment ColorOffset
        {
            get
            {
                return this.colorOffset;
            }

            set
            {
                this.colorOffset = value;
                if (pipeline != null)
                {
                    ImagePipeline.ColorOffset = value;
                }
            }
        }

        /// <summary>
        /// Gets the adjusted grain reduction level.
        /// </summary>
        private static double Sharpening
        {
            get
            {
                if (!RetroScanConfiguration.GrainReduction)
                {
                    return grainNone;
                }

                if (RetroScanConfiguration.GrainReductionLevel == "Light")
                {
                    return grainLight;
                }

                return grainHeavy;
            }
        }

        /// <summary>
        /// Gets or sets the exposure adjustment level.
        /// </summary>
        private int Rotation
        {
            get
            {
                return this.rotation;
            }

            set
            {
                this.rotation = value;
                if (this.pipeline == null)
                {
                    return;
                }

                double size = this.rotation / 1000.0;
                ImagePipeline.AdjustExposureLevel(size);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we are diagnosing zooming.
        /// </summary>
        private bool ZoomMode
        {
            get
            {
                return this.zoomMode;
            }

            set
            {
                this.zoomMode = value;
                this.scalableImageControl.ShowZoomIndicator(value);
                RedrawControls();
            }
        }

        /// <summary>
        /// Create the background player used for film playback.
        /// </summary>
        private void SetupPlayer()
        {
            this.player = new BackgroundPlayer();
            this.player.FrameRate = MainForm.playbackFrameRate;
            this.player.ProgressChanged +=
                (sender, e) =>
                {
                    BackgroundPlayer worker = (BackgroundPlayer)sender;
                    if (PlaybackDirection.Backward == worker.Direction && this.trackbar.Value == 0 ||
                        PlaybackDirection.Forward == worker.Direction && this.trackbar.Maximum == this.trackbar.Value)
                    {
                        worker.CancelAsync();
                        return;
                    }

                    int frame = PlaybackDirection.Forward == worker.Direction ?
                        worker.StartFrame + e.ProgressPercentage :
                        worker.StartFrame - e.ProgressPercentage;
                    frame = Math.Min(frame, this.trackbar.Maximum);
                    frame = Math.Max(frame, 0);
                    this.trackbar.Value = frame;
                };
            this.player.RunWorkerCompleted +=
                (sender, e) =>
                {
                    this.rbStopPlay.PerformClick();
                    if (!this.chkPlayAlbum.Checked)
                    {
                        return;
                    }

                    if (this.lbxAlbum.SelectedIndex >= this.lbxAlbum.Items.Count - 1)
                    {
                        return;
                    }

                    if (!e.Cancelled)
                    {
                        return;
                    }

                    this.lbxAlbum.SelectedIndex += 1;
                    Film nextFilm = (Film)this.lbxAlbum.SelectedItem;
                    this.DisplayFilm(nextFilm, 0);
                    this.rbPlayForward.PerformClick();
                };
        }

        /// <summary>
        /// Make sure that at least the currently selected drives are still
        /// in our drive list.
        /// </summary>
        private static void ValidateSelectedDrives()
        {
            string captureDrive = RetroScanConfiguration.CaptureDrive;
            string exportDrive = RetroScanConfiguration.ExportDrive;
            List<DriveInfo> fixedDrives = DriveInfo.GetDrives()
                .Where(d => d.DriveType == DriveType.Fixed && d.IsReady).ToList();
            IEnumerable<DriveInfo> anyDrives = DriveInfo.GetDrives()
                .Where(d => (d.DriveType == DriveType.Removable ||
                            d.DriveType == DriveType.Fixed) &&
                            d.IsReady);
            
            if (1 != fixedDrives.Count(d => d.Name == captureDrive))
            {
                RetroScanConfiguration.CaptureDrive = "C:\\";
            }

            if (1 != anyDrives.Count(d => d.Name == exportDrive))
            {
                RetroScanConfiguration.ExportDrive = "C:\\";
            }
        }

        /// <summary>
        /// Return to album display mode (or scan) from whatever situation
        /// we're in.
        /// </summary>
        private void ReturnSafelyToScanMode()
        {
            this.ShowAlbumClose = false;
            this.AllowVisibleMainSortNumber(); // albums can't be sorted by reel: back to title before the albums show
            string title = this.albumDisplay.ActiveAlbum;
            this.albumDisplay.ActiveAlbum = null;
            this.DisplayFilm(null, 0);
            this.lbxAlbum.SelectItem(title);
            this.rbScan.PerformClick();
        }

        /// <summary>
        /// Initial configuration of local application data.
        /// </summary>
        private static void DeployConfigurationFile()
        {
            string localFile =
                Path.Combine(
                    Environment.GetFolderPath(GlobalValues.SpecialInstallFolder),
                    Application.CompanyName,
                    Application.ProductName,
                    "RetroScan.xml");
            if (localFile == null || string.IsNullOrWhiteSpace(localFile))
            {
                throw new InvalidOperationException("Invalid path to configuration file.");
            }

            if (File.Exists(localFile))
            {
                return;
            }

            string localDir = Path.GetDirectoryName(localFile);
            if (localDir == null || string.IsNullOrWhiteSpace(localDir))
            {
                throw new InvalidOperationException("Invalid path to configuration file.");
            }

            if (!Directory.Exists(localDir))
            {
                Directory.CreateDirectory(localDir);
            }

            Assembly a = Assembly.GetExecutingAssembly();
            const string ConfigName = "RetroScanHD.RetroScan.xml";
            using (Stream s = a.GetManifestResourceStream(ConfigName))
            {
                XElement x = XElement.Load(s);
                x.Save(localFile);
            }
        }

        /// <summary>
        /// Show the initialization screen with a timed delay.
        /// </summary>
        /// <param name="name">Registered owner's name.</param>
        private void ShowSplash(string name)
        {
            this.splashScreen = 
                new SplashScreen(name, Resources.VersionString, RetroScanConfiguration.TriggerMode);

            this.splashScreen.StartPosition = FormStartPosition.Manual;
            this.splashScreen.Location = new Point(
                this.Location.X + (this.Width - this.splashScreen.Width) / 2,
                this.Location.Y + (this.Height - this.splashScreen.Height) / 2);

            this.splashScreen.Show(this);

            this.splashWorker = new BackgroundWorker();
            this.splashWorker.DoWork +=
                (sender, args) =>
                {
                    Thread.Sleep(2000);
                };
            this.splashWorker.RunWorkerCompleted +=
                (sender, args) =>
                {
                    this.splashScreen.Hide();
                };
            this.splashWorker.WorkerReportsProgress = false;
            this.splashWorker.WorkerSupportsCancellation = false;
            this.splashWorker.RunWorkerAsync();
        }

        #region Redraw Control

        /// <summary>
        /// Invalidate the infrastructure such that all controls are redrawn.
        /// </summary>
        private void RedrawControls(bool force = false)
        {
            this.Invalidate(true);
            if (force)
            {
                this.Update();
            }
        }

        #endregion

        #region Setup Control Logic

        /// <summary>
        /// Set up the logic to set all #MainForm controls.
        /// </summary>
        private void SetupMainFormControlLogic()
        {
            this.btnCloseAlbum.AllowVisible = this.AllowVisibleMainFormAlbumClose;
            this.btnCloseAlbum.AllowPress = this.AllowPressMainFormAlbumClose;
            this.rbSortNumber.AllowVisible = this.AllowVisibleMainSortNumber;
            this.btnSetup.AllowPress = this.AllowCheckMainSetup;
            this.lbxAlbum.AllowClick = this.AllowActiveMainListBox;
            this.labelAlbumTitle.AllowVisible = this.AllowVisibleMainLabelAlbumTitle;
            this.rbSortDate.AllowCheck = this.AllowCheckMainSort;
            this.rbSortTitle.AllowCheck = this.AllowCheckMainSort;
            this.rbSortNumber.AllowCheck = this.AllowCheckMainSort;
        }

        /// <summary>
        /// Determine if the Sorting radiobuttons are allowed.
        /// </summary>
        /// <returns>True when Sorting radiobuttons are allowed, false otherwise.
        /// </returns>
        private bool AllowCheckMainSort()
        {
            return !this.rbStart.Checked && !this.chkSetup.Checked &&
                !object.ReferenceEquals(this.tabOperator.SelectedTab, this.pageExport);
        }

        /// <summary>
        /// Determine if the <see cref="btnCloseAlbum"/> control should be visible.
        /// </summary>
        /// <returns>True when <see cref="btnCloseAlbum"/> should be visible and
        /// false otherwise.</returns>
        private bool AllowVisibleMainFormAlbumClose()
        {
            return this.ShowAlbumClose;
        }

        /// <summary>
        /// Determine if the <see cref="btnCloseAlbum"/> control is allowed to be pressed.
        /// </summary>
        /// <returns>True when <see cref="btnCloseAlbum"/> is allowed to be pressed or
        /// false if <see cref="btnCloseAlbum"/> button is not allowed to be pressed.
        /// </returns>
        private bool AllowPressMainFormAlbumClose()
        {
            return !this.rbStart.Checked && 
                !this.chkSetup.Checked;
        }

        /// <summary>
        /// Determine if the <see cref="rbSortNumber"/> control should be visible.
        /// </summary>
        /// <returns>True when <see cref="rbSortNumber"/> should be visible and
        /// false otherwise.</returns>
        private bool AllowVisibleMainSortNumber()
        {
            bool visible = this.ShowAlbumClose;

            if (!visible && this.rbSortNumber.Checked)
            {
                this.rbSortTitle.PerformClick();
            }

            return visible;
        }

        /// <summary>
        /// Determine if the Setup checkbox is allowed to be checked.
        /// </summary>
        /// <returns>True when Setup may be checked properly and false
        /// if not.</returns>
        private bool AllowCheckMainSetup()
        {
            return !this.rbStart.Checked && !this.chkSetup.Checked &&
                this.rbStopPlay.Checked;
        }

        /// <summary>
        /// Determine when <see cref="lbxAlbum"/> is allowed to initiate a click.
        /// </summary>
        /// <returns>True when <see cref="lbxAlbum"/> is allowed to initiate click.</returns>
        private bool AllowActiveMainListBox()
        {
            return !this.rbStart.Checked && !this.chkSetup.Checked &&
                this.rbStopPlay.Checked &&
                !object.ReferenceEquals(this.tabOperator.SelectedTab, this.pageExport);
        }

        /// <summary>
        /// Determine when <see cref="labelAlbumTitle"/> is allowed to be visible.
        /// </summary>
        /// <returns>True when <see cref="labelAlbumTitle"/> is allowed to be visible.</returns>
        private bool AllowVisibleMainLabelAlbumTitle()
        {
            return this.ShowAlbumClose;
        }

        /// <summary>
        /// Set up the logic to set all #pageScan controls.
        /// </summary>
        private void SetupScanPageControlLogic()
        {
            this.labelFrames.AllowVisible = this.AllowVisibleScanFramesAndFeet;
            this.labelFramesValue.AllowVisible = this.AllowVisibleScanFramesAndFeet;
            this.labelFeet.AllowVisible = this.AllowVisibleScanFramesAndFeet;
            this.labelFeetValue.AllowVisible = this.AllowVisibleScanFramesAndFeet;
            this.labelFilmType.AllowVisible = this.AllowVisibleScanFilmType;
            this.chkSetup.AllowCheck = this.AllowCheckScanSetup;
            this.rbStart.AllowCheck = this.AllowCheckScanStart;
            this.rbStop.AllowCheck = this.AllowCheckScanStop;
            this.chkCalibrate.AllowCheck = this.AllowCheckCalibrate;
            this.chkPause.AllowCheck = this.AllowCheckPause;
            this.tbarFraming.AllowScroll = this.AllowScrollScanFramer;
            this.tbrRotation.AllowScroll = this.AllowScrollScanRotation;
            this.tbrRotation.AllowVisible = AllowVisibleScanRotation;
            this.lblAutoLevel.AllowVisible = AllowVisibleScanRotation;
            this.rbNegative.AllowCheck = this.AllowCheckScanNegative;
            this.rbPositive.AllowCheck = this.AllowCheckScanNegative;
            this.chkEnhance.AllowCheck = this.AllowCheckScanFlat;
            this.tbrRed.AllowScroll = this.AllowColorAdjustment;
            this.tbrGreen.AllowScroll = this.AllowColorAdjustment;
            this.tbrBlue.AllowScroll = this.AllowColorAdjustment;
            this.tbrGamma.AllowScroll = this.AllowColorAdjustment;
            this.btnMasterUp.AllowPress = this.AllowColorAdjustment;
            this.btnMasterDown.AllowPress = this.AllowColorAdjustment;
            this.btnDefaults.AllowPress = this.AllowColorAdjustment;
            this.chkGainBoost.AllowCheck = AllowCheckGainBoost;
        }

        /// <summary>
        /// Determine if <see cref="chkGainBoost"/> may be checked.
        /// </summary>
        /// <returns>True when <cref>chkGainBoost</cref> may be checked and false if not.</returns>
        private static bool AllowCheckGainBoost()
        {
            return !RetroScanConfiguration.Stabilization && !RetroScanConfiguration.AutoExposure;
        }

        /// <summary>
        /// Determine when we may make color adjustments.
        /// </summary>
        /// <returns>True when color adjustments may be made, false otherwise..</returns>
        private bool AllowColorAdjustment()
        {
            return !this.chkCalibrate.Checked;
        }

        /// <summary>
        /// Determine if the Pause checkbox is allowed to be checked.
        /// </summary>
        /// <returns>True when Pause may be checked properly and false
        /// if not.</returns>
        private bool AllowCheckPause()
        {
            return this.rbStart.Checked;
        }

        /// <summary>
        /// Determine if the Calibrate checkbox is allowed to be checked.
        /// </summary>
        /// <returns>True when Calibrate may be checked properly and false
        /// if not.</returns>
        private bool AllowCheckCalibrate()
        {
            return
                !this.rbStart.Checked &&
                !this.chkSetup.Checked &&
                !this.CaptureSprocketHole &&
                !this.CaptureFullFrame &&
                !this.AnalysisMode &&
                !this.ZoomMode;
        }

        /// <summary>
        /// Determine if the <see cref="tbrRotation"/> control may be scrolled.
        /// </summary>
        /// <returns>True when <cref>tbrRotation</cref> may be scrolled and false if not.</returns>
        private bool AllowScrollScanRotation()
        {
            return (this.rbStart.Checked || this.chkSetup.Checked) && !this.chkCalibrate.Checked;
        }

        /// <summary>
        /// Determine if the <see cref="tbrRotation"/> control should be visible.
        /// </summary>
        /// <returns>True when <cref>tbrRotation</cref> should be visible and false if not.</returns>
        private static bool AllowVisibleScanRotation()
        {
            return RetroScanConfiguration.AutoExposure;
        }

        /// <summary>
        /// Determine if the <see cref="tbarFraming"/> control may be scrolled.
        /// </summary>
        /// <returns>True when <cref>tbarFraming</cref> may be scrolled and false if not.</returns>
        private bool AllowScrollScanFramer()
        {
            bool allow = (this.rbStart.Checked || this.chkSetup.Checked) &&
                (this.pipeline != null && !RetroScanConfiguration.AutoExposure &&
                RetroScanConfiguration.Stabilization);

            this.tbarFraming.Enabled = allow;
            if (!this.tbarFraming.Enabled)
            {
                this.tbarFraming.Value = 0;
            }

            return allow;
        }

        /// <summary>
        /// Determine if the Frames and Feet controls are supposed to be
        /// visible.
        /// </summary>
        /// <returns>True when the Frames and Feet controls are supposed to be
        /// visible, false otherwise.</returns>
        private bool AllowVisibleScanFramesAndFeet()
        {
            return this.rbStart.Checked;
        }

        /// <summary>
        /// Determine if the Film type control is supposed to be visible.
        /// </summary>
        /// <returns>True when the Film type combo box is supposed to be
        /// visible, false otherwise.</returns>
        private bool AllowVisibleScanFilmType()
        {
            return true;
        }

        /// <summary>
        /// Determine if the Setup checkbox is allowed to be checked.
        /// </summary>
        /// <returns>True when Setup may be checked properly and false
        /// if not.</returns>
        private bool AllowCheckScanSetup()
        {
            bool allowCheck = this.chkSetup.Checked || !this.rbStart.Checked;
            if (this.doingSetup != 0)
            {
                allowCheck = false;
            }

            if (allowCheck)
            {
                RedrawControls();
            }

            return allowCheck;
        }

        /// <summary>
        /// Determine if the Start radiobutton is allowed to be checked.
        /// </summary>
        /// <returns>True when Start may be checked properly and false
        /// if not.</returns>
        private bool AllowCheckScanStart()
        {
            bool allowCheck = !this.chkSetup.Checked && this.doingSetup == 0 &&
                this.ShowAlbumClose && this.rbStop.Checked;
            if (this.ZoomMode)
            {
                allowCheck = false;
            }

            if (allowCheck)
            {
                RedrawControls();
            }

            if (!this.chkSetup.Checked && !this.ShowAlbumClose)
            {
                FlatForm.ShowMessage(
                    Resources.MainForm_AllowCheckScanStart_You_must_select_an_album_to_scan_your_film_to_);
            }

            return allowCheck;
        }

        /// <summary>
        /// Determine if the Stop radiobutton is allowed to be checked.
        /// </summary>
        /// <returns>True when Stop may be checked properly and false
        /// if not.</returns>
        private bool AllowCheckScanStop()
        {
            bool allowCheck = this.rbStart.Checked;
            if (allowCheck)
            {
                RedrawControls();
            }

            return allowCheck;
        }

        /// <summary>
        /// Determine if the <see cref="rbNegative"/> and
        /// <see cref="rbPositive"/> controls are allowed to
        /// be checked.
        /// </summary>
        /// <returns>True when <see cref="rbNegative"/> and
        /// <see cref="rbPositive"/> controls are allowed to
        /// be checked and false if not.</returns>
        private bool AllowCheckScanNegative()
        {
            return !this.chkSetup.Checked && !this.rbStart.Checked;
        }

        /// <summary>
        /// Determine if the <see cref="chkEnhance"/> control is allowed to
        /// be checked.
        /// </summary>
        /// <returns>True when <see cref="chkEnhance"/> control is allowed to
        /// be checked and false if not.</returns>
        private bool AllowCheckScanFlat()
        {
            return true;
        }

        /// <summary>
        /// Set up the logic to set all #pageView controls.
        /// </summary>
        private void SetupViewPageControlLogic()
        {
            this.rbPlayBackwards.AllowCheck = this.AllowCheckViewPlayBackwards;
            this.btnStepBack.AllowPress = this.AllowPressViewStepBackwards;
            this.rbStopPlay.AllowCheck = this.AllowCheckViewPlayStop;
            this.btnStepForward.AllowPress = this.AllowPressViewStepForwards;
            this.rbPlayForward.AllowCheck = this.AllowCheckViewPlayForwards;
            this.trackbar.AllowScroll = this.AllowScrollViewTrackbar;
            this.btnExport.AllowPress = this.AllowPressViewExport;
            this.btnSnapshot.AllowPress = this.AllowPressViewSnapshot;
        }
        
        /// <summary>
        /// Determine if the <see cref="rbPlayBackwards"/> control is allowed
        /// to be checked.
        /// </summary>
        /// <returns>True when <see cref="rbPlayBackwards"/> control is allowed to
        /// be checked and false if not.</returns>
        private bool AllowCheckViewPlayBackwards()
        {
            return this.rbStopPlay.Checked && 
                this.trackbar.Value > 0;
        }

        /// <summary>
        /// Determine if the <see cref="btnStepBack"/> control is allowed
        /// to be pressed.
        /// </summary>
        /// <returns>True when <see cref="btnStepBack"/> control is allowed to
        /// be pressed and false if not.</returns>
        private bool AllowPressViewStepBackwards()
        {
            return this.rbStopPlay.Checked &&
                this.trackbar.Value > 0;
        }

        /// <summary>
        /// Determine if the <see cref="rbStopPlay"/> control is allowed
        /// to be checked.
        /// </summary>
        /// <returns>True when <see cref="rbStopPlay"/> control is allowed to
        /// be checked and false if not.</returns>
        private bool AllowCheckViewPlayStop()
        {
            return this.rbPlayBackwards.Checked || 
                this.rbPlayForward.Checked;
        }

        /// <summary>
        /// Determine if the <see cref="btnStepForward"/> control is allowed
        /// to be pressed.
        /// </summary>
        /// <returns>True when <see cref="btnStepForward"/> control is allowed to
        /// be pressed and false if not.</returns>
        private bool AllowPressViewStepForwards()
        {
            return this.rbStopPlay.Checked &&
                this.trackbar.Value < this.trackbar.Maximum;
        }

        /// <summary>
        /// Determine if the <see cref="rbPlayForward"/> control is allowed
        /// to be checked.
        /// </summary>
        /// <returns>True when <see cref="rbPlayForward"/> control is allowed to
        /// be checked and false if not.</returns>
        private bool AllowCheckViewPlayForwards()
        {
            return this.rbStopPlay.Checked &&
                this.trackbar.Minimum != this.trackbar.Maximum;
        }

        /// <summary>
        /// Determine if the <see cref="trackbar"/> control is allowed
        /// to be scrolled.
        /// </summary>
        /// <returns>True when <see cref="trackbar"/> control is allowed to
        /// be scrolled and false if not.</returns>
        private bool AllowScrollViewTrackbar()
        {
            return this.rbStopPlay.Checked;
        }

        /// <summary>
        /// Determine if the <see cref="btnExport"/> control is allowed
        /// to be checked.
        /// </summary>
        /// <returns>True when <see cref="btnExport"/> control is allowed to
        /// be checked and false if not.</returns>
        private bool AllowPressViewExport()
        {
            return this.rbStopPlay.Checked && 
                this.trackbar.Minimum != this.trackbar.Maximum;
        }

        /// <summary>
        /// Determine if the <see cref="btnSnapshot"/> control is allowed
        /// to be checked.
        /// </summary>
        /// <returns>True when <see cref="btnSnapshot"/> control is allowed to
        /// be checked and false if not.</returns>
        private bool AllowPressViewSnapshot()
        {
            return
                this.trackbar.Minimum != this.trackbar.Maximum &&
                this.filmRepresentation != null;
        }

        /// <summary>
        /// Set up the logic to set all #pageExport controls.
        /// </summary>
        private void SetupExportPageControlLogic()
        {
            this.btnExportGo.AllowPress = this.AllowPressExportButtonGo;
        }

        /// <summary>
        /// Determine if the <see cref="btnExportGo"/> button is allowed to be pressed.
        /// </summary>
        /// <returns>True when <see cref="btnExportGo"/> button is allowed to be
        /// pressed and false if not.</returns>
        private bool AllowPressExportButtonGo()
        {
            return
                (this.lbxAlbum.SelectedItem != null) ||
                this.chkExportAlbum.Checked;
        }

        #endregion

        #region Button Pushes

        /// <summary>
        /// Callback for thread call to push the start button.
        /// </summary>
        /// <param name="button">Indicates the Start radio button.</param>
        private delegate void ButtonClicker(RadioButton button);

        /// <summary>
        /// Click the specified button.
        /// </summary>
        /// <param name="button">Button to be clicked if it's not already
        /// checked.</param>
        private static void ClickTheButton(RadioButton button)
        {
            if (!button.Checked)
            {
                button.PerformClick();
            }
        }

        /// <summary>
        /// Callback for thread call to push (check and uncheck) Setup.
        /// </summary>
        /// <param name="box">Indicates the Setup check box.</param>
        private delegate void ButtonUnchecker(CheckBox box);

        /// <summary>
        /// Uncheck the box.
        /// </summary>
        /// <param name="box">Box to be clicked if it's not already
        /// checked.</param>
        private static void UncheckTheBox(CheckBox box)
        {
            box.Checked = false;
        }

        #endregion

        #region Export Support


        /// <summary>
        /// Get the export work item description.
        /// </summary>
        /// <returns>The export work item description.</returns>
        private ExportWorkItem GetExportWorkItem()
        {
            if (this.lbxAlbum.SelectedItem == null && !this.chkExportAlbum.Checked)
            {
                throw new InvalidOperationException(
                    "Can't export a single film if no film is selected.");
            }

            Size s = new Size(720, 480);

            if (this.rbExportSD.Checked && RetroScanConfiguration.VideoStandard == "NTSC")
            {
                s = new Size(720, 480);
            }

            if (this.rbExportSD.Checked && RetroScanConfiguration.VideoStandard == "PAL")
            {
                s = new Size(720, 576);
            }

            if (this.rbExportHD.Checked && RetroScanConfiguration.HighDefinitionResolution == "360p")
            {
                s = new Size(480, 360);
            }

            if (this.rbExportHD.Checked && RetroScanConfiguration.HighDefinitionResolution == "720p")
            {
                s = new Size(1280, 720);
            }

            if (this.rbExportHD.Checked && RetroScanConfiguration.HighDefinitionResolution == "1080p")
            {
                s = new Size(1920, 1080);
            }

            double aspect = this.rbExportSD.Checked ? RetroScanConfiguration.VideoStandard == "NTSC" ? 10.0 / 11.0 : 12.0 / 11.0 : 1.0;

            double rate = RetroScanConfiguration.ExportSpeed == "1:1" ?
                RetroScanConfiguration.VideoStandard == "NTSC" ? 29.97 : 25.0 : MainForm.playbackFrameRate;

            List<Film> exportFilms = new List<Film>();
            if (this.chkExportAlbum.Checked)
            {
                exportFilms.AddRange(this.albumLibrary.GetFilms(
                    this.albumDisplay.ActiveAlbum));
            }
            else
            {
                exportFilms.Add((Film)this.lbxAlbum.SelectedItem);
            }

            int totalFrames = exportFilms.Select(f =>
                    f.Regular8Frames + f.Super8Frames + f.SixteenFrames + f.SuperFrames + f.NineFrames).Sum();


            int CW = 0;
            int CH = 0;
            if (this.chkCleanCrop.Checked)
            {
                CW = 4;
                CH = 4;
            }

            return new ExportWorkItem()
            {
                IsMovie = this.rbExportMov.Checked,
                ShutdownWhenDone = this.chkShutdownAfterExport.Checked,
                AspectRatio = aspect,
                FrameRate = rate,
                Size = s,
                TotalFrames = totalFrames,
                AlbumTitle = this.albumDisplay.ActiveAlbum,
                InputFiles = from film in exportFilms.OrderBy(f => f.Title)
                             select film.FileName,
                CropWidth = CW,
                CropHeight = CH,
            };
        }

        /// <summary>
        /// Separate the file name, with no extensions, from the path given.
        /// </summary>
        /// <param name="path">Path whose file name without extensions is wanted</param>
        /// <returns>File name without extensions.</returns>
        private static string GetExportNameWithoutExtension(string path)
        {
            if (path == null || string.IsNullOrWhiteSpace(path))
            {
                throw new InvalidOperationException("Invalid input path or file.");
            }

            string f = Path.GetFileNameWithoutExtension(path);
            if (f == null || string.IsNullOrWhiteSpace(f))
            {
                throw new InvalidOperationException("Invalid input path or file.");
            }

            string[] parts = f.Split('.');
            if (parts.Length < 1)
            {
                throw new InvalidOperationException("Invalid input path or file.");
            }

            string p = Path.GetDirectoryName(path) ?? string.Empty;
            return Path.Combine(p, parts[0]);
        }

        #endregion

        #region Snapshot Support

        /// <summary>
        /// Scale an image to a display size while preserving its aspect ratio.
        /// </summary>
        /// <param name="imageWidth">Image width to scale.</param>
        /// <param name="imageHeight">Image height to scale.</param>
        /// <param name="displayWidth">Display width into which the image must
        /// fit.</param>
        /// <param name="displayHeight">Display height into which the image must
        /// fit.</param>
        /// <returns>The scaled image size.</returns>
        private static Size ScalePreserveAspect(
            int imageWidth,
            int imageHeight,
            int displayWidth,
            int displayHeight)
        {
            int matchingHeight = (int)(((double)imageHeight * displayWidth) / imageWidth + 0.5);
            int matchingWidth = (int)(((double)imageWidth * displayHeight) / imageHeight + 0.5);

            if (matchingHeight > displayHeight)
            {
                return new Size(matchingWidth, displayHeight);
            }

            return new Size(displayWidth, matchingHeight);
        }

        /// <summary>
        /// Get the next snapshot file name for saving a snapshot in the
        /// default Retro Scan export folder.
        /// </summary>
        /// <param name="path">Path to the snapshot file to be saved.</param>
        /// <param name="filePattern">The base file name.</param>
        /// <returns>The next snapshot file name to be saved.</returns>
        private static string GetNextSnapshotFileName(string path, string filePattern)
        {
            if (path == null || filePattern == null ||
                string.IsNullOrWhiteSpace(path) || string.IsNullOrWhiteSpace(filePattern))
            {
                throw new InvalidOperationException(
                    "Invalid snapshot path or file name.");
            }

            string baseName = Path.GetFileNameWithoutExtension(filePattern);
            if (baseName == null || string.IsNullOrWhiteSpace(baseName))
            {
                throw new InvalidOperationException(
                    "Invalid input file name.");
            }

            const string DigitPattern = "?????.???";
            string searchPattern = baseName + " " + DigitPattern;
            
            string[] oldSnapshots = Directory.GetFiles(path, searchPattern);
            int snapshotIndex = 0;
            if (oldSnapshots.Length > 0)
            {
                List<string> sortedSnaps = new List<string>(oldSnapshots);
                sortedSnaps.Sort();

                string lastSnap = sortedSnaps[sortedSnaps.Count - 1];
                string lastSnapName = Path.GetFileName(lastSnap);
                if (lastSnapName == null || string.IsNullOrWhiteSpace(lastSnapName))
                {
                    throw new InvalidOperationException(
                        "Invalid snapshot files found.");
                }

                lastSnapName = lastSnapName.Replace(baseName, string.Empty);
                lastSnapName = lastSnapName.Replace(".jpg", string.Empty);
                lastSnapName = lastSnapName.Replace(".JPG", string.Empty);
                lastSnapName = lastSnapName.Replace(".png", string.Empty);
                lastSnapName = lastSnapName.Replace(".PNG", string.Empty);
                lastSnapName = lastSnapName.Replace(".gif", string.Empty);
                lastSnapName = lastSnapName.Replace(".GIF", string.Empty);
                lastSnapName = lastSnapName.Replace(".bmp", string.Empty);
                lastSnapName = lastSnapName.Replace(".BMP", string.Empty);
                lastSnapName = lastSnapName.Replace(".tif", string.Empty);
                lastSnapName = lastSnapName.Replace(".TIF", string.Empty);

                int oldest;
                if (Int32.TryParse(lastSnapName, out oldest))
                {
                    snapshotIndex = oldest;
                }
            }

            snapshotIndex++;
            string extension;
            switch (RetroScanConfiguration.StillImageFormat)
            {
                case "JPEG":
                    extension = "jpg";
                    break;
                case "BMP":
                    extension = "bmp";
                    break;
                case "GIF":
                    extension = "gif";
                    break;
                case "TIFF":
                    extension = "tif";
                    break;
                case "PNG":
                    extension = "png";
                    break;
                default:
                    extension = "jpg";
                    break;
            }

            string destFileName = Path.Combine(path, baseName + " {0:00000}." + extension);
            string nextFileName =
                string.Format(
                    CultureInfo.InvariantCulture,
                    destFileName,
                    snapshotIndex);
            return nextFileName;
        }

        #endregion

        #region Scanning Operations

        /// <summary>
        /// Update the frame rate indicator based on current frame rate.
        /// </summary>
        private void UpdateFramesPerSecond()
        {
            if (!this.fpsTimer.IsRunning)
            {
                this.scalableImageControl.SetSpeedCounter(Resources.MainForm_InitializeComponent__0_fps);
                this.fpsAverage = 0.0;
                return;
            }

            fpsTimer.Stop();
            double framesPerSecond = 1000.0 / this.fpsTimer.ElapsedMilliseconds;
            this.fpsAverage += framesPerSecond;
            this.fpsUpdateRequests += 1;

            if (this.rbPlayBackwards.Checked || this.rbPlayForward.Checked)
            {
                this.fpsAverage = this.fpsUpdateRequests * MainForm.playbackFrameRate;
            }

            if (this.fpsUpdateRequests >= this.fpsUpdateFrequency)
            {
                CultureInfo newCulture = CultureInfo.CreateSpecificCulture("en-US");
                this.scalableImageControl.SetSpeedCounter(
                    string.Format(newCulture, Resources.MainForm_UpdateFramesPerSecond__0_0__fps, this.fpsAverage / this.fpsUpdateRequests));
                this.fpsUpdateRequests = 0;
                this.fpsAverage = 0.0;
            }

            this.fpsTimer.Restart();
        }

        /// <summary>
        /// Update the statistics due to the new bitmap frame.
        /// </summary>
        /// <param name="bitmap">Processed bitmap to be modified.</param>
        private void UpdateScanStatistics(Bitmap bitmap)
        {
            string format =
                bitmap.Tag.ToString().Substring(0, bitmap.Tag.ToString().IndexOf(",", StringComparison.OrdinalIgnoreCase));

            switch (format)
            {
                case "R8":
                    this.framesRegular += 1;
                    break;
                case "16":
                    this.frames16 += 1;
                    break;
                case "S16":
                    this.framesSuper += 1;
                    break;
                case "9M":
                    this.framesNine += 1;
                    break;
                default:
                    this.framesSuper8 += 1;
                    break;
            }

            this.labelFramesValue.Text =
                string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}",
                    framesRegular + framesSuper8 + frames16 + framesSuper + framesNine);

            double feetValue =
                (framesSuper8 / 72.0) +
                (framesRegular / 80.0) +
                (frames16 / 40.0) +
                (framesSuper / 40.0) +
                (framesNine / 40.2);
            CultureInfo newCulture = CultureInfo.CreateSpecificCulture("en-US");
            this.labelFeetValue.Text =
                string.Format(
                newCulture,
                "{0:0.00}",
                feetValue);
        }
        #endregion

        #region Frame Display Support
        /// <summary>
        /// Delegate the display of a Bitmap from a non-UI thread into the current thread.
        /// display.
        /// </summary>
        /// <param name="frame">Bitmap frame to be displayed.</param>
        private delegate void FrameDisplayer(Bitmap frame);

        /// <summary>
        /// Get a frame image from a representation reference frame.
        /// </summary>
        /// <param name="index">Index of the frame to be displayed.</param>
        /// <param name="reference">Reference size for to fit frame.</param>
        /// <returns>A bitmap of the frame to be displayed.</returns>
        private Image GetFrame(int index, Size reference)
        {
            if (this.filmRepresentation == null || index >= this.filmRepresentation.Count)
            {
                return null;
            }

            Image result;
            Image frame = null;
            try
            {
                using (Stream stream = this.filmRepresentation[index])
                {
                    using (Image img = Image.FromStream(stream))
                    {
                        Size scaled = ScalePreserveAspect(
                            img.Width,
                            img.Height,
                            reference.Width,
                            reference.Height);

                        frame = new Bitmap(scaled.Width, scaled.Height, PixelFormat.Format24bppRgb);
                        ((Bitmap)frame).SetResolution(72.0f, 72.0f);

                        using (Graphics gr = Graphics.FromImage(frame))
                        {
                            // Draw the original, full sized image
                            Rectangle originalSize = new Rectangle(0, 0, img.Width, img.Height);

                            // To the scaled image
                            Rectangle scaledFrame = new Rectangle(0, 0, frame.Width, frame.Height);

                            // Scaled here.
                            gr.DrawImage(img, scaledFrame, originalSize, GraphicsUnit.Pixel);
                        }
                    }
                }

                result = frame;
                frame = null;
            }
            finally
            {
                if (frame != null)
                {
                    frame.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Display a frame from a representation.
        /// </summary>
        /// <param name="index">Index of the frame to be displayed.</param>
        private void DisplayFrame(int index)
        {
            if (this.filmRepresentation == null || index >= this.filmRepresentation.Count)
            {
                return;
            }

            using (Stream stream = this.filmRepresentation[index])
            {
                this.scalableImageControl.ShowImage(stream);
            }

            if (ShowSpeedCounter)
            {
                UpdateFramesPerSecond();
            }
        }

        /// <summary>
        /// Display a single frame from a Bitmap.
        /// </summary>
        /// <param name="frame">Bitmap to be displayed.</param>
        private void DisplayImage(Bitmap frame)
        {
            if (frame == null)
            {
                return;
            }

            using (Bitmap d = frame)
            {
                this.scalableImageControl.ShowImage(d);
            }

            if (ShowSpeedCounter)
            {
                UpdateFramesPerSecond();
            }

            UpdateScanStatistics(frame);
        }

        /// <summary>
        /// Select a film for playback and set first frame for display.
        /// </summary>
        /// <param name="film">Film to be shown.</param>
        /// <param name="startingFrame">Starting frame index.</param>
        private void DisplayFilm(Film film, int startingFrame)
        {
            if (film == null)
            {
                this.trackbar.Minimum = 0;
                this.trackbar.Maximum = 0;
                if (this.filmRepresentation != null)
                {
                    this.filmRepresentation.Dispose();
                    this.filmRepresentation = null;
                }
                this.scalableImageControl.ShowImage(Resources.retroscan_screen_big);
                return;
            }

            if (this.filmRepresentation != null)
            {
                this.filmRepresentation.Dispose();
                this.filmRepresentation = null;
            }

            this.filmRepresentation = FilmFile.Read(film.FileName);
            this.DisplayFrame(startingFrame);

            this.trackbar.Minimum = 0;
            this.trackbar.Maximum = film.Regular8Frames + film.Super8Frames + film.SixteenFrames + film.SuperFrames + film.NineFrames - 1;
            this.trackbar.Value = startingFrame;
        }
        #endregion

        #region Album Display

        /// <summary>
        /// Make an initial pass through the archive drive to enumerate
        /// albums and film.
        /// </summary>
        private void InitialScanOfAlbums()
        {
            string folder = Path.Combine(
                RetroScanConfiguration.CaptureDrive, 
                Resources.RetroScan_CaptureFolder);
            string[] albums = Directory.GetDirectories(folder);

            foreach (string album in albums)
            {
                try
                {
                    // Clean up the detritus folder when it's there at startup.
                    string emptyFile = Path.Combine(album, "Capture.film");
                    if (File.Exists(emptyFile))
                    {
                        File.Delete(emptyFile);
                    }

                    Album a = this.albumPhysical.GetAlbumFromPhysical(album);
                    this.albumLibrary.AddAlbum(a);
                }
                catch (InvalidOperationException)
                {
                }
            }

            var allAlbums = this.albumLibrary.AllAlbums();
            foreach (Album alb in allAlbums)
            {
                string[] films = Directory.GetFiles(alb.FolderName, "*.film");
                foreach (string fmName in films)
                {
                    Film f = null;
                    try
                    {
                        f = this.albumPhysical.GetFilmFromPhysical(fmName);
                        this.albumLibrary.AddFilm(alb.Title, f);
                    }
                    catch (InvalidOperationException)
                    {
                        if (f != null)
                        {
                            f.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generate a standard album path using the capture drive, album title
        /// and the time frame.
        /// </summary>
        /// <param name="albumTitle">Album title in the path.</param>
        /// <param name="timeFrame">Time frame in the path.</param>
        /// <returns>Proper album path.</returns>
        private static string GenerateAlbumPath(string albumTitle, int timeFrame)
        {
            return Path.Combine(
                RetroScanConfiguration.CaptureDrive,
                Resources.RetroScan_CaptureFolder,
                albumTitle + "." + timeFrame.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Add a new album.
        /// </summary>
        /// <param name="albumTitle">Title of the new album.</param>
        /// <param name="timeFrame">Time frame for the new album.</param>
        private void AddAnAlbum(string albumTitle, int timeFrame)
        {
            Album album = new Album()
                {
                    Title = albumTitle,
                    Timeframe = timeFrame.ToString(CultureInfo.InvariantCulture),
                    FolderName = GenerateAlbumPath(albumTitle, timeFrame),
                    Feet = 0.0
                };

            try
            {
                this.albumLibrary.AddAlbum(album);
            }
            catch (InvalidOperationException exc)
            {
                FlatForm.ShowMessage(exc.Message);
                return;
            }

            try
            {
                this.albumPhysical.CreatePhysicalAlbum(album);
            }
            catch (InvalidOperationException exc)
            {
                this.albumLibrary.RemoveAlbum(album.Title);
                FlatForm.ShowMessage(exc.Message);
                return;
            }

            this.albumDisplay.Refresh();
        }

        /// <summary>
        /// Handler of right button mouse events.
        /// </summary>
        /// <param name="e">Event parameters.</param>
        private void RightClickHandler(MouseEventArgs e)
        {
            if (!this.ShowAlbumClose && e.Y < 72)
            {
                return;
            }

            int index = this.lbxAlbum.IndexFromPoint(e.X, e.Y);
            if (index < 0)
            {
                return;
            }

            if (!this.ShowAlbumClose)
            {
                var album = (Album)this.lbxAlbum.Items[index];
                string originalFolder = album.FolderName;

                using (NewAlbumForm nu = new NewAlbumForm(album))
                {
                    DialogResult d = nu.ShowDialog();
                    if (DialogResult.Abort == d)
                    {
                        // Delete Album
                        Directory.Delete(album.FolderName, true);
                        this.albumLibrary.RemoveAlbum(album.Title);
                        this.albumDisplay.Refresh();
                    }
                    else if (DialogResult.OK == d)
                    {
                        // Edit Album
                        Album editedAlbum = new Album()
                            {
                                Title = nu.Title,
                                Timeframe = nu.Timeframe.ToString(CultureInfo.InvariantCulture),
                                FolderName = GenerateAlbumPath(nu.Title, nu.Timeframe),
                                Feet = album.Feet
                            };
                        this.albumLibrary.UpdateAlbum(album.Title, editedAlbum);
                        this.albumPhysical.UpdatePhysicalAlbum(originalFolder, editedAlbum);
                        this.albumDisplay.Refresh();
                    }
                }
            }
            else
            {
                var item = (Film)this.lbxAlbum.Items[index];

                string originalName = item.FileName;
                using (NewFilmForm nf = 
                    new NewFilmForm(item, this.albumPhysical, this.albumLibrary, this.lbxAlbum.ActiveAlbum))
                {
                    DialogResult d = nf.ShowDialog();
                    if (DialogResult.Abort == d)
                    {
                        // Delete Film
                        this.rbScan.PerformClick();
                        nf.Release();

                        this.albumPhysical.DeletePhysicalFilm(item.FileName);
                        this.albumLibrary.RemoveFilm(this.lbxAlbum.ActiveAlbum, item.Title);
                        this.albumDisplay.Refresh();
                        return;
                    }

                    if (DialogResult.OK != d)
                    {
                        return;
                    }

                    // Edit Film
                    using (Film editedAlbum = nf.FilmUpdate)
                    {
                        this.albumLibrary.UpdateFilm(
                            this.lbxAlbum.ActiveAlbum,
                            item.Title,
                            editedAlbum);
                    }
                }

                int frame = this.trackbar.Value;

                // Release the view.
                if (this.rbView.Checked && this.filmRepresentation != null)
                {
                    this.filmRepresentation.Dispose();
                    this.filmRepresentation = null;
                }

                this.albumPhysical.UpdatePhysicalFilm(
                    originalName,
                    item);
                this.albumDisplay.Refresh();
                if (this.rbView.Checked)
                {
                    this.DisplayFilm(item, frame);
                }
            }
        }
        #endregion

        #region MainForm Event Handlers

        /// <summary>
        /// Handler of Main Form load events.
        /// </summary>
        /// <param name="sender">Required by the Load event.</param>
        /// <param name="e">Required by the Load event.</param>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Add-ins could not be loaded.  Just exit.
            if (this.shouldClose)
            {
                this.Close();
                return;
            }

            Egyptian reg = RegisterForm.UpToSnuff();
            // Have I been registered?  If so, how?
            if (string.IsNullOrWhiteSpace(reg.Name))
            {
                // Not registered.  Let's do a thing.
                using (RegisterForm r = new RegisterForm())
                {
                    r.ShowDialog(this);

                    reg.Name = r.RegisteredTo;
                    reg.TriggerMode = r.TriggerMode;
                }
            }

            bool triggerMode = false;
            if (reg.TriggerMode)
            {
                triggerMode = true;
            }

            RetroScanConfiguration.TriggerMode = triggerMode;
            RetroScanConfiguration.DoFlip = true;

            if (triggerMode)
            {
                this.Text = 
                    Resources.TriggeredCaption + 
                    Resources.VersionSeparator + 
                    Resources.VersionString;
            }
            else
            {
                this.Text = this.Text +
                    Resources.VersionSeparator +
                    Resources.VersionString;
            }

            if (!this.AllowScrollScanFramer())
            {
                this.tbarFraming.Enabled = false;
            }

            if (RetroScanConfiguration.AutoExposure)
            {
                this.tbrGamma.Value = -10;
                this.tbarFraming.Value = 0;
                this.tbarFraming.Enabled = false;
            }
            else
            {
                this.tbarFraming.Enabled = true;
            }

            this.chkGainBoost.Checked = RetroScanConfiguration.GainBoostOn;
            if (RetroScanConfiguration.Stabilization || RetroScanConfiguration.AutoExposure)
            {
                RetroScanConfiguration.CameraGamma = (float)1.55;
                this.chkGainBoost.Checked = false;
                this.chkGainBoost.Visible = false;
            }
            else
            {
                RetroScanConfiguration.CameraGamma =
                    (float)((tbrGamma.Value + 40.0) / 80.0 * 3.499 + 0.5);
                this.chkGainBoost.Visible = true;
            }

            this.tbrRotation.Invalidate();
            this.lblAutoLevel.Invalidate();

            this.ShowSplash(reg.Name);
        }

        /// <summary>
        /// Handler of setup events.
        /// </summary>
        /// <param name="sender">Required by event.</param>
        /// <param name="e">Required by event.</param>
        private void btnSetup_Click(object sender, EventArgs e)
        {
            using (SettingsForm settings = new SettingsForm())
            {
                string oldCaptureDrive = RetroScanConfiguration.CaptureDrive;
                
                settings.CaptureDrive = RetroScanConfiguration.CaptureDrive;
                settings.ExportDrive = RetroScanConfiguration.ExportDrive;
                settings.VideoStandard = RetroScanConfiguration.VideoStandard;
                settings.ExportSpeed = RetroScanConfiguration.ExportSpeed;
                settings.HighDefinitionResolution = RetroScanConfiguration.HighDefinitionResolution;
                settings.StillImageFormat = RetroScanConfiguration.StillImageFormat;
                settings.CaptureUncompressed = RetroScanConfiguration.CaptureUncompressed;
                settings.GrainReductionLevel = RetroScanConfiguration.GrainReductionLevel;
                settings.HardwareTrigger = RetroScanConfiguration.HardwareTrigger;
                settings.Stabilization = RetroScanConfiguration.Stabilization;
                settings.AutoExposure = RetroScanConfiguration.AutoExposure;

                if (DialogResult.OK != settings.ShowDialog())
                {
                    return;
                }

                RetroScanConfiguration.CaptureDrive = settings.CaptureDrive;
                RetroScanConfiguration.ExportDrive = settings.ExportDrive;
                RetroScanConfiguration.VideoStandard = settings.VideoStandard;
                RetroScanConfiguration.ExportSpeed = settings.ExportSpeed;
                RetroScanConfiguration.HighDefinitionResolution = settings.HighDefinitionResolution;
                RetroScanConfiguration.StillImageFormat = settings.StillImageFormat;
                RetroScanConfiguration.CaptureUncompressed = settings.CaptureUncompressed;
                RetroScanConfiguration.GrainReductionLevel = settings.GrainReductionLevel;
                RetroScanConfiguration.HardwareTrigger = settings.HardwareTrigger;
                RetroScanConfiguration.Stabilization = settings.Stabilization;

                if (settings.AutoExposure && !RetroScanConfiguration.AutoExposure)
                {
                    this.tbrGamma.Value = -10;
                }

                RetroScanConfiguration.AutoExposure = settings.AutoExposure;
                if (settings.AutoExposure)
                {
                    this.tbarFraming.Value = 0;
                    this.tbarFraming.Enabled = false;
                }
                else
                {
                    this.tbarFraming.Enabled = true;
                }

                this.tbrRotation.Invalidate();
                this.lblAutoLevel.Invalidate();

                if (RetroScanConfiguration.Stabilization || RetroScanConfiguration.AutoExposure)
                {
                    RetroScanConfiguration.CameraGamma = (float)1.55;
                    this.chkGainBoost.Checked = false;
                    this.chkGainBoost.Visible = false;
                }
                else
                {
                    RetroScanConfiguration.CameraGamma =
                        (float)((tbrGamma.Value + 40.0) / 80.0 * 3.499 + 0.5);
                    this.chkGainBoost.Visible = true;
                }

                if (oldCaptureDrive == RetroScanConfiguration.CaptureDrive)
                {
                    return;
                }

                // Init drive if not present.
                string root = Path.Combine(
                    RetroScanConfiguration.CaptureDrive,
                    Resources.RetroScan_CaptureFolder);
                if (!Directory.Exists(root))
                {
                    Directory.CreateDirectory(root);
                }

                // Do what clicking Close would do.
                this.ReturnSafelyToScanMode();

                // Reset content:
                this.albumLibrary.Clear();
                this.InitialScanOfAlbums();
                this.albumDisplay.Refresh();
            }
        }

        /// <summary>
        /// Handler of event that marks the start position of
        /// scanned sequence of frames.
        /// </summary>
        /// <param name="sender">Required by Click event.</param>
        /// <param name="e">Required by Click event.</param>
        private void rbScan_Click(object sender, EventArgs e)
        {
            this.tabOperator.SelectedTab = this.pageScan;
            if (!this.ShowAlbumClose)
            {
                return;
            }

            this.lbxAlbum.SelectedIndex = -1;
            this.DisplayFilm(null, 0);
        }

        /// <summary>
        /// Handler of event that marks the start of viewing
        /// the scanned sequence of frames.
        /// </summary>
        /// <param name="sender">Required by Click event.</param>
        /// <param name="e">Required by Click event.</param>
        private void rbView_Click(object sender, EventArgs e)
        {
            this.tabOperator.SelectedTab = this.pageView;
        }

        /// <summary>
        /// Process keyboard commands that are application specific.
        /// </summary>
        /// <param name="msg">Message, as received by the framework.</param>
        /// <param name="keyData">Key that was pressed.</param>
        /// <returns>Result of handling key data.</returns>
        [SuppressMessage(
            "Microsoft.Maintainability", 
            "CA1502:AvoidExcessiveComplexity")]
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            if (keyData ==
                (Keys.F | Keys.Shift | Keys.Control))
            {
                this.ShowSpeedCounter = !this.ShowSpeedCounter;
                return true;
            }

            if (keyData ==
                (Keys.S | Keys.Shift | Keys.Control) &&
                !this.rbStart.Checked &&
                !this.chkSetup.Checked &&
                !this.chkCalibrate.Checked &&
                !this.CaptureFullFrame &&
                !this.AnalysisMode &&
                !this.ZoomMode)
            {
                this.CaptureSprocketHole = !this.CaptureSprocketHole;
            }

            if (keyData ==
                (Keys.D | Keys.Shift | Keys.Control | Keys.Alt) &&
                !this.rbStart.Checked &&
                !this.chkSetup.Checked &&
                !this.chkCalibrate.Checked &&
                !this.CaptureSprocketHole &&
                !this.AnalysisMode &&
                !this.ZoomMode)
            {
                this.CaptureFullFrame = !this.CaptureFullFrame;
            }

            if (keyData ==
                (Keys.A | Keys.Shift | Keys.Control | Keys.Alt) &&
                !this.rbStart.Checked &&
                !this.chkSetup.Checked &&
                !this.chkCalibrate.Checked &&
                !this.CaptureSprocketHole &&
                !this.CaptureFullFrame &&
                !this.ZoomMode)
            {
                this.AnalysisMode = !this.AnalysisMode;
            }

            if (keyData ==
                (Keys.Z | Keys.Shift | Keys.Control | Keys.Alt) &&
                !this.rbStart.Checked &&
                !this.chkSetup.Checked &&
                !this.chkCalibrate.Checked &&
                !this.CaptureSprocketHole &&
                !this.CaptureFullFrame &&
                !this.AnalysisMode)
            {
                this.ZoomMode = !this.ZoomMode;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region Handle Album List Events

        /// <summary>
        /// Handle item selected events from <see cref="lbxAlbum"/>.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void lbxAlbum_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.RightClickHandler(e);
                return;
            }

            if (this.ShowAlbumClose)
            {
                return;
            }

            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            if (e.X >= 72 || e.Y >= 72)
            {
                return;
            }

            int index = this.lbxAlbum.IndexFromPoint(e.Location);
            if (index > 0)
            {
                return;
            }

            // Add a new album
            using (NewAlbumForm nu = new NewAlbumForm())
            {
                if (DialogResult.Cancel == nu.ShowDialog())
                {
                    return;
                }

                this.AddAnAlbum(nu.Title, nu.Timeframe);
                this.lbxAlbum.SelectItem(nu.Title);
            }
        }

        /// <summary>
        /// Handle mouse double click events in the <see cref="lbxAlbum"/>.
        /// </summary>
        /// <param name="sender">Required by MouseDoubleClick event.</param>
        /// <param name="e">Required by MouseDoubleClick event.</param>
        private void lbxAlbum_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.ShowAlbumClose)
            {
                return;
            }

            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            int index = this.lbxAlbum.IndexFromPoint(e.Location);
            if (index < 1)
            {
                return;
            }

            Album selectedAlbum = (Album)this.lbxAlbum.Items[index];
            this.albumDisplay.ActiveAlbum = selectedAlbum.Title;
            this.labelAlbumTitle.Text =
                string.Format(CultureInfo.InvariantCulture,
                    Resources.MainForm_lbxAlbum_MouseDoubleClick_Active_album___0_,
                    selectedAlbum.Title);
            this.ShowAlbumClose = true;
        }

        /// <summary>
        /// Handle film selected events from <see cref="lbxAlbum"/>.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void lbxAlbum_Click(object sender, EventArgs e)
        {
            if (!this.ShowAlbumClose)
            {
                // Can't change the album if the album's not up.
                return;
            }
            if (this.lbxAlbum.SelectedIndex < 0)
            {
                return;
            }

            this.rbView.PerformClick();
            Film bed = (Film)this.lbxAlbum.SelectedItem;
            this.DisplayFilm(bed, 0);
        }
        #endregion

        #region Handle Album Display Events

        /// <summary>
        /// Close the Album View and return to Film Scanning mode.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void btnCloseAlbum_Click(object sender, EventArgs e)
        {
            this.ReturnSafelyToScanMode();
        }

        /// <summary>
        /// Handle Title sort button events based on title. 
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void rbSortTitle_Click(object sender, EventArgs e)
        {
            string selectedAlbum = this.lbxAlbum.SelectedItem == null
                ? null : ((IOwnerDrawListBoxItem)this.lbxAlbum.SelectedItem).Title;

            switch (this.albumDisplay.SortMethod)
            {
                case SortType.TitleAscending:
                    this.albumDisplay.SortMethod = SortType.TitleDescending;
                    break;
                case SortType.TitleDescending:
                    this.albumDisplay.SortMethod = SortType.TitleAscending;
                    break;
                default:
                    this.albumDisplay.SortMethod = SortType.TitleAscending;
                    break;
            }

            if (selectedAlbum == null)
            {
                return;
            }

            this.lbxAlbum.SelectItem(selectedAlbum);
        }

        /// <summary>
        /// Handle date sort button events based on date.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void rbSortDate_Click(object sender, EventArgs e)
        {
            string selectedAlbum = this.lbxAlbum.SelectedItem == null
                ? null : ((IOwnerDrawListBoxItem)this.lbxAlbum.SelectedItem).Title;

            switch (this.albumDisplay.SortMethod)
            {
                case SortType.DateAscending:
                    this.albumDisplay.SortMethod = SortType.DateDescending;
                    break;
                case SortType.DateDescending:
                    this.albumDisplay.SortMethod = SortType.DateAscending;
                    break;
                default:
                    this.albumDisplay.SortMethod = SortType.DateAscending;
                    break;
            }

            if (selectedAlbum == null)
            {
                return;
            }

            this.lbxAlbum.SelectItem(selectedAlbum);
        }

        /// <summary>
        /// Handle <see cref="rbSortNumber"/> sort button events based on number.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void rbSortNumber_Click(object sender, EventArgs e)
        {
            string selectedAlbum = this.lbxAlbum.SelectedItem == null
                ? null : ((IOwnerDrawListBoxItem)this.lbxAlbum.SelectedItem).Title;

            switch (this.albumDisplay.SortMethod)
            {
                case SortType.NumberAscending:
                    this.albumDisplay.SortMethod = SortType.NumberDescending;
                    break;
                case SortType.NumberDescending:
                    this.albumDisplay.SortMethod = SortType.NumberAscending;
                    break;
                default:
                    this.albumDisplay.SortMethod = SortType.NumberAscending;
                    break;
            }

            if (selectedAlbum == null)
            {
                return;
            }

            this.lbxAlbum.SelectItem(selectedAlbum);
        }

        #endregion

        #region Handle ScanPage events.

        /// <summary>
        /// Handle the <see cref="pageScan"/> tab page validation, make sure
        /// we're still scanning.
        /// </summary>
        /// <param name="sender">Required by Validating event handler.</param>
        /// <param name="e">Required by Validating event handler.</param>
        private void pageScan_Validating(object sender, CancelEventArgs e)
        {
            if (!this.rbStart.Checked && !this.chkSetup.Checked)
            {
                return;
            }

            e.Cancel = true;
        }

        /// <summary>
        /// Handle the <see cref="rbStart"/> radiobutton event.  Click to initiate
        /// a scan within the configured directories and equipment.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void rbStart_Click(object sender, EventArgs e)
        {
            // Create pipeline.
            this.pipeline = new ImagePipeline();
            ImagePipeline.ColorOffset = this.ColorOffset;
            ImagePipeline.Sharpening = Sharpening;
            ImagePipeline.Rotation = this.Rotation / 10.0;

            ImagePipeline.AdjustFraming(RetroScanConfiguration.FrameAdjustment);
            ImagePipeline.AdjustSprocketCenter(RetroScanConfiguration.SprocketCenterAdjustment);
            this.pipeline.DoneAction =
                (Task ant) =>
                {
                    this.Invoke(new ButtonClicker(MainForm.ClickTheButton), this.rbStop);
                };

            Action<Bitmap> dispatcher =
                (Bitmap image) =>
                {
                    this.Invoke(new FrameDisplayer(DisplayImage), image);
                };

            // Generalized output folder: current folder for capture.
            Album fred;
            if (this.ShowAlbumClose)
            {
                fred = this.albumLibrary.GetAlbum(this.albumDisplay.ActiveAlbum); 
            }
            else
            {
                fred = (Album)this.lbxAlbum.SelectedItem;
            }

            string debraLand = Path.Combine(fred.FolderName, "Capture");

            // Start frame count.
            this.framesRegular = 0;
            this.framesSuper8 = 0;
            this.frames16 = 0;
            this.framesNine = 0;
            this.framesSuper = 0;

            // Reset frame rate counts.
            this.fpsUpdateFrequency = 1;
            this.fpsUpdateRequests = 0;
            this.fpsAverage = 0.0;

            // Prevent film type changes.
            this.cbxFilmType.Enabled = false;
            int shutter = 
                this.rbNegative.Checked ?
                RetroScanConfiguration.ShutterSpeedNegative :
                RetroScanConfiguration.ShutterSpeedReversal;

            bool skipFrames = RetroScanConfiguration.TriggerMode && RetroScanConfiguration.HardwareTrigger;
            if (skipFrames)
            {
                if (this.AnalysisMode || this.ZoomMode)
                {
                    skipFrames = false;
                }
            }

            bool doFlip = RetroScanConfiguration.DoFlip;
            bool stabilize = RetroScanConfiguration.Stabilization;
            bool autoExpose = RetroScanConfiguration.AutoExposure;
            double level = this.Rotation / 1000.0;
            
            using (new WaitCursor())
            {
                this.pipeline.PipelineStart(
                    // Common parameters
                    this.currentFilmType,
                    "Chameleon",
                    debraLand,
                    (float)MainForm.playbackFrameRate,
                    false,
                    this.CaptureFullFrame,
                    this.CaptureSprocketHole,
                    this.CalibrateMode,
                    this.AnalysisMode,
                    this.ZoomMode,
                    this.chkEnhance.Checked,
                    shutter,
                    skipFrames,
                    doFlip,
                    stabilize,
                    autoExpose,
                    level,

                    // Scan parameters
                    dispatcher);
            }
        }

        /// <summary>
        /// Handle the <see cref="rbStop"/> radiobutton event.  Click to terminate
        /// an initiated scan within the configured directories and equipment.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void rbStop_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                this.pipeline.PipelineCancel();
            }

            // Restore frame rate counts.
            this.fpsUpdateFrequency = playbackFpsUpdateFrequency;
            this.fpsUpdateRequests = 0;
            this.fpsAverage = 0.0;

            string lossMessage = ImagePipeline.WaitOnPipeline();
            // Make sure capture isn't left paused for the next scan.
            this.chkPause.Checked = false;
            this.scalableImageControl.ShowImage(Resources.retroscan_screen_big);
            if (!this.chkShutDownAfterScan.Checked && !string.IsNullOrWhiteSpace(lossMessage))
            {
                string message = string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.MainForm_rbStop_Click_Your_capture_session_has_ended_due_to_a_camera_connection_issue_,
                    lossMessage);
                FlatForm.ShowMessage(message, this);
            }

            int regulars = ImagePipeline.Regular8Frames;
            int s8 = ImagePipeline.Super8Frames;
            int sixteens = ImagePipeline.SixteenFrames;
            int supers = ImagePipeline.SuperFrames;
            int nines = ImagePipeline.NineFrames;

            this.framesRegular = 0;
            this.framesSuper8 = 0;
            this.frames16 = 0;
            this.framesSuper = 0;
            this.framesNine = 0;

            this.labelFramesValue.Text = Resources.MainForm_InitializeComponent__0;
            this.labelFeetValue.Text = Resources.MainForm_InitializeComponent__0;

            this.pipeline.Dispose();
            this.pipeline = null;
            
            this.scalableImageControl.ShowImage(Resources.retroscan_screen_big);

            // Generalized output folder: current folder for capture.
            Album fred;
            if (this.ShowAlbumClose)
            {
                fred = this.albumLibrary.GetAlbum(this.albumDisplay.ActiveAlbum);
            }
            else
            {
                fred = (Album)this.lbxAlbum.SelectedItem;
            }

            string nugget = Path.Combine(fred.FolderName, "Capture.film");

            // Return to enabled film type selection
            this.cbxFilmType.Enabled = true;

            if (regulars + s8 + sixteens + supers + nines == 0)
            {
                if (File.Exists(nugget))
                {
                    File.Delete(nugget);
                }
                if (chkShutDownAfterScan.Checked)
                {
                    Process.Start(this.shutdown);
                    DialogResult shut = FlatForm.ShowYesNo(Resources.MainForm_rbStop_Click_Your_computer_will_shut_down_in_30_seconds__Do_you_wish_to_shut_down_your_computer_, this);
                    if (DialogResult.No == shut)
                    {
                        Process.Start(this.cancelShutdown);
                    }
                }

                return;
            }

            // Generate appropriate title
            DateTimeOffset now = DateTimeOffset.Now;
            string chosenTitle;
            int tries = 0;
            do
            {
                chosenTitle = tries == 0 ? "Capture" : "Capture" + tries;
                tries++;
            }
            while (this.albumLibrary.HasFilm(fred.Title, chosenTitle));

            string nugType = string.Empty;
            int nugCount = regulars + s8 + sixteens + supers + nines;
            if (regulars != 0)
            {
                nugType = "R";
            }
            else if (s8 != 0)
            {
                nugType = "S";
            }
            else if (sixteens != 0)
            {
                nugType = "X";
            }
            else if (supers != 0)
            {
                nugType = "U";
            }
            else if (nines != 0)
            {
                nugType = "N";
            }
            
            string nuggeer = 
                chosenTitle + "." +
                string.Format(
                    CultureInfo.InvariantCulture, "{0}-{1}-{2}", 
                    now.Year, now.Month, now.Day) +
                ".1." +
                nugType + nugCount +
                ".0.film";                
            string newBed = Path.Combine(fred.FolderName, nuggeer);
            File.Move(nugget, newBed);
            if (chkShutDownAfterScan.Checked)
            {
                Process.Start(this.shutdown);
                DialogResult shuts = FlatForm.ShowYesNo(Resources.MainForm_rbStop_Click_Your_computer_will_shut_down_in_30_seconds__Do_you_wish_to_shut_down_your_computer_, this);
                if (DialogResult.Yes == shuts)
                {
                    return;
                }

                Process.Start(this.cancelShutdown);
            }

            IEnumerable<Film> films = this.albumLibrary.GetFilms(fred.Title);
            int reel = films.Aggregate<Film, int>(
                0,
                (int current, Film albumFilm) => Math.Max(current, albumFilm.ReelNumber));
            reel += 1;

            // Add to album
            bool canCopyTitle = false;
            string newTitle = string.Empty;

            using (Film fp = new Film())
            {
                fp.Title = chosenTitle;
                fp.Timeframe = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}-{1}-{2}",
                    now.Year, now.Month, now.Day);
                fp.Description = string.Empty;
                fp.ThumbnailIndex = 0;
                fp.FileName = newBed;
                fp.Regular8Frames = regulars;
                fp.Super8Frames = s8;
                fp.SixteenFrames = sixteens;
                fp.SuperFrames = supers;
                fp.NineFrames = nines;
                fp.ReelNumber = reel;
                fp.Thumbnail = null;

                using (NewFilmForm nf = new NewFilmForm(fp, this.albumPhysical, this.albumLibrary, fred.Title, true))
                {
                    if (DialogResult.OK == nf.ShowDialog())
                    {
                        File.Move(newBed, nf.FinalFileName);

                        Film fu = nf.FilmUpdate;
                        this.albumLibrary.AddFilm(fred.Title, fu);
                        this.albumPhysical.UpdatePhysicalFilm(nf.FinalFileName, fu);
                        this.albumPhysical.UpdatePhysicalAlbum(fred.FolderName, fred);
                        this.albumDisplay.Refresh();
                        newTitle = fu.Title;
                        canCopyTitle = true;
                    }
                    else
                    {
                        File.Delete(newBed);
                    }
                }
            }
            
            // Select the album and title to show a selection.
            if (!canCopyTitle)
            {
                return;
            }

            this.rbView.PerformClick();
            this.albumDisplay.SelectItem(newTitle);
            // And go to view mode to prove it.
            Film newBest = (Film)this.lbxAlbum.SelectedItem;
            this.DisplayFilm(newBest, 0);
        }

        /// <summary>
        /// Handle Setup checked events.
        /// </summary>
        /// <param name="sender">Required by event.</param>
        /// <param name="e">Required by event.</param>
        private void chkSetup_CheckedChanged(object sender, EventArgs e)
        {
            Interlocked.Exchange(ref this.doingSetup, 1);

            if (this.chkSetup.Checked && this.pipeline != null ||
                !this.chkSetup.Checked && this.pipeline == null)
            {
                return;
            }

            if (this.chkSetup.Checked)
            {
                // Prevent film type changes.
                this.cbxFilmType.Enabled = false;

                // Create pipeline.
                this.pipeline = new ImagePipeline();
                ImagePipeline.ColorOffset = this.ColorOffset;
                ImagePipeline.Sharpening = Sharpening;
                ImagePipeline.Rotation = this.Rotation / 10.0;

                ImagePipeline.AdjustFraming(RetroScanConfiguration.FrameAdjustment);
                ImagePipeline.AdjustSprocketCenter(RetroScanConfiguration.SprocketCenterAdjustment);
                this.pipeline.DoneAction =
                    (Task ant) =>
                    {
                        this.Invoke(new ButtonUnchecker(MainForm.UncheckTheBox), this.chkSetup);
                    };

                Action<Bitmap> dispatcher =
                    (Bitmap image) =>
                    {
                        this.Invoke(new FrameDisplayer(DisplayImage), image);
                    };

                // Start frame count.
                this.framesRegular = 0;
                this.framesSuper8 = 0;
                this.frames16 = 0;
                this.framesNine = 0;
                this.framesSuper = 0;

                // Reset frame rate counts.
                this.fpsUpdateFrequency = 1;
                this.fpsUpdateRequests = 0;
                this.fpsAverage = 0.0;

                int shutter =
                    this.rbNegative.Checked ?
                    RetroScanConfiguration.ShutterSpeedNegative :
                    RetroScanConfiguration.ShutterSpeedReversal;

                bool skipFrames = RetroScanConfiguration.TriggerMode && RetroScanConfiguration.HardwareTrigger;
                if (skipFrames)
                {
                    if (this.AnalysisMode || this.ZoomMode)
                    {
                        skipFrames = false;
                    }
                }

                bool doFlip = RetroScanConfiguration.DoFlip;
                bool stabilize = RetroScanConfiguration.Stabilization;
                bool autoExpose = RetroScanConfiguration.AutoExposure;
                double level = this.Rotation / 1000.0;
                
                using (new WaitCursor())
                {
                    this.pipeline.PipelineStart(
                        // Common pipeline parameters
                        this.currentFilmType,
                        "Chameleon",
                        string.Empty,
                        (float)MainForm.playbackFrameRate,
                        true,
                        this.CaptureFullFrame,
                        this.CaptureSprocketHole,
                        this.CalibrateMode,
                        this.AnalysisMode,
                        this.ZoomMode,
                        this.chkEnhance.Checked,
                        shutter,
                        skipFrames,
                        doFlip,
                        stabilize,
                        autoExpose,
                        level,

                        // Scan pipeline parameters.
                        dispatcher);
                }

                Interlocked.Exchange(ref this.doingSetup, 0);
            }
            else
            {
                this.scalableImageControl.ShowImage(Resources.retroscan_screen_big);

                using (new WaitCursor())
                {
                    if (this.pipeline != null)
                    {
                        this.pipeline.PipelineCancel();
                    }
                }

                string lossMessage = ImagePipeline.WaitOnPipeline();
                if (!string.IsNullOrWhiteSpace(lossMessage))
                {
                    string message = string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.MainForm_chkSetup_CheckedChanged_Your_setup_attempt_has_stopped_due_to_a_camera_connection_issue_,
                        lossMessage);
                    FlatForm.ShowMessage(message, this);
                }

                this.framesRegular = 0;
                this.framesSuper8 = 0;
                this.frames16 = 0;
                this.framesNine = 0;
                this.framesSuper = 0;

                // Restore frame rate counts.
                this.fpsUpdateFrequency = playbackFpsUpdateFrequency;
                this.fpsUpdateRequests = 0;
                this.fpsAverage = 0.0;
                this.labelFramesValue.Text = Resources.MainForm_InitializeComponent__0;
                this.labelFeetValue.Text = Resources.MainForm_InitializeComponent__0;

                if (this.pipeline != null)
                {
                    this.pipeline.Dispose();
                }

                this.pipeline = null;
                this.scalableImageControl.ShowImage(Resources.retroscan_screen_big);
                
                this.cbxFilmType.Enabled = true;

                Interlocked.Exchange(ref this.doingSetup, 0);
            }
        }

        /// <summary>
        /// Handle the <see cref="tbarFraming"/> Scroll event, set the
        /// framing control.
        /// </summary>
        /// <param name="sender">Required by Scroll event handler.</param>
        /// <param name="e">Required by Scroll event handler.</param>
        private void tbarFraming_Scroll(object sender, EventArgs e)
        {
            int adjustment = this.tbarFraming.Value;
            RetroScanConfiguration.FrameAdjustment = adjustment;            
            ImagePipeline.AdjustFraming(adjustment);
        }

        /// <summary>
        /// Handle the <see cref="tbrRotation"/> event, set the
        /// level control and display.
        /// </summary>
        /// <param name="sender">Required by ValueChanged event handler.</param>
        /// <param name="e">Required by ValueChanged event handler.</param>
        private void tbrRotation_ValueChanged(object sender, EventArgs e)
        {
            int level = this.tbrRotation.Value;
            RetroScanConfiguration.Rotation = level;
            this.Rotation = level;
        }

        #endregion

        #region Handle ColorOffset value handling.

        /// <summary>
        /// Response to <see cref="tbrRed"/> value changed events.
        /// </summary>
        /// <param name="sender">Required by ValueChanged event handler.</param>
        /// <param name="e">Required by ValueChanged event handler.</param>
        private void tbrRedColor_ValueChanged(object sender, EventArgs e)
        {
            this.ColorOffset = new ColorAdjustment(
                this.tbrRed.Value,
                this.tbrGreen.Value,
                this.tbrBlue.Value,
                this.tbrGamma.Value,
                this.rbNegative.Checked);
            this.lblRed.Text = this.tbrRed.Value.ToString(CultureInfo.InvariantCulture);
            RetroScanConfiguration.RedAdjustment = this.tbrRed.Value;
        }

        /// <summary>
        /// Response to <see cref="tbrGreen"/> value changed events.
        /// </summary>
        /// <param name="sender">Required by ValueChanged event handler.</param>
        /// <param name="e">Required by ValueChanged event handler.</param>
        private void tbrGreenColor_ValueChanged(object sender, EventArgs e)
        {
            this.ColorOffset = new ColorAdjustment(
                this.tbrRed.Value,
                this.tbrGreen.Value,
                this.tbrBlue.Value,
                this.tbrGamma.Value,
                this.rbNegative.Checked);
            this.lblGreen.Text = this.tbrGreen.Value.ToString(CultureInfo.InvariantCulture);
            RetroScanConfiguration.GreenAdjustment = this.tbrGreen.Value;
        }

        /// <summary>
        /// Response to <see cref="tbrBlue"/> value changed events.
        /// </summary>
        /// <param name="sender">Required by ValueChanged event handler.</param>
        /// <param name="e">Required by ValueChanged event handler.</param>
        private void tbrBlueColor_ValueChanged(object sender, EventArgs e)
        {
            this.ColorOffset = new ColorAdjustment(
                this.tbrRed.Value,
                this.tbrGreen.Value,
                this.tbrBlue.Value,
                this.tbrGamma.Value,
                this.rbNegative.Checked);
            this.lblBlue.Text = this.tbrBlue.Value.ToString(CultureInfo.InvariantCulture);
            RetroScanConfiguration.BlueAdjustment = this.tbrBlue.Value;
        }

        /// <summary>
        /// Response to <see cref="tbrGamma"/> value changed events.
        /// </summary>
        /// <param name="sender">Required by ValueChanged event handler.</param>
        /// <param name="e">Required by ValueChanged event handler.</param>
        private void tbrGamma_ValueChanged(object sender, EventArgs e)
        {
            this.ColorOffset = new ColorAdjustment(
                this.tbrRed.Value,
                this.tbrGreen.Value,
                this.tbrBlue.Value,
                this.tbrGamma.Value,
                this.rbNegative.Checked);
            this.lblGamma.Text = this.tbrGamma.Value.ToString(CultureInfo.InvariantCulture);
            RetroScanConfiguration.GammaAdjustment = this.tbrGamma.Value;

            if (this.pipeline == null || RetroScanConfiguration.Stabilization)
            {
                return;
            }

            double camGamma = (this.tbrGamma.Value + 40.0) / 80.0 * 3.499 + 0.5;
            RetroScanConfiguration.CameraGamma = (float)camGamma;
            ImagePipeline.AdjustGamma();
        }

        /// <summary>
        /// Respond to <see cref="rbNegative"/> check changed events.
        /// </summary>
        /// <param name="sender">Required by CheckedChanged event handler.</param>
        /// <param name="e">Required by CheckedChanged event handler.</param>
        private void rbNegative_CheckedChanged(object sender, EventArgs e)
        {
            this.ColorOffset = new ColorAdjustment(
                this.tbrRed.Value,
                this.tbrGreen.Value,
                this.tbrBlue.Value,
                this.tbrGamma.Value,
                this.rbNegative.Checked);
        }

        /// <summary>
        /// Respond to <see cref="btnDefaults"/> press events.  Clear all color values
        /// back to their original defaults.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void btnDefaults_Click(object sender, EventArgs e)
        {
            this.tbrRed.Value = 0;
            this.tbrGreen.Value = 0;
            this.tbrBlue.Value = 0;
            this.ColorOffset = new ColorAdjustment(
                this.tbrRed.Value,
                this.tbrGreen.Value,
                this.tbrBlue.Value,
                this.tbrGamma.Value,
                this.rbNegative.Checked);
            RetroScanConfiguration.RedAdjustment = this.tbrRed.Value;
            RetroScanConfiguration.GreenAdjustment = this.tbrGreen.Value;
            RetroScanConfiguration.BlueAdjustment = this.tbrBlue.Value;
        }

        /// <summary>
        /// Respond to <see cref="btnMasterUp"/> press events.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void btnMasterUp_Click(object sender, EventArgs e)
        {
            if (this.tbrRed.Value == this.tbrRed.Maximum ||
                this.tbrGreen.Value == this.tbrGreen.Maximum ||
                this.tbrBlue.Value == this.tbrBlue.Maximum)
            {
                return;
            }

            this.tbrRed.Value += this.tbrRed.SmallChange;
            this.tbrGreen.Value += this.tbrGreen.SmallChange;
            this.tbrBlue.Value += this.tbrBlue.SmallChange;
        }

        /// <summary>
        /// Respond to <see cref="btnMasterDown"/> press events.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void btnMasterDown_Click(object sender, EventArgs e)
        {
            if (this.tbrRed.Value == this.tbrRed.Minimum ||
                this.tbrGreen.Value == this.tbrGreen.Minimum ||
                this.tbrBlue.Value == this.tbrBlue.Minimum)
            {
                return;
            }

            this.tbrRed.Value -= this.tbrRed.SmallChange;
            this.tbrGreen.Value -= this.tbrGreen.SmallChange;
            this.tbrBlue.Value -= this.tbrBlue.SmallChange;
        }
        #endregion

        #region Handle Grain Reduction
        /// <summary>
        /// Respond to <see cref="chkGrain"/> checked events.
        /// </summary>
        /// <param name="sender">Required by Checked event handler.</param>
        /// <param name="e">Required by Checked event handler.</param>
        private void chkGrain_CheckedChanged(object sender, EventArgs e)
        {
            RetroScanConfiguration.GrainReduction = this.chkGrain.Checked;
            ImagePipeline.Sharpening = Sharpening;
        }
        #endregion

        #region Handle Film Type controls
        /// <summary>
        /// Respond to <see cref="chkCalibrate"/> check changed events.
        /// </summary>
        /// <param name="sender">Required by CheckedChanged event handler.</param>
        /// <param name="e">Required by CheckedChanged event handler.</param>
        private void chkCalibrate_CheckedChanged(object sender, EventArgs e)
        {
            this.CalibrateMode = !this.CalibrateMode;
            if (this.chkCalibrate.Checked)
            {
                this.btnMasterUp.Enabled = false;
                this.btnMasterDown.Enabled = false;
                this.btnDefaults.Enabled = false;
                this.tbrRed.Enabled = false;
                this.tbrGreen.Enabled = false;
                this.tbrBlue.Enabled = false;
                this.tbrRotation.Enabled = false;
                this.tbrGamma.Enabled = false;
            }
            else
            {
                this.btnMasterUp.Enabled = true;
                this.btnMasterDown.Enabled = true;
                this.btnDefaults.Enabled = true;
                this.tbrRed.Enabled = true;
                this.tbrGreen.Enabled = true;
                this.tbrBlue.Enabled = true;
                this.tbrRotation.Enabled = true;
                this.tbrGamma.Enabled = true;
            }
        }

        /// <summary>
        /// Respond to <see cref="cbxFilmType"/> selection change events.
        /// </summary>
        /// <param name="sender">Required by SelectedIndexChanged event handler.</param>
        /// <param name="e">Required by SelectedIndexChanged event handler.</param>
        private void cbxFilmType_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.currentFilmType = this.cbxFilmType.SelectedIndex;
            this.CalibrateMode = this.CalibrateMode;
            RetroScanConfiguration.FilmType = this.currentFilmType;
        }

        #endregion

        #region Handle Flat Field
        /// <summary>
        /// Respond to <see cref="chkEnhance"/> check changed events.
        /// </summary>
        /// <param name="sender">Required by CheckedChanged event handler.</param>
        /// <param name="e">Required by CheckedChanged event handler.</param>
        private void chkEnhance_CheckedChanged(object sender, EventArgs e)
        {
            ImagePipeline.AdjustEnhance(this.chkEnhance.Checked);
            RetroScanConfiguration.Enhance = this.chkEnhance.Checked;
        }
        #endregion

        #region Handle Pause
        /// <summary>
        /// Respond to <see cref="chkPause"/> check changed events.
        /// </summary>
        /// <param name="sender">Required by CheckedChanged event handler.</param>
        /// <param name="e">Required by CheckedChanged event handler.</param>
        private void chkPause_CheckedChanged(object sender, EventArgs e)
        {
            ImagePipeline.PauseCapture(this.chkPause.Checked);
            this.scalableImageControl.ShowPaused(this.chkPause.Checked);
        }
        #endregion

        #region Handle Gain Boost
        /// <summary>
        /// Respond to <see cref="chkGainBoost"/> check changed events.
        /// </summary>
        /// <param name="sender">Required by CheckedChanged event handler.</param>
        /// <param name="e">Required by CheckedChanged event handler.</param>
        private void chkGainBoost_CheckedChanged(object sender, EventArgs e)
        {
            RetroScanConfiguration.GainBoostOn = this.chkGainBoost.Checked;
            if (RetroScanConfiguration.GainBoostOn)
            {
                ImagePipeline.AdjustGainLevel(RetroScanConfiguration.GainBoost);
            }
            else
            {
                ImagePipeline.AdjustGainLevel(0.0);
            }
        }
        #endregion

        #region Handle ViewPage events.

        /// <summary>
        /// Handle the <see cref="pageView"/> tab page validation, make sure
        /// we're still in display mode.
        /// </summary>
        /// <param name="sender">Required by Validating event handler.</param>
        /// <param name="e">Required by Validating event handler.</param>
        private void pageView_Validating(object sender, CancelEventArgs e)
        {
            if (this.rbStopPlay.Checked)
            {
                return;
            }

            e.Cancel = true;
        }

        /// <summary>
        /// Response to <see cref="btnExport"/> click events.  Move to the
        /// export display tab page.
        /// </summary>
        /// <param name="sender">Required by Click event.</param>
        /// <param name="e">Required by Click event.</param>
        private void btnExport_Click(object sender, EventArgs e)
        {
            this.tabOperator.SelectedTab = this.pageExport;
        }

        /// <summary>
        /// Respond to <see cref="trackbar"/> value changed events.
        /// </summary>
        /// <param name="sender">Required by ValueChanged event handler.</param>
        /// <param name="e">Required by ValueChanged event handler.</param>
        private void trackbar_ValueChanged(object sender, EventArgs e)
        {
            if (this.filmRepresentation == null)
            {
                return;
            }

            this.DisplayFrame(this.trackbar.Value);
        }

        /// <summary>
        /// Respond to <see cref="btnStepForward"/> click events.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void btnStepForward_Click(object sender, EventArgs e)
        {
            if (this.filmRepresentation == null)
            {
                return;
            }

            this.trackbar.Value += 1;
        }

        /// <summary>
        /// Respond to <see cref="btnStepBack"/> click events.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void btnStepBack_Click(object sender, EventArgs e)
        {
            if (this.filmRepresentation == null)
            {
                return;
            }

            this.trackbar.Value -= 1;
        }

        /// <summary>
        /// Respond to <see cref="rbPlayBackwards"/> click events.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void rbPlayBackwards_Click(object sender, EventArgs e)
        {
            this.player.Direction = PlaybackDirection.Backward;
            this.player.StartFrame = this.trackbar.Value;
            this.player.Play();
        }

        /// <summary>
        /// Respond to <see cref="rbStopPlay"/> click events.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void rbStopPlay_Click(object sender, EventArgs e)
        {
            this.player.Stop();
            this.scalableImageControl.SetSpeedCounter(Resources.MainForm_InitializeComponent__0_fps);
        }

        /// <summary>
        /// Respond to <see cref="rbPlayForward"/> click events.
        /// </summary>
        /// <param name="sender">Required by Click event handler.</param>
        /// <param name="e">Required by Click event handler.</param>
        private void rbPlayForward_Click(object sender, EventArgs e)
        {
            if (this.trackbar.Value == this.trackbar.Maximum)
            {
                this.trackbar.Value = 0;
            }
            this.player.Direction = PlaybackDirection.Forward;
            this.player.StartFrame = this.trackbar.Value;
            this.player.Play();
        }

        /// <summary>
        /// Save the current frame as a snapshot.
        /// </summary>
        /// <param name="sender">Required by Click event.</param>
        /// <param name="e">Required by Click event.</param>
        private void btnSnapshot_Click(object sender, EventArgs e)
        {
            if (!this.ShowAlbumClose || this.lbxAlbum.SelectedIndex < 0)
            {
                return;
            }

            int index = this.trackbar.Value;
            Film film = (Film)this.lbxAlbum.SelectedItem;
            if (index < 0 || film == null)
            {
                return;
            }

            string bRoll = GetExportNameWithoutExtension(Directory.GetParent(film.FileName).Name);
            string outPath = Path.Combine(
                RetroScanConfiguration.ExportDrive,
                Resources.RetroScan_ExportFolder,
                bRoll,
                Resources.RetroScan_SnapshotFolder);

            // Create an output path when it doesn't exist
            if (!Directory.Exists(outPath))
            {
                Directory.CreateDirectory(outPath);
            }

            // Assign an output file name automatically
            string nextUp =
                GetNextSnapshotFileName(
                    GetExportNameWithoutExtension(outPath),
                    GetExportNameWithoutExtension(film.FileName));
            using (Image frame = this.GetFrame(index, new Size(1920, 1080)))
            {
                ImageCodecInfo snapCodec =
                    ImageCodecInfo.GetImageDecoders().FirstOrDefault(
                        c => c.FormatDescription == RetroScanConfiguration.StillImageFormat);

                using (EncoderParameters snapParams = new EncoderParameters(1))
                {
                    using (
                            EncoderParameter snapParam = new EncoderParameter(
                                Encoder.Quality,
                                100L))
                    {
                        snapParams.Param[0] = snapParam;
                        if (snapCodec != null)
                        {
                            frame.Save(nextUp, snapCodec, snapParams);
                        }
                        else
                        {
                            frame.Save(nextUp, ImageFormat.Jpeg);
                        }
                    }
                }
            }
        }
        #endregion

        #region Handle ExportPage events.
        /// <summary>
        /// Response to <see cref="btnExportClose"/> click events.
        /// Move the the View Page.
        /// </summary>
        /// <param name="sender">Required by Click event.</param>
        /// <param name="e">Required by Click event.</param>
        private void btnExportClose_Click(object sender, EventArgs e)
        {
            this.tabOperator.SelectedTab = this.pageView;
        }

        /// <summary>
        /// Response to <see cref="btnExportGo"/> click events.
        /// Export the active film, or Album when Album is checked.
        /// </summary>
        /// <param name="sender">Required by Click event.</param>
        /// <param name="e">Required by Click event.</param>
        private void btnExportGo_Click(object sender, EventArgs e)
        {
            ExportWorkItem workItem = this.GetExportWorkItem();
            if (this.rbExportHD.Checked)
            {
                string highDef = Resources.MainForm_btnExportGo_Click;
                string message = string.Format(
                    CultureInfo.InvariantCulture,
                    highDef,
                    workItem.Size.Height);

                if (DialogResult.No == FlatForm.ShowYesNo(message, this))
                {
                    return;
                }
            }

            var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            IFileWriterAddIn writer = (IFileWriterAddIn)this.host.GetAddIn("QuickTime File Writer");
            using (ProgressForm progress = new ProgressForm())
            {
                using (ExportPipeline exporter = new ExportPipeline())
                {
                    using (var cancel = new CancellationTokenSource())
                    {
                        progress.ExportDescription =
                            workItem.Size.Height + "p " + (workItem.IsMovie ? "movie" : "archive");
                        ExportPipeline.ProgressAction += 
                            one =>
                            {
                                progress.ProgressValue += 1;
                                progress.CurrentFile = one;
                            };
                        ExportPipeline.DoneAction += 
                            ant =>
                            {
                                // Handled by the progress bar exhausting.
                            };
                        progress.SetMax(workItem.TotalFrames);

                        // Export files:
                        Task activeExport = null;
                        Task lastExport = null;

                        try
                        {
                            foreach (string oneFile in workItem.InputFiles)
                            {
                                ExportPipeline thisExport = exporter;
                                ExportWorkItem thisWork = new ExportWorkItem(
                                    workItem,
                                    oneFile);
                                CancellationTokenSource stopAll = cancel;
                                if (activeExport == null)
                                {
                                    activeExport = new Task(
                                        () =>
                                        {
                                            thisExport.PipelineStart(
                                                thisWork,
                                                scheduler,
                                                writer,
                                                stopAll,
                                                RetroScanConfiguration.StillImageFormat);
                                            ExportPipeline.WaitOnPipeline();
                                            writer.Close();
                                        },
                                        cancel.Token);

                                    lastExport = activeExport;
                                }
                                else
                                {
                                    Task newExport = lastExport;
                                    lastExport = newExport.ContinueWith(
                                        ant =>
                                        {
                                            thisExport.PipelineStart(
                                                thisWork,
                                                scheduler,
                                                writer,
                                                stopAll,
                                                RetroScanConfiguration.StillImageFormat);
                                            ExportPipeline.WaitOnPipeline();
                                            writer.Close();
                                        },
                                        cancel.Token,
                                        TaskContinuationOptions.NotOnCanceled,
                                        TaskScheduler.Default);
                                }
                            }

                            if (lastExport != null)
                            {
                                Task theTask = lastExport;
                                lastExport = theTask.ContinueWith(
                                    ant =>
                                    {
                                        progress.ProgressValue = workItem.TotalFrames;
                                        progress.ButtonColor = Color.White;
                                        progress.ButtonText = Resources.MainForm_ExportProgressButtonDone;
                                    },
                                    cancel.Token,
                                    TaskContinuationOptions.NotOnCanceled,
                                    scheduler);
                            }

                            if (lastExport != null && this.chkShutdownAfterExport.Checked)
                            {
                                Task theTask = lastExport;
                                theTask.ContinueWith(
                                    ant =>
                                    {
                                        Process.Start(this.shutdown);
                                        DialogResult shut = FlatForm.ShowYesNo(Resources.MainForm_rbStop_Click_Your_computer_will_shut_down_in_30_seconds__Do_you_wish_to_shut_down_your_computer_, this);
                                        if (DialogResult.No == shut)
                                        {
                                            Process.Start(this.cancelShutdown);
                                        }
                                    },
                                    cancel.Token,
                                    TaskContinuationOptions.NotOnCanceled,
                                    scheduler);
                            }

                            // Start chain
                            if (activeExport != null)
                            {
                                activeExport.Start();
                            }

                            // Exhaust progress bar.
                            progress.ShowDialog(this);
                            exporter.PipelineCancel();
                            ExportPipeline.WaitOnPipeline();
                            if (activeExport != null)
                            {
                                activeExport.Wait();
                                activeExport.Dispose();
                                activeExport = null;
                            }
                        }
                        finally
                        {
                            if (activeExport != null)
                            {
                                activeExport.Dispose();
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
