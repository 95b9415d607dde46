namespace RetroScanHD
{
    public partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Panel panelScanView;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbView;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbScan;
        private RetroScanHD.Controls.FlatTabControl tabOperator;
        private System.Windows.Forms.TabPage pageScan;
        private System.Windows.Forms.TabPage pageExport;
        private RetroScanHD.Controls.BitmapCheckBox chkSetup;
        private System.Windows.Forms.Panel panelStartStop;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbStop;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbStart;
        private RetroScanHD.Controls.BlueWhiteCheckBox chkShutDownAfterScan;
        private RetroScanHD.Controls.WhiteLabel labelFilmType;
        private RetroScanHD.Controls.WhiteLabel labelFeet;
        private RetroScanHD.Controls.WhiteLabel labelFrames;
        private RetroScanHD.Controls.WhiteLabel labelFeetValue;
        private RetroScanHD.Controls.WhiteLabel labelFramesValue;
        private System.Windows.Forms.TabPage pageView;
        private RetroScanHD.Controls.BlueWhiteTrackBar trackbar;
        private System.Windows.Forms.Panel panelPlayControls;
        private RetroScanHD.Controls.BitmapRadioButton rbPlayBackwards;
        private RetroScanHD.Controls.BitmapButton btnStepBack;
        private RetroScanHD.Controls.BitmapRadioButton rbStopPlay;
        private RetroScanHD.Controls.BitmapButton btnStepForward;
        private RetroScanHD.Controls.BitmapRadioButton rbPlayForward;
        private RetroScanHD.Controls.LightBlueHighlightedButton btnSnapshot;
        private RetroScanHD.Controls.LightBlueHighlightedButton btnExport;
        private RetroScanHD.Controls.BlueWhiteCheckBox chkPlayAlbum;
        private RetroScanHD.Controls.WhiteLabel labelExportAs;
        private System.Windows.Forms.Panel panelExportDef;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbExportHD;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbExportSD;
        private System.Windows.Forms.Panel panelExportMethod;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbExportMov;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbExportArchive;
        private RetroScanHD.Controls.BlueWhiteCheckBox chkExportAlbum;
        private RetroScanHD.Controls.BlueWhiteCheckBox chkShutdownAfterExport;
        private RetroScanHD.Controls.BitmapButton btnExportClose;
        private RetroScanHD.Controls.LightBlueHighlightedButton btnExportGo;
        private RetroScanHD.Controls.BitmapButton btnCloseAlbum;
        private RetroScanHD.Controls.WhiteLabel labelSortBy;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbSortTitle;
        private System.Windows.Forms.Panel panelSort;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbSortNumber;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbSortDate;
        private RetroScanHD.Controls.BitmapButton btnSetup;
        private AlbumLibrary.AlbumDisplay lbxAlbum;
        private System.Windows.Forms.Integration.ElementHost ehostImage;
        private ScalableImageControl scalableImageControl;
        private RetroScanHD.Controls.WhiteLabel labelAlbumTitle;
        private RetroScanHD.Controls.NormalTrackBar tbarFraming;
        private RetroScanHD.Controls.BlueWhiteCheckBox chkCleanCrop;
        private RetroScanHD.Controls.ThinTrackBar tbrRed;
        private RetroScanHD.Controls.ThinTrackBar tbrBlue;
        private RetroScanHD.Controls.ThinTrackBar tbrGreen;
        private RetroScanHD.Controls.WhiteLabel lblBlue;
        private RetroScanHD.Controls.WhiteLabel lblGreen;
        private RetroScanHD.Controls.WhiteLabel lblRed;
        private RetroScanHD.Controls.ThinTrackBar tbrGamma;
        private RetroScanHD.Controls.WhiteLabel lblGamma;
        private RetroScanHD.Controls.BitmapButton btnDefaults;
        private RetroScanHD.Controls.BitmapButton btnMasterUp;
        private RetroScanHD.Controls.BitmapButton btnMasterDown;
        private System.Windows.Forms.PictureBox pbxFramer;
        private System.Windows.Forms.PictureBox pbxMaster;
        private RetroScanHD.Controls.BlueWhiteCheckBox chkGrain;
        private System.Windows.Forms.Panel panelNegative;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbPositive;
        private RetroScanHD.Controls.BlueWhiteRadioButton rbNegative;
        private RetroScanHD.Controls.ThinTrackBar tbrRotation;
        private System.Windows.Forms.PictureBox pbxHorizon;
        private RetroScanHD.Controls.BitmapCheckBox chkCalibrate;
        private RetroScanHD.Controls.FlatComboBox cbxFilmType;
        private RetroScanHD.Controls.BlueWhiteCheckBox chkEnhance;
        private RetroScanHD.Controls.BitmapCheckBox chkPause;
        private RetroScanHD.Controls.WhiteLabel lblAutoLevel;
        private RetroScanHD.Controls.BlueWhiteCheckBox chkGainBoost;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            if (disposing && this.albumLibrary != null)
            {
                ((System.IDisposable)this.albumLibrary).Dispose();
            }

            if (disposing && this.player != null)
            {
                this.player.Dispose();
            }

            if (disposing && this.host != null)
            {
                this.host.Dispose();
            }

            if (disposing && this.pipeline != null)
            {
                this.pipeline.Dispose();
            }

            if (disposing && this.splashScreen != null)
            {
                this.splashScreen.Dispose();
            }

            if (disposing && this.splashWorker != null)
            {
                this.splashWorker.Dispose();
            }

            if (disposing && this.lbxAlbum != null)
            {
                this.lbxAlbum.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.panelScanView = new System.Windows.Forms.Panel();
            this.rbView = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.rbScan = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.panelSort = new System.Windows.Forms.Panel();
            this.rbSortNumber = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.rbSortDate = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.rbSortTitle = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.lbxAlbum = new AlbumLibrary.AlbumDisplay();
            this.labelAlbumTitle = new RetroScanHD.Controls.WhiteLabel();
            this.ehostImage = new System.Windows.Forms.Integration.ElementHost();
            this.scalableImageControl = new ScalableImageControl();
            this.btnSetup = new RetroScanHD.Controls.BitmapButton();
            this.labelSortBy = new RetroScanHD.Controls.WhiteLabel();
            this.btnCloseAlbum = new RetroScanHD.Controls.BitmapButton();
            this.tabOperator = new RetroScanHD.Controls.FlatTabControl();
            this.pageScan = new System.Windows.Forms.TabPage();
            this.chkGainBoost = new RetroScanHD.Controls.BlueWhiteCheckBox();
            this.lblAutoLevel = new RetroScanHD.Controls.WhiteLabel();
            this.chkEnhance = new RetroScanHD.Controls.BlueWhiteCheckBox();
            this.cbxFilmType = new RetroScanHD.Controls.FlatComboBox();
            this.chkCalibrate = new RetroScanHD.Controls.BitmapCheckBox();
            this.pbxHorizon = new System.Windows.Forms.PictureBox();
            this.tbrRotation = new RetroScanHD.Controls.ThinTrackBar();
            this.panelNegative = new System.Windows.Forms.Panel();
            this.rbPositive = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.rbNegative = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.chkGrain = new RetroScanHD.Controls.BlueWhiteCheckBox();
            this.pbxFramer = new System.Windows.Forms.PictureBox();
            this.pbxMaster = new System.Windows.Forms.PictureBox();
            this.btnMasterDown = new RetroScanHD.Controls.BitmapButton();
            this.btnMasterUp = new RetroScanHD.Controls.BitmapButton();
            this.btnDefaults = new RetroScanHD.Controls.BitmapButton();
            this.lblGamma = new RetroScanHD.Controls.WhiteLabel();
            this.tbrGamma = new RetroScanHD.Controls.ThinTrackBar();
            this.lblBlue = new RetroScanHD.Controls.WhiteLabel();
            this.lblGreen = new RetroScanHD.Controls.WhiteLabel();
            this.lblRed = new RetroScanHD.Controls.WhiteLabel();
            this.tbrBlue = new RetroScanHD.Controls.ThinTrackBar();
            this.tbrGreen = new RetroScanHD.Controls.ThinTrackBar();
            this.tbrRed = new RetroScanHD.Controls.ThinTrackBar();
            this.tbarFraming = new RetroScanHD.Controls.NormalTrackBar();
            this.labelFeetValue = new RetroScanHD.Controls.WhiteLabel();
            this.labelFramesValue = new RetroScanHD.Controls.WhiteLabel();
            this.labelFilmType = new RetroScanHD.Controls.WhiteLabel();
            this.labelFeet = new RetroScanHD.Controls.WhiteLabel();
            this.labelFrames = new RetroScanHD.Controls.WhiteLabel();
            this.chkShutDownAfterScan = new RetroScanHD.Controls.BlueWhiteCheckBox();
            this.panelStartStop = new System.Windows.Forms.Panel();
            this.chkPause = new RetroScanHD.Controls.BitmapCheckBox();
            this.rbStop = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.rbStart = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.chkSetup = new RetroScanHD.Controls.BitmapCheckBox();
            this.pageView = new System.Windows.Forms.TabPage();
            this.chkPlayAlbum = new RetroScanHD.Controls.BlueWhiteCheckBox();
            this.btnExport = new RetroScanHD.Controls.LightBlueHighlightedButton();
            this.btnSnapshot = new RetroScanHD.Controls.LightBlueHighlightedButton();
            this.panelPlayControls = new System.Windows.Forms.Panel();
            this.rbPlayForward = new RetroScanHD.Controls.BitmapRadioButton();
            this.btnStepForward = new RetroScanHD.Controls.BitmapButton();
            this.rbStopPlay = new RetroScanHD.Controls.BitmapRadioButton();
            this.btnStepBack = new RetroScanHD.Controls.BitmapButton();
            this.rbPlayBackwards = new RetroScanHD.Controls.BitmapRadioButton();
            this.trackbar = new RetroScanHD.Controls.BlueWhiteTrackBar();
            this.pageExport = new System.Windows.Forms.TabPage();
            this.chkCleanCrop = new RetroScanHD.Controls.BlueWhiteCheckBox();
            this.btnExportClose = new RetroScanHD.Controls.BitmapButton();
            this.btnExportGo = new RetroScanHD.Controls.LightBlueHighlightedButton();
            this.chkShutdownAfterExport = new RetroScanHD.Controls.BlueWhiteCheckBox();
            this.chkExportAlbum = new RetroScanHD.Controls.BlueWhiteCheckBox();
            this.panelExportMethod = new System.Windows.Forms.Panel();
            this.rbExportArchive = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.rbExportMov = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.panelExportDef = new System.Windows.Forms.Panel();
            this.rbExportHD = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.rbExportSD = new RetroScanHD.Controls.BlueWhiteRadioButton();
            this.labelExportAs = new RetroScanHD.Controls.WhiteLabel();
            this.panelScanView.SuspendLayout();
            this.panelSort.SuspendLayout();
            this.tabOperator.SuspendLayout();
            this.pageScan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxHorizon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbrRotation)).BeginInit();
            this.panelNegative.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxFramer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxMaster)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbrGamma)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbrBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbrGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbrRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbarFraming)).BeginInit();
            this.panelStartStop.SuspendLayout();
            this.pageView.SuspendLayout();
            this.panelPlayControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackbar)).BeginInit();
            this.pageExport.SuspendLayout();
            this.panelExportMethod.SuspendLayout();
            this.panelExportDef.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelScanView
            // 
            resources.ApplyResources(this.panelScanView, "panelScanView");
            this.panelScanView.Controls.Add(this.rbView);
            this.panelScanView.Controls.Add(this.rbScan);
            this.panelScanView.Name = "panelScanView";
            // 
            // rbView
            // 
            this.rbView.AllowCheck = null;
            this.rbView.AllowVisible = null;
            resources.ApplyResources(this.rbView, "rbView");
            this.rbView.FlatAppearance.BorderSize = 0;
            this.rbView.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbView.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbView.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbView.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.rbView.Name = "rbView";
            this.rbView.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_VIEW;
            this.rbView.UseVisualStyleBackColor = true;
            this.rbView.Click += new System.EventHandler(this.rbView_Click);
            // 
            // rbScan
            // 
            this.rbScan.AllowCheck = null;
            this.rbScan.AllowVisible = null;
            resources.ApplyResources(this.rbScan, "rbScan");
            this.rbScan.Checked = true;
            this.rbScan.FlatAppearance.BorderSize = 0;
            this.rbScan.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbScan.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbScan.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbScan.ForeColor = System.Drawing.Color.White;
            this.rbScan.Name = "rbScan";
            this.rbScan.TabStop = true;
            this.rbScan.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_SCAN;
            this.rbScan.UseVisualStyleBackColor = true;
            this.rbScan.Click += new System.EventHandler(this.rbScan_Click);
            // 
            // panelSort
            // 
            resources.ApplyResources(this.panelSort, "panelSort");
            this.panelSort.Controls.Add(this.rbSortNumber);
            this.panelSort.Controls.Add(this.rbSortDate);
            this.panelSort.Controls.Add(this.rbSortTitle);
            this.panelSort.Name = "panelSort";
            // 
            // rbSortNumber
            // 
            this.rbSortNumber.AllowCheck = null;
            this.rbSortNumber.AllowVisible = null;
            resources.ApplyResources(this.rbSortNumber, "rbSortNumber");
            this.rbSortNumber.FlatAppearance.BorderSize = 0;
            this.rbSortNumber.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbSortNumber.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbSortNumber.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbSortNumber.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.rbSortNumber.Name = "rbSortNumber";
            this.rbSortNumber.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent__Number;
            this.rbSortNumber.UseVisualStyleBackColor = true;
            this.rbSortNumber.Click += new System.EventHandler(this.rbSortNumber_Click);
            // 
            // rbSortDate
            // 
            this.rbSortDate.AllowCheck = null;
            this.rbSortDate.AllowVisible = null;
            resources.ApplyResources(this.rbSortDate, "rbSortDate");
            this.rbSortDate.FlatAppearance.BorderSize = 0;
            this.rbSortDate.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbSortDate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbSortDate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbSortDate.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.rbSortDate.Name = "rbSortDate";
            this.rbSortDate.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_Date;
            this.rbSortDate.UseVisualStyleBackColor = true;
            this.rbSortDate.Click += new System.EventHandler(this.rbSortDate_Click);
            // 
            // rbSortTitle
            // 
            this.rbSortTitle.AllowCheck = null;
            this.rbSortTitle.AllowVisible = null;
            resources.ApplyResources(this.rbSortTitle, "rbSortTitle");
            this.rbSortTitle.Checked = true;
            this.rbSortTitle.FlatAppearance.BorderSize = 0;
            this.rbSortTitle.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbSortTitle.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbSortTitle.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbSortTitle.ForeColor = System.Drawing.Color.White;
            this.rbSortTitle.Name = "rbSortTitle";
            this.rbSortTitle.TabStop = true;
            this.rbSortTitle.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_Title;
            this.rbSortTitle.UseVisualStyleBackColor = true;
            this.rbSortTitle.Click += new System.EventHandler(this.rbSortTitle_Click);
            // 
            // lbxAlbum
            // 
            this.lbxAlbum.ActiveAlbum = "";
            this.lbxAlbum.AllowClick = null;
            this.lbxAlbum.BackColor = System.Drawing.Color.Black;
            this.lbxAlbum.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lbxAlbum.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.lbxAlbum.FormattingEnabled = true;
            resources.ApplyResources(this.lbxAlbum, "lbxAlbum");
            this.lbxAlbum.Name = "lbxAlbum";
            this.lbxAlbum.SortMethod = AlbumLibrary.SortType.TitleAscending;
            this.lbxAlbum.Click += new System.EventHandler(this.lbxAlbum_Click);
            this.lbxAlbum.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbxAlbum_MouseDoubleClick);
            this.lbxAlbum.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbxAlbum_MouseUp);
            // 
            // labelAlbumTitle
            // 
            this.labelAlbumTitle.AllowVisible = null;
            resources.ApplyResources(this.labelAlbumTitle, "labelAlbumTitle");
            this.labelAlbumTitle.ForeColor = System.Drawing.Color.White;
            this.labelAlbumTitle.Name = "labelAlbumTitle";
            // 
            // ehostImage
            // 
            resources.ApplyResources(this.ehostImage, "ehostImage");
            this.ehostImage.Name = "ehostImage";
            this.ehostImage.Child = this.scalableImageControl;
            // 
            // btnSetup
            // 
            this.btnSetup.AllowPress = null;
            this.btnSetup.AllowVisible = null;
            resources.ApplyResources(this.btnSetup, "btnSetup");
            this.btnSetup.BackColor = System.Drawing.Color.Black;
            this.btnSetup.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnSetup.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnSetup.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.btnSetup.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnSetup.ForeColor = System.Drawing.Color.White;
            this.btnSetup.Image = global::RetroScanHD.Properties.Resources.gear_blue;
            this.btnSetup.ImagePressed = global::RetroScanHD.Properties.Resources.gear_white;
            this.btnSetup.Name = "btnSetup";
            this.btnSetup.UseVisualStyleBackColor = false;
            this.btnSetup.Click += new System.EventHandler(this.btnSetup_Click);
            // 
            // labelSortBy
            // 
            this.labelSortBy.AllowVisible = null;
            resources.ApplyResources(this.labelSortBy, "labelSortBy");
            this.labelSortBy.ForeColor = System.Drawing.Color.White;
            this.labelSortBy.Name = "labelSortBy";
            // 
            // btnCloseAlbum
            // 
            this.btnCloseAlbum.AllowPress = null;
            this.btnCloseAlbum.AllowVisible = null;
            resources.ApplyResources(this.btnCloseAlbum, "btnCloseAlbum");
            this.btnCloseAlbum.BackColor = System.Drawing.Color.Black;
            this.btnCloseAlbum.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnCloseAlbum.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnCloseAlbum.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.btnCloseAlbum.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnCloseAlbum.ForeColor = System.Drawing.Color.White;
            this.btnCloseAlbum.Image = global::RetroScanHD.Properties.Resources.close_x;
            this.btnCloseAlbum.ImagePressed = null;
            this.btnCloseAlbum.Name = "btnCloseAlbum";
            this.btnCloseAlbum.UseVisualStyleBackColor = false;
            this.btnCloseAlbum.Click += new System.EventHandler(this.btnCloseAlbum_Click);
            // 
            // tabOperator
            // 
            this.tabOperator.Controls.Add(this.pageScan);
            this.tabOperator.Controls.Add(this.pageView);
            this.tabOperator.Controls.Add(this.pageExport);
            this.tabOperator.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            resources.ApplyResources(this.tabOperator, "tabOperator");
            this.tabOperator.Name = "tabOperator";
            this.tabOperator.SelectedIndex = 0;
            // 
            // pageScan
            // 
            this.pageScan.BackColor = System.Drawing.Color.Black;
            this.pageScan.Controls.Add(this.chkGainBoost);
            this.pageScan.Controls.Add(this.lblAutoLevel);
            this.pageScan.Controls.Add(this.chkEnhance);
            this.pageScan.Controls.Add(this.cbxFilmType);
            this.pageScan.Controls.Add(this.chkCalibrate);
            this.pageScan.Controls.Add(this.pbxHorizon);
            this.pageScan.Controls.Add(this.tbrRotation);
            this.pageScan.Controls.Add(this.panelNegative);
            this.pageScan.Controls.Add(this.chkGrain);
            this.pageScan.Controls.Add(this.pbxFramer);
            this.pageScan.Controls.Add(this.pbxMaster);
            this.pageScan.Controls.Add(this.btnMasterDown);
            this.pageScan.Controls.Add(this.btnMasterUp);
            this.pageScan.Controls.Add(this.btnDefaults);
            this.pageScan.Controls.Add(this.lblGamma);
            this.pageScan.Controls.Add(this.tbrGamma);
            this.pageScan.Controls.Add(this.lblBlue);
            this.pageScan.Controls.Add(this.lblGreen);
            this.pageScan.Controls.Add(this.lblRed);
            this.pageScan.Controls.Add(this.tbrBlue);
            this.pageScan.Controls.Add(this.tbrGreen);
            this.pageScan.Controls.Add(this.tbrRed);
            this.pageScan.Controls.Add(this.tbarFraming);
            this.pageScan.Controls.Add(this.labelFeetValue);
            this.pageScan.Controls.Add(this.labelFramesValue);
            this.pageScan.Controls.Add(this.labelFilmType);
            this.pageScan.Controls.Add(this.labelFeet);
            this.pageScan.Controls.Add(this.labelFrames);
            this.pageScan.Controls.Add(this.chkShutDownAfterScan);
            this.pageScan.Controls.Add(this.panelStartStop);
            this.pageScan.Controls.Add(this.chkSetup);
            resources.ApplyResources(this.pageScan, "pageScan");
            this.pageScan.Name = "pageScan";
            this.pageScan.Validating += new System.ComponentModel.CancelEventHandler(this.pageScan_Validating);
            // 
            // chkGainBoost
            // 
            this.chkGainBoost.AllowCheck = null;
            resources.ApplyResources(this.chkGainBoost, "chkGainBoost");
            this.chkGainBoost.BackColor = System.Drawing.Color.Transparent;
            this.chkGainBoost.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkGainBoost.Name = "chkGainBoost";
            this.chkGainBoost.UseVisualStyleBackColor = false;
            this.chkGainBoost.CheckedChanged += new System.EventHandler(this.chkGainBoost_CheckedChanged);
            // 
            // lblAutoLevel
            // 
            this.lblAutoLevel.AllowVisible = null;
            resources.ApplyResources(this.lblAutoLevel, "lblAutoLevel");
            this.lblAutoLevel.BackColor = System.Drawing.Color.Transparent;
            this.lblAutoLevel.ForeColor = System.Drawing.Color.White;
            this.lblAutoLevel.Name = "lblAutoLevel";
            // 
            // chkEnhance
            // 
            this.chkEnhance.AllowCheck = null;
            resources.ApplyResources(this.chkEnhance, "chkEnhance");
            this.chkEnhance.BackColor = System.Drawing.Color.Transparent;
            this.chkEnhance.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkEnhance.Name = "chkEnhance";
            this.chkEnhance.UseVisualStyleBackColor = false;
            this.chkEnhance.CheckedChanged += new System.EventHandler(this.chkEnhance_CheckedChanged);
            // 
            // cbxFilmType
            // 
            this.cbxFilmType.BackColor = System.Drawing.Color.Black;
            this.cbxFilmType.DisplayMember = "0";
            this.cbxFilmType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxFilmType, "cbxFilmType");
            this.cbxFilmType.ForeColor = System.Drawing.Color.White;
            this.cbxFilmType.FormattingEnabled = true;
            this.cbxFilmType.HighlightColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.cbxFilmType.Items.AddRange(new object[] {
            resources.GetString("cbxFilmType.Items"),
            resources.GetString("cbxFilmType.Items1"),
            resources.GetString("cbxFilmType.Items2"),
            resources.GetString("cbxFilmType.Items3"),
            resources.GetString("cbxFilmType.Items4")});
            this.cbxFilmType.Name = "cbxFilmType";
            this.cbxFilmType.ValueMember = "0";
            this.cbxFilmType.SelectedIndexChanged += new System.EventHandler(this.cbxFilmType_SelectedIndexChanged);
            // 
            // chkCalibrate
            // 
            this.chkCalibrate.AllowCheck = null;
            resources.ApplyResources(this.chkCalibrate, "chkCalibrate");
            this.chkCalibrate.CheckedImage = global::RetroScanHD.Properties.Resources.calib_white;
            this.chkCalibrate.FlatAppearance.BorderSize = 0;
            this.chkCalibrate.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.chkCalibrate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.chkCalibrate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.chkCalibrate.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkCalibrate.Image = global::RetroScanHD.Properties.Resources.calib_blue;
            this.chkCalibrate.Name = "chkCalibrate";
            this.chkCalibrate.UncheckedImage = global::RetroScanHD.Properties.Resources.calib_blue;
            this.chkCalibrate.UseVisualStyleBackColor = true;
            this.chkCalibrate.CheckedChanged += new System.EventHandler(this.chkCalibrate_CheckedChanged);
            // 
            // pbxHorizon
            // 
            this.pbxHorizon.BackgroundImage = global::RetroScanHD.Properties.Resources.horizon;
            resources.ApplyResources(this.pbxHorizon, "pbxHorizon");
            this.pbxHorizon.Name = "pbxHorizon";
            this.pbxHorizon.TabStop = false;
            // 
            // tbrRotation
            // 
            this.tbrRotation.AllowScroll = null;
            this.tbrRotation.AllowVisible = null;
            this.tbrRotation.HandleColor = System.Drawing.Color.Black;
            this.tbrRotation.HandleStyle = RetroScanHD.Controls.TrackBarHandleStyle.TwoTone;
            this.tbrRotation.LargeChange = 1;
            resources.ApplyResources(this.tbrRotation, "tbrRotation");
            this.tbrRotation.Maximum = 1000;
            this.tbrRotation.Minimum = -2585;
            this.tbrRotation.Name = "tbrRotation";
            this.tbrRotation.TrackBackground = System.Drawing.SystemColors.ControlDark;
            this.tbrRotation.TwoToneBottom = System.Drawing.Color.FromArgb(64, 64, 64);
            this.tbrRotation.TwoToneTop = System.Drawing.Color.White;
            this.tbrRotation.ValueChanged += new System.EventHandler(this.tbrRotation_ValueChanged);
            // 
            // panelNegative
            // 
            resources.ApplyResources(this.panelNegative, "panelNegative");
            this.panelNegative.BackColor = System.Drawing.Color.Transparent;
            this.panelNegative.Controls.Add(this.rbPositive);
            this.panelNegative.Controls.Add(this.rbNegative);
            this.panelNegative.Name = "panelNegative";
            // 
            // rbPositive
            // 
            this.rbPositive.AllowCheck = null;
            this.rbPositive.AllowVisible = null;
            resources.ApplyResources(this.rbPositive, "rbPositive");
            this.rbPositive.BackColor = System.Drawing.Color.Black;
            this.rbPositive.FlatAppearance.BorderSize = 0;
            this.rbPositive.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            this.rbPositive.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.rbPositive.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.rbPositive.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.rbPositive.Name = "rbPositive";
            this.rbPositive.TabStop = true;
            this.rbPositive.UseVisualStyleBackColor = false;
            // 
            // rbNegative
            // 
            this.rbNegative.AllowCheck = null;
            this.rbNegative.AllowVisible = null;
            resources.ApplyResources(this.rbNegative, "rbNegative");
            this.rbNegative.BackColor = System.Drawing.Color.Black;
            this.rbNegative.FlatAppearance.BorderSize = 0;
            this.rbNegative.FlatAppearance.CheckedBackColor = System.Drawing.Color.Transparent;
            this.rbNegative.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.rbNegative.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.rbNegative.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.rbNegative.Name = "rbNegative";
            this.rbNegative.TabStop = true;
            this.rbNegative.UseVisualStyleBackColor = false;
            this.rbNegative.CheckedChanged += new System.EventHandler(this.rbNegative_CheckedChanged);
            // 
            // chkGrain
            // 
            this.chkGrain.AllowCheck = null;
            resources.ApplyResources(this.chkGrain, "chkGrain");
            this.chkGrain.BackColor = System.Drawing.Color.Transparent;
            this.chkGrain.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkGrain.Name = "chkGrain";
            this.chkGrain.UseVisualStyleBackColor = false;
            this.chkGrain.CheckedChanged += new System.EventHandler(this.chkGrain_CheckedChanged);
            // 
            // pbxFramer
            // 
            this.pbxFramer.BackColor = System.Drawing.Color.Transparent;
            this.pbxFramer.BackgroundImage = global::RetroScanHD.Properties.Resources.framer;
            resources.ApplyResources(this.pbxFramer, "pbxFramer");
            this.pbxFramer.Name = "pbxFramer";
            this.pbxFramer.TabStop = false;
            // 
            // pbxMaster
            // 
            this.pbxMaster.BackColor = System.Drawing.Color.Transparent;
            this.pbxMaster.BackgroundImage = global::RetroScanHD.Properties.Resources.color;
            resources.ApplyResources(this.pbxMaster, "pbxMaster");
            this.pbxMaster.Name = "pbxMaster";
            this.pbxMaster.TabStop = false;
            // 
            // btnMasterDown
            // 
            this.btnMasterDown.AllowPress = null;
            this.btnMasterDown.AllowVisible = null;
            resources.ApplyResources(this.btnMasterDown, "btnMasterDown");
            this.btnMasterDown.BackColor = System.Drawing.Color.Transparent;
            this.btnMasterDown.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnMasterDown.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnMasterDown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.btnMasterDown.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnMasterDown.ForeColor = System.Drawing.Color.White;
            this.btnMasterDown.Image = global::RetroScanHD.Properties.Resources.master_down_off;
            this.btnMasterDown.ImagePressed = global::RetroScanHD.Properties.Resources.master_down_on;
            this.btnMasterDown.Name = "btnMasterDown";
            this.btnMasterDown.UseVisualStyleBackColor = false;
            this.btnMasterDown.Click += new System.EventHandler(this.btnMasterDown_Click);
            // 
            // btnMasterUp
            // 
            this.btnMasterUp.AllowPress = null;
            this.btnMasterUp.AllowVisible = null;
            resources.ApplyResources(this.btnMasterUp, "btnMasterUp");
            this.btnMasterUp.BackColor = System.Drawing.Color.Transparent;
            this.btnMasterUp.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnMasterUp.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnMasterUp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.btnMasterUp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnMasterUp.ForeColor = System.Drawing.Color.White;
            this.btnMasterUp.Image = global::RetroScanHD.Properties.Resources.master_up_off;
            this.btnMasterUp.ImagePressed = global::RetroScanHD.Properties.Resources.master_up_on;
            this.btnMasterUp.Name = "btnMasterUp";
            this.btnMasterUp.UseVisualStyleBackColor = false;
            this.btnMasterUp.Click += new System.EventHandler(this.btnMasterUp_Click);
            // 
            // btnDefaults
            // 
            this.btnDefaults.AllowPress = null;
            this.btnDefaults.AllowVisible = null;
            resources.ApplyResources(this.btnDefaults, "btnDefaults");
            this.btnDefaults.BackColor = System.Drawing.Color.Transparent;
            this.btnDefaults.FlatAppearance.BorderSize = 0;
            this.btnDefaults.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnDefaults.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(88, 76, 220);
            this.btnDefaults.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnDefaults.ForeColor = System.Drawing.Color.White;
            this.btnDefaults.Image = global::RetroScanHD.Properties.Resources.reset_off;
            this.btnDefaults.ImagePressed = global::RetroScanHD.Properties.Resources.reset_on;
            this.btnDefaults.Name = "btnDefaults";
            this.btnDefaults.UseVisualStyleBackColor = false;
            this.btnDefaults.Click += new System.EventHandler(this.btnDefaults_Click);
            // 
            // lblGamma
            // 
            this.lblGamma.AllowVisible = null;
            this.lblGamma.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblGamma, "lblGamma");
            this.lblGamma.ForeColor = System.Drawing.Color.White;
            this.lblGamma.Name = "lblGamma";
            // 
            // tbrGamma
            // 
            this.tbrGamma.AllowScroll = null;
            this.tbrGamma.AllowVisible = null;
            this.tbrGamma.HandleColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.tbrGamma, "tbrGamma");
            this.tbrGamma.Maximum = 40;
            this.tbrGamma.Minimum = -40;
            this.tbrGamma.Name = "tbrGamma";
            this.tbrGamma.TrackBackground = System.Drawing.SystemColors.ControlDark;
            this.tbrGamma.TwoToneBottom = System.Drawing.Color.FromArgb(80, 80, 80);
            this.tbrGamma.TwoToneTop = System.Drawing.Color.White;
            this.tbrGamma.ValueChanged += new System.EventHandler(this.tbrGamma_ValueChanged);
            // 
            // lblBlue
            // 
            this.lblBlue.AllowVisible = null;
            this.lblBlue.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblBlue, "lblBlue");
            this.lblBlue.ForeColor = System.Drawing.Color.White;
            this.lblBlue.Name = "lblBlue";
            // 
            // lblGreen
            // 
            this.lblGreen.AllowVisible = null;
            this.lblGreen.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblGreen, "lblGreen");
            this.lblGreen.ForeColor = System.Drawing.Color.White;
            this.lblGreen.Name = "lblGreen";
            // 
            // lblRed
            // 
            this.lblRed.AllowVisible = null;
            this.lblRed.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblRed, "lblRed");
            this.lblRed.ForeColor = System.Drawing.Color.White;
            this.lblRed.Name = "lblRed";
            // 
            // tbrBlue
            // 
            this.tbrBlue.AllowScroll = null;
            this.tbrBlue.AllowVisible = null;
            this.tbrBlue.HandleColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.tbrBlue, "tbrBlue");
            this.tbrBlue.Maximum = 40;
            this.tbrBlue.Minimum = -40;
            this.tbrBlue.Name = "tbrBlue";
            this.tbrBlue.TrackBackground = System.Drawing.SystemColors.ControlDark;
            this.tbrBlue.TwoToneBottom = System.Drawing.Color.Black;
            this.tbrBlue.TwoToneTop = System.Drawing.Color.White;
            this.tbrBlue.ValueChanged += new System.EventHandler(this.tbrBlueColor_ValueChanged);
            // 
            // tbrGreen
            // 
            this.tbrGreen.AllowScroll = null;
            this.tbrGreen.AllowVisible = null;
            this.tbrGreen.HandleColor = System.Drawing.Color.Green;
            resources.ApplyResources(this.tbrGreen, "tbrGreen");
            this.tbrGreen.Maximum = 40;
            this.tbrGreen.Minimum = -40;
            this.tbrGreen.Name = "tbrGreen";
            this.tbrGreen.TrackBackground = System.Drawing.SystemColors.ControlDark;
            this.tbrGreen.TwoToneBottom = System.Drawing.Color.Black;
            this.tbrGreen.TwoToneTop = System.Drawing.Color.White;
            this.tbrGreen.ValueChanged += new System.EventHandler(this.tbrGreenColor_ValueChanged);
            // 
            // tbrRed
            // 
            this.tbrRed.AllowScroll = null;
            this.tbrRed.AllowVisible = null;
            this.tbrRed.HandleColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.tbrRed, "tbrRed");
            this.tbrRed.Maximum = 40;
            this.tbrRed.Minimum = -40;
            this.tbrRed.Name = "tbrRed";
            this.tbrRed.TrackBackground = System.Drawing.SystemColors.ControlDark;
            this.tbrRed.TwoToneBottom = System.Drawing.Color.Black;
            this.tbrRed.TwoToneTop = System.Drawing.Color.White;
            this.tbrRed.ValueChanged += new System.EventHandler(this.tbrRedColor_ValueChanged);
            // 
            // tbarFraming
            // 
            this.tbarFraming.AllowScroll = null;
            resources.ApplyResources(this.tbarFraming, "tbarFraming");
            this.tbarFraming.LargeChange = 1;
            this.tbarFraming.Maximum = 30;
            this.tbarFraming.Minimum = -30;
            this.tbarFraming.Name = "tbarFraming";
            this.tbarFraming.TickFrequency = 6;
            this.tbarFraming.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.tbarFraming.Scroll += new System.EventHandler(this.tbarFraming_Scroll);
            // 
            // labelFeetValue
            // 
            this.labelFeetValue.AllowVisible = null;
            resources.ApplyResources(this.labelFeetValue, "labelFeetValue");
            this.labelFeetValue.ForeColor = System.Drawing.Color.White;
            this.labelFeetValue.Name = "labelFeetValue";
            // 
            // labelFramesValue
            // 
            this.labelFramesValue.AllowVisible = null;
            resources.ApplyResources(this.labelFramesValue, "labelFramesValue");
            this.labelFramesValue.ForeColor = System.Drawing.Color.White;
            this.labelFramesValue.Name = "labelFramesValue";
            // 
            // labelFilmType
            // 
            this.labelFilmType.AllowVisible = null;
            resources.ApplyResources(this.labelFilmType, "labelFilmType");
            this.labelFilmType.BackColor = System.Drawing.Color.Transparent;
            this.labelFilmType.ForeColor = System.Drawing.Color.White;
            this.labelFilmType.Name = "labelFilmType";
            // 
            // labelFeet
            // 
            this.labelFeet.AllowVisible = null;
            resources.ApplyResources(this.labelFeet, "labelFeet");
            this.labelFeet.BackColor = System.Drawing.Color.Transparent;
            this.labelFeet.ForeColor = System.Drawing.Color.White;
            this.labelFeet.Name = "labelFeet";
            // 
            // labelFrames
            // 
            this.labelFrames.AllowVisible = null;
            resources.ApplyResources(this.labelFrames, "labelFrames");
            this.labelFrames.BackColor = System.Drawing.Color.Transparent;
            this.labelFrames.ForeColor = System.Drawing.Color.White;
            this.labelFrames.Name = "labelFrames";
            // 
            // chkShutDownAfterScan
            // 
            this.chkShutDownAfterScan.AllowCheck = null;
            resources.ApplyResources(this.chkShutDownAfterScan, "chkShutDownAfterScan");
            this.chkShutDownAfterScan.BackColor = System.Drawing.Color.Transparent;
            this.chkShutDownAfterScan.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkShutDownAfterScan.Name = "chkShutDownAfterScan";
            this.chkShutDownAfterScan.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_Shutdown_after_scan;
            this.chkShutDownAfterScan.UseVisualStyleBackColor = false;
            // 
            // panelStartStop
            // 
            resources.ApplyResources(this.panelStartStop, "panelStartStop");
            this.panelStartStop.Controls.Add(this.chkPause);
            this.panelStartStop.Controls.Add(this.rbStop);
            this.panelStartStop.Controls.Add(this.rbStart);
            this.panelStartStop.Name = "panelStartStop";
            // 
            // chkPause
            // 
            this.chkPause.AllowCheck = null;
            resources.ApplyResources(this.chkPause, "chkPause");
            this.chkPause.CheckedImage = global::RetroScanHD.Properties.Resources.pause_on;
            this.chkPause.FlatAppearance.BorderSize = 0;
            this.chkPause.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.chkPause.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.chkPause.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.chkPause.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkPause.Image = global::RetroScanHD.Properties.Resources.pause_off;
            this.chkPause.Name = "chkPause";
            this.chkPause.UncheckedImage = global::RetroScanHD.Properties.Resources.pause_off;
            this.chkPause.UseVisualStyleBackColor = true;
            this.chkPause.CheckedChanged += new System.EventHandler(this.chkPause_CheckedChanged);
            // 
            // rbStop
            // 
            this.rbStop.AllowCheck = null;
            this.rbStop.AllowVisible = null;
            resources.ApplyResources(this.rbStop, "rbStop");
            this.rbStop.Checked = true;
            this.rbStop.FlatAppearance.BorderSize = 0;
            this.rbStop.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbStop.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbStop.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbStop.ForeColor = System.Drawing.Color.White;
            this.rbStop.Name = "rbStop";
            this.rbStop.TabStop = true;
            this.rbStop.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_STOP;
            this.rbStop.UseVisualStyleBackColor = true;
            this.rbStop.Click += new System.EventHandler(this.rbStop_Click);
            // 
            // rbStart
            // 
            this.rbStart.AllowCheck = null;
            this.rbStart.AllowVisible = null;
            resources.ApplyResources(this.rbStart, "rbStart");
            this.rbStart.FlatAppearance.BorderSize = 0;
            this.rbStart.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbStart.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbStart.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbStart.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.rbStart.Name = "rbStart";
            this.rbStart.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_START;
            this.rbStart.UseVisualStyleBackColor = true;
            this.rbStart.Click += new System.EventHandler(this.rbStart_Click);
            // 
            // chkSetup
            // 
            this.chkSetup.AllowCheck = null;
            resources.ApplyResources(this.chkSetup, "chkSetup");
            this.chkSetup.CheckedImage = global::RetroScanHD.Properties.Resources.set_up_red;
            this.chkSetup.FlatAppearance.BorderSize = 0;
            this.chkSetup.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.chkSetup.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.chkSetup.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.chkSetup.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkSetup.Image = global::RetroScanHD.Properties.Resources.set_up_blue;
            this.chkSetup.Name = "chkSetup";
            this.chkSetup.UncheckedImage = global::RetroScanHD.Properties.Resources.set_up_blue;
            this.chkSetup.UseVisualStyleBackColor = true;
            this.chkSetup.CheckedChanged += new System.EventHandler(this.chkSetup_CheckedChanged);
            // 
            // pageView
            // 
            this.pageView.BackColor = System.Drawing.Color.Black;
            this.pageView.Controls.Add(this.chkPlayAlbum);
            this.pageView.Controls.Add(this.btnExport);
            this.pageView.Controls.Add(this.btnSnapshot);
            this.pageView.Controls.Add(this.panelPlayControls);
            this.pageView.Controls.Add(this.trackbar);
            resources.ApplyResources(this.pageView, "pageView");
            this.pageView.Name = "pageView";
            this.pageView.Validating += new System.ComponentModel.CancelEventHandler(this.pageView_Validating);
            // 
            // chkPlayAlbum
            // 
            this.chkPlayAlbum.AllowCheck = null;
            resources.ApplyResources(this.chkPlayAlbum, "chkPlayAlbum");
            this.chkPlayAlbum.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkPlayAlbum.Name = "chkPlayAlbum";
            this.chkPlayAlbum.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_Play_Album;
            this.chkPlayAlbum.UseVisualStyleBackColor = true;
            // 
            // btnExport
            // 
            this.btnExport.AllowPress = null;
            resources.ApplyResources(this.btnExport, "btnExport");
            this.btnExport.FlatAppearance.BorderSize = 0;
            this.btnExport.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnExport.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(88, 76, 220);
            this.btnExport.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnExport.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.btnExport.Name = "btnExport";
            this.btnExport.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_Export_Movie;
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnSnapshot
            // 
            this.btnSnapshot.AllowPress = null;
            resources.ApplyResources(this.btnSnapshot, "btnSnapshot");
            this.btnSnapshot.FlatAppearance.BorderSize = 0;
            this.btnSnapshot.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnSnapshot.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(88, 76, 220);
            this.btnSnapshot.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnSnapshot.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.btnSnapshot.Name = "btnSnapshot";
            this.btnSnapshot.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_Snapshot;
            this.btnSnapshot.UseVisualStyleBackColor = true;
            this.btnSnapshot.Click += new System.EventHandler(this.btnSnapshot_Click);
            // 
            // panelPlayControls
            // 
            resources.ApplyResources(this.panelPlayControls, "panelPlayControls");
            this.panelPlayControls.Controls.Add(this.rbPlayForward);
            this.panelPlayControls.Controls.Add(this.btnStepForward);
            this.panelPlayControls.Controls.Add(this.rbStopPlay);
            this.panelPlayControls.Controls.Add(this.btnStepBack);
            this.panelPlayControls.Controls.Add(this.rbPlayBackwards);
            this.panelPlayControls.Name = "panelPlayControls";
            // 
            // rbPlayForward
            // 
            this.rbPlayForward.AllowCheck = null;
            resources.ApplyResources(this.rbPlayForward, "rbPlayForward");
            this.rbPlayForward.DeselectedImage = global::RetroScanHD.Properties.Resources.play_forward_off;
            this.rbPlayForward.FlatAppearance.BorderSize = 0;
            this.rbPlayForward.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbPlayForward.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbPlayForward.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbPlayForward.Image = global::RetroScanHD.Properties.Resources.play_forward_off;
            this.rbPlayForward.Name = "rbPlayForward";
            this.rbPlayForward.SelectedImage = global::RetroScanHD.Properties.Resources.play_forward_on;
            this.rbPlayForward.UseVisualStyleBackColor = true;
            this.rbPlayForward.Click += new System.EventHandler(this.rbPlayForward_Click);
            // 
            // btnStepForward
            // 
            this.btnStepForward.AllowPress = null;
            this.btnStepForward.AllowVisible = null;
            resources.ApplyResources(this.btnStepForward, "btnStepForward");
            this.btnStepForward.BackColor = System.Drawing.Color.Black;
            this.btnStepForward.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnStepForward.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnStepForward.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.btnStepForward.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnStepForward.ForeColor = System.Drawing.Color.White;
            this.btnStepForward.Image = global::RetroScanHD.Properties.Resources.step_fwd_off;
            this.btnStepForward.ImagePressed = global::RetroScanHD.Properties.Resources.step_fwd_on;
            this.btnStepForward.Name = "btnStepForward";
            this.btnStepForward.UseVisualStyleBackColor = false;
            this.btnStepForward.Click += new System.EventHandler(this.btnStepForward_Click);
            // 
            // rbStopPlay
            // 
            this.rbStopPlay.AllowCheck = null;
            resources.ApplyResources(this.rbStopPlay, "rbStopPlay");
            this.rbStopPlay.Checked = true;
            this.rbStopPlay.DeselectedImage = global::RetroScanHD.Properties.Resources.stop_player_off;
            this.rbStopPlay.FlatAppearance.BorderSize = 0;
            this.rbStopPlay.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbStopPlay.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbStopPlay.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbStopPlay.Image = global::RetroScanHD.Properties.Resources.stop_player_on;
            this.rbStopPlay.Name = "rbStopPlay";
            this.rbStopPlay.SelectedImage = global::RetroScanHD.Properties.Resources.stop_player_on;
            this.rbStopPlay.TabStop = true;
            this.rbStopPlay.UseVisualStyleBackColor = true;
            this.rbStopPlay.Click += new System.EventHandler(this.rbStopPlay_Click);
            // 
            // btnStepBack
            // 
            this.btnStepBack.AllowPress = null;
            this.btnStepBack.AllowVisible = null;
            resources.ApplyResources(this.btnStepBack, "btnStepBack");
            this.btnStepBack.BackColor = System.Drawing.Color.Black;
            this.btnStepBack.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnStepBack.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnStepBack.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.btnStepBack.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnStepBack.ForeColor = System.Drawing.Color.White;
            this.btnStepBack.Image = global::RetroScanHD.Properties.Resources.step_back_off;
            this.btnStepBack.ImagePressed = global::RetroScanHD.Properties.Resources.step_back_on;
            this.btnStepBack.Name = "btnStepBack";
            this.btnStepBack.UseVisualStyleBackColor = false;
            this.btnStepBack.Click += new System.EventHandler(this.btnStepBack_Click);
            // 
            // rbPlayBackwards
            // 
            this.rbPlayBackwards.AllowCheck = null;
            resources.ApplyResources(this.rbPlayBackwards, "rbPlayBackwards");
            this.rbPlayBackwards.DeselectedImage = global::RetroScanHD.Properties.Resources.play_backward_off;
            this.rbPlayBackwards.FlatAppearance.BorderSize = 0;
            this.rbPlayBackwards.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbPlayBackwards.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbPlayBackwards.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbPlayBackwards.Image = global::RetroScanHD.Properties.Resources.play_backward_off;
            this.rbPlayBackwards.Name = "rbPlayBackwards";
            this.rbPlayBackwards.SelectedImage = global::RetroScanHD.Properties.Resources.play_backward_on;
            this.rbPlayBackwards.UseVisualStyleBackColor = true;
            this.rbPlayBackwards.Click += new System.EventHandler(this.rbPlayBackwards_Click);
            // 
            // trackbar
            // 
            this.trackbar.AllowScroll = null;
            this.trackbar.AllowVisible = null;
            this.trackbar.HandleColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(this.trackbar, "trackbar");
            this.trackbar.LargeChange = 10;
            this.trackbar.Maximum = 0;
            this.trackbar.Name = "trackbar";
            this.trackbar.TrackBackground = System.Drawing.Color.FromArgb(44, 38, 110);
            this.trackbar.TwoToneBottom = System.Drawing.Color.Black;
            this.trackbar.TwoToneTop = System.Drawing.Color.White;
            this.trackbar.ValueChanged += new System.EventHandler(this.trackbar_ValueChanged);
            // 
            // pageExport
            // 
            this.pageExport.BackColor = System.Drawing.Color.Black;
            this.pageExport.Controls.Add(this.chkCleanCrop);
            this.pageExport.Controls.Add(this.btnExportClose);
            this.pageExport.Controls.Add(this.btnExportGo);
            this.pageExport.Controls.Add(this.chkShutdownAfterExport);
            this.pageExport.Controls.Add(this.chkExportAlbum);
            this.pageExport.Controls.Add(this.panelExportMethod);
            this.pageExport.Controls.Add(this.panelExportDef);
            this.pageExport.Controls.Add(this.labelExportAs);
            resources.ApplyResources(this.pageExport, "pageExport");
            this.pageExport.Name = "pageExport";
            // 
            // chkCleanCrop
            // 
            this.chkCleanCrop.AllowCheck = null;
            resources.ApplyResources(this.chkCleanCrop, "chkCleanCrop");
            this.chkCleanCrop.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkCleanCrop.Name = "chkCleanCrop";
            this.chkCleanCrop.UseVisualStyleBackColor = true;
            // 
            // btnExportClose
            // 
            this.btnExportClose.AllowPress = null;
            this.btnExportClose.AllowVisible = null;
            resources.ApplyResources(this.btnExportClose, "btnExportClose");
            this.btnExportClose.BackColor = System.Drawing.Color.Black;
            this.btnExportClose.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnExportClose.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnExportClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.btnExportClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnExportClose.ForeColor = System.Drawing.Color.White;
            this.btnExportClose.Image = global::RetroScanHD.Properties.Resources.close_x;
            this.btnExportClose.ImagePressed = null;
            this.btnExportClose.Name = "btnExportClose";
            this.btnExportClose.UseVisualStyleBackColor = false;
            this.btnExportClose.Click += new System.EventHandler(this.btnExportClose_Click);
            // 
            // btnExportGo
            // 
            this.btnExportGo.AllowPress = null;
            resources.ApplyResources(this.btnExportGo, "btnExportGo");
            this.btnExportGo.FlatAppearance.BorderSize = 0;
            this.btnExportGo.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnExportGo.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(88, 76, 220);
            this.btnExportGo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnExportGo.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.btnExportGo.Name = "btnExportGo";
            this.btnExportGo.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_Go_;
            this.btnExportGo.UseVisualStyleBackColor = true;
            this.btnExportGo.Click += new System.EventHandler(this.btnExportGo_Click);
            // 
            // chkShutdownAfterExport
            // 
            this.chkShutdownAfterExport.AllowCheck = null;
            resources.ApplyResources(this.chkShutdownAfterExport, "chkShutdownAfterExport");
            this.chkShutdownAfterExport.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkShutdownAfterExport.Name = "chkShutdownAfterExport";
            this.chkShutdownAfterExport.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_Shutdown_after_export;
            this.chkShutdownAfterExport.UseVisualStyleBackColor = true;
            // 
            // chkExportAlbum
            // 
            this.chkExportAlbum.AllowCheck = null;
            resources.ApplyResources(this.chkExportAlbum, "chkExportAlbum");
            this.chkExportAlbum.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.chkExportAlbum.Name = "chkExportAlbum";
            this.chkExportAlbum.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_Export_Album;
            this.chkExportAlbum.UseVisualStyleBackColor = true;
            // 
            // panelExportMethod
            // 
            resources.ApplyResources(this.panelExportMethod, "panelExportMethod");
            this.panelExportMethod.Controls.Add(this.rbExportArchive);
            this.panelExportMethod.Controls.Add(this.rbExportMov);
            this.panelExportMethod.Name = "panelExportMethod";
            // 
            // rbExportArchive
            // 
            this.rbExportArchive.AllowCheck = null;
            this.rbExportArchive.AllowVisible = null;
            resources.ApplyResources(this.rbExportArchive, "rbExportArchive");
            this.rbExportArchive.FlatAppearance.BorderSize = 0;
            this.rbExportArchive.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbExportArchive.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbExportArchive.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbExportArchive.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.rbExportArchive.Name = "rbExportArchive";
            this.rbExportArchive.UseVisualStyleBackColor = true;
            // 
            // rbExportMov
            // 
            this.rbExportMov.AllowCheck = null;
            this.rbExportMov.AllowVisible = null;
            resources.ApplyResources(this.rbExportMov, "rbExportMov");
            this.rbExportMov.Checked = true;
            this.rbExportMov.FlatAppearance.BorderSize = 0;
            this.rbExportMov.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbExportMov.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbExportMov.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbExportMov.ForeColor = System.Drawing.Color.White;
            this.rbExportMov.Name = "rbExportMov";
            this.rbExportMov.TabStop = true;
            this.rbExportMov.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_Movie;
            this.rbExportMov.UseVisualStyleBackColor = true;
            // 
            // panelExportDef
            // 
            resources.ApplyResources(this.panelExportDef, "panelExportDef");
            this.panelExportDef.Controls.Add(this.rbExportHD);
            this.panelExportDef.Controls.Add(this.rbExportSD);
            this.panelExportDef.Name = "panelExportDef";
            // 
            // rbExportHD
            // 
            this.rbExportHD.AllowCheck = null;
            this.rbExportHD.AllowVisible = null;
            resources.ApplyResources(this.rbExportHD, "rbExportHD");
            this.rbExportHD.FlatAppearance.BorderSize = 0;
            this.rbExportHD.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbExportHD.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbExportHD.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbExportHD.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.rbExportHD.Name = "rbExportHD";
            this.rbExportHD.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_HD;
            this.rbExportHD.UseVisualStyleBackColor = true;
            // 
            // rbExportSD
            // 
            this.rbExportSD.AllowCheck = null;
            this.rbExportSD.AllowVisible = null;
            resources.ApplyResources(this.rbExportSD, "rbExportSD");
            this.rbExportSD.Checked = true;
            this.rbExportSD.FlatAppearance.BorderSize = 0;
            this.rbExportSD.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.rbExportSD.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.rbExportSD.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.rbExportSD.ForeColor = System.Drawing.Color.White;
            this.rbExportSD.Name = "rbExportSD";
            this.rbExportSD.TabStop = true;
            this.rbExportSD.Text = global::RetroScanHD.Properties.Resources.MainForm_InitializeComponent_SD;
            this.rbExportSD.UseVisualStyleBackColor = true;
            // 
            // labelExportAs
            // 
            this.labelExportAs.AllowVisible = null;
            resources.ApplyResources(this.labelExportAs, "labelExportAs");
            this.labelExportAs.BackColor = System.Drawing.Color.Transparent;
            this.labelExportAs.ForeColor = System.Drawing.Color.White;
            this.labelExportAs.Name = "labelExportAs";
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.labelAlbumTitle);
            this.Controls.Add(this.ehostImage);
            this.Controls.Add(this.lbxAlbum);
            this.Controls.Add(this.btnSetup);
            this.Controls.Add(this.panelSort);
            this.Controls.Add(this.labelSortBy);
            this.Controls.Add(this.btnCloseAlbum);
            this.Controls.Add(this.tabOperator);
            this.Controls.Add(this.panelScanView);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.panelScanView.ResumeLayout(false);
            this.panelScanView.PerformLayout();
            this.panelSort.ResumeLayout(false);
            this.panelSort.PerformLayout();
            this.tabOperator.ResumeLayout(false);
            this.pageScan.ResumeLayout(false);
            this.pageScan.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxHorizon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbrRotation)).EndInit();
            this.panelNegative.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbxFramer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbxMaster)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbrGamma)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbrBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbrGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbrRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbarFraming)).EndInit();
            this.panelStartStop.ResumeLayout(false);
            this.panelStartStop.PerformLayout();
            this.pageView.ResumeLayout(false);
            this.pageView.PerformLayout();
            this.panelPlayControls.ResumeLayout(false);
            this.panelPlayControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackbar)).EndInit();
            this.pageExport.ResumeLayout(false);
            this.pageExport.PerformLayout();
            this.panelExportMethod.ResumeLayout(false);
            this.panelExportMethod.PerformLayout();
            this.panelExportDef.ResumeLayout(false);
            this.panelExportDef.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
