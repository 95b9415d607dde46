/*
 * Builds the live view for an AdvanceScanner: up to three camera panels stacked in two nested
 * split containers, plus a projector area holding the advanced control and either the normal or
 * the HDR settings control. The Scanning_HDR_Enabled setting picks which settings control is
 * visible, and together with the advanced control's current height it sets the projector area's
 * height. Camera, calibration and setting events lead into UpdateCameraPanels or UpdateSettingsUI.
 * When a camera or calibration event arrives off the UI thread, it is re-posted through
 * EngineHandler first. The disposing handler removes the handlers added in the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Common;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraNavBar;
using AdvanceEngine;
using PluggableScannerBase;
using PluggableScannerBase.Properties;
using PluggableScannerBaseUI;

namespace AdvanceUI
{
    public class AdvanceLiveCtrl : LiveCtrl
    {
        private readonly AdvanceAdvancedCtrl advancedCtrl;
        private readonly AdvanceSettingCtrl settingsCtrl;
        private readonly int settingsHeight;

        private readonly AdvanceHDRSettingCtrl hdrSettingsCtrl;
        private readonly int hdrSettingsHeight;

        private IContainer components = null;
        private PanelControl panelControlProjector;
        private SplitContainerControl splitContainerControl1;
        private SplitContainerControl splitContainerControl2;

        private AdvanceScanner advanceScanner
        {
            get { return scanner as AdvanceScanner; }
        }

        /// <summary>
        /// Slots map by index to camera names: slot 0 goes into the outer split's first panel, and
        /// slots 1 and 2 go into the inner split's two panels.
        /// </summary>
        private readonly AdvanceCameraPanel[] cameraPanels = new AdvanceCameraPanel[3];

        private readonly PTGreyScannerSettings scannerSettingsForm;

        internal AdvanceLiveCtrl(string _scannerID)
            : base(_scannerID)
        {
            InitializeComponent();
            // When the base scanner is not an AdvanceScanner, the constructor stops here, so no
            // child controls are built and no events are hooked.
            if (advanceScanner == null)
                return;

            var names = scanner.GetCameraNames();
            for (var i = 0; i < names.Count; i++)
                cameraPanels[i] = new AdvanceCameraPanel(advanceScanner, names[i], i);

            advancedCtrl = new AdvanceAdvancedCtrl(_scannerID);
            panelControlProjector.Controls.Add(advancedCtrl);
            advancedCtrl.Dock = DockStyle.Bottom;
            // Collapsing or expanding the advanced group changes its height, so the projector area
            // is resized to keep both parts visible.
            advancedCtrl.advancedGroupControl.GroupCollapsed += advancedGroupControl_GroupHeightModified;
            advancedCtrl.advancedGroupControl.GroupExpanded += advancedGroupControl_GroupHeightModified;

            settingsCtrl = new AdvanceSettingCtrl(_scannerID);
            // Heights are captured before the control is docked with Fill, which can stretch it
            // later; UpdateSettingsUI needs these unstretched sizes.
            settingsHeight = settingsCtrl.Height;
            panelControlProjector.Controls.Add(settingsCtrl);
            settingsCtrl.Dock = DockStyle.Fill;

            hdrSettingsCtrl = new AdvanceHDRSettingCtrl(_scannerID);
            hdrSettingsHeight = hdrSettingsCtrl.Height;
            panelControlProjector.Controls.Add(hdrSettingsCtrl);
            hdrSettingsCtrl.Dock = DockStyle.Fill;

            UpdateSettingsUI();

            splitContainerControl1.Panel1.Controls.Add(cameraPanels[0]);
            splitContainerControl2.Panel1.Controls.Add(cameraPanels[1]);
            splitContainerControl2.Panel2.Controls.Add(cameraPanels[2]);

            foreach (var p in cameraPanels)
                p.Dock = DockStyle.Fill;

            // One settings form is created per control and reused: the button focuses the form
            // when it is open, and otherwise shows it owned by this control.
            scannerSettingsForm = new PTGreyScannerSettings(advanceScanner);
            buttonScannerSettings.Visibility = BarItemVisibility.Always;
            // ReSharper disable once RedundantDelegateCreation
            buttonScannerSettings.ItemClick += new ItemClickEventHandler((o, e) =>
            {
                if (scannerSettingsForm.Visible)
                    scannerSettingsForm.Focus();
                else
                    scannerSettingsForm.Show(this);
            });

            // The disposing handler removes each of these subscriptions again, so the disposed
            // control is not kept referenced or updated by these sources.
            advanceScanner.CameraChanged += advanceScanner_CameraChanged;
            EngineHandler.CalibrationUpdate += EngineHandler_CalibrationUpdate;
            Disposed += disposing;

            Settings.Default.PropertyChanged += DefaultOnPropertyChanged;
            UpdateCameraPanels();
        }

        private void advancedGroupControl_GroupHeightModified(object sender, NavBarGroupEventArgs e)
        {
            UpdateSettingsUI();
        }

        private void disposing(object sender, EventArgs e)
        {
            EngineHandler.CalibrationUpdate -= EngineHandler_CalibrationUpdate;
            Settings.Default.PropertyChanged -= DefaultOnPropertyChanged;

            if (advanceScanner == null)
                return;

            advanceScanner.CameraChanged -= advanceScanner_CameraChanged;
        }

        private void EngineHandler_CalibrationUpdate(EngineHandler.CalibrationEventState state, string _scannerID)
        {
            if (advanceScanner == null)
                return;

            // Calibration updates pass for any scanner ID; only a change of the selected frame
            // refreshes the panels.
            if (state != EngineHandler.CalibrationEventState.SelectedFrameChanged) 
                return;

            // When called off the UI thread, the same call is re-posted through
            // EngineHandler.BeginInvoke, and the work is done when it runs there.
            if (EngineHandler.InvokeRequired)
            {
                EngineHandler.BeginInvoke(new Action(() => EngineHandler_CalibrationUpdate(state, _scannerID)));
                return;
            }

            UpdateCameraPanels();
        }

        private void advanceScanner_CameraChanged(string _scannerID, int camID)
        {
            // Camera changes are ignored unless they come from this control's own scanner.
            if (advanceScanner == null
             || advanceScanner.scannerID != _scannerID)
                return;

            if (EngineHandler.InvokeRequired)
            {
                EngineHandler.BeginInvoke(new Action(() => advanceScanner_CameraChanged(_scannerID, camID)));
                return;
            }

            UpdateCameraPanels();
        }

        private void DefaultOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var n = propertyChangedEventArgs.PropertyName;
            if (n == "Scanning_HDR_Enabled")
                UpdateSettingsUI();
        }

        private void UpdateSettingsUI()
        {
            var hdr = Settings.Default.Scanning_HDR_Enabled;
            settingsCtrl.Visible = !hdr;
            hdrSettingsCtrl.Visible = hdr;
            // Example: settings heights of 120 (normal) and 160 (HDR) with an advanced control 80
            // high give 200 with HDR off and 240 with HDR on.
            panelControlProjector.Height = (hdr ? hdrSettingsHeight : settingsHeight) + advancedCtrl.Height;
        }

        private void UpdateCameraPanels()
        {
            if (advanceScanner == null)
                return;

            // The texture row is shown when a texture camera exists or when texture capture is
            // enabled in the settings.
            var showTexture = advanceScanner.textureCamera != null || Settings.Default.Scanning_Texture_EnableTextureCapture;

            splitContainerControl1.PanelVisibility = SplitPanelVisibility.Both;
            splitContainerControl2.PanelVisibility = showTexture ? SplitPanelVisibility.Both : SplitPanelVisibility.Panel1;

            // Example: with an outer height of 600 and texture shown, both splitters go to 200,
            // giving rows of about 200 each. Without texture, the outer splitter goes to 300 and
            // the inner split shows only its first panel, giving two rows.
            var panelHeight = showTexture ? splitContainerControl1.Height / 3 : splitContainerControl1.Height / 2;
            splitContainerControl1.SplitterPosition = panelHeight;
            if (showTexture)
                splitContainerControl2.SplitterPosition = panelHeight;

            foreach (var p in cameraPanels)
                p.UpdateUI();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, docking and sizes come from the resource file. Both split containers stack their
        /// panels vertically, and the final z-order puts splitContainerControl1 in front of
        /// panelControlProjector.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(AdvanceLiveCtrl));
            this.splitContainerControl1 = new SplitContainerControl();
            this.splitContainerControl2 = new SplitContainerControl();
            this.panelControlProjector = new PanelControl();
            ((ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((ISupportInitialize)(this.splitContainerControl2)).BeginInit();
            this.splitContainerControl2.SuspendLayout();
            ((ISupportInitialize)(this.panelControlProjector)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerControl1
            // 
            resources.ApplyResources(this.splitContainerControl1, "splitContainerControl1");
            this.splitContainerControl1.FixedPanel = SplitFixedPanel.None;
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel2.Controls.Add(this.splitContainerControl2);
            this.splitContainerControl1.SplitterPosition = 181;
            // 
            // splitContainerControl2
            // 
            resources.ApplyResources(this.splitContainerControl2, "splitContainerControl2");
            this.splitContainerControl2.FixedPanel = SplitFixedPanel.None;
            this.splitContainerControl2.Horizontal = false;
            this.splitContainerControl2.Name = "splitContainerControl2";
            this.splitContainerControl2.SplitterPosition = 181;
            // 
            // panelControlProjector
            // 
            resources.ApplyResources(this.panelControlProjector, "panelControlProjector");
            this.panelControlProjector.Name = "panelControlProjector";
            // 
            // AdvanceLiveCtrl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.panelControlProjector);
            this.Name = "AdvanceLiveCtrl";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.panelControlProjector, 0);
            this.Controls.SetChildIndex(this.splitContainerControl1, 0);
            ((ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainerControl2)).EndInit();
            this.splitContainerControl2.ResumeLayout(false);
            ((ISupportInitialize)(this.panelControlProjector)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
