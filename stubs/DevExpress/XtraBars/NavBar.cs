// Stand-in for DevExpress.XtraNavBar (commercial control suite, not served): a bar of groups,
// each a caption button over a panel of controls; clicking the caption expands or collapses the
// group, resizes the bar and raises GroupExpanded or GroupCollapsed.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace DevExpress.XtraNavBar
{
    public class NavBarGroupEventArgs : EventArgs
    {
        public NavBarGroupEventArgs(NavBarGroup group) { Group = group; }
        public NavBarGroup Group { get; private set; }
    }

    public delegate void NavBarGroupEventHandler(object sender, NavBarGroupEventArgs e);

    public class NavBarGroupControlContainer : Panel { }

    public class NavBarGroup
    {
        internal readonly Button header = new Button { Dock = DockStyle.Top, Height = 24, FlatStyle = FlatStyle.Flat, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        internal NavBarControl owner;
        private bool expanded = true;

        public NavBarGroup(string caption)
        {
            header.Text = caption;
            ControlContainer = new NavBarGroupControlContainer { Dock = DockStyle.Top };
            header.Click += (o, e) => Expanded = !Expanded;
        }

        public NavBarGroupControlContainer ControlContainer { get; private set; }

        public int GroupClientHeight
        {
            get { return ControlContainer.Height; }
            set { ControlContainer.Height = value; owner?.UpdateHeight(); }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded == value) return;
                expanded = value;
                ControlContainer.Visible = value;
                if (owner != null) owner.OnGroupChanged(this);
            }
        }
    }

    public class NavGroupCollection : Collection<NavBarGroup>
    {
        private readonly NavBarControl owner;

        internal NavGroupCollection(NavBarControl owner) { this.owner = owner; }

        protected override void InsertItem(int index, NavBarGroup group)
        {
            base.InsertItem(index, group);
            group.owner = owner;
            owner.Controls.Add(group.ControlContainer);
            owner.Controls.Add(group.header);
            // docked to the top in list order: each caption above its panel
            foreach (var g in this)
            {
                g.header.BringToFront();
                g.ControlContainer.BringToFront();
            }
            owner.UpdateHeight();
        }
    }

    public class NavBarControl : Panel
    {
        public NavBarControl() { Groups = new NavGroupCollection(this); }

        public event NavBarGroupEventHandler GroupExpanded;
        public event NavBarGroupEventHandler GroupCollapsed;

        public NavGroupCollection Groups { get; private set; }

        internal void UpdateHeight()
        {
            var height = 0;
            foreach (var g in Groups)
                height += g.header.Height + (g.Expanded ? g.ControlContainer.Height : 0);
            Height = height;
        }

        internal void OnGroupChanged(NavBarGroup group)
        {
            UpdateHeight();
            var handler = group.Expanded ? GroupExpanded : GroupCollapsed;
            handler?.Invoke(this, new NavBarGroupEventArgs(group));
        }
    }
}
