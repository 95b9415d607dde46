namespace AdvanceUI
{
    partial class AdvanceHDRSettingCtrl
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvanceHDRSettingCtrl));
            this.labelTestPattern = new DevExpress.XtraEditors.LabelControl();
            this.gammaTrackBar = new DevExpress.XtraEditors.ZoomTrackBarControl();
            this.labelBrightness = new DevExpress.XtraEditors.LabelControl();
            this.labelControlExposure = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxLowExposure = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboPattern = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboBoxHighExposure = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.gammaTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gammaTrackBar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxLowExposure.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboPattern.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxHighExposure.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelTestPattern
            // 
            resources.ApplyResources(this.labelTestPattern, "labelTestPattern");
            this.labelTestPattern.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.labelTestPattern.Name = "labelTestPattern";
            // 
            // gammaTrackBar
            // 
            resources.ApplyResources(this.gammaTrackBar, "gammaTrackBar");
            this.gammaTrackBar.Name = "gammaTrackBar";
            this.gammaTrackBar.Properties.LargeChange = 10;
            this.gammaTrackBar.Properties.Maximum = 100;
            this.gammaTrackBar.Properties.Minimum = 15;
            this.gammaTrackBar.Properties.ScrollThumbStyle = DevExpress.XtraEditors.Repository.ScrollThumbStyle.ArrowDownRight;
            this.gammaTrackBar.Value = 100;
            this.gammaTrackBar.ValueChanged += new System.EventHandler(this.gammaTrackBar_ValueChanged);
            // 
            // labelBrightness
            // 
            resources.ApplyResources(this.labelBrightness, "labelBrightness");
            this.labelBrightness.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.labelBrightness.Name = "labelBrightness";
            // 
            // labelControlExposure
            // 
            resources.ApplyResources(this.labelControlExposure, "labelControlExposure");
            this.labelControlExposure.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.labelControlExposure.Name = "labelControlExposure";
            // 
            // comboBoxLowExposure
            // 
            resources.ApplyResources(this.comboBoxLowExposure, "comboBoxLowExposure");
            this.comboBoxLowExposure.Name = "comboBoxLowExposure";
            this.comboBoxLowExposure.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxLowExposure.Properties.Buttons"))))});
            this.comboBoxLowExposure.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboBoxLowExposure.SelectedIndexChanged += new System.EventHandler(this.comboBoxExposure_SelectedIndexChanged);
            this.comboBoxLowExposure.Click += new System.EventHandler(this.comboBoxLowExposure_Enter);
            this.comboBoxLowExposure.Enter += new System.EventHandler(this.comboBoxLowExposure_Enter);
            // 
            // comboPattern
            // 
            resources.ApplyResources(this.comboPattern, "comboPattern");
            this.comboPattern.Name = "comboPattern";
            this.comboPattern.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboPattern.Properties.Buttons"))))});
            this.comboPattern.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboPattern.SelectedIndexChanged += new System.EventHandler(this.comboPattern_SelectedIndexChanged);
            // 
            // comboBoxHighExposure
            // 
            resources.ApplyResources(this.comboBoxHighExposure, "comboBoxHighExposure");
            this.comboBoxHighExposure.Name = "comboBoxHighExposure";
            this.comboBoxHighExposure.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxHighExposure.Properties.Buttons"))))});
            this.comboBoxHighExposure.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboBoxHighExposure.SelectedIndexChanged += new System.EventHandler(this.comboBoxHighExposure_SelectedIndexChanged);
            this.comboBoxHighExposure.Click += new System.EventHandler(this.comboBoxHighExposure_Enter);
            this.comboBoxHighExposure.Enter += new System.EventHandler(this.comboBoxHighExposure_Enter);
            // 
            // AdvanceHDRSettingCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.comboBoxHighExposure);
            this.Controls.Add(this.comboPattern);
            this.Controls.Add(this.labelBrightness);
            this.Controls.Add(this.gammaTrackBar);
            this.Controls.Add(this.labelTestPattern);
            this.Controls.Add(this.comboBoxLowExposure);
            this.Controls.Add(this.labelControlExposure);
            this.Name = "AdvanceHDRSettingCtrl";
            resources.ApplyResources(this, "$this");
            this.VisibleChanged += new System.EventHandler(this.AdvanceHDRSettingCtrl_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.gammaTrackBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gammaTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxLowExposure.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboPattern.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxHighExposure.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl labelControlExposure;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxLowExposure;
        protected DevExpress.XtraEditors.LabelControl labelTestPattern;
        protected DevExpress.XtraEditors.ZoomTrackBarControl gammaTrackBar;
        protected DevExpress.XtraEditors.LabelControl labelBrightness;
        private DevExpress.XtraEditors.ComboBoxEdit comboPattern;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxHighExposure;
    }
}
