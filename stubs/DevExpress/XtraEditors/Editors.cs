// Stand-in for DevExpress.XtraEditors (commercial control suite, not served): the editors and
// containers the scanner plug-in's screens use, as plain Windows Forms controls of the same names
// that keep values, items and events as those screens expect.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraUserControl : UserControl
    {
        public XtraUserControl()
        {
            Appearance = new AppearanceObject(this);
            LookAndFeel = new UserLookAndFeel();
        }

        public AppearanceObject Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; private set; }
    }

    public class SimpleButton : Button { }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        /// <summary>
        /// The chosen border style is only stored, so the panel keeps the Windows Forms default
        /// border, unlike DevExpress, whose panel draws the chosen style.
        /// </summary>
        public new BorderStyles BorderStyle { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>
    /// A combo box whose shown text may be any value while its list holds the choices. A change of
    /// the selection first raises EditValueChanging, which may cancel it, then SelectedIndexChanged.
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        private object editValue;
        private int lastIndex = -1;
        private bool changing, reverting, quiet;

        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox();
            Properties.Items.Attach(this);
        }

        public RepositoryItemComboBox Properties { get; private set; }
        /// <summary>
        /// The tooltip controller is only kept; this stub shows no tooltips from it, unlike
        /// DevExpress.
        /// </summary>
        public ToolTipController ToolTipController { get; set; }

        public event ChangingEventHandler EditValueChanging;

        public object EditValue
        {
            get { return SelectedItem ?? (string.IsNullOrEmpty(Text) ? null : Text); }
            set { Text = value == null ? string.Empty : value.ToString(); }
        }

        /// <summary>
        /// A value equal to an item selects it; any other text is only shown (the Windows Forms combo
        /// box may then select, without events, an item showing that text).
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                var index = -1;
                for (var i = 0; i < Items.Count && index < 0; i++)
                    if (Equals(Items[i], value)) index = i;
                if (index != base.SelectedIndex) base.SelectedIndex = index;
                quiet = true;
                try { base.Text = value; }
                finally { quiet = false; }
                lastIndex = base.SelectedIndex;
                editValue = SelectedItem;
            }
        }

        public new int SelectedIndex
        {
            get { return base.SelectedIndex; }
            set { base.SelectedIndex = value >= -1 && value < Items.Count ? value : -1; }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Only typed characters are blocked here, so text can still be pasted into the box,
            // unlike DevExpress, where any style but Standard turns off the text editor itself.
            if (Properties.TextEditStyle != TextEditStyles.Standard)
                e.Handled = true;
            base.OnKeyPress(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (reverting || quiet || Properties.Items.clearing) return;
            if (!changing)
            {
                var index = base.SelectedIndex;
                var args = new ChangingEventArgs(editValue, SelectedItem);
                changing = true;
                try { EditValueChanging?.Invoke(this, args); }
                finally { changing = false; }
                if (args.Cancel)
                {
                    if (base.SelectedIndex == index)
                    {
                        reverting = true;
                        try { base.SelectedIndex = lastIndex < Items.Count ? lastIndex : -1; }
                        finally { reverting = false; }
                    }
                    lastIndex = base.SelectedIndex;
                    editValue = SelectedItem;
                    return;
                }
            }
            lastIndex = base.SelectedIndex;
            editValue = SelectedItem;
            base.OnSelectedIndexChanged(e);
        }
    }

    public class SpinEdit : NumericUpDown
    {
        public SpinEdit()
        {
            Properties = new RepositoryItemSpinEdit(this);
        }

        public RepositoryItemSpinEdit Properties { get; private set; }

        public event EventHandler EditValueChanged;

        /// <summary>Values beyond the limits are clamped.</summary>
        public new decimal Value
        {
            get { return base.Value; }
            set { base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        public object EditValue
        {
            get { return Value; }
            set { Value = Convert.ToDecimal(value); }
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            EditValueChanged?.Invoke(this, e);
        }
    }

    public class TrackBarControl : TrackBar
    {
        public TrackBarControl()
        {
            Properties = new RepositoryItemTrackBar(this);
        }

        public RepositoryItemTrackBar Properties { get; private set; }

        public event EventHandler EditValueChanged;

        /// <summary>Values beyond the limits are clamped.</summary>
        public new int Value
        {
            get { return base.Value; }
            set { base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            EditValueChanged?.Invoke(this, e);
        }
    }

    public class ZoomTrackBarControl : TrackBarControl { }

    /// <summary>A list box of the image list control kind, with select-all.</summary>
    public class ImageListBoxControl : ListBox, ISupportInitialize
    {
        public void SelectAll()
        {
            for (var i = 0; i < Items.Count; i++)
                SetSelected(i, true);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public enum SplitFixedPanel { None, Panel1, Panel2 }

    public enum SplitPanelVisibility { Both, Panel1, Panel2 }

    /// <summary>Two panels; Horizontal false stacks them one above the other.</summary>
    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        public SplitContainerControl()
        {
            Horizontal = true;
        }

        public bool Horizontal
        {
            get { return Orientation == Orientation.Vertical; }
            set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
        }

        public new SplitFixedPanel FixedPanel
        {
            get { return (SplitFixedPanel)base.FixedPanel; }
            set { base.FixedPanel = (FixedPanel)value; }
        }

        public SplitPanelVisibility PanelVisibility
        {
            get { return Panel2Collapsed ? SplitPanelVisibility.Panel1 : Panel1Collapsed ? SplitPanelVisibility.Panel2 : SplitPanelVisibility.Both; }
            set
            {
                Panel1Collapsed = value == SplitPanelVisibility.Panel2;
                Panel2Collapsed = value == SplitPanelVisibility.Panel1;
            }
        }

        /// <summary>Size of the first panel; a position the control can't take yet is left.</summary>
        public int SplitterPosition
        {
            get { return SplitterDistance; }
            set
            {
                var room = (Horizontal ? Width : Height) - SplitterWidth - Panel2MinSize;
                if (value >= Panel1MinSize && value <= room)
                    SplitterDistance = value;
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
