using System;
using System.Drawing;
using System.Windows.Forms;
using RetroScanHD.Controls;
using RetroScanHD.Properties;

namespace RetroScanHD
{
    /// <summary>
    /// The registration check. No registration is stored with this build and no registration file
    /// is accepted: the program goes on unregistered (no owner's name, no trigger mode).
    /// </summary>
    public class RegisterForm : FlatForm
    {
        private Label lblMessage;
        private Button btnBrowse;
        private Button btnContinue;

        /// <summary>Initializes a new instance of the <see cref="RegisterForm"/> class.</summary>
        public RegisterForm()
        {
            InitializeComponent();
        }

        /// <summary>Gets the registered owner's name; empty while unregistered.</summary>
        public string RegisteredTo { get; private set; } = string.Empty;

        /// <summary>Gets a value indicating whether the registration allows trigger mode.</summary>
        public bool TriggerMode { get; private set; }

        /// <summary>Finds the stored registration: there is none, so the owner is unnamed.</summary>
        /// <returns>The registration found.</returns>
        public static Egyptian UpToSnuff()
        {
            return new Egyptian { Name = string.Empty, TriggerMode = false };
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = Resources.RegisterForm_btnBrowse_Click_RetroScan_registration_file____bin____bin;
                if (DialogResult.OK != dialog.ShowDialog(this))
                {
                    return;
                }
            }

            // No registration file is valid for this build.
            ShowMessage(Resources.RegisterForm_btnBrowse_Click_Invalid_registration_file, this);
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label
            {
                BackColor = Color.Transparent,
                ForeColor = Color.White,
                Location = new Point(20, 20),
                Size = new Size(560, 120),
                Text = "This copy of RetroScan is not registered.",
                TextAlign = ContentAlignment.MiddleCenter,
            };
            this.btnBrowse = YesNoForm.MakeButton("Browse...", DialogResult.None, new Point(110, 160), 180);
            this.btnBrowse.Click += this.btnBrowse_Click;
            this.btnContinue = YesNoForm.MakeButton("Continue", DialogResult.Cancel, new Point(310, 160), 180);

            this.SuspendLayout();
            this.ClientSize = new Size(600, 230);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnContinue);
            this.CancelButton = this.btnContinue;
            this.Name = "RegisterForm";
            this.ResumeLayout(false);
        }
    }
}
