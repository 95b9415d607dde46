/*
 * Shows a projector pattern selector, a brightness (gamma) slider and an exposure selector for an
 * AdvanceScanner, and writes the user's choices back to the scanner. Scanner, connection and
 * setting events trigger UpdateUI, UpdateProjectorUI or UpdateExposureUI, which rebuild the
 * editors from the scanner's current state. These refreshes set ignoreEvents, so change events
 * raised by the code's own edits are not sent back to the scanner. Becoming visible turns the
 * scanner's exposure mode off and refreshes everything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Common;
using Common.Resources;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using AdvanceEngine;
using PluggableScannerBaseUI;

namespace AdvanceUI
{
	public class AdvanceSettingCtrl : AdvanceScannerCtrl
	{
		/// <summary>
		/// Set only inside try/finally blocks while the code itself changes the editors; every
		/// change handler returns early while it is true.
		/// </summary>
		private bool ignoreEvents;

		private IContainer components = null;
		private LabelControl labelControlExposure;
		private ComboBoxEdit comboBoxExposure;
		protected LabelControl labelTestPattern;
		protected ZoomTrackBarControl gammaTrackBar;
		protected LabelControl labelBrightness;
		private ComboBoxEdit comboPattern;

		/// <summary>
		/// Exposure list entry; ToString formats the value with three decimals and the millisecond
		/// unit text.
		/// </summary>
		private struct ExposureValue
		{
			public double value;

			public override string ToString()
			{
				return value.ToString("0.000" + Messages.Unit_Millisecond);
			}
		}

		public AdvanceSettingCtrl(string _scannerID)
			: base(_scannerID)
		{
			InitializeComponent();
			// Without an AdvanceScanner, the control keeps its empty editors and subscribes to
			// nothing.
			if (advanceScanner == null)
				return;

			comboBoxExposure.ContextMenu = UI.CreateExposureContextMenu(_scannerID);

			UpdateUI();
			advanceScanner.ProjectorChanged += advanceScanner_ProjectorChanged;
			advanceScanner.CameraChanged += advanceScanner_CameraChanged;
			advanceScanner.CameraExposureChanged += advanceScanner_CameraExposureChanged;
			EngineHandler.ScannerConnectionChanged += scanner_StatusChanged;
			EngineHandler.ScannerSettingChanged += OnScannerSettingChanged;

			Disposed += AdvanceSettingCtrl_Disposed;
		}

		void AdvanceSettingCtrl_Disposed(object sender, EventArgs e)
		{
			EngineHandler.ScannerSettingChanged -= OnScannerSettingChanged;
			EngineHandler.ScannerConnectionChanged -= scanner_StatusChanged;
			if (advanceScanner == null)
				return;
			advanceScanner.ProjectorChanged -= advanceScanner_ProjectorChanged;
			advanceScanner.CameraChanged -= advanceScanner_CameraChanged;
			advanceScanner.CameraExposureChanged -= advanceScanner_CameraExposureChanged;
		}

		private void advanceScanner_ProjectorChanged(object sender, EventArgs e) { UpdateUI(); }
		private void advanceScanner_CameraChanged(string type, int camID) { UpdateUI(); }
		private void advanceScanner_CameraExposureChanged(string camID) { UpdateExposureUI(); }

		private void OnScannerSettingChanged(string _scannerID)
		{
			if (_scannerID != scannerID)
				return;
			// From another thread, the method re-posts itself through EngineHandler and returns.
			if (EngineHandler.InvokeRequired)
			{
				EngineHandler.BeginInvoke(new Action(() => OnScannerSettingChanged(_scannerID)));
				return;
			}

			try
			{
				ignoreEvents = true;
				// The pattern selection is changed silently here, so the new value is not pushed
				// back to the scanner.
				comboPattern.SelectedItem = scanner.GetPattern();
			}
			finally
			{
				ignoreEvents = false;
			}

			UpdateExposureUI();
		}

		private void scanner_StatusChanged(string _scannerID)
		{
			if (_scannerID != scannerID)
				return;

			UpdateUI();
		}

		private void UpdateUI()
		{
			if (advanceScanner == null)
				return;

			if (EngineHandler.InvokeRequired)
			{
				EngineHandler.BeginInvoke(new Action(UpdateUI));
				return;
			}

			UpdateProjectorUI();
			UpdateExposureUI();
		}

		private bool IsConnected()
		{
			// The scanner counts as connected when camera 0 or camera 1 is connected; other camera
			// indices are not checked.
			return advanceScanner != null && (advanceScanner.IsCameraConnected(0) || advanceScanner.IsCameraConnected(1));
		}

		private void UpdateProjectorUI()
		{
			try
			{
				ignoreEvents = true;

				// The old index survives the rebuild. For example, index 3 stays selected if at
				// least four names come back, and otherwise the first pattern is chosen; index 0
				// or -1 also leads to 0.
				var i = comboPattern.SelectedIndex;
				comboPattern.Properties.Items.Clear();
				comboPattern.Text = string.Empty;

				var connected = (advanceScanner != null) && advanceScanner.IsProjectorConnected();
				comboPattern.Enabled =
					gammaTrackBar.Enabled = connected;

				if (connected)
				{
					comboPattern.Properties.Items.AddRange(advanceScanner.GetPatternNames());
					comboPattern.SelectedIndex = (i > 0 && i < comboPattern.Properties.Items.Count) ? i : 0;

					// The slider value is the gamma scaled by the maximum of 100, so 0.5 becomes
					// 50; the designer sets the minimum to 15.
					gammaTrackBar.Value = (int) (advanceScanner.scanGamma*gammaTrackBar.Properties.Maximum);
				}
			}
			finally
			{
				ignoreEvents = false;
			}
		}

		private void UpdateExposureUI()
		{
			try
			{
				ignoreEvents = true;

				comboBoxExposure.Properties.Items.Clear();
				comboBoxExposure.Text = string.Empty;

				comboBoxExposure.Enabled = IsConnected();
				if (IsConnected())
				{
					List<double> exposureList;
					exposureList = advanceScanner.GetValidScanExposures();

					// Returning here still runs the finally block, so the combo stays empty and
					// disabled state aside, ignoreEvents is reset.
					if (exposureList == null)
						return;

					for (int i = 0; i < exposureList.Count; i++)
						comboBoxExposure.Properties.Items.Add(new ExposureValue() {value = exposureList[i]});

					// The text shows the scanner's current exposure with three decimals and the
					// unit, whether or not it matches a list entry.
					comboBoxExposure.Text = (advanceScanner.scanExposure.ToString("0.000") +
					                              Messages.Unit_Millisecond);
				}
			}
			finally
			{
				ignoreEvents = false;
			}

		}

		private void comboPattern_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ignoreEvents || scanner == null) return;
			scanner.SetPattern(comboPattern.SelectedItem as string);
		}

		private void gammaTrackBar_ValueChanged(object sender, EventArgs e)
		{
			if (ignoreEvents || advanceScanner == null) return;
			// This reverses the slider mapping: a value of 40 out of 100 sets gamma to 0.4.
			advanceScanner.gamma = (double)gammaTrackBar.Value / gammaTrackBar.Properties.Maximum;
		}

		private void comboBoxExposure_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ignoreEvents || advanceScanner == null)
				return;
			// Only ExposureValue items are applied; any other selection is ignored.
			if (!(comboBoxExposure.SelectedItem is ExposureValue))
				return;
			var exposure = (ExposureValue)comboBoxExposure.SelectedItem;
			advanceScanner.SetExposure(exposure.value, true);
			advanceScanner.CallCameraExposureChanged(null);
		}

		private void AdvanceSettingCtrl_VisibleChanged(object sender, EventArgs e)
		{
			if (!this.Visible || advanceScanner == null)
				return;
			// Each time the control is shown, the scanner's exposure mode is switched off and all
			// editors are rebuilt.
			this.advanceScanner.SetExposureMode(false);
			this.UpdateUI();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(AdvanceSettingCtrl));
			this.labelTestPattern = new LabelControl();
			this.gammaTrackBar = new ZoomTrackBarControl();
			this.labelBrightness = new LabelControl();
			this.labelControlExposure = new LabelControl();
			this.comboBoxExposure = new ComboBoxEdit();
			this.comboPattern = new ComboBoxEdit();
			((ISupportInitialize)(this.gammaTrackBar)).BeginInit();
			((ISupportInitialize)(this.gammaTrackBar.Properties)).BeginInit();
			((ISupportInitialize)(this.comboBoxExposure.Properties)).BeginInit();
			((ISupportInitialize)(this.comboPattern.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// labelTestPattern
			// 
			resources.ApplyResources(this.labelTestPattern, "labelTestPattern");
			this.labelTestPattern.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
			this.labelTestPattern.Name = "labelTestPattern";
			// 
			// gammaTrackBar
			// 
			resources.ApplyResources(this.gammaTrackBar, "gammaTrackBar");
			this.gammaTrackBar.Name = "gammaTrackBar";
			this.gammaTrackBar.Properties.LargeChange = 10;
			this.gammaTrackBar.Properties.Maximum = 100;
			this.gammaTrackBar.Properties.Minimum = 15;
			this.gammaTrackBar.Properties.ScrollThumbStyle = ScrollThumbStyle.ArrowDownRight;
			this.gammaTrackBar.Value = 100;
			this.gammaTrackBar.ValueChanged += new EventHandler(this.gammaTrackBar_ValueChanged);
			// 
			// labelBrightness
			// 
			resources.ApplyResources(this.labelBrightness, "labelBrightness");
			this.labelBrightness.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
			this.labelBrightness.Name = "labelBrightness";
			// 
			// labelControlExposure
			// 
			resources.ApplyResources(this.labelControlExposure, "labelControlExposure");
			this.labelControlExposure.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
			this.labelControlExposure.Name = "labelControlExposure";
			// 
			// comboBoxExposure
			// 
			resources.ApplyResources(this.comboBoxExposure, "comboBoxExposure");
			this.comboBoxExposure.Name = "comboBoxExposure";
			this.comboBoxExposure.Properties.Buttons.AddRange(new EditorButton[] {
				new EditorButton(((ButtonPredefines)(resources.GetObject("comboBoxExposure.Properties.Buttons"))))});
			this.comboBoxExposure.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			this.comboBoxExposure.SelectedIndexChanged += new EventHandler(this.comboBoxExposure_SelectedIndexChanged);
			// 
			// comboPattern
			// 
			resources.ApplyResources(this.comboPattern, "comboPattern");
			this.comboPattern.Name = "comboPattern";
			this.comboPattern.Properties.Buttons.AddRange(new EditorButton[] {
				new EditorButton(((ButtonPredefines)(resources.GetObject("comboPattern.Properties.Buttons"))))});
			this.comboPattern.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			this.comboPattern.SelectedIndexChanged += new EventHandler(this.comboPattern_SelectedIndexChanged);
			// 
			// AdvanceSettingCtrl
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.Controls.Add(this.comboPattern);
			this.Controls.Add(this.labelBrightness);
			this.Controls.Add(this.gammaTrackBar);
			this.Controls.Add(this.labelTestPattern);
			this.Controls.Add(this.comboBoxExposure);
			this.Controls.Add(this.labelControlExposure);
			this.Name = "AdvanceSettingCtrl";
			resources.ApplyResources(this, "$this");
			this.VisibleChanged += new EventHandler(this.AdvanceSettingCtrl_VisibleChanged);
			((ISupportInitialize)(this.gammaTrackBar.Properties)).EndInit();
			((ISupportInitialize)(this.gammaTrackBar)).EndInit();
			((ISupportInitialize)(this.comboBoxExposure.Properties)).EndInit();
			((ISupportInitialize)(this.comboPattern.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
