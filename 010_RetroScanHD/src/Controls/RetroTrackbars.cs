using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RetroScanHD.Controls
{
    #region Trackbar styles
    #region Thin Track Bar
    public class ThinTrackBar : RetroTrackBar
    {
        private System.ComponentModel.IContainer components;
        #region Construction
        /// <summary>
        /// Releases the unmanaged resources used by the Control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public ThinTrackBar()
        {
            InitializeComponent();
        }
        #endregion

        #region Event handlers
        protected override void OnPaint(PaintEventArgs e)
        {
            bool invisible = AllowVisible != null && !AllowVisible();

            PaintEventArgs ex = GetPaintEventArgs(e);

            ex.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            using(SolidBrush solidBrush = new SolidBrush(TrackBackground))
            using (Pen trackBorderPen = new Pen(solidBrush))
            {
                ex.Graphics.FillRectangle(Brushes.Black, ex.ClipRectangle);

                if (!invisible)
                {
                    trackBorderPen.Alignment = PenAlignment.Inset;

                    int lineWidth = ClientRectangle.Width - ClientRectangle.Height;
                    Rectangle trackBounds = new Rectangle(ClientRectangle.X + ((ClientRectangle.Width - lineWidth) / 2), ClientRectangle.Y + ((ClientRectangle.Height - 1) / 2), lineWidth, 1);

                    DrawRoundedRectangle(ex.Graphics, trackBounds, 1, trackBorderPen);

                    int handleLeft = CalculateHandleLeft();

                    DrawGlowingCircle(ex.Graphics, ClientRectangle.X + handleLeft,
                        ClientRectangle.Y, ClientRectangle.Height - 1, ClientRectangle.Height - 1);
                }
             }
        }
        #endregion
        #endregion
    }
    #endregion
    #region BlueWhite Track Bar
    public class BlueWhiteTrackBar : RetroTrackBar
    {
        private System.ComponentModel.IContainer components;

        public BlueWhiteTrackBar()
        {
            InitializeComponent();
        }

        #region Event handlers
        protected override void OnPaint(PaintEventArgs e)
        {
            PaintEventArgs ex = GetPaintEventArgs(e);
            ex.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            using(SolidBrush solidBrush = new SolidBrush(TrackBackground))
            using (Pen trackBorderPen = new Pen(solidBrush))
            {
                ex.Graphics.FillRectangle(Brushes.Black, ex.ClipRectangle);

                trackBorderPen.Alignment = PenAlignment.Inset;

                int trackHeight = (ClientRectangle.Height * 3) / 4;
                int lineWidth = ClientRectangle.Width - ClientRectangle.Height;
                Rectangle trackBounds = new Rectangle(ClientRectangle.X + ((ClientRectangle.Width - lineWidth) / 2), ClientRectangle.Y + ((ClientRectangle.Height - trackHeight) / 2), lineWidth, trackHeight);

                DrawRoundedRectangle(ex.Graphics, trackBounds, 6, trackBorderPen);

                int handleLeft = CalculateHandleLeft();

                DrawGlowingCircle(ex.Graphics, ClientRectangle.X + handleLeft,
                    ClientRectangle.Y, ClientRectangle.Height - 1, ClientRectangle.Height - 1);
            }
        }
        #endregion
        #region Component Designer generated code
        #region Construction

        /// <summary>
        /// Releases the unmanaged resources used by the Control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
        #endregion
    }
    #endregion
    #endregion
}
