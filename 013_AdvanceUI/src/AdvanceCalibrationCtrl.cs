/*
 * Hosts the calibration screen for one scanner, combining a full calibration control with an image
 * list of the captured lens images. The constructor wires the scanner's camera changes, the
 * engine's calibration-update broadcast, and the image list's delete and reset buttons to the
 * handlers below; the Disposed handler removes the scanner and engine subscriptions again. Each
 * refresh path ends in UpdateUI, which rebuilds the image list from the scanner's file lists and
 * relabels the camera row headers. Deleting or resetting asks the user first, changes the
 * scanner's stored data, and then refreshes the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonUI;
using PluggableScannerBaseUI;
using AdvanceEngine;
using Common;
using Common.Resources;
using System.IO;
using MultiImageItem = CommonUI.MultiImageCtrl.MultiImageItem;

namespace AdvanceUI
{
    public partial class AdvanceCalibrationCtrl : ScannerCtrl
    {
        #region Private Member Fields

        private readonly FullCalibrationCtrl calibCtrl;
        private AdvanceScanner _advanceScanner;

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Casts the base scanner lazily and caches the result once it is non-null; if the scanner
        /// is not an AdvanceScanner, this stays null and the cast is retried on every access.
        /// </summary>
        internal AdvanceScanner advanceScanner
        {
            get
            {
                if (_advanceScanner == null) {
                    _advanceScanner = this.scanner as AdvanceScanner;
                }
                return _advanceScanner;
            }
        }

        #endregion

        public AdvanceCalibrationCtrl(string scannerID) : base(scannerID)
        {
            InitializeComponent();

            // Without an AdvanceScanner, the constructor stops here, so calibCtrl stays null and
            // no events are hooked, including the Disposed handler.
            if (advanceScanner == null) return;

            // create calibration control
            calibCtrl = new FullCalibrationCtrl(scannerID);
            this.uiPanel.Controls.Add(calibCtrl);
            calibCtrl.Dock = DockStyle.Fill;

            //register calibration
            EngineHandler.CalibrationUpdate += AdvanceCalibrationCtrl_CalibUpdate;

            // register event handlers
            multiImageCtrl.DeleteClicked += (o, e) => DeleteImage();
            multiImageCtrl.ResetCalibrationClicked += (o, e) => ResetCalibration();

            // capture the active camera
            advanceScanner.CameraChanged += CameraChanged;
            // The calibration update is a static engine event, so it must be removed on dispose;
            // otherwise the engine keeps this control referenced and calls it after it is gone.
            this.Disposed += AdvanceCalibrationCtrl_Disposed;
        }

        void AdvanceCalibrationCtrl_Disposed(object sender, EventArgs e)
        {
            EngineHandler.CalibrationUpdate -= AdvanceCalibrationCtrl_CalibUpdate;
            if (advanceScanner == null) return;
            advanceScanner.CameraChanged -= CameraChanged;
        }


        /// <summary>
        /// setup image list
        /// </summary>
        private void QUADALIOAdvanceCalibration_Load(object sender, EventArgs e)
        {
            multiImageCtrl.imageListControl.KeyDown += imageListControl_KeyDown;
        }

        /// <summary>
        /// The event state is ignored: any calibration update for this scanner rebuilds the list
        /// and then selects its last entry.
        /// </summary>
        void AdvanceCalibrationCtrl_CalibUpdate(EngineHandler.CalibrationEventState state, string _scannerID)
        {
            if (_scannerID != scannerID || scanner == null) return;
            UpdateUI();

            multiImageCtrl.SelectLast();
        }

        private void CameraChanged(string _scannerID, int _camID)
        {
            if (this.scannerID != _scannerID)
                return;
            // Scanner events can arrive off the UI thread; the call is re-queued onto the engine's
            // UI context with the same arguments and re-enters this method there.
            if (EngineHandler.InvokeRequired) {
                EngineHandler.BeginInvoke(() => CameraChanged(_scannerID, _camID));
                return;
            }
            UpdateCameraLabels();
        }
        #region Deletion

        private void imageListControl_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode) {
            case Keys.Delete:
                DeleteImage();
                break;
            case Keys.A:
                // The comparison is by equality, so only Ctrl plus A selects all; Ctrl+Shift+A
                // does nothing.
                if (ModifierKeys == Keys.Control) {
                    multiImageCtrl.SelectAll();
                }
                break;
            }
        }
        #endregion

        #region UI

        // update UI after change
        private void UpdateUI()
        {
            UpdateScannerImageList();
            UpdateCameraLabels();
        }

        /// <summary>
        /// The outer lists are sliced at each position i of the first inner list, so that list's
        /// length sets how many items are built. Positions whose image slice is empty are skipped,
        /// and the list control is left untouched when there are no images.
        /// </summary>
        private void UpdateScannerImageList() {
            List<List<string>> lensImages = scanner.lensImagesNamesFullPath;
            List<List<string>> lensPoints = scanner.lensPointsNamesFullPath;

            // I represent "null" as a list containing null for each
            // image, so I need to test the first image in each point
            // for null.
            if (lensImages != null  &&  lensImages.Count > 0  &&  lensImages[0] != null) {
                List<MultiImageItem> items = new List<MultiImageItem>();
                for (int i = 0; i < lensImages[0].Count; i++) {
                    List<string> imgs = FileCollection.sliceByIndex(lensImages, i);
                    List<string> pts = FileCollection.sliceByIndex(lensPoints, i);

                    if (FileCollection.IsEmpty(imgs)) {
                        continue;
                    }

                    string name = scanner.LensImageFriendlyName(i);
                    var item = new MultiImageItem();
                    item.m_Text = name;
                    bool exists = false;
                    // At most three image paths are copied per item. For example, if slot 0 has
                    // both an image and a point file, exists becomes true and the icon is 2;
                    // images with no point files give icon 1.
                    for (int j = 0; j < 3  &&  j < imgs.Count; ++j) {
                        item.m_Images[j] = imgs[j];
                        exists |= !string.IsNullOrWhiteSpace(imgs[j])  &&  !string.IsNullOrWhiteSpace(pts[j]);
                    }
                    item.m_IconIndex = (exists) ? 2 : 1;
                    items.Add(item);
                }
                multiImageCtrl.SetMultiImageItems(items);
            }
        }

        /// <summary>
        /// Expects at least three camera names, since indexes 1 and 2 are read unconditionally.
        /// Aliases replace the names, and a blank alias in slot 1 is shown as the projector label.
        /// </summary>
        private void UpdateCameraLabels()
        {
            List<string> cameraNames = advanceScanner.GetCameraNames();
            for (int i = 0; i < cameraNames.Count; ++i) {
                cameraNames[i] = advanceScanner.GetCameraAlias(i);
            }
            if (string.IsNullOrWhiteSpace(cameraNames[1])) {
                cameraNames[1] = Messages.UI_Projector;
            }

            // sets the camera name in the corresponding item of the image list control (it's a hack)
            // sets the text to the row header of the image grid control
            for (int i = 0; i < 3; ++i) {
                multiImageCtrl.SetImageHeader(i, cameraNames[i]);
            }
        }
        #endregion
        
        #region BUTTONS

        // delete calibration images
        private void DeleteImage()
        {
            if (advanceScanner == null) return;

            List<string> selectedImages = multiImageCtrl.SelectedImages;
            if (selectedImages.Count == 0)
                return;

            string question = selectedImages.Count > 1 ? Messages.CalibrationDeleteImagesPrompt : Messages.CalibrationDeleteImagePrompt;
            if (SLPMsg.ShowYesNo(this, question) != DialogResult.Yes)
                return;

            // extract indices
            List<int> indices = new List<int>();
            for (int i = 0; i < selectedImages.Count; i++) {
                // The image number is parsed from the end of the file name without its extension;
                // negative results are dropped rather than passed to DeleteLensImages.
                int no = Utility.ParseNumberAtEnd(Path.GetFileNameWithoutExtension(selectedImages[i]));
                if (no >= 0)
                    indices.Add(no);
            }
            
            // delete scanner images
            advanceScanner.DeleteLensImages(indices);

            // save
            advanceScanner.Save();

            // update UI
            UpdateScannerImageList();
        }
        #endregion

        #region Reset
        private void ResetCalibration()
        {
            // Only proceed if the user clicks YES
            if (advanceScanner == null) return;
            if (SLPMsg.ShowYesNo(this, Messages.CalibrationResetPrompt) != DialogResult.Yes)
                return;

            // delete calibration data storage objects
            advanceScanner.DeleteLensImages();
            advanceScanner.DeletePreset();
            advanceScanner.DeleteRotaryCalibration();
            advanceScanner.DeleteCalibration();

            // The deletions are broadcast for this scanner so that other listeners can refresh;
            // this control is subscribed too, through AdvanceCalibrationCtrl_CalibUpdate.
            EngineHandler.CallCalibrationUpdate(EngineHandler.CalibrationEventState.CALIB_DELETED_FILES, scanner.scannerID);

            // update UI
            UpdateUI();
        }
        #endregion
    }
}
