namespace UpdatorGUI3
{
    partial class UpdatorWindow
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
            this.firmwareLabel = new System.Windows.Forms.Label();
            this.firmwareTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.ladybugCheckBox = new System.Windows.Forms.CheckBox();
            this.updateButton = new System.Windows.Forms.Button();
            this.actionLabel = new System.Windows.Forms.Label();
            this.currentProgressBar = new System.Windows.Forms.ProgressBar();
            this.globalLabel = new System.Windows.Forms.Label();
            this.globalProgressBar = new System.Windows.Forms.ProgressBar();
            this.messageListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // firmwareLabel
            // 
            this.firmwareLabel.AutoSize = true;
            this.firmwareLabel.Location = new System.Drawing.Point(12, 15);
            this.firmwareLabel.Name = "firmwareLabel";
            this.firmwareLabel.Text = "Firmware file:";
            // 
            // firmwareTextBox
            // 
            this.firmwareTextBox.Location = new System.Drawing.Point(100, 12);
            this.firmwareTextBox.Name = "firmwareTextBox";
            this.firmwareTextBox.Size = new System.Drawing.Size(300, 20);
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(406, 10);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // ladybugCheckBox
            // 
            this.ladybugCheckBox.AutoSize = true;
            this.ladybugCheckBox.Location = new System.Drawing.Point(100, 40);
            this.ladybugCheckBox.Name = "ladybugCheckBox";
            this.ladybugCheckBox.Text = "Ladybug head";
            // 
            // updateButton
            // 
            this.updateButton.Location = new System.Drawing.Point(406, 38);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new System.Drawing.Size(75, 23);
            this.updateButton.Text = "Update";
            this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
            // 
            // actionLabel
            // 
            this.actionLabel.AutoSize = true;
            this.actionLabel.Location = new System.Drawing.Point(12, 72);
            this.actionLabel.Name = "actionLabel";
            this.actionLabel.Text = "Ready";
            // 
            // currentProgressBar
            // 
            this.currentProgressBar.Location = new System.Drawing.Point(12, 90);
            this.currentProgressBar.Name = "currentProgressBar";
            this.currentProgressBar.Size = new System.Drawing.Size(469, 20);
            // 
            // globalLabel
            // 
            this.globalLabel.AutoSize = true;
            this.globalLabel.Location = new System.Drawing.Point(12, 118);
            this.globalLabel.Name = "globalLabel";
            this.globalLabel.Text = "Total";
            // 
            // globalProgressBar
            // 
            this.globalProgressBar.Location = new System.Drawing.Point(12, 136);
            this.globalProgressBar.Name = "globalProgressBar";
            this.globalProgressBar.Size = new System.Drawing.Size(469, 20);
            // 
            // messageListBox
            // 
            this.messageListBox.Location = new System.Drawing.Point(12, 166);
            this.messageListBox.Name = "messageListBox";
            this.messageListBox.Size = new System.Drawing.Size(469, 134);
            // 
            // UpdatorWindow
            // 
            this.ClientSize = new System.Drawing.Size(493, 312);
            this.Controls.Add(this.firmwareLabel);
            this.Controls.Add(this.firmwareTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.ladybugCheckBox);
            this.Controls.Add(this.updateButton);
            this.Controls.Add(this.actionLabel);
            this.Controls.Add(this.currentProgressBar);
            this.Controls.Add(this.globalLabel);
            this.Controls.Add(this.globalProgressBar);
            this.Controls.Add(this.messageListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "UpdatorWindow";
            this.Text = "UpdatorGUI3";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdatorWindow_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UpdatorWindow_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label firmwareLabel;
        private System.Windows.Forms.TextBox firmwareTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.CheckBox ladybugCheckBox;
        private System.Windows.Forms.Button updateButton;
        private System.Windows.Forms.Label actionLabel;
        private System.Windows.Forms.ProgressBar currentProgressBar;
        private System.Windows.Forms.Label globalLabel;
        private System.Windows.Forms.ProgressBar globalProgressBar;
        private System.Windows.Forms.ListBox messageListBox;
    }
}
