/*
 * Implements a horizontal slider whose integer Value is held between Minimum and Maximum, changed
 * by mouse drag, mouse wheel and keyboard, and reported through ValueChanged and OnScroll. Layout
 * assumes a handle that is a square as tall as the control, so the handle's left edge moves across
 * Width minus Height pixels. The Value setter clamps, raises ValueChanged only on a real change
 * and repaints, while OnMouseMove writes the backing field directly and raises the events itself.
 * The protected helpers compute the handle position and draw the handle and track, and derived
 * controls call them from their own OnPaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RetroScanHD.Controls
{

    public class RetroTrackBar : Control, ISupportInitialize
    {
        #region Private fields
        /// <summary>
        /// Counts KeyDown events since the last KeyUp. A single tap acts once, on KeyUp; a held key
        /// is ignored on its first KeyDown, acts on each later repeat and acts once more on
        /// release.
        /// </summary>
        private int _repeat;
        /// <summary>
        /// Current clamped position, read by the drawing code; written both by the Value setter and
        /// directly by OnMouseMove.
        /// </summary>
        private int _value;
        private int _maximum;
        private int _minimum;
        #endregion
        #region Defaults
        private const int defaultMaximum = 100;
        private const int defaultMinimum = 0;
        private const int defaultSmallChange = 1;
        private const int defaultLargeChange = 5;
        private const int defaultValue = 0;
        private System.ComponentModel.IContainer components;
        #endregion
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
        #endregion

        #region Construction
        public RetroTrackBar()
        {
            InitializeComponent();

            TrackBackground = Common.GlobalValues.RetroScanDarkBlue;
            AllowScroll = null;
            AllowVisible = null;

            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.UserMouse, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            HandleStyle = TrackBarHandleStyle.Gradient;
            TwoToneTop = Color.White;
            TwoToneBottom = Color.Black;
            // Maximum is set before Minimum, and both setters pass the current value back through
            // Value to re-clamp it; with the defaults the value stays 0, so no ValueChanged fires
            // during construction.
            Maximum = defaultMaximum;
            Minimum = defaultMinimum;
            SmallChange = defaultSmallChange;
            LargeChange = defaultLargeChange;
            // Assigned to the field so construction never raises ValueChanged.
            _value = defaultValue;
            _repeat = 0;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Track background color
        /// </summary>
        [Description("Track background color")]
        [Category("Appearance")]
        public Color TrackBackground { get; set; }
        /// <summary>
        /// Handle gradient color
        /// </summary>
        [Category("Appearance")]
        [Description("Handle gradient color")]
        public Color HandleColor { get; set; }

        /// <summary>
        /// When set and returning false, OnMouseDown returns before anything else, so no drag
        /// starts; keys and the wheel do not consult it.
        /// </summary>
        public Func<bool> AllowScroll { get; set; }
        /// <summary>
        /// Not read in this class; ThinTrackBar's OnPaint skips the track and handle when it
        /// returns false.
        /// </summary>
        public Func<bool> AllowVisible { get; set; }
        /// <summary>
        /// Maximum trackbar value
        /// </summary>
        [Description("Maximum trackbar value")]
        [Category("Behavior")]
        [DefaultValue(defaultMaximum)]
        public int Maximum
        {
            get => _maximum;
            set
            {
                // Re-assigning Value re-clamps to the new bound. Example: range 0..100 with value
                // 80, then Maximum = 50 gives Value 50 and raises ValueChanged.
                _maximum = value;
                Value = Math.Min(_maximum, _value);
            }
        }


        /// <summary>
        /// Minimum trackbar value
        /// </summary>
        [DefaultValue(defaultMinimum)]
        [Description("Minimum trackbar value")]
        [Category("Behavior")]
        public int Minimum
        {
            get => _minimum;
            set
            {
                // Mirrors the Maximum setter: raising Minimum above the current value pulls the
                // value up to it.
                _minimum = value;
                Value = Math.Max(_minimum, _value);
            }
        }

        /// <summary>
        /// Small movement increment
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(defaultSmallChange)]
        [Description("Small movement increment")]
        public int SmallChange { get; set; }

        /// <summary>
        /// Large movement increment
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(defaultLargeChange)]
        [Description("Large movement increment")]
        public int LargeChange { get; set; }

        /// <summary>
        /// Current position of the slider
        /// </summary>
        [DefaultValue(defaultValue)]
        [Description("Current position of the slider")]
        [Category("Behavior")]
        public int Value
        {
            get => _value;
            set
            {
              // Clamps to Maximum first and Minimum second, so if the bounds ever cross, Minimum
              // wins. Example: range 0..100 and value 120 gives 100.
              int i = Math.Min(Maximum, value);

              i = Math.Max(Minimum, i);

              // An unchanged value raises no event and causes no repaint.
              if (i == _value)
                return;

              _value = i;
              // Fire the ValueChanged event, if any.
              ValueChanged?.Invoke(this, new EventArgs());

              Invalidate();
            }
        }

        /// <summary>
        /// Drawing style of handle
        /// </summary>
        [Description("Drawing style of handle")]
        [Category("Appearance")]
        [DefaultValue(TrackBarHandleStyle.Gradient)]
        public TrackBarHandleStyle HandleStyle { get; set; }

        /// <summary>
        /// Top color in two-tone mode
        /// </summary>
        [Category("Appearance")]
        [Description("Top color in two-tone mode")]
        public Color TwoToneTop { get; set; }

        /// <summary>
        /// Bottom color in two-tone mode
        /// </summary>
        [Category("Appearance")]
        [Description("Bottom color in two-tone mode")]
        public Color TwoToneBottom { get; set; }

        /// <summary>
        /// Don't show focus so the thumb image doesn't change.
        /// </summary>
        protected override bool ShowFocusCues => false;

        #endregion

        #region Events

        /// <summary>
        /// Event fires when the Value property changes
        /// </summary>
        [Description("Event fires when the Value property changes")]
        [Category("Action")]
        public event EventHandler ValueChanged;

        /// <summary>
        /// Event fires when the slider position has changed
        /// </summary>
        [Description("Event fires when the slider position has changed")]
        [Category("Behavior")]
        public event ScrollEventHandler OnScroll;

        #endregion

        #region Helper functions
        /// <summary>
        /// Calculates the LEFT edge position, in pixels, of the thumb control.
        /// </summary>
        protected int CalculateHandleLeft()
        {
            // Calculate the range of the control (max - min).
          int i = Maximum - Minimum;
          // Pixels per value step across the handle's travel; a zero range gives 0 so the handle
          // stays at the left. Example: Width 220, Height 20, range 0..100 gives f = 2.
          float f = i == 0 ? 0.0f : (ClientRectangle.Width - ClientRectangle.Height) / (float)i;

          // Adding 0.5 before truncating rounds to the nearest pixel. Example: with f = 2 and
          // Value 30, 60 + 0.5 truncates to 60.
          return (int)(((Value - Minimum) * f) + 0.5f);
        }
        #endregion

        #region Key handling
        /// <summary>
        /// Handle keys
        /// </summary>
        /// <param name="keys"></param>
        private void HandleKeys(Keys keys)
        {
          // Every move goes through the Value setter, so results are clamped and ValueChanged
          // fires only on change. Arrows step by SmallChange and Page keys by LargeChange, with
          // PageDown decreasing. Home and End raise no scroll event of their own.
          switch(keys)
          {
            // Cursor keys decrement/increment slider
            case Keys.Down :
            case Keys.Left : 
              Value -= SmallChange;
              OnScroll?.Invoke(this, new ScrollEventArgs(ScrollEventType.SmallDecrement, Value));
              break;
            case Keys.Up :
            case Keys.Right :
              Value += SmallChange;
              OnScroll?.Invoke(this, new ScrollEventArgs(ScrollEventType.SmallIncrement, Value));
              break;
            // Home key positions slider to extreme left
            case Keys.Home :
              Value = Minimum;
              break;
            // End key positions slider to extreme right
            case Keys.End :
              Value = Maximum;
              break;
            // PgUp/PgDown key smart page increments
            case Keys.PageDown :
              Value -= LargeChange;
              OnScroll?.Invoke(this, new ScrollEventArgs(ScrollEventType.LargeDecrement, Value));
              break;
            case Keys.PageUp :
              Value += LargeChange;
              OnScroll?.Invoke(this, new ScrollEventArgs(ScrollEventType.LargeIncrement, Value));
              break;
            
          }

          // Runs after every key, including unhandled ones, so any key while at an end raises
          // First or Last; when Minimum equals Maximum both are raised.
          if((OnScroll != null) && (Value == Minimum))
            OnScroll(this, new ScrollEventArgs(ScrollEventType.First, Value));
          if((OnScroll != null) && (Value == Maximum))
            OnScroll(this, new ScrollEventArgs(ScrollEventType.Last, Value));
        }
        #endregion

        #region Drawing helper functions
        /// <summary>
        /// Null guard that hands the same argument back, so derived OnPaint overrides can validate
        /// and use it in one step.
        /// </summary>
        protected static PaintEventArgs GetPaintEventArgs(PaintEventArgs pe)
        {
            if (pe == null)
                throw new ArgumentNullException(nameof(pe));
            return pe;
        }

        /// <summary>
        /// Draws a glowing circle centered into defined rectangle.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected void DrawGlowingCircle(Graphics graphics, int left, int top,
            int width, int height)
        {
            if (graphics == null)
                throw new ArgumentNullException(nameof(graphics));

            // Gradient fills the circle from white at its top-left to HandleColor at its
            // bottom-right. TwoTone paints the two halves as pies. Any other style draws no
            // handle.
            switch(HandleStyle)
            {
                case TrackBarHandleStyle.Gradient :
                    using(LinearGradientBrush brush = new LinearGradientBrush(new Point(left, top),
                        new Point(left + width - 1, top + height - 1), Color.White, HandleColor))
                       graphics.FillEllipse(brush, left, top, width, height);
                    break;
                case TrackBarHandleStyle.TwoTone :
                    Rectangle rectangle = new Rectangle(left, top, width, height);

                  using(SolidBrush brushTop = new SolidBrush(TwoToneTop))
                    using (SolidBrush brushBottom = new SolidBrush(TwoToneBottom))
                    {
                        // GDI+ measures angles clockwise from the positive x-axis with y pointing
                        // down, so the sweep from 180 to 360 degrees is the upper half.
                        graphics.FillPie(brushTop, rectangle, 180.0f, 180.0f);
                        graphics.FillPie(brushBottom, rectangle, 0.0f, 180.0f);
                    }

                    break;
            }
        }

        /// <summary>
        /// Draws a rounded rectangle inside the specified GDI+ drawing context.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="rectangle"></param>
        /// <param name="diameter"></param>
        /// <param name="pen"></param>
        protected static void DrawRoundedRectangle(Graphics graphics, Rectangle rectangle,
            int diameter, Pen pen)
        {
            if (graphics == null)
                throw new ArgumentNullException(nameof(graphics));
            if (pen == null)
                throw new ArgumentNullException(nameof(pen));

            // The four corner arcs run clockwise from the top-left, and GraphicsPath joins
            // consecutive arcs with straight lines; the final AddLine closes the left edge. The
            // outline is drawn with the pen, then the same path is filled with the pen's brush,
            // giving a solid shape.
            using(GraphicsPath path = new GraphicsPath())
            {
                // Draw outline with rounded corners.
                path.AddArc(rectangle.X, rectangle.Y, diameter, diameter, 180.0f, 90.0f);
                path.AddArc(rectangle.X + rectangle.Width - diameter, rectangle.Y, diameter, diameter, 270.0f, 90.0f);
                path.AddArc(rectangle.X + rectangle.Width - diameter, rectangle.Y + rectangle.Height - diameter, diameter, diameter, 0.0f, 90.0f);
                path.AddArc(rectangle.X, rectangle.Y + rectangle.Height - diameter, diameter, diameter, 90.0f, 90.0f);
                path.AddLine(rectangle.X, rectangle.Y + rectangle.Height - diameter, rectangle.X, rectangle.Y + diameter / 2);

                // Then fill it in with solid color.
                graphics.DrawPath(pen, path);
                graphics.FillPath(pen.Brush, path);
            }
        }
        #endregion

        #region Event handling

        private static MouseEventArgs GetMouseEventArgs(MouseEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException(nameof(e));
            return e;
        }
        /// <summary>
        /// The AllowScroll check comes before base.OnMouseDown, so a blocked press does not raise
        /// the MouseDown event either.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
          if (AllowScroll != null && !AllowScroll()) return;

          MouseEventArgs ex = GetMouseEventArgs(e);

          base.OnMouseDown(ex);

          if(ex.Button != MouseButtons.Left)
            return;

          // Capture mouse and let mouse move event do the rest.
          Capture = true;
          // Capturing the mouse keeps move events arriving while the button is held, even outside
          // the control. The direct OnMouseMove call moves the handle to the click point at once.
          OnScroll?.Invoke(this, new ScrollEventArgs(ScrollEventType.ThumbTrack, Value));

          OnMouseMove(ex);
        }

        /// <summary>
        /// Releases capture and raises EndScroll on any button release, whether or not a drag was
        /// in progress.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
          MouseEventArgs ex = GetMouseEventArgs(e);

          base.OnMouseUp(ex);
          // Stop capturing mouse.
          Capture = false;

          OnScroll?.Invoke(this, new ScrollEventArgs(ScrollEventType.EndScroll, Value));

          Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
          MouseEventArgs ex = GetMouseEventArgs(e);

          base.OnMouseMove(ex);

          // Moves without a left-button drag only repaint, leaving the value unchanged.
          if(!Capture || ex.Button != MouseButtons.Left)
          {
            Invalidate();

            return;
          }

          ScrollEventType scrollEventTypeEnum = ScrollEventType.ThumbPosition; 
          // Maps the pointer X to a value, offset by half the handle width so the handle centre
          // follows the pointer. Example: Width 220, Height 20, range 0..100 gives ratio 200/101 ≈
          // 1.98 and half-width 10; X = 110 gives 100/1.98 = 50.5, truncated to 50.
          int valuesCount = Maximum - Minimum + 1;
          float pixelsToValuesRatio = (ClientRectangle.Width - ClientRectangle.Height) / (float)valuesCount;
          int rangeHalfHandleWidth = (int)((ClientRectangle.Height / 2.0f) + 0.5f);
          // The cast truncates toward zero; points left of the handle centre give values below
          // Minimum, which the next lines clamp.
          int newValue = (int)((ex.X - rangeHalfHandleWidth) / pixelsToValuesRatio + Minimum);

          // Restrict the new slider value within the legal range.
          newValue = Math.Max(Minimum, newValue);
          newValue = Math.Min(Maximum, newValue);

          if(newValue == Minimum)
            scrollEventTypeEnum = ScrollEventType.First;
          if(newValue == Maximum)
            scrollEventTypeEnum = ScrollEventType.Last;

          // Because the field is written directly, the events are raised here: OnScroll on every
          // drag move, even when the value is unchanged, and ValueChanged only when it differs.
          bool valueChanged = newValue != _value;
          _value = newValue;

          if(OnScroll != null)
            OnScroll(this, new ScrollEventArgs(scrollEventTypeEnum, Value));
          if(valueChanged && ValueChanged != null)
            ValueChanged(this, new EventArgs());
          
          Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
          MouseEventArgs ex = GetMouseEventArgs(e);
          base.OnMouseWheel(ex);
          // Integer division makes each standard wheel notch of 120 a step of one unit, not
          // SmallChange; a partial delta below 120 moves nothing. Value is clamped by its setter,
          // and AllowScroll is not consulted.
          int delta = e.Delta / 120;

          Value += delta;
        }

        private static TArgsType GetKeyEventArgs<TArgsType>(TArgsType e) where TArgsType : class
        {
            if (e == null)
                throw new ArgumentNullException(nameof(e));
            return e;
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
          // Resets the repeat count before acting, so the next press starts fresh; the key release
          // itself always performs one step.
          _repeat = 0;
          KeyEventArgs ex = GetKeyEventArgs(e);
          base.OnKeyUp(ex);

          HandleKeys(ex.KeyCode);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            KeyEventArgs ex = GetKeyEventArgs(e);
            base.OnKeyDown(ex);
          _repeat++;

          // The first KeyDown of a press is skipped so a quick tap is handled only once, by
          // OnKeyUp.
          if (_repeat < 2) return;

          HandleKeys(ex.KeyCode);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
          // Tab, and any key while Shift alone is held, keep the default focus navigation. All
          // other dialog keys, such as the arrows, go to OnKeyDown and are reported handled so
          // focus stays on the slider.
          if(keyData == Keys.Tab || ModifierKeys == Keys.Shift)
            return base.ProcessDialogKey(keyData);

          OnKeyDown(new KeyEventArgs(keyData)); //Up Down Key

          return true;
        }

        #endregion

        #region ISupportInitialize implementation
        /// <summary>
        /// Initializes the control
        /// </summary>
        public void BeginInit()
        {
        }

        /// <summary>
        /// Finalizes control initialization
        /// </summary>
        public void EndInit()
        {
        }
        #endregion

    }
}
