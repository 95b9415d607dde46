/*
 * Presents a settings dialog for capture and export options and keeps each choice in a private
 * field alongside its control. Callers assign the public properties before showing the form, and
 * each setter stores the value and moves the matching radio button, check box or combo box to it.
 * As the user edits, Click, CheckedChanged and SelectedIndexChanged handlers write new values back
 * into the same fields, and the OK button's handler copies the two drive selections last. The
 * hardware trigger check box decides whether the stabilization and auto exposure options are
 * shown, and those two options exclude each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RetroScanHD.Controls;
using RetroScanHD.Properties;

namespace RetroScanHD
{
    public class SettingsForm : FlatForm
    {
        /// <summary>
        /// Any value other than "1:1", null included, falls to the default branch and checks rbFps.
        /// </summary>
        public string ExportSpeed
        {
            get { return exportSpeed; }
            set
            {
                exportSpeed = value;
                switch (exportSpeed)
                {
                    case "1:1":
                        rbOneToOne.Checked = true;
                        break;
                    default:
                        rbFps.Checked = true;
                        break;
                }
            }
        }

        public string VideoStandard
        {
            get { return videoStandard; }
            set
            {
                videoStandard = value;
                switch (videoStandard)
                {
                    case "PAL":
                        rbPal.Checked = true;
                        break;
                    default:
                        rbNtsc.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// If the name is not one of the listed drives, the combo selection is left as it was while
        /// the field still holds the given name. btnOk_Click overwrites it only when an item is
        /// selected, so "Z:\" passed in with nothing listed or selected survives OK.
        /// </summary>
        public string CaptureDrive
        {
            get { return captureDrive; }
            set
            {
                captureDrive = value;
                int index = cbxCapture.Items.IndexOf(captureDrive);
                if (-1 != index)
                {
                    cbxCapture.SelectedIndex = index;
                }
            }
        }

        public string ExportDrive
        {
            get { return exportDrive; }
            set
            {
                exportDrive = value;
                int index = cbxExport.Items.IndexOf(exportDrive);
                if (-1 != index)
                {
                    cbxExport.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Unknown values fall to rb720p. The resolution buttons report through CheckedChanged, so
        /// checking one here can run a handler that writes its own resolution name into the field.
        /// The stored value can then differ from the one passed in.
        /// </summary>
        public string HighDefinitionResolution
        {
            get { return highDefinitionResolution; }
            set
            {
                highDefinitionResolution = value;
                switch (highDefinitionResolution)
                {
                    case "360p":
                        rb360p.Checked = true;
                        break;
                    case "1080p":
                        rb1080p.Checked = true;
                        break;
                    default:
                        rb720p.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// FindString does a case-insensitive prefix search and returns -1 when nothing matches,
        /// which Math.Max turns into the first item. If the index changes,
        /// cbxStillFormat_SelectedIndexChanged replaces the field with that item's full text, so a
        /// prefix passed in is stored as the complete entry.
        /// </summary>
        public string StillImageFormat
        {
            get { return stillImageFormat; }
            set
            {
                stillImageFormat = value;
                int index = cbxStillFormat.FindString(value);
                index = Math.Max(0, index);
                cbxStillFormat.SelectedIndex = index;
            }
        }

        /// <summary>
        /// The flag brackets the assignment so that chkUncompressed_CheckedChanged, which runs
        /// during it, skips the warning a user click would show.
        /// </summary>
        public bool CaptureUncompressed
        {
            get { return captureUncompressed; }
            set
            {
                captureUncompressed = value;
                performingPropertySet = true;
                chkUncompressed.Checked = captureUncompressed;
                performingPropertySet = false;
            }
        }

        /// <summary>
        /// Both "Light" and any unknown value check rbGrainLight; only "Heavy" selects the heavy
        /// option.
        /// </summary>
        public string GrainReductionLevel
        {
            get { return grainReductionLevel; }
            set
            {
                grainReductionLevel = value;
                switch (grainReductionLevel)
                {
                    case "Light":
                        rbGrainLight.Checked = true;
                        break;
                    case "Heavy":
                        rbGrainHeavy.Checked = true;
                        break;
                    default:
                        rbGrainLight.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// A change in check state runs chkHardwareTrigger_CheckedChanged, which clears
        /// stabilization and auto exposure. Assign this before Stabilization and AutoExposure, or
        /// their values are wiped. If the state is unchanged, no handler runs and nothing is
        /// cleared.
        /// </summary>
        public bool HardwareTrigger
        {
            get { return hardwareTrigger; }
            set
            {
                hardwareTrigger = value;
                performingPropertySet = true;
                chkHardwareTrigger.Checked = hardwareTrigger;
                performingPropertySet = false;
            }
        }

        /// <summary>
        /// Checking stabilization clears auto exposure through its handler, and the reverse also
        /// holds. Setting both to true therefore keeps only the one assigned last.
        /// </summary>
        public bool Stabilization
        {
            get { return stabilization; }
            set
            {
                stabilization = value;
                performingPropertySet = true;
                chkStabilization.Checked = stabilization;
                performingPropertySet = false;
            }
        }

        public bool AutoExposure
        {
            get { return autoExposure; }
            set
            {
                autoExposure = value;
                performingPropertySet = true;
                chkAutoExposure.Checked = autoExposure;
                performingPropertySet = false;
            }
        }

        private string captureDrive;
        private string exportDrive;
        private string videoStandard;
        private string exportSpeed;
        private string highDefinitionResolution;
        private string stillImageFormat;
        private bool captureUncompressed;
        private string grainReductionLevel;
        /// <summary>
        /// Read only by chkUncompressed_CheckedChanged; the other boolean setters raise it too, but
        /// their handlers do not look at it.
        /// </summary>
        private bool performingPropertySet;
        private bool hardwareTrigger;
        private bool stabilization;
        private bool autoExposure;

        private IContainer components;
        private WhiteLabel labelCapture;
        private ComboBox cbxCapture;
        private WhiteLabel labelExport;
        private ComboBox cbxExport;
        private WhiteLabel labelFormat;
        private Panel panelFormat;
        private BlueWhiteRadioButton rbNtsc;
        private BlueWhiteRadioButton rbPal;
        private WhiteLabel labelMov;
        private Panel panelMov;
        private BlueWhiteRadioButton rbOneToOne;
        private BlueWhiteRadioButton rbFps;
        private LightBlueHighlightedButton btnOk;
        private LightBlueHighlightedButton btnCancel;
        private WhiteLabel labelHiResolution;
        private Panel panelResolution;
        private BlueWhiteRadioButton rb1080p;
        private BlueWhiteRadioButton rb720p;
        private WhiteLabel labelStills;
        private ComboBox cbxStillFormat;
        private BlueWhiteRadioButton rb360p;
        private BlueWhiteCheckBox chkUncompressed;
        private Panel panelGrainReduction;
        private BlueWhiteRadioButton rbGrainHeavy;
        private BlueWhiteRadioButton rbGrainLight;
        private WhiteLabel lblGrainReduction;
        private BlueWhiteCheckBox chkHardwareTrigger;
        private BlueWhiteCheckBox chkStabilization;
        private BlueWhiteCheckBox chkAutoExposure;

        public SettingsForm()
        {
            InitializeComponent();

            // Sets the defaults: NTSC, the fps export speed, 720p, the first still format and
            // light grain reduction. Assigning SelectedIndex 0 fires the combo's handler, so
            // stillImageFormat starts as that item's text.
            rbNtsc.PerformClick();
            rbFps.PerformClick();
            rb720p.PerformClick();
            cbxStillFormat.SelectedIndex = 0;
            rbGrainLight.PerformClick();

            // Capture offers only fixed drives, while export offers removable and fixed ones;
            // drives that are not ready are skipped. removableOrFixed is a deferred query, so it
            // calls GetDrives again when its loop runs. No item is selected afterwards, so the
            // drive properties stay null until they are set or the user picks a drive.
            var alldrives = (from d in DriveInfo.GetDrives() where
                d.DriveType == DriveType.Fixed && d.IsReady select d).ToList();
            var removableOrFixed = from d in DriveInfo.GetDrives() where
                (d.DriveType == DriveType.Removable || d.DriveType == DriveType.Fixed) && d.IsReady select d;
            foreach (var drive in from cd in alldrives select cd.Name)
            {
                cbxCapture.Items.Add(drive);
            }

            foreach (var drive in from ed in removableOrFixed select ed.Name)
            {
                cbxExport.Items.Add(drive);
            }

            performingPropertySet = false;

            // This only ever shows the trigger box; when TriggerMode is off, its visibility is
            // whatever the resources gave it.
            if (RetroScanConfiguration.TriggerMode)
            {
                chkHardwareTrigger.Visible = true;
            }
            // Both branches uncheck the two options, and their handlers reset stabilization and
            // autoExposure to false; only visibility depends on the trigger state.
            if (HardwareTrigger)
            {
                // hardware trigger requires one of stabilization or auto exposure to work.
                chkAutoExposure.Checked = false;
                chkAutoExposure.Visible = true;
                chkStabilization.Checked = false;
                chkStabilization.Visible = true;
            }
            else
            {
                chkAutoExposure.Checked = false;
                chkAutoExposure.Visible = false;
                chkStabilization.Checked = false;
                chkStabilization.Visible = false;
            }
        }

        /// <summary>
        /// The button's DialogResult is OK, so the dialog closes with that result once this handler
        /// returns. Only the drives are copied here, and a null SelectedItem keeps the earlier
        /// value. Every other field is written by its control's handler while the user edits, so
        /// those fields also change when the dialog ends with Cancel.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (cbxCapture.SelectedItem != null)
            {
                captureDrive = cbxCapture.SelectedItem.ToString();
            }
            if (cbxExport.SelectedItem != null)
            {
                exportDrive = cbxExport.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// The video standard and export speed buttons are wired to Click, not CheckedChanged.
        /// </summary>
        private void rbNtsc_Click(object sender, EventArgs e)
        { videoStandard = "NTSC"; }

        private void rbPal_Click(object sender, EventArgs e)
        { videoStandard = "PAL"; }

        private void rbFps_Click(object sender, EventArgs e)
        { exportSpeed = "17 fps"; }

        private void rbOneToOne_Click(object sender, EventArgs e)
        { exportSpeed = "1:1"; }

        /// <summary>
        /// These handlers do not read Checked; they run on any change of their button's state.
        /// </summary>
        private void rb360p_CheckedChanged(object sender, EventArgs e)
        { highDefinitionResolution = "360p"; }

        private void rb720p_CheckedChanged(object sender, EventArgs e)
        { highDefinitionResolution = "720p"; }

        private void rb1080p_CheckedChanged(object sender, EventArgs e)
        { highDefinitionResolution = "1080p"; }

        /// <summary>
        /// With DropDownList the user cannot type, so Text is always one of the listed entries.
        /// </summary>
        private void cbxStillFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            stillImageFormat = cbxStillFormat.Text;
        }

        /// <summary>
        /// The field is updated before the check, so it follows the box either way. The warning
        /// appears only when the box turns on outside a property set.
        /// </summary>
        private void chkUncompressed_CheckedChanged(object sender, EventArgs e)
        {
            captureUncompressed = chkUncompressed.Checked;
            if (!captureUncompressed || performingPropertySet)
            {
                return;
            }
            ShowMessage(Resources.SettingsForm_UncompressedWarning, this);
        }

        private void rbGrainLight_CheckedChanged(object sender, EventArgs e)
        { grainReductionLevel = "Light"; }

        private void rbGrainHeavy_CheckedChanged(object sender, EventArgs e)
        { grainReductionLevel = "Heavy"; }

        /// <summary>
        /// Every toggle clears both options. Turning the trigger on shows them so the user can
        /// choose one, and turning it off hides them.
        /// </summary>
        private void chkHardwareTrigger_CheckedChanged(object sender, EventArgs e)
        {
            hardwareTrigger = chkHardwareTrigger.Checked;
            if (hardwareTrigger)
            {
                // hardware trigger requires one of stabilization or auto exposure to work.
                chkAutoExposure.Checked = false;
                chkAutoExposure.Visible = true;
                chkStabilization.Checked = false;
                chkStabilization.Visible = true;
            }
            else
            {
                chkAutoExposure.Checked = false;
                chkAutoExposure.Visible = false;
                chkStabilization.Checked = false;
                chkStabilization.Visible = false;
            }
        }

        /// <summary>
        /// Unchecking auto exposure runs its handler with a false state, which does nothing
        /// further, so the two handlers never call each other in a loop.
        /// </summary>
        private void chkStabilization_CheckedChanged(object sender, EventArgs e)
        {
            stabilization = chkStabilization.Checked;
            if (stabilization)
            {
                // only have one option; not both
                chkAutoExposure.Checked = false;
            }
        }

        private void chkAutoExposure_CheckedChanged(object sender, EventArgs e)
        {
            autoExposure = chkAutoExposure.Checked;

            if (autoExposure)
            {
                // only have one option; not both
                chkStabilization.Checked = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resources are applied before the fixed colors, so the black backgrounds and dark blue
        /// text win over any colors in the resource set. The name serves both as the control name
        /// and as the resource key prefix.
        /// </summary>
        private static void StyleRadioButton(BlueWhiteRadioButton radio, ComponentResourceManager resources, string name)
        {
            radio.AllowCheck = null;
            radio.AllowVisible = null;
            resources.ApplyResources(radio, name);
            radio.FlatAppearance.BorderSize = 0;
            radio.FlatAppearance.CheckedBackColor = Color.Black;
            radio.FlatAppearance.MouseDownBackColor = Color.Black;
            radio.FlatAppearance.MouseOverBackColor = Color.Black;
            radio.ForeColor = Color.FromArgb(44, 38, 110);
            radio.Name = name;
            radio.TabStop = true;
            radio.UseVisualStyleBackColor = true;
        }

        /// <summary>
        /// The given result becomes the button's DialogResult, so a click closes the modal form
        /// with that value after its Click handlers run.
        /// </summary>
        private static void StyleButton(LightBlueHighlightedButton button, ComponentResourceManager resources, string name, DialogResult result)
        {
            button.AllowPress = null;
            resources.ApplyResources(button, name);
            button.DialogResult = result;
            button.FlatAppearance.BorderSize = 0;
            button.FlatAppearance.CheckedBackColor = Color.Black;
            button.FlatAppearance.MouseDownBackColor = Color.FromArgb(88, 76, 220);
            button.FlatAppearance.MouseOverBackColor = Color.Black;
            button.ForeColor = Color.FromArgb(44, 38, 110);
            button.Name = name;
            button.UseVisualStyleBackColor = true;
        }

        /// <summary>
        /// The white text is set after ApplyResources, so it overrides the resource color.
        /// </summary>
        private static void StyleLabel(WhiteLabel label, ComponentResourceManager resources, string name)
        {
            label.AllowVisible = null;
            resources.ApplyResources(label, name);
            label.ForeColor = Color.White;
            label.Name = name;
        }

        /// <summary>
        /// DropDownList restricts the user to the listed items; black background and white text
        /// follow the resources, so they override them.
        /// </summary>
        private static void StyleComboBox(ComboBox combo, ComponentResourceManager resources, string name)
        {
            combo.BackColor = Color.Black;
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(combo, name);
            combo.ForeColor = Color.White;
            combo.FormattingEnabled = true;
            combo.Name = name;
        }

        /// <summary>
        /// Creates every control and suspends layout while each one gets its resources by name and
        /// its handlers. The controls are then added to the form and layout resumes. Each handler
        /// is attached after that control's ApplyResources call, so states loaded from resources do
        /// not run handlers. The four still image formats come from resource strings rather than
        /// code.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsForm));
            labelCapture = new WhiteLabel();
            cbxCapture = new ComboBox();
            labelExport = new WhiteLabel();
            cbxExport = new ComboBox();
            labelFormat = new WhiteLabel();
            panelFormat = new Panel();
            rbPal = new BlueWhiteRadioButton();
            rbNtsc = new BlueWhiteRadioButton();
            labelMov = new WhiteLabel();
            panelMov = new Panel();
            rbOneToOne = new BlueWhiteRadioButton();
            rbFps = new BlueWhiteRadioButton();
            btnOk = new LightBlueHighlightedButton();
            btnCancel = new LightBlueHighlightedButton();
            labelHiResolution = new WhiteLabel();
            panelResolution = new Panel();
            rb360p = new BlueWhiteRadioButton();
            rb1080p = new BlueWhiteRadioButton();
            rb720p = new BlueWhiteRadioButton();
            labelStills = new WhiteLabel();
            cbxStillFormat = new ComboBox();
            chkUncompressed = new BlueWhiteCheckBox();
            panelGrainReduction = new Panel();
            rbGrainHeavy = new BlueWhiteRadioButton();
            rbGrainLight = new BlueWhiteRadioButton();
            lblGrainReduction = new WhiteLabel();
            chkHardwareTrigger = new BlueWhiteCheckBox();
            chkStabilization = new BlueWhiteCheckBox();
            chkAutoExposure = new BlueWhiteCheckBox();
            panelFormat.SuspendLayout();
            panelMov.SuspendLayout();
            panelResolution.SuspendLayout();
            panelGrainReduction.SuspendLayout();
            SuspendLayout();

            // labelCapture / cbxCapture
            StyleLabel(labelCapture, resources, "labelCapture");
            StyleComboBox(cbxCapture, resources, "cbxCapture");

            // labelExport / cbxExport
            StyleLabel(labelExport, resources, "labelExport");
            StyleComboBox(cbxExport, resources, "cbxExport");

            // labelFormat
            labelFormat.AllowVisible = null;
            resources.ApplyResources(labelFormat, "labelFormat");
            labelFormat.BackColor = Color.Transparent;
            labelFormat.ForeColor = Color.White;
            labelFormat.Name = "labelFormat";

            // panelFormat
            resources.ApplyResources(panelFormat, "panelFormat");
            panelFormat.BackColor = Color.Transparent;
            panelFormat.Controls.Add(rbPal);
            panelFormat.Controls.Add(rbNtsc);
            panelFormat.Name = "panelFormat";

            StyleRadioButton(rbPal, resources, "rbPal");
            rbPal.Click += rbPal_Click;
            StyleRadioButton(rbNtsc, resources, "rbNtsc");
            rbNtsc.Click += rbNtsc_Click;

            // labelMov / panelMov
            StyleLabel(labelMov, resources, "labelMov");
            resources.ApplyResources(panelMov, "panelMov");
            panelMov.BackColor = Color.Transparent;
            panelMov.Controls.Add(rbOneToOne);
            panelMov.Controls.Add(rbFps);
            panelMov.Name = "panelMov";

            StyleRadioButton(rbOneToOne, resources, "rbOneToOne");
            rbOneToOne.Click += rbOneToOne_Click;
            StyleRadioButton(rbFps, resources, "rbFps");
            rbFps.Click += rbFps_Click;

            // btnOk / btnCancel
            StyleButton(btnOk, resources, "btnOk", DialogResult.OK);
            btnOk.Click += btnOk_Click;
            StyleButton(btnCancel, resources, "btnCancel", DialogResult.Cancel);

            // labelHiResolution / panelResolution
            StyleLabel(labelHiResolution, resources, "labelHiResolution");
            resources.ApplyResources(panelResolution, "panelResolution");
            panelResolution.Controls.Add(rb360p);
            panelResolution.Controls.Add(rb1080p);
            panelResolution.Controls.Add(rb720p);
            panelResolution.Name = "panelResolution";

            StyleRadioButton(rb360p, resources, "rb360p");
            rb360p.CheckedChanged += rb360p_CheckedChanged;
            StyleRadioButton(rb1080p, resources, "rb1080p");
            rb1080p.CheckedChanged += rb1080p_CheckedChanged;
            StyleRadioButton(rb720p, resources, "rb720p");
            rb720p.CheckedChanged += rb720p_CheckedChanged;

            // labelStills / cbxStillFormat
            StyleLabel(labelStills, resources, "labelStills");
            StyleComboBox(cbxStillFormat, resources, "cbxStillFormat");
            cbxStillFormat.Items.AddRange(new object[]
            {
                resources.GetString("cbxStillFormat.Items"),
                resources.GetString("cbxStillFormat.Items1"),
                resources.GetString("cbxStillFormat.Items2"),
                resources.GetString("cbxStillFormat.Items3")
            });
            cbxStillFormat.SelectedIndexChanged += cbxStillFormat_SelectedIndexChanged;

            // chkUncompressed
            chkUncompressed.AllowCheck = null;
            resources.ApplyResources(chkUncompressed, "chkUncompressed");
            chkUncompressed.BackColor = Color.Transparent;
            chkUncompressed.ForeColor = Color.FromArgb(44, 38, 110);
            chkUncompressed.Name = "chkUncompressed";
            chkUncompressed.UseVisualStyleBackColor = false;
            chkUncompressed.CheckedChanged += chkUncompressed_CheckedChanged;

            // panelGrainReduction
            resources.ApplyResources(panelGrainReduction, "panelGrainReduction");
            panelGrainReduction.Controls.Add(rbGrainHeavy);
            panelGrainReduction.Controls.Add(rbGrainLight);
            panelGrainReduction.Name = "panelGrainReduction";

            StyleRadioButton(rbGrainHeavy, resources, "rbGrainHeavy");
            rbGrainHeavy.CheckedChanged += rbGrainHeavy_CheckedChanged;
            StyleRadioButton(rbGrainLight, resources, "rbGrainLight");
            rbGrainLight.CheckedChanged += rbGrainLight_CheckedChanged;

            StyleLabel(lblGrainReduction, resources, "lblGrainReduction");

            // chkHardwareTrigger
            chkHardwareTrigger.AllowCheck = null;
            resources.ApplyResources(chkHardwareTrigger, "chkHardwareTrigger");
            chkHardwareTrigger.ForeColor = Color.FromArgb(44, 38, 110);
            chkHardwareTrigger.Name = "chkHardwareTrigger";
            chkHardwareTrigger.UseVisualStyleBackColor = true;
            chkHardwareTrigger.CheckedChanged += chkHardwareTrigger_CheckedChanged;

            // chkStabilization
            chkStabilization.AllowCheck = null;
            resources.ApplyResources(chkStabilization, "chkStabilization");
            chkStabilization.BackColor = Color.Transparent;
            chkStabilization.ForeColor = Color.FromArgb(44, 38, 110);
            chkStabilization.Name = "chkStabilization";
            chkStabilization.UseVisualStyleBackColor = false;
            chkStabilization.CheckedChanged += chkStabilization_CheckedChanged;

            // chkAutoExposure
            chkAutoExposure.AllowCheck = null;
            resources.ApplyResources(chkAutoExposure, "chkAutoExposure");
            chkAutoExposure.ForeColor = Color.FromArgb(44, 38, 110);
            chkAutoExposure.Name = "chkAutoExposure";
            chkAutoExposure.UseVisualStyleBackColor = true;
            chkAutoExposure.CheckedChanged += chkAutoExposure_CheckedChanged;

            // SettingsForm
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(chkAutoExposure);
            Controls.Add(chkStabilization);
            Controls.Add(chkHardwareTrigger);
            Controls.Add(lblGrainReduction);
            Controls.Add(panelGrainReduction);
            Controls.Add(chkUncompressed);
            Controls.Add(cbxStillFormat);
            Controls.Add(labelStills);
            Controls.Add(panelResolution);
            Controls.Add(labelHiResolution);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(panelMov);
            Controls.Add(labelMov);
            Controls.Add(panelFormat);
            Controls.Add(labelFormat);
            Controls.Add(cbxExport);
            Controls.Add(labelExport);
            Controls.Add(cbxCapture);
            Controls.Add(labelCapture);
            Name = "SettingsForm";
            panelFormat.ResumeLayout(false);
            panelFormat.PerformLayout();
            panelMov.ResumeLayout(false);
            panelMov.PerformLayout();
            panelResolution.ResumeLayout(false);
            panelResolution.PerformLayout();
            panelGrainReduction.ResumeLayout(false);
            panelGrainReduction.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
