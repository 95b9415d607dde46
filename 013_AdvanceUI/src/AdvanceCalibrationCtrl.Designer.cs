namespace AdvanceUI
{
    partial class AdvanceCalibrationCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvanceCalibrationCtrl));
            this.uiPanel = new DevExpress.XtraEditors.PanelControl();
            this.multiImageCtrl = new CalibrationImageCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.uiPanel)).BeginInit();
            this.SuspendLayout();
            // 
            // uiPanel
            // 
            this.uiPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.uiPanel, "uiPanel");
            this.uiPanel.Name = "uiPanel";
            // 
            // multiImageCtrl
            // 
            this.multiImageCtrl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.multiImageCtrl, "multiImageCtrl");
            this.multiImageCtrl.LookAndFeel.SkinName = "Money Twins";
            this.multiImageCtrl.LookAndFeel.UseDefaultLookAndFeel = false;
            this.multiImageCtrl.Name = "multiImageCtrl";
            this.multiImageCtrl.SelectedImage = null;
            this.multiImageCtrl.SelectedIndex = -1;
            // 
            // AdvanceCalibrationCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.multiImageCtrl);
            this.Controls.Add(this.uiPanel);
            this.Name = "AdvanceCalibrationCtrl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.QUADALIOAdvanceCalibration_Load);
            ((System.ComponentModel.ISupportInitialize)(this.uiPanel)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.PanelControl uiPanel;
        private CalibrationImageCtrl multiImageCtrl;
    }
}
