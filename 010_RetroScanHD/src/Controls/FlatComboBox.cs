/*
 * An owner-drawn combo box that paints each list item itself. The selected row is filled with
 * HighlightColor and other rows with the box's BackColor, and the item text is drawn in the box's
 * ForeColor. The constructor switches the base control to fixed-height owner drawing and hooks the
 * DrawItem handler that does this painting.
 */
#region Includes

using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
#endregion

namespace RetroScanHD.Controls
{
    public class FlatComboBox : ComboBox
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
        /// Hides the base DrawMode. Setting it only stores a value and leaves the base control in
        /// OwnerDrawFixed, so the custom painting stays on.
        /// </summary>
        public new DrawMode DrawMode { get; set; }

        [Category("Appearance")]
        [Description("Color to highlight selected items")]  
        public Color HighlightColor { get; set; }
        #endregion Instance Properties

        #region Constructor

        public FlatComboBox()
        {
            InitializeComponent();
            base.DrawMode = DrawMode.OwnerDrawFixed;
            HighlightColor = Color.Gray;
            this.DrawItem += new DrawItemEventHandler(AdvancedComboBox_DrawItem);
        }

        #endregion Constructor

        #region Instance Events

        private void AdvancedComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when there is no item to draw, for example when nothing is selected, so
            // nothing is painted.
            if (e.Index < 0 || !(sender is ComboBox))
            {
                return;
            }

            var box = sender as ComboBox;
            using (var highlight = new SolidBrush(HighlightColor))
            {
                using (var forecolor = new SolidBrush(box.BackColor))
                {
                    using (var backcolor = new SolidBrush(box.ForeColor))
                    {
                        e.Graphics.FillRectangle(((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? highlight : forecolor, e.Bounds);
                        e.Graphics.DrawString(box.Items[e.Index].ToString(), e.Font, backcolor, new Point(e.Bounds.X, e.Bounds.Y));
                    }
                }
            }

            // Drawn last so the focus rectangle lies on top of the filled row and its text.
            e.DrawFocusRectangle();
        }
        #endregion
    }
}
