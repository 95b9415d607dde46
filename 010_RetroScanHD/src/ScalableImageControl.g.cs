namespace RetroScanHD
{
    using System.Windows.Controls;
    using System.Windows.Shapes;

    /// <summary>What the XAML compiler makes of ScalableImageControl.xaml: its named elements, in a Grid.</summary>
    public partial class ScalableImageControl
    {
        internal Image img;
        internal Label diagnostic;
        internal Label paused;
        internal Label sprocket;
        internal Label analysis;
        internal Label zoom;
        internal Label fps;
        internal Line calibrate;
        internal Line calibrate9;
        internal Rectangle TriggerCalibrateS8;
        internal Rectangle TriggerCalibrateR8;
        internal Rectangle TriggerCalibrate16;
        internal Rectangle TriggerCalibrate09;

        public void InitializeComponent()
        {
            var grid = new Grid();
            grid.Children.Add(this.img = new Image());
            grid.Children.Add(this.diagnostic = new Label { Content = "DIAGNOSTIC", Opacity = 0 });
            grid.Children.Add(this.paused = new Label { Content = "PAUSED", Opacity = 0 });
            grid.Children.Add(this.sprocket = new Label { Content = "SPROCKET", Opacity = 0 });
            grid.Children.Add(this.analysis = new Label { Content = "ANALYSIS", Opacity = 0 });
            grid.Children.Add(this.zoom = new Label { Content = "ZOOM", Opacity = 0 });
            grid.Children.Add(this.fps = new Label { Opacity = 0 });
            grid.Children.Add(this.calibrate = new Line { X1 = 0, Y1 = 270, X2 = 810, Y2 = 270, Stroke = System.Windows.Media.Brushes.Red, StrokeThickness = 2, Opacity = 0 });
            grid.Children.Add(this.calibrate9 = new Line { X1 = 405, Y1 = 0, X2 = 405, Y2 = 540, Stroke = System.Windows.Media.Brushes.Red, StrokeThickness = 2, Opacity = 0 });
            grid.Children.Add(this.TriggerCalibrateS8 = new Rectangle { Width = 691, Height = 480, Stroke = System.Windows.Media.Brushes.Red, StrokeThickness = 2, Opacity = 0 });
            grid.Children.Add(this.TriggerCalibrateR8 = new Rectangle { Width = 653, Height = 480, Stroke = System.Windows.Media.Brushes.Red, StrokeThickness = 2, Opacity = 0 });
            grid.Children.Add(this.TriggerCalibrate16 = new Rectangle { Width = 658, Height = 480, Stroke = System.Windows.Media.Brushes.Red, StrokeThickness = 2, Opacity = 0 });
            grid.Children.Add(this.TriggerCalibrate09 = new Rectangle { Width = 629, Height = 480, Stroke = System.Windows.Media.Brushes.Red, StrokeThickness = 2, Opacity = 0 });
            this.Content = grid;
        }
    }
}
