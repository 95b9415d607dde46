/*
 * A borderless splash form that shows a caller-supplied name and version as white labels over a
 * background image from the project resources, while a third label's text comes only from the
 * resource file. The constructor builds the controls first, then fills the two labels and stores
 * the trigger flag. The Load handler reads that flag when the form is first shown and swaps in the
 * larger alternate background. Dispose releases the components container, when one is set, before
 * the base form.
 */
using System;
using System.Windows.Forms;

namespace RetroScanHD
{
    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A splash screen form. </summary>
    ///-------------------------------------------------------------------------------------------------

    public class SplashScreen : Form
    {
        #region [ Fields ]

        /// <summary>
        /// Only disposed when not null, so Dispose works whether or not a container was ever
        /// assigned.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its text is applied from the resources in InitializeComponent; the constructor never
        /// writes to it.
        /// </summary>
        private System.Windows.Forms.Label lblReleaseDate;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label lblVersion;

        #endregion

        #region [ Constructor ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Initializes a new instance of the SplashScreen class. </summary>
        ///
        /// <param name="name">             The name. </param>
        /// <param name="version">          The version. </param>
        /// <param name="triggerMode">      true to trigger mode. </param>
        ///-------------------------------------------------------------------------------------------------

        public SplashScreen(string name, string version, bool triggerMode)
        {
            // Must run before the label assignments below, because it creates the labels; without
            // it they are null and the assignments throw a NullReferenceException.
            InitializeComponent();

            labelName.Text = name;
            lblVersion.Text = version;

            // The flag is kept rather than acted on here, so the background swap happens in the
            // Load handler, after InitializeComponent has set the default image.
            TriggerMode = triggerMode;
        }

        #endregion

        #region [ Overrides ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Clean up any resources being used. </summary>
        ///
        /// <param name="disposing">    true if resources should be disposed, false if not. </param>
        ///-------------------------------------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            // A disposing value of false skips the managed container and only calls the base.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region [ Methods ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Initializes the component. </summary>
        ///-------------------------------------------------------------------------------------------------

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(SplashScreen));
            this.lblReleaseDate = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblReleaseDate
            // 
            resources.ApplyResources(this.lblReleaseDate, "lblReleaseDate");
            this.lblReleaseDate.BackColor = System.Drawing.Color.Transparent;
            this.lblReleaseDate.ForeColor = System.Drawing.Color.White;
            this.lblReleaseDate.Name = "lblReleaseDate";
            // 
            // labelName
            // 
            this.labelName.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.ForeColor = System.Drawing.Color.White;
            this.labelName.Name = "labelName";
            // 
            // lblVersion
            // 
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblVersion.ForeColor = System.Drawing.Color.White;
            this.lblVersion.Name = "lblVersion";
            // 
            // SplashScreen
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::RetroScanHD.Properties.Resources.retroscan_hd_splash;
            this.ControlBox = false;
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.lblReleaseDate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashScreen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SplashScreen_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region [ Events ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Event handler. Called by SplashScreen for load events. </summary>
        ///
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        ///-------------------------------------------------------------------------------------------------

        private void SplashScreen_Load(object sender, EventArgs e)
        {
            // When the flag is false, the image set in InitializeComponent stays in place.
            if (TriggerMode)
                BackgroundImage = global::RetroScanHD.Properties.Resources.retroscan_pro_splash_big;
        }

        #endregion

        #region [ Properties ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Gets or sets a value indicating whether the trigger mode. </summary>
        ///
        /// <value> true if trigger mode, false if not. </value>
        ///-------------------------------------------------------------------------------------------------

        private bool TriggerMode { get; set; }

        #endregion
    }
}
