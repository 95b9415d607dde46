using System;
using RetroScanHD.Helpers;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RetroScanHD.Controls
{
    public class BitmapRadioButton : RadioButton
    {
        #region Private fields
        private System.ComponentModel.IContainer components;
        private Image _selectedImage;
        private Image _deselectedImage;
        #endregion
        /// <summary>
        /// Releases the unmanaged resources used by the Control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        public Func<bool> AllowCheck { get; set; }

        /// <summary>
        /// Image displayed when selected
        /// </summary>
        [Description("Image displayed when selected")]
        [Category("Appearance")]
        public Image SelectedImage { get => _selectedImage; set => _selectedImage = value; }

        /// <summary>
        /// Image displayed when deselected
        /// </summary>
        [Description("Image displayed when deselected")]
        [Category("Appearance")]
        public Image DeselectedImage { get => _deselectedImage; set => _deselectedImage = value; }

        protected override bool ShowFocusCues => false;
        #region Construction
        public BitmapRadioButton()
        {
            InitializeComponent();

            AllowCheck = null;

            Appearance = Appearance.Button;

            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.CheckedBackColor = Color.Black;
            FlatAppearance.MouseDownBackColor = Color.Black;
            FlatAppearance.MouseOverBackColor = Color.Black;
        }
        #endregion
        #region Event handlers
        protected override void OnPaint(PaintEventArgs pevent)
        {
            Image = Checked ? _selectedImage : _deselectedImage;
            Text = Image == null ? Checked ? Properties.Resources.BitmapCheckBox_OnPaint_Checked : Properties.Resources.BitmapCheckBox_OnPaint_Unchecked : string.Empty;

            base.OnPaint(pevent);
        }

        protected override void OnClick(EventArgs e)
        {
            if (AllowCheck != null && !AllowCheck()) return;

            base.OnClick(e);
        }
        #endregion
    }
}
