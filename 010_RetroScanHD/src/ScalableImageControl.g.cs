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
            grid.Children.Add(this.calibrate = new Line { Opacity = 0 });
            grid.Children.Add(this.calibrate9 = new Line { Opacity = 0 });
            grid.Children.Add(this.TriggerCalibrateS8 = new Rectangle { Opacity = 0 });
            grid.Children.Add(this.TriggerCalibrateR8 = new Rectangle { Opacity = 0 });
            grid.Children.Add(this.TriggerCalibrate16 = new Rectangle { Opacity = 0 });
            grid.Children.Add(this.TriggerCalibrate09 = new Rectangle { Opacity = 0 });
            this.Content = grid;
        }
    }
}
