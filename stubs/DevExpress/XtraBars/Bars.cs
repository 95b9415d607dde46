// Stand-in for DevExpress.XtraBars (commercial control suite, not served): a bar of items as a
// Windows Forms tool strip; each bar item keeps caption, glyph, state, value and click events as
// the scanner plug-in's camera panels expect.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never }

    public enum BarButtonStyle { Default, Check }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; private set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class Bar : ToolStrip
    {
        public Bar()
        {
            GripStyle = ToolStripGripStyle.Hidden;
        }

        public void AddItem(BarItem item)
        {
            Items.Add(item.Item);
        }
    }

    public abstract class BarItem : Component
    {
        private BarItemVisibility visibility;

        protected BarItem(ToolStripItem item)
        {
            Item = item;
            item.Click += (o, e) => OnClick();
        }

        internal ToolStripItem Item { get; private set; }

        public event ItemClickEventHandler ItemClick;

        public string Caption
        {
            get { return Item.Text; }
            set { Item.Text = value; }
        }

        public Image Glyph
        {
            get { return Item.Image; }
            set { Item.Image = value; }
        }

        public bool Enabled
        {
            get { return Item.Enabled; }
            set { Item.Enabled = value; }
        }

        public BarItemVisibility Visibility
        {
            get { return visibility; }
            set { visibility = value; Item.Visible = value == BarItemVisibility.Always; }
        }

        /// <summary>Clicks the item as a user would.</summary>
        public void PerformClick()
        {
            Item.PerformClick();
        }

        protected virtual void OnClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }

    public class BarStaticItem : BarItem
    {
        public BarStaticItem() : base(new ToolStripLabel()) { }

        public StringAlignment TextAlignment
        {
            get { return Item.TextAlign == ContentAlignment.MiddleLeft ? StringAlignment.Near : StringAlignment.Center; }
            set { Item.TextAlign = value == StringAlignment.Near ? ContentAlignment.MiddleLeft : value == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleCenter; }
        }
    }

    /// <summary>A button; with ButtonStyle Check a click toggles Down and raises DownChanged.</summary>
    public class BarButtonItem : BarItem
    {
        private readonly ToolStripButton button;

        public BarButtonItem() : base(new ToolStripButton())
        {
            button = (ToolStripButton)Item;
            button.CheckedChanged += (o, e) => DownChanged?.Invoke(this, new ItemClickEventArgs(this));
        }

        public event ItemClickEventHandler DownChanged;

        public BarButtonStyle ButtonStyle
        {
            get { return button.CheckOnClick ? BarButtonStyle.Check : BarButtonStyle.Default; }
            set { button.CheckOnClick = value == BarButtonStyle.Check; }
        }

        public bool Down
        {
            get { return button.Checked; }
            set { button.Checked = value; }
        }
    }

    /// <summary>An editor in the bar; a combo box editor shows its items and raises EditValueChanged on a new value.</summary>
    public class BarEditItem : BarItem
    {
        private readonly ToolStripComboBox combo;
        private RepositoryItem edit;
        private object editValue;

        public BarEditItem() : base(new ToolStripComboBox())
        {
            combo = (ToolStripComboBox)Item;
            // Mono's tool strip host disposes its combo box from the finalizer thread, which fails; the bar disposes it with itself.
            GC.SuppressFinalize(combo);
            combo.KeyPress += (o, e) => e.Handled = true;
            combo.SelectedIndexChanged += (o, e) => { if (!(edit is RepositoryItemComboBox) || !((RepositoryItemComboBox)edit).Items.clearing) EditValue = combo.SelectedItem; };
        }

        public event EventHandler EditValueChanged;

        public bool AutoFillWidth { get; set; }

        public int Width
        {
            get { return combo.Width; }
            set { combo.Width = value; }
        }

        public RepositoryItem Edit
        {
            get { return edit; }
            set
            {
                edit = value;
                var items = value as RepositoryItemComboBox;
                if (items != null) items.Items.Attach(combo.ComboBox);
            }
        }

        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                combo.Text = value == null ? string.Empty : value.ToString();
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
