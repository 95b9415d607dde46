/*
 * A tool window that sets aperture and shutter speed on a WIA still camera. Each combo box
 * selection is sent straight to the camera. Showing the window records the camera's current values
 * so Cancel can write them back, while Apply only closes. The ignoreEvents counter mutes the combo
 * handlers while code itself fills or selects items. The window follows the scanner's
 * CameraExposureChanged event to keep the shutter list in step, drops that subscription on
 * Disposed, and hides instead of closing on a user close, so one instance is reused.
 */
namespace AdvanceUI
{
    using AdvanceEngine;
    using Common;
    using Common.Resources;
    using CommonUI;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class WIASettings : IconnedForm
    {
        private readonly AdvanceScanner scanner;
        private readonly CameraWIA camera;
        /// <summary>
        /// Greater than zero while code is changing combo selections; a counter rather than a flag
        /// so nested suppression unwinds correctly.
        /// </summary>
        private int ignoreEvents;
        private string m_OldAperture;
        private string m_OldShutterSpeed;
        private IContainer components;
        private ComboBoxEdit comboBoxShutterSpeed;
        private ComboBoxEdit comboBoxAperture;
        private LabelControl labelShutterSpeed;
        private LabelControl labelAperture;
        private SimpleButton simpleButtonCancel;
        private SimpleButton simpleButtonApply;

        internal WIASettings(AdvanceScanner _scanner, CameraWIA _camera)
        {
            this.InitializeComponent();
            this.camera = _camera;
            this.scanner = _scanner;
            // Reloads lists and old values on every show, so Cancel returns to the values present
            // when the window was last opened.
            this.VisibleChanged += delegate (object o, EventArgs e) {
                if (base.Visible)
                {
                    this.updateUI();
                }
            };
            base.Disposed += new EventHandler(this.WIASettings_Disposed);
            this.scanner.CameraExposureChanged += new AdvanceScanner.CameraExposureChangedHandler(this.scanner_CameraExposureChanged);
        }

        private void comboBoxAperture_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ignoreEvents <= 0)
            {
                if (this.camera != null)
                {
                    // Items are the lookup keys, so the selected text is passed to the camera
                    // unchanged.
                    string aperture = (string) this.comboBoxAperture.Properties.Items[this.comboBoxAperture.SelectedIndex];
                    this.camera.SetAperture(aperture);
                }
            }
        }

        private void comboBoxShutterSpeed_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ignoreEvents <= 0)
            {
                if (this.camera != null)
                {
                    string shutterSpeed = (string) this.comboBoxShutterSpeed.Properties.Items[this.comboBoxShutterSpeed.SelectedIndex];
                    this.camera.SetShutterSpeed(shutterSpeed);
                    // Only shutter speed raises CameraExposureChanged, which also reaches this
                    // window's own scanner_CameraExposureChanged.
                    this.ignoreEvents++;
                    try
                    {
                        this.scanner.CallCameraExposureChanged(this.camera.cameraID);
                    }
                    finally
                    {
                        this.ignoreEvents--;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Selects the first item equal to value; when nothing matches, SelectedIndex is left
        /// untouched.
        /// </summary>
        private static void findAndSetSelectedIndex(ComboBoxEdit comboBox, string value)
        {
            for (int i = 0; i < comboBox.Properties.Items.Count; i++)
            {
                if (value == ((string) comboBox.Properties.Items[i]))
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Both combo boxes disable text editing, so only listed values can be chosen.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WIASettings));
            this.comboBoxShutterSpeed = new ComboBoxEdit();
            this.comboBoxAperture = new ComboBoxEdit();
            this.labelShutterSpeed = new LabelControl();
            this.labelAperture = new LabelControl();
            this.simpleButtonCancel = new SimpleButton();
            this.simpleButtonApply = new SimpleButton();
            this.comboBoxShutterSpeed.Properties.BeginInit();
            this.comboBoxAperture.Properties.BeginInit();
            base.SuspendLayout();
            resources.ApplyResources(this.comboBoxShutterSpeed, "comboBoxShutterSpeed");
            this.comboBoxShutterSpeed.Name = "comboBoxShutterSpeed";
            this.comboBoxShutterSpeed.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines) resources.GetObject("comboBoxShutterSpeed.Properties.Buttons")) });
            this.comboBoxShutterSpeed.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            this.comboBoxShutterSpeed.SelectedIndexChanged += new EventHandler(this.comboBoxShutterSpeed_SelectedIndexChanged);
            resources.ApplyResources(this.comboBoxAperture, "comboBoxAperture");
            this.comboBoxAperture.Name = "comboBoxAperture";
            this.comboBoxAperture.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines) resources.GetObject("comboBoxAperture.Properties.Buttons")) });
            this.comboBoxAperture.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            this.comboBoxAperture.SelectedIndexChanged += new EventHandler(this.comboBoxAperture_SelectedIndexChanged);
            this.labelShutterSpeed.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(this.labelShutterSpeed, "labelShutterSpeed");
            this.labelShutterSpeed.Name = "labelShutterSpeed";
            this.labelAperture.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(this.labelAperture, "labelAperture");
            this.labelAperture.Name = "labelAperture";
            resources.ApplyResources(this.simpleButtonCancel, "simpleButtonCancel");
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Click += new EventHandler(this.simpleButtonCancel_Click);
            resources.ApplyResources(this.simpleButtonApply, "simpleButtonApply");
            this.simpleButtonApply.Name = "simpleButtonApply";
            this.simpleButtonApply.Click += new EventHandler(this.simpleButtonApply_Click);
            base.AutoScaleMode = AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            base.Controls.Add(this.simpleButtonCancel);
            base.Controls.Add(this.simpleButtonApply);
            base.Controls.Add(this.comboBoxShutterSpeed);
            base.Controls.Add(this.comboBoxAperture);
            base.Controls.Add(this.labelShutterSpeed);
            base.Controls.Add(this.labelAperture);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "WIASettings";
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.TopMost = true;
            base.FormClosing += new FormClosingEventHandler(this.WIASettings_FormClosing);
            this.comboBoxShutterSpeed.Properties.EndInit();
            this.comboBoxAperture.Properties.EndInit();
            base.ResumeLayout(false);
        }

        internal void updateUI()
        {
            if (this.camera != null)
            {
                // Raised before the lists are rebuilt so Clear, AddRange and selection do not send
                // values back to the camera.
                this.ignoreEvents++;
                try
                {
                    this.Text = this.camera.alias;
                    this.m_OldAperture = this.camera.GetAperture();
                    this.comboBoxAperture.Properties.Items.Clear();
                    Dictionary<string, uint> mUsableApertureLookup = this.camera.m_UsableApertureLookup;
                    if (mUsableApertureLookup.Count > 0)
                    {
                        this.comboBoxAperture.Properties.Items.AddRange(mUsableApertureLookup.Keys);
                        findAndSetSelectedIndex(this.comboBoxAperture, this.m_OldAperture);
                    }
                    else
                    {
                        // With no usable apertures reported, a single Auto entry is shown; because
                        // events are muted, nothing is sent, and m_OldAperture still holds the
                        // camera's reading.
                        this.comboBoxAperture.Properties.Items.Add(Messages.UI_Auto);
                        this.comboBoxAperture.SelectedIndex = 0;
                    }
                    this.m_OldShutterSpeed = this.camera.GetShutterSpeed();
                    this.comboBoxShutterSpeed.Properties.Items.Clear();
                    Dictionary<string, uint> mUsableShutterSpeedLookup = this.camera.m_UsableShutterSpeedLookup;
                    if (mUsableShutterSpeedLookup.Count > 0)
                    {
                        this.comboBoxShutterSpeed.Properties.Items.AddRange(mUsableShutterSpeedLookup.Keys);
                        findAndSetSelectedIndex(this.comboBoxShutterSpeed, this.m_OldShutterSpeed);
                    }
                    else
                    {
                        this.comboBoxShutterSpeed.Properties.Items.Add(Messages.UI_Auto);
                        this.comboBoxShutterSpeed.SelectedIndex = 0;
                    }
                }
                catch
                {
                }
                finally
                {
                    // In finally so an exception while reading the camera cannot leave the
                    // handlers permanently muted.
                    this.ignoreEvents--;
                }
            }
        }

        private void scanner_CameraExposureChanged(string camID)
        {
            // The event fires for any camera of the scanner; only this camera's ID is handled.
            // Updating m_OldShutterSpeed here means Cancel restores the most recent externally set
            // speed.
            if ((this.camera.cameraID == camID) && (this.ignoreEvents <= 0))
            {
                this.ignoreEvents++;
                try
                {
                    this.m_OldShutterSpeed = this.camera.GetShutterSpeed();
                    findAndSetSelectedIndex(this.comboBoxShutterSpeed, this.m_OldShutterSpeed);
                }
                finally
                {
                    this.ignoreEvents--;
                }
            }
        }

        private void simpleButtonApply_Click(object sender, EventArgs e)
        {
            // The camera already holds the chosen values, since each selection was sent as it was
            // made.
            base.Close();
        }

        private void simpleButtonCancel_Click(object sender, EventArgs e)
        {
            if (this.camera != null)
            {
                // Writes back the values recorded at the last show or exposure event, whatever was
                // picked since.
                this.camera.SetAperture(this.m_OldAperture);
                this.camera.SetShutterSpeed(this.m_OldShutterSpeed);
            }
            base.Close();
        }

        private void WIASettings_Disposed(object sender, EventArgs e)
        {
            this.scanner.CameraExposureChanged -= new AdvanceScanner.CameraExposureChangedHandler(this.scanner_CameraExposureChanged);
        }

        private void WIASettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only user closes become a hide; other close reasons let the form close for real.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                base.Hide();
            }
        }
    }
}
