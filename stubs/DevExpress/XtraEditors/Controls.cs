// Stand-in for DevExpress.XtraEditors (commercial control suite, not served): the editor
// buttons, styles, change events and item lists of the editors the scanner plug-in's screens use.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph, Combo }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public enum BorderStyles { Default, NoBorder }

    public enum EditValueChangedFiringMode { Default, Buffered }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Glyph) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
    }

    public class EditorButtonCollection : List<EditorButton> { }

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    /// <summary>
    /// The items of a combo box editor; kept in step with the Windows Forms combo box that shows them.
    /// </summary>
    public class ComboBoxItemCollection : IEnumerable
    {
        private readonly List<object> items = new List<object>();
        private ComboBox box;

        /// <summary>True while the list is cleared: the selection the box drops is no change of the editor's value.</summary>
        internal bool clearing;

        internal void Attach(ComboBox comboBox)
        {
            box = comboBox;
            box.Items.Clear();
            box.Items.AddRange(items.ToArray());
        }

        public int Count { get { return items.Count; } }

        public object this[int index] { get { return items[index]; } }

        public void Add(object item)
        {
            items.Add(item);
            if (box != null) box.Items.Add(item);
        }

        public void AddRange(ICollection collection)
        {
            foreach (var item in collection)
                Add(item);
        }

        public void Clear()
        {
            items.Clear();
            clearing = true;
            try { if (box != null) box.Items.Clear(); }
            finally { clearing = false; }
        }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, Numeric, RegEx }

    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; }
    }
}
