using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RetroScanHD.Controls
{
    /// <summary>Custom style button to specific color scheme.</summary>
    public class BitmapButton : Button
    {
        /// <summary>Overridden.</summary>
        /// <param name="pevent"></param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            var paintEvent = GetPaintEventArgs(pevent);
            if (AllowVisible != null && !AllowVisible())
            {
                using (var brush = new SolidBrush(Color.Black))
                {
                    paintEvent.Graphics.FillRectangle(brush, ClientRectangle);
                }
                return;
            }

            Text = Image == null ? Name : string.Empty;
            Image image = Pressed && _pressedImage != null ? _pressedImage : Image;
            if (image == null)
            {
                base.OnPaint(paintEvent);
            }
            else
            {
                using (var brush = new SolidBrush(Color.Black))
                {
                    paintEvent.Graphics.FillRectangle(brush, ClientRectangle);
                }
                paintEvent.Graphics.DrawImage(image, new Rectangle(ClientRectangle.X + 1,
                    ClientRectangle.Y + 1, ClientRectangle.Width - 2,
                    ClientRectangle.Height - 2));
            }

            // Custom Appearance
            if (!Pressed || _pressedImage != null)
            {
                return;
            }
            using (var pen = new Pen(Color.White))
            {
                pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                paintEvent.Graphics.DrawRectangle(pen, ClientRectangle.X,
                    ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            }
        }

        /// <summary>Overridden.</summary>
        /// <param name="mevent"></param>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            // AllowPress can be set to actions that specifically allow button to be pressed.
            if (AllowPress != 
                null && !AllowPress())
            {
                return; 
            }
            Pressed = true;

            // Redraw button to respond to "pressed" state.
            Invalidate();

            base.OnMouseDown(mevent);
        }

        /// <summary>Overridden.</summary>
        /// <param name="mevent"></param>
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            Pressed = false;

            // Redraw button to respond to "not pressed" state.
            Invalidate();
            base.OnMouseUp(mevent);
        }

        /// <summary>Gets and sets "pressed" state.</summary>
        private bool Pressed { get; set; }

        /// <summary>Gets and sets "press allowed" state.</summary>
        public Func<bool> AllowPress { get; set; }

        /// <summary>Gets and sets "visible" state.</summary>
        public Func<bool> AllowVisible { get; set; }

        /// <summary>Gets and sets "pressed" image.</summary>
        [Category("Appearance"), Description("Image displayed when pressed")]
        public Image ImagePressed
        {
            get { return _pressedImage; }
            set { _pressedImage = value; }
        }

        /// <summary>Overridden.</summary>
        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }

        #region Constructors

        /// <summary>Initializes a new BitmapButton instance.</summary>
        public BitmapButton()
        {
            InitializeComponent();
            AllowPress = null;
            AllowVisible = null;

            // Color and shape setting.
            FlatStyle = FlatStyle.Flat;
            BackColor = Color.Black;
            ForeColor = Color.White;
            FlatAppearance.BorderSize = 1;
            FlatAppearance.BorderColor = Color.Black;
            FlatAppearance.CheckedBackColor = Color.Black;
            FlatAppearance.MouseDownBackColor = Color.Black;
            FlatAppearance.MouseOverBackColor = Color.Black;
        }

        #endregion

        /// <summary>Gets paint event args for a paint invocation.</summary>
        /// <param name="pevent">Paint args.</param>
        /// <returns>Paint args.</returns>
        private static PaintEventArgs GetPaintEventArgs(PaintEventArgs pevent)
        {
            if (pevent == null)
            {
                throw new 
                    ArgumentNullException("pevent");
            }
            return pevent;
        }

        /// <summary>Overridden.</summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Private variable for pressed image.</summary>
        private Image _pressedImage;

        /// <summary>private variable for components.</summary>
        private System.ComponentModel.IContainer components;

        /// <summary>Initializes a new BitmapButton instance.</summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
