/*
 * A modal question box that shows a centred white message above a Yes and a No button. Each button
 * carries its DialogResult, so a click closes the form and becomes the ShowDialog result. Enter
 * presses Yes and Escape presses No. MakeButton is internal and static, so matching buttons can be
 * built outside this form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RetroScanHD.Controls;

namespace RetroScanHD
{
    /// <summary>A flat Yes/No question box (see FlatForm.ShowYesNo).</summary>
    public class YesNoForm : FlatForm
    {
        private Button btnYes;
        private Button btnNo;
        private Label lblMessage;

        /// <summary>Gets or sets the question shown.</summary>
        public String Message
        {
            // The text lives only in the label, which exists once the constructor has run
            // InitializeComponent.
            set { lblMessage.Text = value; }
            get { return lblMessage.Text; }
        }

        /// <summary>Initializes a new instance of the <see cref="YesNoForm"/> class.</summary>
        public YesNoForm()
        {
            InitializeComponent();
        }

        /// <summary>A flat button of the program's dialogs: white text, no border, blue when pressed.</summary>
        internal static Button MakeButton(string text, DialogResult result, Point location, int width = 120)
        {
            var button = new Button
            {
                Text = text,
                DialogResult = result,
                FlatStyle = FlatStyle.Flat,
                ForeColor = Color.White,
                Location = location,
                Size = new Size(width, 50),
            };
            button.FlatAppearance.BorderSize = 0;
            button.FlatAppearance.MouseDownBackColor = Color.FromArgb(88, 76, 220);
            button.FlatAppearance.MouseOverBackColor = Color.Black;
            return button;
        }

        /// <summary>
        /// Layout arithmetic: two 120-wide buttons at x 110 and 270 leave a 40-pixel gap and 110
        /// pixels on each side of the 500-wide client area.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMessage = new Label
            {
                BackColor = Color.Transparent,
                ForeColor = Color.White,
                Location = new Point(20, 20),
                Size = new Size(460, 150),
                TextAlign = ContentAlignment.MiddleCenter,
            };
            this.btnYes = MakeButton("Yes", DialogResult.Yes, new Point(110, 185));
            this.btnNo = MakeButton("No", DialogResult.No, new Point(270, 185));
            this.SuspendLayout();
            this.ClientSize = new Size(500, 250);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.btnNo);
            this.AcceptButton = this.btnYes;
            this.CancelButton = this.btnNo;
            this.Name = "YesNoForm";
            this.ResumeLayout(false);
        }
    }
}
