// Stand-in for DevExpress.Utils (commercial control suite, not served): the appearance, format,
// look-and-feel and tool tip settings the scanner plug-in's screens set, applied to plain
// Windows Forms controls.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }

    public enum DefaultBoolean { True, False, Default }

    public enum FormatType { None, Numeric, DateTime, Custom }

    public class FormatInfo
    {
        public string FormatString { get; set; }
        public FormatType FormatType { get; set; }
    }

    public class TextOptions
    {
        private readonly Control owner;
        private HorzAlignment hAlignment;

        public TextOptions(Control owner) { this.owner = owner; }

        /// <summary>Horizontal alignment of a label's text.</summary>
        public HorzAlignment HAlignment
        {
            get { return hAlignment; }
            set
            {
                hAlignment = value;
                var label = owner as Label;
                if (label != null)
                    label.TextAlign = value == HorzAlignment.Far ? ContentAlignment.MiddleRight
                        : value == HorzAlignment.Center ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft;
            }
        }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
    }

    public class AppearanceObject
    {
        private readonly Control owner;

        public AppearanceObject(Control owner)
        {
            this.owner = owner;
            TextOptions = new TextOptions(owner);
            Options = new AppearanceOptions();
        }

        public TextOptions TextOptions { get; private set; }
        public AppearanceOptions Options { get; private set; }

        public Color ForeColor
        {
            get { return owner.ForeColor; }
            set { owner.ForeColor = value; }
        }
    }

    /// <summary>Shows the tool tips of the editors it is given to, with its delays.</summary>
    public class ToolTipController : Component
    {
        public ToolTipController(IContainer container)
        {
            ToolTip = new ToolTip(container);
        }

        public ToolTip ToolTip { get; private set; }

        public int AutoPopDelay
        {
            get { return ToolTip.AutoPopDelay; }
            set { ToolTip.AutoPopDelay = value; }
        }

        public int InitialDelay
        {
            get { return ToolTip.InitialDelay; }
            set { ToolTip.InitialDelay = value; }
        }
    }
}

namespace DevExpress.LookAndFeel
{
    /// <summary>Skin choice of a control; plain Windows Forms controls keep their own look.</summary>
    public class UserLookAndFeel
    {
        public string SkinName { get; set; }
        public bool UseDefaultLookAndFeel { get; set; }
    }
}
