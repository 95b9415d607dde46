// Stand-in for WPF's ElementHost (WindowsFormsIntegration), which Mono lacks: a Windows Forms control that
// draws its WPF child's image (scaled to fit), its visible lines and rectangles and the text of its visible labels, and repaints when the child changes.
namespace System.Windows.Forms.Integration
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    public class ElementHost : System.Windows.Forms.Control
    {
        private UIElement child;

        public ElementHost()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            this.BackColor = Color.Black;
        }

        public UIElement Child
        {
            get { return this.child; }
            set
            {
                if (this.child != null)
                    this.child.LayoutUpdated -= this.ChildChanged;
                this.child = value;
                if (value != null)
                    value.LayoutUpdated += this.ChildChanged;
                this.Invalidate();
            }
        }

        private void ChildChanged(object sender, EventArgs e)
        {
            if (this.IsHandleCreated && this.InvokeRequired)
                this.BeginInvoke(new MethodInvoker(this.Invalidate));
            else
                this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            float labelY = 4;
            this.Draw(e.Graphics, this.child, ref labelY);
        }

        /// <summary>
        /// Unlike WPF's ElementHost, which renders the whole tree, this draws only panels, labels
        /// as yellow text stacked down the left edge, stroked shapes, content and WriteableBitmap
        /// images; Opacity only hides at zero or below.
        /// </summary>
        private void Draw(Graphics g, UIElement element, ref float labelY)
        {
            if (element == null || element.Opacity <= 0)
                return;

            if (element is Panel panel)
            {
                foreach (UIElement item in panel.Children)
                    this.Draw(g, item, ref labelY);
            }
            else if (element is Label label)
            {
                if (label.Content != null)
                {
                    g.DrawString(label.Content.ToString(), this.Font, Brushes.Yellow, 4, labelY);
                    labelY += this.Font.Height;
                }
            }
            else if (element is System.Windows.Shapes.Shape shape && shape.Stroke != null)
            {
                // A shape sits in the host's own coordinates; a sized one is centred, as in a Grid cell.
                using (var pen = new Pen(shape.Stroke.DrawingColor, (float)shape.StrokeThickness))
                {
                    if (shape is System.Windows.Shapes.Line line)
                        g.DrawLine(pen, (float)line.X1, (float)line.Y1, (float)line.X2, (float)line.Y2);
                    else
                        g.DrawRectangle(pen, (float)(this.ClientSize.Width - shape.Width) / 2, (float)(this.ClientSize.Height - shape.Height) / 2, (float)shape.Width, (float)shape.Height);
                }
            }
            else if (element is ContentControl control)
            {
                this.Draw(g, control.Content as UIElement, ref labelY);
            }
            else if (element is System.Windows.Controls.Image image && image.Source is WriteableBitmap bitmap)
            {
                using (var frame = new Bitmap(bitmap.PixelWidth, bitmap.PixelHeight, bitmap.BackBufferStride, PixelFormat.Format32bppRgb, bitmap.BackBuffer))
                {
                    float scale = Math.Min((float)this.ClientSize.Width / frame.Width, (float)this.ClientSize.Height / frame.Height);
                    float w = frame.Width * scale, h = frame.Height * scale;
                    g.DrawImage(frame, (this.ClientSize.Width - w) / 2, (this.ClientSize.Height - h) / 2, w, h);
                }
            }
        }
    }
}
