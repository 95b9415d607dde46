/*
 * Shows one camera slot of an AdvanceScanner, with a toolbar holding the camera label and a
 * settings button. Slot 2 is the texture slot and also gets an exposure combo, a live-video toggle
 * and a screenshot button. Scanner and engine events for this camera or scanner are marshalled to
 * the UI thread and end in UpdateUI or UpdateTextureUI. Toolbar changes are written back to the
 * scanner's texture camera, and the ignoreEvents flag keeps programmatic toolbar updates from
 * re-entering those handlers. For slot 2, the texture camera is used when present, otherwise
 * camera1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CommonUI;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using PluggableScannerBaseUI;
using PluggableScannerBase;
using AdvanceEngine;
using Common;

namespace AdvanceUI
{
    public class AdvanceCameraPanel : CameraPanel
    {
        private readonly BarStaticItem cameraLabel;
        /// <summary>
        /// These three items and toggleVideoButton are created only for camera slot 2 and stay null
        /// for other slots, so only slot-2 code paths may touch them.
        /// </summary>
        private readonly BarEditItem exposureComboBox;
        private readonly RepositoryItemComboBox exposureProperties;
        private readonly BarButtonItem toggleVideoButton;
        private readonly BarButtonItem screenShotButton;
        private readonly BarButtonItem cameraSettingsButton;

        private IconnedForm settingsForm;
        /// <summary>
        /// Set while the code itself changes the exposure value or the video button, so that the
        /// change handlers return at once instead of acting on the scanner or recursing.
        /// </summary>
        private bool ignoreEvents;

        private System.ComponentModel.IContainer components = null;

        private AdvanceScanner advanceScanner
        {
            get { return scanner as AdvanceScanner; }
        }

        private AdvanceCameraPanel() : this(null, null, -1)
        {

        }


        public AdvanceCameraPanel(AdvanceScanner _scanner, string _name, int _camID) : base(_scanner, _camID)
        {
            cameraLabel = new BarStaticItem();

            InitializeComponent();

            cameraLabel.Caption = Common.Resources.Messages.UI_NoCamera;
            cameraLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            menuBar.AddItem(cameraLabel as BarItem);

            // Slot 2 is the texture slot; only it gets exposure, video and screenshot controls.
            if (cameraID == 2) {
                exposureComboBox = new BarEditItem();
                exposureProperties = new RepositoryItemComboBox();
                exposureComboBox.Edit = exposureProperties;
                exposureComboBox.AutoFillWidth = true;
                exposureComboBox.Width = 75;

                exposureProperties.TextEditStyle = TextEditStyles.DisableTextEditor;
                exposureComboBox.EditValueChanged += exposureComboBox_EditValueChanged;

                menuBar.AddItem(exposureComboBox as BarItem);

                toggleVideoButton = new BarButtonItem();
                toggleVideoButton.ButtonStyle = BarButtonStyle.Check;
                toggleVideoButton.Glyph = PluggableScannerBaseUI.Properties.Resources._16x16_live_view;
                toggleVideoButton.DownChanged += toggleVideoButton_DownChanged;

                menuBar.AddItem(toggleVideoButton);

                screenShotButton = new BarButtonItem();
                screenShotButton.Glyph = PluggableScannerBaseUI.Properties.Resources._16x16_screenshot;
                screenShotButton.ItemClick += screenShotButton_ItemClick;

                menuBar.AddItem(screenShotButton);

            }
            cameraSettingsButton = new BarButtonItem();
            cameraSettingsButton.Glyph = PluggableScannerBaseUI.Properties.Resources._16x16_camera_settings;
            cameraSettingsButton.ItemClick += cameraSettingsButton_ItemClick;

            menuBar.AddItem(cameraSettingsButton);

            // The static engine event and the scanner events are subscribed here and removed in
            // AdvanceCameraPanel_Disposed; this panel stays referenced by those publishers until
            // then.
            EngineHandler.VideoChanged += EngineHandler_VideoChanged;
            _scanner.CameraChanged += advanceScanner_CameraChanged;
            _scanner.CameraExposureChanged += advanceScanner_CameraExposureChanged;

            this.Disposed += AdvanceCameraPanel_Disposed;

            this.Load += (EventHandler)((sender, args) => this.UpdateUI());
        }

        private void advanceScanner_CameraChanged(string _scannerID, int _camID)
        {
            if (cameraID != _camID || scanner.scannerID != _scannerID) return;
            // Dropping the cached settings form means the next settings click builds a form for
            // the newly selected camera; the stale image is also cleared.
            settingsForm = null;
            imageCtrlCamera.OriginalImage = null;
            EngineHandler.InvokeIfRequired(UpdateUI);
            Invalidate();
        }

        //takes care of the issue where user changes to video in the canon camera settings without clicking the video button.
        private void EngineHandler_VideoChanged(string scannerID) {
            if (scanner.scannerID != scannerID)
                return;
            EngineHandler.InvokeIfRequired(UpdateUI);
        }


        private void advanceScanner_CameraExposureChanged(string _camID)
        {
            // Exposure changes only matter to the texture slot, whose combo shows the exposure.
            if (cameraID != 2) return;
            EngineHandler.InvokeIfRequired(UpdateTextureUI);
        }

        private void AdvanceCameraPanel_Disposed(object sender, EventArgs e)
        {
            advanceScanner.CameraChanged -= advanceScanner_CameraChanged;
            advanceScanner.CameraExposureChanged -= advanceScanner_CameraExposureChanged;
            EngineHandler.VideoChanged -= EngineHandler_VideoChanged;
        }

        #region UI

        internal void UpdateUI()
        {
            // Slot 2 takes its own path, because its camera may fall back to camera1 instead of
            // reading cameras[cameraID].
            if (cameraID == 2) {
                UpdateTextureUI();
                return;
            }

            // With no camera in this slot, the label reads "no camera" and the settings button is
            // hidden, so cameraSettingsButton_ItemClick is not reachable.
            if (cameraID == -1 || advanceScanner.cameras[cameraID] == null) {
                cameraLabel.Caption = Common.Resources.Messages.UI_NoCamera;
                cameraSettingsButton.Visibility = BarItemVisibility.Never;
                return;
            }

            cameraLabel.Caption = advanceScanner.GetCameraAlias(cameraID);
            cameraSettingsButton.Visibility = BarItemVisibility.Always;
        }

        private void UpdateTextureUI()
        {
            try {
                ignoreEvents = true;
                exposureProperties.Items.Clear();
                // Prefers the texture camera and falls back to camera1. The label, combo and
                // screenshot button follow that camera, but the video toggle and settings button
                // appear only when the texture camera itself is used and connected.
                Camera c = advanceScanner.textureCamera ?? advanceScanner.camera1;
                bool cIsConnected = c != null && c.IsConnected();
                cameraLabel.Caption = c != null ? c.alias : Common.Resources.Messages.UI_NoCamera;
                exposureComboBox.Enabled = cIsConnected;
                toggleVideoButton.Visibility = cIsConnected && c.SupportsVideo() && c == advanceScanner.textureCamera ?
                    BarItemVisibility.Always : BarItemVisibility.Never;
                screenShotButton.Enabled = cIsConnected;
                cameraSettingsButton.Visibility = cIsConnected && advanceScanner.textureCamera != null ?
                    BarItemVisibility.Always : BarItemVisibility.Never;
                toggleVideoButton.Down = c != null && c.IsVideoRunning();

                if (cIsConnected) {
                    var exposures = c.GetValidTextureExposures();
                    if (exposures != null) {
                        exposureProperties.Items.AddRange(exposures);
                    }

                    // The texture camera reports its own exposure. When borrowing camera1, the
                    // remembered texture exposure is shown instead, and camera1's own exposure is
                    // used if that is blank.
                    string exposure = c == advanceScanner.textureCamera ? c.GetExposure() : advanceScanner.textureExposure;
                    if (string.IsNullOrWhiteSpace(exposure)) {
                        exposure = c.GetExposure();
                    }
                    exposureComboBox.EditValue = exposure;
                }
            }
            finally {
                ignoreEvents = false;
            }
        }
        #endregion

        #region Toolbar Events

        private void exposureComboBox_EditValueChanged(object sender, EventArgs e)
        {
            if (ignoreEvents || advanceScanner == null) return;
            // The choice is always stored on the scanner, but it is pushed to a camera and
            // announced only when a texture camera exists.
            advanceScanner.textureExposure = (string)exposureComboBox.EditValue;
            if (advanceScanner.textureCamera != null) {
                advanceScanner.textureCamera.SetExposure(advanceScanner.textureExposure);
                advanceScanner.CallCameraExposureChanged(advanceScanner.textureCamera.cameraID);
            }
        }

        private void toggleVideoButton_DownChanged(object sender, ItemClickEventArgs e)
        {
            if (ignoreEvents) return;
            try {
                ignoreEvents = true;
                Camera c = advanceScanner.textureCamera;

                // Any case that cannot end with video running resets the button to up: a missing
                // camera, no video support, or a failed start or stop. Because the flag is set,
                // that reset does not re-enter this handler.
                if (c == null || !c.SupportsVideo()) {
                    toggleVideoButton.Down = false;
                }
                else {
                    // The button's new state selects the action: pressed starts video and released
                    // stops it.
                    bool success = toggleVideoButton.Down ? c.StartVideo() : c.StopVideo();
                    if (!success) {
                        toggleVideoButton.Down = false;
                    }
                }
            }
            finally {
                ignoreEvents = false;
            }
        }

        private void cameraSettingsButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            Camera currentCamera = advanceScanner.cameras[cameraID];

            // Slot 2 may hold no camera of its own; settings then open for camera1, matching the
            // camera that UpdateTextureUI shows.
            if (currentCamera == null && cameraID == 2) {
                currentCamera = advanceScanner.camera1;
            }

            if (currentCamera == null) return;

            // The form is built once per camera and chosen by make name; Nikon shares the WIA
            // form, and any other make gives no form, so the click does nothing.
            if (settingsForm == null) {
                switch (currentCamera.makeName) {
                    case "Canon":
                        settingsForm = new CanonSettings(advanceScanner, (CameraCanon)currentCamera);
                        break;
                    case "Nikon":
                    case "WIA":
                        settingsForm = new WIASettings(advanceScanner, (CameraWIA)currentCamera);
                        break;
                    case "PTGrey":
                        settingsForm = new PTGreySettings(advanceScanner, (CameraPTGrey)currentCamera);
                        break;
                }
            }

            if (settingsForm != null) {
                if (settingsForm.Visible) {
                    settingsForm.Focus();
                }
                else {
                    settingsForm.Show(this);
                }
            }
        }

        private void screenShotButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The capture runs as a progress job with the given caption and message.
            GenericJob job = new GenericJob(this.PerformScreenshot);
            Utility.ProcessingProgress.perform(job, Common.Resources.Messages.UI_Screenshot, Common.Resources.Messages.TakingScreenshot, 1);
        }

        private void PerformScreenshot()
        {
            Camera c = advanceScanner.textureCamera ?? advanceScanner.camera1;
            if (c == null) return;
            // Video is stopped before capture, and the exposure state is saved and restored around
            // CaptureTexture so that the capture's settings do not persist.
            bool wasRunning = c.IsVideoRunning();
            if (wasRunning) {
                c.StopVideo();
            }

            advanceScanner.SaveExposureState();

            var bm = advanceScanner.CaptureTexture() as Bitmap;

            advanceScanner.RestoreExposureState();

            if (bm != null) {
                // The bitmap is assigned through InvokeIfRequired so that the image control is
                // updated on its UI thread.
                EngineHandler.InvokeIfRequired(() => imageCtrlCamera.OriginalImage = bm);
            }

            // Video is restarted only when the captured camera is camera1. The toggle is then
            // forced up under ignoreEvents, so no start or stop is triggered.
            if (wasRunning && c == advanceScanner.camera1) {
                c.StartVideo();
            }

            ignoreEvents = true;
            toggleVideoButton.Down = false;
            ignoreEvents = false;
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AdvanceCameraPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "AdvanceCameraPanel";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
