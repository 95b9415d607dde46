/*
 * A settings panel for one scanner's HDR capture: it offers a projector pattern, a gamma slider,
 * and low and high exposure choices. The constructor subscribes to scanner and engine events, and
 * each of them ends in UpdateUI or UpdateExposureUI, which rebuild the combos from the scanner's
 * current state on the EngineHandler thread. User edits flow back into the scanner. ignoreEvents
 * is raised while the code itself changes the pattern combo or the slider, so those changes are
 * not written back. The high exposure is stored as an offset (exposure size) above the low
 * exposure.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AdvanceEngine;
using Common;
using PluggableScannerBaseUI;
using Common.Resources;

namespace AdvanceUI
{
    public partial class AdvanceHDRSettingCtrl : AdvanceScannerCtrl
    {
        /// <summary>
        /// True while code fills or selects controls; it is always set inside try/finally, so an
        /// exception cannot leave the handlers muted.
        /// </summary>
        private bool ignoreEvents = false;

        public AdvanceHDRSettingCtrl(string _scannerID)
            : base(_scannerID)
        {
            InitializeComponent();

            // Without an advanceScanner the control keeps its designer defaults, gets no context
            // menus and subscribes to nothing.
            if (advanceScanner == null) return;

            this.comboBoxLowExposure.ContextMenu = UI.CreateExposureContextMenu(_scannerID);
            this.comboBoxHighExposure.ContextMenu = UI.CreateExposureContextMenu(_scannerID);

            UpdateUI();

            advanceScanner.ProjectorChanged += advanceScanner_ProjectorChanged;
            advanceScanner.CameraChanged += advanceScanner_CameraChanged;
            advanceScanner.CameraExposureChanged += advanceScanner_CameraExposureChanged;
            EngineHandler.ScannerConnectionChanged += new EngineHandler.ScannerEventHandler(scanner_StatusChanged);
            EngineHandler.ScannerSettingChanged += new EngineHandler.ScannerEventHandler(OnScannerSettingChanged);
            this.Disposed += new EventHandler(AdvanceSettingCtrl_Disposed);
        }

        /// <summary>
        /// Removes the static EngineHandler subscriptions so the engine does not keep this control
        /// alive. A new delegate with the same target and method compares equal, so the removal
        /// matches the one added in the constructor.
        /// </summary>
        void AdvanceSettingCtrl_Disposed(object sender, EventArgs e)
        {
            EngineHandler.ScannerSettingChanged -= new EngineHandler.ScannerEventHandler(OnScannerSettingChanged);
            EngineHandler.ScannerConnectionChanged -= new EngineHandler.ScannerEventHandler(scanner_StatusChanged);
            if (advanceScanner == null) return;
            advanceScanner.ProjectorChanged -= advanceScanner_ProjectorChanged;
            advanceScanner.CameraChanged -= advanceScanner_CameraChanged;
            advanceScanner.CameraExposureChanged -= advanceScanner_CameraExposureChanged;
        }

        private void advanceScanner_ProjectorChanged(object owner, object e)
        {
            UpdateUI();
        }

        private void advanceScanner_CameraChanged(string type, int camID)
        {
            UpdateUI();
        }

        private void advanceScanner_CameraExposureChanged(object s)
        {
            UpdateExposureUI();
        }

        /// <summary>
        /// Events for other scanners are ignored. Calls off the engine thread are re-posted through
        /// BeginInvoke and then handled there.
        /// </summary>
        private void OnScannerSettingChanged(string _scannerID)
        {
            if (_scannerID != scannerID) return;

            if (EngineHandler.InvokeRequired)
            {
                EngineHandler.BeginInvoke(() => OnScannerSettingChanged(_scannerID));
                return;
            }

            try
            {
                this.ignoreEvents = true;
                // Muted so comboPattern_SelectedIndexChanged does not send the same pattern
                // straight back through SetPattern.
                this.comboPattern.SelectedItem = this.scanner.GetPattern();
            }
            finally
            {
                this.ignoreEvents = false;
            }

            UpdateExposureUI();
        }

        private void scanner_StatusChanged(string _scannerID)
        {
            if (_scannerID != scannerID) return;
            UpdateUI();
        }

        private void UpdateUI()
        {
            if (this.advanceScanner == null) return;

            if (EngineHandler.InvokeRequired)
            {
                EngineHandler.BeginInvoke(() => UpdateUI());
                return;
            }

            UpdateProjectorUI();
            UpdateExposureUI();
        }

        bool IsConnected()
        {
            return advanceScanner != null && (advanceScanner.IsCameraConnected(0) || advanceScanner.IsCameraConnected(1));
        }

        private void UpdateProjectorUI()
        {
            // Keeps the previous selection across the rebuild. For example, index 3 with 5 new
            // names stays 3, index 3 with 2 names falls back to 0, and -1 (nothing selected) also
            // becomes 0.
            int newSelIndex = comboPattern.SelectedIndex;

            try
            {
                ignoreEvents = true;
                comboPattern.Properties.Items.Clear();
                comboPattern.Text = String.Empty;
                bool projectorConnected = advanceScanner != null && advanceScanner.IsProjectorConnected();
                comboPattern.Enabled = projectorConnected;
                // The slider stays disabled while the high exposure is active, matching
                // updateUpperExposure.
                gammaTrackBar.Enabled = projectorConnected && advanceScanner != null && !advanceScanner.showHighExposure;
                if (projectorConnected)
                {
                    comboPattern.Properties.Items.AddRange(advanceScanner.GetPatternNames());
                    comboPattern.SelectedIndex = newSelIndex > 0 && newSelIndex < comboPattern.Properties.Items.Count ? newSelIndex : 0;
                    // The slider holds gamma times Maximum (100), so a scanGamma of 0.5 shows as
                    // 50. The designer range of 15–100 corresponds to 0.15–1.0.
                    gammaTrackBar.Value = (int)(advanceScanner.scanGamma * gammaTrackBar.Properties.Maximum);
                }
            }
            finally
            {
                ignoreEvents = false;
            }
        }
        /// <summary>
        /// Both combos are cleared and disabled unless camera 0 or 1 is connected. If
        /// GetValidScanExposures returns null, they stay empty.
        /// </summary>
        private void UpdateExposureUI()
        {
            comboBoxLowExposure.Properties.Items.Clear();
            comboBoxLowExposure.Text = String.Empty;
            comboBoxLowExposure.Enabled = IsConnected();

            comboBoxHighExposure.Properties.Items.Clear();
            comboBoxHighExposure.Text = String.Empty;
            comboBoxHighExposure.Enabled = IsConnected();

            if (IsConnected())
            {
                List<double> exposures = advanceScanner.GetValidScanExposures();
                if (exposures == null)
                    return;

                for (int i = 0; i < exposures.Count; i++)
                {
                    comboBoxLowExposure.Properties.Items.Add(new ExposureValue() { value = exposures[i] });
                    comboBoxHighExposure.Properties.Items.Add(new ExposureValue() { value = exposures[i] });
                }

                // Setting Text, not SelectedItem, shows the current values without selecting an
                // item. For example, scanExposure 10 and size 5 show 10.00 and 15.00 with the
                // unit.
                double upperExposure = advanceScanner.scanExposure + advanceScanner.GetExposureSize();
                comboBoxLowExposure.Text = advanceScanner.scanExposure.ToString("0.00") + Messages.Unit_Millisecond;
                comboBoxHighExposure.Text = upperExposure.ToString("0.00") + Messages.Unit_Millisecond;
            }
        }        

        /// <summary>
        /// Combo item that keeps the raw exposure value and displays it with two decimals and the
        /// unit, the same form as the Text set above.
        /// </summary>
        private struct ExposureValue
        {
            public double value;
            public override string ToString() { return value.ToString("0.00" + Messages.Unit_Millisecond); }
        }


        private void comboPattern_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreEvents || scanner == null) return;
            scanner.SetPattern(comboPattern.SelectedItem as string);
        }

        private void gammaTrackBar_ValueChanged(object sender, EventArgs e)
        {
            if (ignoreEvents || advanceScanner == null) return;
            // Inverse of the mapping in UpdateProjectorUI: a slider value of 50 gives a gamma of
            // 0.5.
            advanceScanner.gamma = ((double)gammaTrackBar.Value) / gammaTrackBar.Properties.Maximum;
        }

        private void comboBoxExposure_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreEvents) return;
            updateLowerExposure();
        }

        private void comboBoxHighExposure_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The ignoreEvents check is done inside updateUpperExposure.
            updateUpperExposure();
        }

        /// <summary>
        /// Also wired to Click, so merely focusing or clicking a combo switches the scanner's
        /// exposure mode, even when no item is selected.
        /// </summary>
        private void comboBoxHighExposure_Enter(object sender, EventArgs e)
        {
            updateUpperExposure();
        }

        private void comboBoxLowExposure_Enter(object sender, EventArgs e)
        {
            updateLowerExposure();
        }

        private void updateLowerExposure()
        {
            // Hidden controls make no changes to the scanner.
            if (!Visible || ignoreEvents || advanceScanner == null) return;

            advanceScanner.SetExposureMode(false);
            gammaTrackBar.Enabled = true;

            // The mode switch above still applies when nothing is selected, for example when the
            // combo only shows Text.
            if (!(comboBoxLowExposure.SelectedItem is ExposureValue)) return;

            ExposureValue value = (ExposureValue)comboBoxLowExposure.SelectedItem;

            advanceScanner.SetExposure(value.value, true);
            advanceScanner.CallCameraExposureChanged(null);
        }

        private void updateUpperExposure()
        {
            if (!Visible || ignoreEvents || advanceScanner == null) return;

            advanceScanner.SetExposureMode(true);
            gammaTrackBar.Enabled = false;

            if (!(comboBoxHighExposure.SelectedItem is ExposureValue)) return;

            ExposureValue value = (ExposureValue)comboBoxHighExposure.SelectedItem;

            // The offset is taken from scanExposure before SetExposure is called. For example, low
            // 10 and a pick of 25 give a size of 15.
            advanceScanner.SetExposureSize(value.value - advanceScanner.scanExposure);
            advanceScanner.SetExposure(value.value, true);
            advanceScanner.CallCameraExposureChanged(null);
        }

        private void AdvanceHDRSettingCtrl_VisibleChanged(object sender, EventArgs e)
        {
            // The refresh runs only when the control becomes visible, since updateLowerExposure
            // and updateUpperExposure do nothing while it is hidden.
            if (!Visible || advanceScanner == null) return;
            UpdateUI();
        }
    }
}
