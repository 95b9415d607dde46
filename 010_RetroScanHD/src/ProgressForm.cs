using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using RetroScanHD.Controls;
using RetroScanHD.Properties;

namespace RetroScanHD
{
    /// <summary>Shows the progress of an export; its button stops the export, or closes the form when it is done.</summary>
    public class ProgressForm : FlatForm
    {
        private Label lblExporting;
        private Label lblCurrentFile;
        private ProgressBar progressBar;
        private Button btnCancel;

        /// <summary>Initializes a new instance of the <see cref="ProgressForm"/> class.</summary>
        public ProgressForm()
        {
            InitializeComponent();
        }

        /// <summary>Sets what is exported (for example "720p movie").</summary>
        public string ExportDescription
        {
            set
            {
                lblExporting.Text = string.Format(CultureInfo.CurrentCulture, Resources.ProgressForm_ExportingLabel, value);
            }
        }

        /// <summary>Gets or sets the number of frames exported so far.</summary>
        public int ProgressValue
        {
            get { return progressBar.Value; }
            set { progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value)); }
        }

        /// <summary>Gets or sets the film being exported.</summary>
        public string CurrentFile
        {
            get { return lblCurrentFile.Text; }
            set { lblCurrentFile.Text = value; }
        }

        /// <summary>Gets or sets the colour of the button's text.</summary>
        public Color ButtonColor
        {
            get { return btnCancel.ForeColor; }
            set { btnCancel.ForeColor = value; }
        }

        /// <summary>Gets or sets the button's text.</summary>
        public string ButtonText
        {
            get { return btnCancel.Text; }
            set { btnCancel.Text = value; }
        }

        /// <summary>Sets the number of frames the export will have written when it is done.</summary>
        public void SetMax(int max)
        {
            progressBar.Maximum = Math.Max(max, progressBar.Minimum);
        }

        private void InitializeComponent()
        {
            this.lblExporting = new Label
            {
                BackColor = Color.Transparent,
                ForeColor = Color.White,
                Location = new Point(20, 20),
                Size = new Size(560, 50),
                TextAlign = ContentAlignment.MiddleCenter,
            };
            this.lblCurrentFile = new Label
            {
                BackColor = Color.Transparent,
                ForeColor = Color.White,
                Location = new Point(20, 75),
                Size = new Size(560, 50),
                TextAlign = ContentAlignment.MiddleCenter,
            };
            this.progressBar = new ProgressBar
            {
                Location = new Point(20, 135),
                Size = new Size(560, 30),
                Minimum = 0,
            };
            this.btnCancel = YesNoForm.MakeButton("Cancel", DialogResult.Cancel, new Point(220, 180), 160);
            this.btnCancel.ForeColor = Color.FromArgb(88, 76, 220);
            this.SuspendLayout();
            this.ClientSize = new Size(600, 250);
            this.Controls.Add(this.lblExporting);
            this.Controls.Add(this.lblCurrentFile);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnCancel);
            this.CancelButton = this.btnCancel;
            this.Name = "ProgressForm";
            this.ResumeLayout(false);
        }
    }
}
