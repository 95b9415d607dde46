/*
 * A check box whose caption is painted white when checked and in RetroScanDarkBlue when unchecked,
 * which never shows focus cues and whose clicks can be vetoed by a predicate supplied by the
 * caller.
 */
#region Includes

using System;
using System.Windows.Forms;
using System.Drawing;
using Common;
#endregion

namespace RetroScanHD.Controls
{
    public class BlueWhiteCheckBox : CheckBox
    {
        #region Instance Variables

        private System.ComponentModel.IContainer components;

        #endregion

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

        #region Instance Properties

        /// <summary>
        /// Checked on every click. A null value lets every click through, and a false result drops
        /// the click before the base class can toggle Checked.
        /// </summary>
        public Func<bool> AllowCheck { get; set; }

        protected override bool ShowFocusCues { get { return false; } }

        #endregion Instance Properties

        #region Constructor

        public BlueWhiteCheckBox()
        {
            InitializeComponent();
        }

        #endregion Constructor

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // Set just before the base paint, so the caption colour follows the Checked state at
            // the moment of painting.
            ForeColor = Checked ? Color.White : GlobalValues.RetroScanDarkBlue;
            
            
            base.OnPaint(pevent);
        }

        protected override void OnClick(EventArgs e)
        {
            if (AllowCheck != null && !AllowCheck.Invoke())
            {
                return;
            }
            base.OnClick(e);
        }
    }
}
