/*
 * A flat, borderless button that sizes itself to its content and lets a predicate supplied by the
 * caller veto presses. The same check guards the click path and the mouse-down path, so a vetoed
 * press neither raises Click nor reaches the base mouse-down handling.
 */
#region Includes

using System;
using System.Windows.Forms;
using Common;
#endregion

namespace RetroScanHD.Controls
{
    public class LightBlueHighlightedButton : Button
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

        /// <summary>
        /// Null by default, which allows every press. The predicate is evaluated again on each
        /// mouse-down and each click.
        /// </summary>
        public Func<bool> AllowPress { get; set; }

        protected override bool ShowFocusCues { get { return false; } }

        #region Constructor

        public LightBlueHighlightedButton()
        {
            InitializeComponent();
            AllowPress = null;
            
            // The FlatAppearance colours set below take effect only because FlatStyle is Flat.
            base.FlatStyle = FlatStyle.Flat;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.AutoSize = true;
            base.ForeColor = GlobalValues.RetroScanDarkBlue;
            base.FlatAppearance.BorderSize = 0;
            base.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            base.FlatAppearance.MouseDownBackColor = GlobalValues.RetroScanLightBlue;
            base.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
        }

        #endregion Constructor

        protected override void OnClick(EventArgs e)
        {
            if (AllowPress != null && !AllowPress.Invoke())
            {
                return;
            }

            base.OnClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (AllowPress != null && !AllowPress.Invoke())
            {
                return;
            }

            base.OnMouseDown(mevent);
        }
    }
}
