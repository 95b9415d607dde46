using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RetroScanHD.Controls
{
    public class BitmapCheckBox : CheckBox
    {
        #region Private fields
        private Image _checkedImage;
        private Image _uncheckedImage;
        private IContainer components;
        #endregion

        public Func<bool> AllowCheck { get; set; }
        /// <summary>
        /// Image displayed when checked
        /// </summary>
        [Category("Appearance")]
        [Description("Image displayed when checked")]
        public Image CheckedImage { get => _checkedImage; set => _checkedImage = value; }

        /// <summary>
        /// Image displayed when unchecked
        /// </summary>
        [Category("Appearance")]
        [Description("Image displayed when unchecked")]
        public Image UncheckedImage { get => _uncheckedImage; set => _uncheckedImage = value; }

        /// <summary>
        /// No focus rectangles
        /// </summary>
        protected override bool ShowFocusCues => false;

        #region Construction
        public BitmapCheckBox()
        {
            InitializeComponent();

            AllowCheck = null;

            Appearance = Appearance.Button;

            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.CheckedBackColor = Color.Black;
            FlatAppearance.MouseDownBackColor = Color.Black;
            FlatAppearance.MouseOverBackColor = Color.Black;

            CheckedImage = UncheckedImage = null;
        }
        protected override void OnPaint(PaintEventArgs pevent)
        {
            ForeColor = Common.GlobalValues.RetroScanDarkBlue;
            Image = Checked ? _checkedImage : _uncheckedImage;
            if (Image == null)
                ForeColor = Image == null && Checked ? Color.White : Common.GlobalValues.RetroScanDarkBlue;

            base.OnPaint(pevent);
        }
        #endregion
        #region Event handlers
        protected override void OnClick(EventArgs e)
        {
          if (AllowCheck != null && !AllowCheck()) return;

          base.OnClick(e);
        }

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

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
