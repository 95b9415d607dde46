// Stand-in for the WPF element tree (System.Windows, .Controls, .Shapes), which Mono lacks:
// only the members ScalableImageControl uses. Elements keep their state; the ElementHost stand-in draws them.
namespace System.Windows
{
    using System.Collections.ObjectModel;

    public struct Int32Rect
    {
        public Int32Rect(int x, int y, int width, int height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class UIElement
    {
        private double opacity = 1;

        internal UIElement VisualParent { get; set; }

        public double Opacity
        {
            get { return this.opacity; }
            set { this.opacity = value; this.InvalidateVisual(); }
        }

        /// <summary>Raised on the root element when anything below it changed.</summary>
        public event EventHandler LayoutUpdated;

        /// <summary>
        /// Unlike WPF, which only queues a new layout and render pass, this walks up VisualParent
        /// to the root and raises LayoutUpdated there at once, on the calling thread.
        /// </summary>
        public void InvalidateVisual()
        {
            if (this.VisualParent != null)
                this.VisualParent.InvalidateVisual();
            else
                this.LayoutUpdated?.Invoke(this, EventArgs.Empty);
        }
    }

    public class FrameworkElement : UIElement
    {
        public double Width { get; set; } = double.NaN;

        public double Height { get; set; } = double.NaN;
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement owner;

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            item.VisualParent = this.owner;
            base.InsertItem(index, item);
        }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Media;

    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return this.content; }
            set
            {
                this.content = value;
                if (value is UIElement element)
                    element.VisualParent = this;
                this.InvalidateVisual();
            }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Label : ContentControl
    {
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            this.Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }
    }

    public class Grid : Panel
    {
    }

    public class Image : FrameworkElement
    {
        private ImageSource source;

        public ImageSource Source
        {
            get { return this.source; }
            set
            {
                if (this.source != null)
                    this.source.Changed -= this.SourceChanged;
                this.source = value;
                if (value != null)
                    value.Changed += this.SourceChanged;
                this.InvalidateVisual();
            }
        }

        private void SourceChanged(object sender, EventArgs e)
        {
            this.InvalidateVisual();
        }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        /// <summary>
        /// Setting Stroke, StrokeThickness or a Line's coordinates raises no redraw here, unlike
        /// WPF; only Opacity, Content and Image.Source changes reach the host.
        /// </summary>
        public System.Windows.Media.Brush Stroke { get; set; }

        public double StrokeThickness { get; set; } = 1;
    }

    public class Line : Shape
    {
        public double X1 { get; set; }

        public double Y1 { get; set; }

        public double X2 { get; set; }

        public double Y2 { get; set; }
    }

    public class Rectangle : Shape
    {
    }
}

namespace System.Windows.Media
{
    public abstract class Brush
    {
        // The colour the ElementHost stand-in draws with.
        public System.Drawing.Color DrawingColor { get; internal set; }
    }

    public sealed class SolidColorBrush : Brush
    {
    }

    public static class Brushes
    {
        public static SolidColorBrush Red { get; } = new SolidColorBrush { DrawingColor = System.Drawing.Color.Red };
    }
}
