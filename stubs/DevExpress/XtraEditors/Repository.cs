// Stand-in for DevExpress.XtraEditors.Repository (commercial control suite, not served): the
// property sets of the editors; those that belong to an editor act on that Windows Forms control.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public enum ScrollThumbStyle { Rectangle, ArrowDownRight }

    public class RepositoryItem : ISupportInitialize
    {
        public RepositoryItem() { Buttons = new EditorButtonCollection(); }

        public EditorButtonCollection Buttons { get; private set; }
        public bool AllowFocused { get; set; }
        public DefaultBoolean AllowNullInput { get; set; }
        public int MaxLength { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        public RepositoryItemComboBox() { Items = new ComboBoxItemCollection(); }

        public ComboBoxItemCollection Items { get; private set; }

        /// <summary>Anything but Standard lets the user only pick from the list.</summary>
        public TextEditStyles TextEditStyle { get; set; }
    }

    public class RepositoryItemSpinEdit : RepositoryItem
    {
        private readonly NumericUpDown owner;
        private decimal minValue, maxValue;
        private bool isFloatValue = true;

        public RepositoryItemSpinEdit(NumericUpDown owner)
        {
            this.owner = owner;
            DisplayFormat = new FormatInfo();
            EditFormat = new FormatInfo();
            Mask = new MaskProperties();
            owner.DecimalPlaces = 3;
            ApplyLimits();
        }

        /// <summary>
        /// The display format, edit format and mask are kept but never applied to the shown text,
        /// unlike DevExpress.
        /// </summary>
        public FormatInfo DisplayFormat { get; private set; }
        public FormatInfo EditFormat { get; private set; }
        public MaskProperties Mask { get; private set; }
        /// <summary>
        /// The firing mode is only stored, and SpinEdit here raises EditValueChanged on every value
        /// change, whereas DevExpress holds the event back in buffered mode.
        /// </summary>
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }

        /// <summary>Equal minimum and maximum (both 0 at first) mean no limits.</summary>
        public decimal MinValue
        {
            get { return minValue; }
            set { minValue = value; ApplyLimits(); }
        }

        public decimal MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; ApplyLimits(); }
        }

        public decimal Increment
        {
            get { return owner.Increment; }
            set { owner.Increment = value; }
        }

        public bool IsFloatValue
        {
            get { return isFloatValue; }
            set { isFloatValue = value; owner.DecimalPlaces = value ? 3 : 0; }
        }

        private void ApplyLimits()
        {
            var unlimited = minValue == maxValue;
            // With no limits the stub still bounds values to plus or minus one billion, because
            // NumericUpDown always has a range; DevExpress sets no bound.
            owner.Minimum = unlimited ? -1000000000m : Math.Min(minValue, maxValue);
            owner.Maximum = unlimited ? 1000000000m : Math.Max(minValue, maxValue);
        }
    }

    public class RepositoryItemTrackBar : RepositoryItem
    {
        private readonly TrackBar owner;

        public RepositoryItemTrackBar(TrackBar owner) { this.owner = owner; }

        public int Minimum
        {
            get { return owner.Minimum; }
            set { owner.Minimum = value; }
        }

        public int Maximum
        {
            get { return owner.Maximum; }
            set { owner.Maximum = value; }
        }

        public int SmallChange
        {
            get { return owner.SmallChange; }
            set { owner.SmallChange = value; }
        }

        public int LargeChange
        {
            get { return owner.LargeChange; }
            set { owner.LargeChange = value; }
        }

        public int TickFrequency
        {
            get { return owner.TickFrequency; }
            set { owner.TickFrequency = value; }
        }

        public ScrollThumbStyle ScrollThumbStyle { get; set; }
    }
}
