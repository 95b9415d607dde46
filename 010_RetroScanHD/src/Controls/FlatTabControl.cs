using System;
using System.Drawing;
using System.Windows.Forms;

namespace RetroScanHD.Controls
{
    public class FlatTabControl : System.Windows.Forms.TabControl
    {
        #region Disposal

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion Component Designer generated code

        #endregion Disposal

        protected override bool ShowFocusCues
        {
            get
            {
                return false; // Remove 1px dotted line on tab control.
            }
        }

        #region FlatTabControl Constructor

        public FlatTabControl()
        {
            InitializeComponent();

            // Activate double buffering
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            // Enable resize redraw
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Enable support for transparency
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // Make sure the tabs are invisible, but still function to hold tab pages
            ItemSize = new Size(1, 1);
            BackColor = Color.Transparent;
        }

        #endregion FlatTabControl Constructor

        private static PaintEventArgs GetPaintEventArgs(PaintEventArgs pe)
        {
            if (pe == null)
            {
                throw new ArgumentNullException("pe");
            }

            return pe;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var pe = GetPaintEventArgs(e);

            pe.Graphics.FillRectangle(Brushes.Black, pe.ClipRectangle);

            base.OnPaint(pe);
        }
    }
}
