/*
 * Lets the user pick a camera type, a device for each of three camera slots, and a projector for
 * one scanner. The type goes to the saved settings, and the devices go straight to the scanner.
 * UpdateUI rebuilds every list and reselects the scanner's current devices. It runs at
 * construction, on the scanner's projector or camera changes, on this scanner's connection
 * changes, and after a type change or a refused camera. The ignoreEvents flag stops those rebuilds
 * from feeding selections back to the scanner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Common;
using Common.Resources;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraNavBar;
using AdvanceEngine;
using AdvanceUI.Properties;

namespace AdvanceUI
{
	/// <summary>
	/// The collapsible "advanced" group under the live view: which kind of camera the scanner uses,
	/// which cameras (left, right, texture) and which projector.
	/// </summary>
	public class AdvanceAdvancedCtrl : AdvanceScannerCtrl
	{
		/// <summary>
		/// This flag is true only while UpdateUI fills the combo boxes. While it is set, the
		/// selection handlers ignore the changes that filling causes.
		/// </summary>
		private bool ignoreEvents;

		private IContainer components = null;
		internal NavBarControl advancedGroupControl;
		private NavBarGroup advancedGroup;
		private LabelControl labelCameraType;
		private ComboBoxEdit comboCameraType;
		private LabelControl labelProjector;
		private ComboBoxEdit comboProjector;
		private readonly LabelControl[] labelCameras = new LabelControl[3];
		private readonly ComboBoxEdit[] comboCameras = new ComboBoxEdit[3];

		public AdvanceAdvancedCtrl(string _scannerID)
			: base(_scannerID)
		{
			InitializeComponent();
			// With no scanner, nothing is filled or subscribed. The handlers also bail out on a
			// null scanner.
			if (advanceScanner == null)
				return;

			UpdateUI();
			advanceScanner.ProjectorChanged += advanceScanner_ProjectorChanged;
			advanceScanner.CameraChanged += advanceScanner_CameraChanged;
			EngineHandler.ScannerConnectionChanged += scanner_StatusChanged;
			// Dropping the engine-wide handler on Disposed keeps the engine from calling UpdateUI
			// on a dead control.
			Disposed += delegate
			{
				EngineHandler.ScannerConnectionChanged -= scanner_StatusChanged;
				if (advanceScanner == null)
					return;
				advanceScanner.ProjectorChanged -= advanceScanner_ProjectorChanged;
				advanceScanner.CameraChanged -= advanceScanner_CameraChanged;
			};
		}

		private void advanceScanner_ProjectorChanged(object sender, EventArgs e) { UpdateUI(); }
		private void advanceScanner_CameraChanged(string type, int camID) { UpdateUI(); }

		private void scanner_StatusChanged(string _scannerID)
		{
			if (_scannerID == scannerID)
				UpdateUI();
		}

		private string cameraType
		{
			get
			{
				// Falls back from the saved setting to camera1's make, then to the first listed
				// type. The result can still be empty. The getter needs advanceScanner to be
				// non-null.
				var type = Settings.Default.Cameras_General_Type;
				if (string.IsNullOrEmpty(type) && advanceScanner.camera1 != null)
					type = advanceScanner.camera1.makeName;
				if (string.IsNullOrEmpty(type) && AdvancePlugin.cameraTypes.Count > 0)
					type = AdvancePlugin.cameraTypes[0];
				return type;
			}
		}

		private void UpdateUI()
		{
			if (advanceScanner == null)
				return;
			// Events may arrive off the UI thread. In that case the whole refresh is queued with
			// BeginInvoke and runs later.
			if (EngineHandler.InvokeRequired)
			{
				EngineHandler.BeginInvoke(new Action(UpdateUI));
				return;
			}

			try
			{
				ignoreEvents = true;

				comboCameraType.Properties.Items.Clear();
				comboCameraType.Properties.Items.AddRange(AdvancePlugin.cameraTypes);
				comboCameraType.SelectedItem = cameraType;

				// Index 0 of every camera list is None, meaning no camera. The device IDs of the
				// current type follow it.
				var names = new List<string> { Messages.UI_None };
				foreach (var info in AdvancePlugin.GetCameraList(cameraType))
					names.Add(info.id);
				var ids = advanceScanner.GetCameraNames();
				for (var i = 0; i < comboCameras.Length; i++)
				{
					comboCameras[i].Properties.Items.Clear();
					comboCameras[i].Properties.Items.AddRange(names);
					// A device the scanner holds that the current type does not list is still
					// added, so the combo box can show it, for example after the type was
					// switched.
					if (!string.IsNullOrEmpty(ids[i]) && !names.Contains(ids[i]))
						comboCameras[i].Properties.Items.Add(ids[i]);
					comboCameras[i].SelectedItem = string.IsNullOrEmpty(ids[i]) ? Messages.UI_None : ids[i];
				}

				comboProjector.Properties.Items.Clear();
				comboProjector.Properties.Items.Add(Messages.UI_None);
				comboProjector.Properties.Items.AddRange(AdvancePlugin.GetProjectorIDs());
				var projectorID = advanceScanner.GetProjectorID();
				comboProjector.SelectedItem = string.IsNullOrEmpty(projectorID) ? Messages.UI_None : projectorID;
			}
			finally
			{
				ignoreEvents = false;
			}
		}

		private void comboCameraType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ignoreEvents || advanceScanner == null)
				return;
			// Only the setting changes. UpdateUI then relists devices for the new type, and the
			// scanner keeps its cameras.
			Settings.Default.Cameras_General_Type = comboCameraType.SelectedItem as string;
			UpdateUI();
		}

		private void comboCamera_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ignoreEvents || advanceScanner == null)
				return;
			var camID = Array.IndexOf(comboCameras, sender);
			var id = comboCameras[camID].SelectedItem as string;
			if (id == Messages.UI_None)
				id = null;

			// One device may not fill two slots unless the setting allows it. For example,
			// choosing slot 0's device for slot 2 shows a warning, and UpdateUI puts slot 2 back
			// to its old value.
			if (id != null && !Settings.Default.Calibrating_AllowSameCamera)
			{
				var ids = advanceScanner.GetCameraNames();
				for (var i = 0; i < ids.Count; i++)
				{
					if (i != camID && ids[i] == id)
					{
						Report.Warning(string.Format(Errors.CameraBusy, id));
						UpdateUI();
						return;
					}
				}
			}

			advanceScanner.SetCameraID(camID, id);
		}

		private void comboProjector_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ignoreEvents || advanceScanner == null)
				return;
			var id = comboProjector.SelectedItem as string;
			advanceScanner.SetProjectorID(id == Messages.UI_None ? null : id);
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
			var resources = new ComponentResourceManager(typeof(AdvanceAdvancedCtrl));
			this.advancedGroupControl = new NavBarControl();
			this.labelCameraType = new LabelControl();
			this.comboCameraType = new ComboBoxEdit();
			this.labelProjector = new LabelControl();
			this.comboProjector = new ComboBoxEdit();
			for (var i = 0; i < 3; i++)
			{
				this.labelCameras[i] = new LabelControl();
				this.comboCameras[i] = new ComboBoxEdit();
			}
			this.SuspendLayout();
			// 
			// advancedGroup
			// 
			this.advancedGroup = new NavBarGroup(resources.GetString("advancedGroup.Caption"));
			this.advancedGroup.GroupClientHeight = 140;
			this.advancedGroup.ControlContainer.Controls.Add(this.labelCameraType);
			this.advancedGroup.ControlContainer.Controls.Add(this.comboCameraType);
			for (var i = 0; i < 3; i++)
			{
				this.advancedGroup.ControlContainer.Controls.Add(this.labelCameras[i]);
				this.advancedGroup.ControlContainer.Controls.Add(this.comboCameras[i]);
			}
			this.advancedGroup.ControlContainer.Controls.Add(this.labelProjector);
			this.advancedGroup.ControlContainer.Controls.Add(this.comboProjector);
			// 
			// advancedGroupControl
			// 
			this.advancedGroupControl.Dock = DockStyle.Top;
			this.advancedGroupControl.Name = "advancedGroupControl";
			this.advancedGroupControl.Groups.Add(this.advancedGroup);
			this.advancedGroup.Expanded = false;
			this.advancedGroupControl.GroupExpanded += (o, e) => this.Height = this.advancedGroupControl.Height;
			this.advancedGroupControl.GroupCollapsed += (o, e) => this.Height = this.advancedGroupControl.Height;
			// 
			// labels and combo boxes
			// 
			resources.ApplyResources(this.labelCameraType, "labelCameraType");
			this.labelCameraType.Name = "labelCameraType";
			resources.ApplyResources(this.comboCameraType, "comboCameraType");
			this.comboCameraType.Name = "comboCameraType";
			this.comboCameraType.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			this.comboCameraType.SelectedIndexChanged += new EventHandler(this.comboCameraType_SelectedIndexChanged);
			for (var i = 0; i < 3; i++)
			{
				resources.ApplyResources(this.labelCameras[i], "labelCamera" + i);
				this.labelCameras[i].Name = "labelCamera" + i;
				resources.ApplyResources(this.comboCameras[i], "comboCamera" + i);
				this.comboCameras[i].Name = "comboCamera" + i;
				this.comboCameras[i].Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
				this.comboCameras[i].SelectedIndexChanged += new EventHandler(this.comboCamera_SelectedIndexChanged);
			}
			resources.ApplyResources(this.labelProjector, "labelProjector");
			this.labelProjector.Name = "labelProjector";
			resources.ApplyResources(this.comboProjector, "comboProjector");
			this.comboProjector.Name = "comboProjector";
			this.comboProjector.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			this.comboProjector.SelectedIndexChanged += new EventHandler(this.comboProjector_SelectedIndexChanged);
			// 
			// AdvanceAdvancedCtrl
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.Controls.Add(this.advancedGroupControl);
			this.Name = "AdvanceAdvancedCtrl";
			resources.ApplyResources(this, "$this");
			this.Height = this.advancedGroupControl.Height;
			this.ResumeLayout(false);
		}
	}
}
