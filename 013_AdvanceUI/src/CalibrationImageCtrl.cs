/*
 * Extends the multi-image list with Delete and Reset Calibration buttons, exposes their clicks as
 * events, and lets the user select several images at once.
 */
using System;
using System.ComponentModel;
using CommonUI;
using DevExpress.XtraEditors;

namespace AdvanceUI
{
    public class CalibrationImageCtrl : MultiImageCtrl
    {
        private IContainer components = null;
        private SimpleButton buttonDelete;
        private SimpleButton buttonResetCalibration;

        /// <summary>
        /// Handlers are attached straight to the button's Click event, so they receive the button
        /// as sender; they are skipped while the button is null.
        /// </summary>
        public event EventHandler DeleteClicked
        {
            add { if (buttonDelete != null) buttonDelete.Click += value; }
            remove { if (buttonDelete != null) buttonDelete.Click -= value; }
        }

        public event EventHandler ResetCalibrationClicked
        {
            add { if (buttonResetCalibration != null) buttonResetCalibration.Click += value; }
            remove { if (buttonResetCalibration != null) buttonResetCalibration.Click -= value; }
        }

        public CalibrationImageCtrl()
        {
            InitializeComponent();

            buttonDelete.Image = Properties.Resources._16x16_delete;
            buttonResetCalibration.Image = Properties.Resources._16x16_reset_calibration;

            // MultiExtended lets the user select several images with Shift and Ctrl.
            imageListControl.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        }

        public void SelectAll()
        {
            // The inherited ignoreEvents flag is raised while all images are selected, and the
            // finally block lowers it again even if SelectAll throws.
            ignoreEvents = true;
            try
            {
                imageListControl.SelectAll();
            }
            finally
            {
                ignoreEvents = false;
            }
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
            var resources = new ComponentResourceManager(typeof(CalibrationImageCtrl));
            this.buttonDelete = new SimpleButton();
            this.buttonResetCalibration = new SimpleButton();
            ((ISupportInitialize)(this.groupCalImage)).BeginInit();
            this.groupCalImage.SuspendLayout();
            ((ISupportInitialize)(this.imageListControl)).BeginInit();
            this.SuspendLayout();
            // 
            // groupCalImage
            // 
            resources.ApplyResources(this.groupCalImage, "groupCalImage");
            // 
            // imageListControl
            // 
            resources.ApplyResources(this.imageListControl, "imageListControl");
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            // 
            // buttonResetCalibration
            // 
            resources.ApplyResources(this.buttonResetCalibration, "buttonResetCalibration");
            this.buttonResetCalibration.Name = "buttonResetCalibration";
            // 
            // CalibrationImageCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonResetCalibration);
            this.Controls.Add(this.buttonDelete);
            this.LookAndFeel.SkinName = "Money Twins";
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "CalibrationImageCtrl";
            this.Controls.SetChildIndex(this.buttonDelete, 0);
            this.Controls.SetChildIndex(this.groupCalImage, 0);
            this.Controls.SetChildIndex(this.buttonResetCalibration, 0);
            ((ISupportInitialize)(this.groupCalImage)).EndInit();
            this.groupCalImage.ResumeLayout(false);
            ((ISupportInitialize)(this.imageListControl)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
