namespace RetroScanHD
{
    partial class NewAlbumForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewAlbumForm));
            this.labelAlbumTitle = new RetroScanHD.Controls.WhiteLabel();
            this.tbxAlbumTitle = new System.Windows.Forms.TextBox();
            this.labelAlbumYear = new RetroScanHD.Controls.WhiteLabel();
            this.nudAlbumYear = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new RetroScanHD.Controls.LightBlueHighlightedButton();
            this.btnCancel = new RetroScanHD.Controls.LightBlueHighlightedButton();
            this.btnDeleteAlbum = new RetroScanHD.Controls.LightBlueHighlightedButton();
            ((System.ComponentModel.ISupportInitialize)(this.nudAlbumYear)).BeginInit();
            this.SuspendLayout();
            // 
            // labelAlbumTitle
            // 
            this.labelAlbumTitle.AllowVisible = null;
            resources.ApplyResources(this.labelAlbumTitle, "labelAlbumTitle");
            this.labelAlbumTitle.ForeColor = System.Drawing.Color.White;
            this.labelAlbumTitle.Name = "labelAlbumTitle";
            // 
            // tbxAlbumTitle
            // 
            this.tbxAlbumTitle.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.tbxAlbumTitle, "tbxAlbumTitle");
            this.tbxAlbumTitle.ForeColor = System.Drawing.Color.White;
            this.tbxAlbumTitle.Name = "tbxAlbumTitle";
            // 
            // labelAlbumYear
            // 
            this.labelAlbumYear.AllowVisible = null;
            resources.ApplyResources(this.labelAlbumYear, "labelAlbumYear");
            this.labelAlbumYear.ForeColor = System.Drawing.Color.White;
            this.labelAlbumYear.Name = "labelAlbumYear";
            // 
            // nudAlbumYear
            // 
            this.nudAlbumYear.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.nudAlbumYear, "nudAlbumYear");
            this.nudAlbumYear.ForeColor = System.Drawing.Color.White;
            this.nudAlbumYear.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            this.nudAlbumYear.Minimum = new decimal(new int[] {
            1878,
            0,
            0,
            0});
            this.nudAlbumYear.Name = "nudAlbumYear";
            this.nudAlbumYear.Value = new decimal(new int[] {
            1974,
            0,
            0,
            0});
            this.nudAlbumYear.Enter += new System.EventHandler(this.nudAlbumYear_Enter);
            // 
            // btnOK
            // 
            this.btnOK.AllowPress = null;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.FlatAppearance.BorderSize = 0;
            this.btnOK.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnOK.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(88, 76, 220);
            this.btnOK.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnOK.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.AllowPress = null;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(88, 76, 220);
            this.btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnCancel.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnDeleteAlbum
            // 
            this.btnDeleteAlbum.AllowPress = null;
            resources.ApplyResources(this.btnDeleteAlbum, "btnDeleteAlbum");
            this.btnDeleteAlbum.FlatAppearance.BorderSize = 0;
            this.btnDeleteAlbum.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnDeleteAlbum.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(88, 76, 220);
            this.btnDeleteAlbum.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnDeleteAlbum.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.btnDeleteAlbum.Name = "btnDeleteAlbum";
            this.btnDeleteAlbum.UseVisualStyleBackColor = true;
            this.btnDeleteAlbum.Click += new System.EventHandler(this.btnDeleteAlbum_Click);
            // 
            // NewAlbumForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.btnDeleteAlbum);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.nudAlbumYear);
            this.Controls.Add(this.labelAlbumYear);
            this.Controls.Add(this.tbxAlbumTitle);
            this.Controls.Add(this.labelAlbumTitle);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.Color.FromArgb(44, 38, 110);
            this.Name = "NewAlbumForm";
            ((System.ComponentModel.ISupportInitialize)(this.nudAlbumYear)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private RetroScanHD.Controls.WhiteLabel labelAlbumTitle;
        private System.Windows.Forms.TextBox tbxAlbumTitle;
        private RetroScanHD.Controls.WhiteLabel labelAlbumYear;
        private System.Windows.Forms.NumericUpDown nudAlbumYear;
        private RetroScanHD.Controls.LightBlueHighlightedButton btnOK;
        private RetroScanHD.Controls.LightBlueHighlightedButton btnCancel;
        private RetroScanHD.Controls.LightBlueHighlightedButton btnDeleteAlbum;
    }
}
