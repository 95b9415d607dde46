/*
 * Shows a borderless black dialog holding one white text label and one OK button, with layout and
 * text loaded from the form's resources. Callers set Message before showing it; because the
 * button's DialogResult is OK, clicking it ends a modal ShowDialog call with that result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RetroScanHD.Controls;

namespace RetroScanHD
{
    public class MessageForm : FlatForm
    {
        #region Fields

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblMessage;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion Fields

        /// <summary>
        /// Gets or sets the message content.
        /// </summary>
        /// <value>The message text.</value>
        public String Message
        {
            // Passes straight through to the label; no separate copy of the text is kept, so
            // reading Message returns whatever the label currently shows.
            set { lblMessage.Text = value; }
            get { return lblMessage.Text; }
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageForm"/> class.
        /// </summary>
        public MessageForm()
        {
            // Creates the label and button and applies their resource settings; the Message
            // property depends on lblMessage, which only comes into existence here.
            InitializeComponent();
        }

        #endregion Constructor

        #region Disposal

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Disposal

        #region Windows Forms Generated Code

        #region InitializeComponent
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageForm));
            this.btnOK = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatAppearance.BorderSize = 0;
            this.btnOK.FlatAppearance.MouseDownBackColor = Color.FromArgb(88, 76, 220);
            this.btnOK.FlatAppearance.MouseOverBackColor = Color.Black;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // lblMessage
            // 
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            // 
            // MessageForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ControlBox = false;
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnOK);
            this.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

        #endregion Windows Forms Generated Code
    }
}
