/*
 * A settings window for one Canon camera held by the scanner, covering aperture, shutter speed,
 * ISO, image quality and white balance. Each time the form becomes visible, updateUI refills the
 * five combo boxes from the camera's usable lookup tables and records the current values. Every
 * selection the user makes is sent to the camera at once. Cancel writes the recorded values back,
 * while Apply only closes. The shared ignoreEvents counter keeps the combo handlers quiet while
 * the code sets selections itself, and shutter-speed changes are announced through the scanner so
 * other listeners can resync.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Common.Resources;
using AdvanceEngine;
using Common;
using CommonUI;

namespace AdvanceUI
{
    public class CanonSettings : IconnedForm
    {
        private AdvanceEngine.AdvanceScanner scanner;
        private AdvanceEngine.CameraCanon camera;
        /// <summary>
        /// Counter rather than flag, so nested guarded sections each add and remove one level; the
        /// combo handlers act only when it is zero.
        /// </summary>
        private int ignoreEvents = 0;
        /// <summary>
        /// These five snapshots are taken in updateUI (shutter speed is also refreshed on exposure
        /// events) and are written back to the camera by Cancel.
        /// </summary>
        private string m_OldAperture;
        private string m_OldShutterSpeed;
        private string m_OldISO;
        private string m_OldImageQuality;
        private string m_OldWhiteBalance;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton simpleButtonApply;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraEditors.LabelControl labelAperture;
        private DevExpress.XtraEditors.LabelControl labelShutterSpeed;
        private DevExpress.XtraEditors.LabelControl labelISO;
        private DevExpress.XtraEditors.LabelControl labelImageQuality;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxAperture;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxShutterSpeed;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxISO;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxImageQuality;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxWhiteBalance;
        private DevExpress.XtraEditors.LabelControl labelWhiteBalance;

        /// <summary>
        /// Subscribes to scanner exposure events for the form's lifetime and refreshes the lists on
        /// every show, not just the first.
        /// </summary>
        internal CanonSettings(AdvanceEngine.AdvanceScanner _scanner, AdvanceEngine.CameraCanon _camera)
        {
            InitializeComponent();
            scanner = _scanner;
            camera = _camera;
            this.VisibleChanged += (o, e) => { if (this.Visible) updateUI(); };
            this.Disposed += new EventHandler(CanonSettings_Disposed);
            scanner.CameraExposureChanged += new AdvanceEngine.AdvanceScanner.CameraExposureChangedHandler(scanner_CameraExposureChanged);
        }
        /// <summary>
        /// Detaches from the scanner so it stops calling into a disposed form; a new delegate
        /// removes the old one because delegates compare equal by target and method.
        /// </summary>
        private void CanonSettings_Disposed(object sender, System.EventArgs e)
        {
            scanner.CameraExposureChanged -= new AdvanceEngine.AdvanceScanner.CameraExposureChangedHandler(scanner_CameraExposureChanged);
        }
        /// <summary>
        /// A user close becomes a hide, so the same instance keeps its subscription and snapshots
        /// and can be shown again.
        /// </summary>
        private void CanonSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        /// <summary>
        /// Ignores events for other cameras and events raised while a guarded section runs, which
        /// includes the echo from this form's own shutter-speed change. A new external shutter
        /// speed also replaces the snapshot, so Cancel restores that value.
        /// </summary>
        private void scanner_CameraExposureChanged(string camID)
        {
            if (camera.cameraID != camID || ignoreEvents > 0)
                return;
            // Setting the selection fires comboBoxShutterSpeed_SelectedIndexChanged; the raised
            // counter stops it from writing the value back to the camera.
            ignoreEvents++;
            try
            {
                m_OldShutterSpeed = camera.properties.shutterSpeed;
                findAndSetSelectedIndex(comboBoxShutterSpeed, m_OldShutterSpeed);
            }
            finally { ignoreEvents--; }
        }
        /// <summary>
        /// Linear search by string equality; if no item matches, the previous selection is left
        /// unchanged. For example, a value "1/60" that is missing from the list leaves the old
        /// index in place.
        /// </summary>
        private static void findAndSetSelectedIndex(DevExpress.XtraEditors.ComboBoxEdit comboBox, string value)
        {
            for (int i = 0; i < comboBox.Properties.Items.Count; i++)
            {
                if (value == (string)comboBox.Properties.Items[i])
                {
                    comboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs with ignoreEvents raised, so filling the lists never pushes values to the camera.
        /// Any exception is swallowed, leaving the lists filled up to the failing step.
        /// </summary>
        internal void updateUI()
        {
            if (camera == null)
                return;
            ignoreEvents++;
            try
            {
                this.Text = camera.alias;

                // Snapshot is taken before the list is rebuilt, so it holds the camera's value and
                // not whatever the combo showed before.
                m_OldAperture = camera.properties.aperture;
                // Clearing first keeps repeated shows from appending duplicate entries.
                comboBoxAperture.Properties.Items.Clear();
                if (camera.properties.m_UsableAVLookup.Count > 0)
                {
                    comboBoxAperture.Properties.Items.AddRange(camera.properties.m_UsableAVLookup.Keys);
                    findAndSetSelectedIndex(comboBoxAperture, m_OldAperture);
                }
                else
                {
                    // With no usable values the list holds only the Auto text at index 0; since it
                    // is the sole item, the user cannot pick a different value to send.
                    comboBoxAperture.Properties.Items.Add(Messages.UI_Auto);
                    comboBoxAperture.SelectedIndex = 0;
                }

                m_OldShutterSpeed = camera.properties.shutterSpeed;
                comboBoxShutterSpeed.Properties.Items.Clear();
                if (camera.properties.m_UsableTVLookup.Count > 0)
                {
                    comboBoxShutterSpeed.Properties.Items.AddRange(camera.properties.m_UsableTVLookup.Keys);
                    findAndSetSelectedIndex(comboBoxShutterSpeed, m_OldShutterSpeed);
                }
                else
                {
                    comboBoxShutterSpeed.Properties.Items.Add(Messages.UI_Auto);
                    comboBoxShutterSpeed.SelectedIndex = 0;
                }

                m_OldISO = camera.properties.ISO;
                comboBoxISO.Properties.Items.Clear();
                if (camera.properties.m_UsableISOLookup.Count > 0)
                {
                    comboBoxISO.Properties.Items.AddRange(camera.properties.m_UsableISOLookup.Keys);
                    findAndSetSelectedIndex(comboBoxISO, m_OldISO);
                }
                else
                {
                    comboBoxISO.Properties.Items.Add(Messages.UI_Auto);
                    comboBoxISO.SelectedIndex = 0;
                }

                m_OldImageQuality = camera.properties.imageQuality;
                comboBoxImageQuality.Properties.Items.Clear();
                if (camera.properties.m_UsableImageQualityLookup.Count > 0)
                {
                    comboBoxImageQuality.Properties.Items.AddRange(camera.properties.m_UsableImageQualityLookup.Keys);
                    findAndSetSelectedIndex(comboBoxImageQuality, m_OldImageQuality);
                }
                else
                {
                    comboBoxImageQuality.Properties.Items.Add(Messages.UI_Auto);
                    comboBoxImageQuality.SelectedIndex = 0;
                }

                m_OldWhiteBalance = camera.properties.whiteBalance;
                comboBoxWhiteBalance.Properties.Items.Clear();
                if (camera.properties.m_UsableWhiteBalanceLookup.Count > 0)
                {
                    comboBoxWhiteBalance.Properties.Items.AddRange(camera.properties.m_UsableWhiteBalanceLookup.Keys);
                    findAndSetSelectedIndex(comboBoxWhiteBalance, m_OldWhiteBalance);
                }
                else
                {
                    comboBoxWhiteBalance.Properties.Items.Add(Messages.UI_Auto);
                    comboBoxWhiteBalance.SelectedIndex = 0;
                }

            }
            catch
            {
            }
            finally { ignoreEvents--; }
        }

        /// <summary>
        /// Restores all five snapshot values in a fixed order, calling every setter even when a
        /// value was never changed, then closes.
        /// </summary>
        private void simpleButtonCancel_Click(object sender, EventArgs e)
        {
            if ((camera != null) && (camera.properties != null))
            {
                camera.properties.SetAperture(camera.camera, m_OldAperture);
                camera.properties.SetShutterSpeed(camera.camera, m_OldShutterSpeed);
                camera.properties.SetISO(camera.camera, m_OldISO);
                camera.properties.SetImageQuality(camera.camera, m_OldImageQuality);
                camera.properties.SetWhiteBalance(camera.camera, m_OldWhiteBalance);
            }

            this.Close();
        }

        /// <summary>
        /// Selections were already applied as they were made, so Apply only needs to close.
        /// </summary>
        private void simpleButtonApply_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The same pattern is used for all five combos: skip while guarded or with no camera
        /// properties, then send the selected item's text to the camera.
        /// </summary>
        private void comboBoxAperture_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreEvents > 0) return;
            if ((camera == null) || (camera.properties == null)) return;
            string aperture = (string)comboBoxAperture.Properties.Items[comboBoxAperture.SelectedIndex];
            camera.properties.SetAperture(camera.camera, aperture);
        }

        private void comboBoxShutterSpeed_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreEvents > 0) return;
            if ((camera == null) || (camera.properties == null)) return;
            string shutterSpeed = (string)comboBoxShutterSpeed.Properties.Items[comboBoxShutterSpeed.SelectedIndex];
            camera.properties.SetShutterSpeed(camera.camera, shutterSpeed);
            // The scanner event is raised with the counter held, so this form's own
            // scanner_CameraExposureChanged returns early while other subscribers pick up the new
            // shutter speed.
            ignoreEvents++;
            try { scanner.CallCameraExposureChanged(camera.cameraID); }
            finally { ignoreEvents--; }
        }

        private void comboBoxISO_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreEvents > 0) return;
            if ((camera == null) || (camera.properties == null)) return;
            string iso = (string)comboBoxISO.Properties.Items[comboBoxISO.SelectedIndex];
            camera.properties.SetISO(camera.camera, iso);
        }

        private void comboBoxImageQuality_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreEvents > 0) return;
            if ((camera == null) || (camera.properties == null)) return;
            string imageQuality = (string)comboBoxImageQuality.Properties.Items[comboBoxImageQuality.SelectedIndex];
            camera.properties.SetImageQuality(camera.camera, imageQuality);
        }

        private void comboBoxWhiteBalance_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreEvents > 0) return;
            if ((camera == null) || (camera.properties == null)) return;
            string WhiteBalance = (string)comboBoxWhiteBalance.Properties.Items[comboBoxWhiteBalance.SelectedIndex];
            camera.properties.SetWhiteBalance(camera.camera, WhiteBalance);
        }

        /// <summary>
        /// Disposes designer components before the base form; the scanner unsubscription happens
        /// separately in CanonSettings_Disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies localized layout and text from resources, wires the click,
        /// selection and closing handlers, and makes the form a fixed, topmost window without
        /// minimize or maximize.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CanonSettings));
            this.simpleButtonApply = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.labelAperture = new DevExpress.XtraEditors.LabelControl();
            this.labelShutterSpeed = new DevExpress.XtraEditors.LabelControl();
            this.labelISO = new DevExpress.XtraEditors.LabelControl();
            this.labelImageQuality = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxAperture = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboBoxShutterSpeed = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboBoxISO = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboBoxImageQuality = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboBoxWhiteBalance = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelWhiteBalance = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAperture.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxShutterSpeed.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxISO.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxImageQuality.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxWhiteBalance.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // simpleButtonApply
            // 
            resources.ApplyResources(this.simpleButtonApply, "simpleButtonApply");
            this.simpleButtonApply.Name = "simpleButtonApply";
            this.simpleButtonApply.Click += new System.EventHandler(this.simpleButtonApply_Click);
            // 
            // simpleButtonCancel
            // 
            resources.ApplyResources(this.simpleButtonCancel, "simpleButtonCancel");
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Click += new System.EventHandler(this.simpleButtonCancel_Click);
            // 
            // labelAperture
            // 
            this.labelAperture.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            resources.ApplyResources(this.labelAperture, "labelAperture");
            this.labelAperture.Name = "labelAperture";
            // 
            // labelShutterSpeed
            // 
            this.labelShutterSpeed.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            resources.ApplyResources(this.labelShutterSpeed, "labelShutterSpeed");
            this.labelShutterSpeed.Name = "labelShutterSpeed";
            // 
            // labelISO
            // 
            this.labelISO.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            resources.ApplyResources(this.labelISO, "labelISO");
            this.labelISO.Name = "labelISO";
            // 
            // labelImageQuality
            // 
            this.labelImageQuality.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            resources.ApplyResources(this.labelImageQuality, "labelImageQuality");
            this.labelImageQuality.Name = "labelImageQuality";
            // 
            // comboBoxAperture
            // 
            resources.ApplyResources(this.comboBoxAperture, "comboBoxAperture");
            this.comboBoxAperture.Name = "comboBoxAperture";
            this.comboBoxAperture.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxAperture.Properties.Buttons"))))});
            this.comboBoxAperture.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboBoxAperture.SelectedIndexChanged += new System.EventHandler(this.comboBoxAperture_SelectedIndexChanged);
            // 
            // comboBoxShutterSpeed
            // 
            resources.ApplyResources(this.comboBoxShutterSpeed, "comboBoxShutterSpeed");
            this.comboBoxShutterSpeed.Name = "comboBoxShutterSpeed";
            this.comboBoxShutterSpeed.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxShutterSpeed.Properties.Buttons"))))});
            this.comboBoxShutterSpeed.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboBoxShutterSpeed.SelectedIndexChanged += new System.EventHandler(this.comboBoxShutterSpeed_SelectedIndexChanged);
            // 
            // comboBoxISO
            // 
            resources.ApplyResources(this.comboBoxISO, "comboBoxISO");
            this.comboBoxISO.Name = "comboBoxISO";
            this.comboBoxISO.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxISO.Properties.Buttons"))))});
            this.comboBoxISO.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboBoxISO.SelectedIndexChanged += new System.EventHandler(this.comboBoxISO_SelectedIndexChanged);
            // 
            // comboBoxImageQuality
            // 
            resources.ApplyResources(this.comboBoxImageQuality, "comboBoxImageQuality");
            this.comboBoxImageQuality.Name = "comboBoxImageQuality";
            this.comboBoxImageQuality.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxImageQuality.Properties.Buttons"))))});
            this.comboBoxImageQuality.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboBoxImageQuality.SelectedIndexChanged += new System.EventHandler(this.comboBoxImageQuality_SelectedIndexChanged);
            // 
            // comboBoxWhiteBalance
            // 
            resources.ApplyResources(this.comboBoxWhiteBalance, "comboBoxWhiteBalance");
            this.comboBoxWhiteBalance.Name = "comboBoxWhiteBalance";
            this.comboBoxWhiteBalance.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxWhiteBalance.Properties.Buttons"))))});
            this.comboBoxWhiteBalance.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboBoxWhiteBalance.SelectedIndexChanged += new System.EventHandler(this.comboBoxWhiteBalance_SelectedIndexChanged);
            // 
            // labelWhiteBalance
            // 
            this.labelWhiteBalance.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            resources.ApplyResources(this.labelWhiteBalance, "labelWhiteBalance");
            this.labelWhiteBalance.Name = "labelWhiteBalance";
            // 
            // CanonSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxWhiteBalance);
            this.Controls.Add(this.labelWhiteBalance);
            this.Controls.Add(this.comboBoxImageQuality);
            this.Controls.Add(this.comboBoxISO);
            this.Controls.Add(this.comboBoxShutterSpeed);
            this.Controls.Add(this.comboBoxAperture);
            this.Controls.Add(this.labelImageQuality);
            this.Controls.Add(this.labelISO);
            this.Controls.Add(this.labelShutterSpeed);
            this.Controls.Add(this.labelAperture);
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.simpleButtonApply);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CanonSettings";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CanonSettings_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAperture.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxShutterSpeed.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxISO.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxImageQuality.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxWhiteBalance.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
