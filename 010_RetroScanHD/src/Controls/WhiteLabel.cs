/*
 * A label that paints its text in white, never shows focus cues, and can be kept from painting its
 * text by a predicate supplied by the caller.
 */
#region Includes

using System;
using System.Windows.Forms;
using System.Drawing;
#endregion

namespace RetroScanHD.Controls
{
    public class WhiteLabel : Label
    {
        #region Instance Variables

        private System.ComponentModel.IContainer components;

        #endregion

        #region Instance Properties

        public Func<bool> AllowVisible { get; set; }

        protected override bool ShowFocusCues { get { return false; } }
        #endregion

        #region Constructor

        public WhiteLabel()
        {
            InitializeComponent();
            AllowVisible = null;
        }

        #endregion Constructor       
        protected override void OnPaint(PaintEventArgs e)
        {
            // When the predicate returns false, only the text paint is skipped. The background is
            // still painted, Visible stays true and the label keeps its place in the layout.
            if (AllowVisible != null && !AllowVisible.Invoke())
            {
                return;
            }
            // Reset on every paint, so a ForeColor set elsewhere never shows.
            this.ForeColor = Color.White;

            base.OnPaint(e);
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion Dispose
    }
}
