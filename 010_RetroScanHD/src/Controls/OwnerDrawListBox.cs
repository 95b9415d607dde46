using System;
using RetroScanHD.Helpers;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RetroScanHD.Controls
{
    public class OwnerDrawListBox : ListBox
    {
        private System.ComponentModel.IContainer components;

        public OwnerDrawListBox()
        {
            InitializeComponent();

            BackColor = System.Drawing.Color.Black;
            BorderStyle = BorderStyle.None;
            DrawMode = DrawMode.OwnerDrawVariable;
        }

        public override void Refresh()
        {
            DrawMode = DrawMode.Normal;
            DrawMode = DrawMode.OwnerDrawVariable;
            base.Refresh();
        }

        private static TEventType GetValidArgument<TEventType>(TEventType e) where TEventType : class
        {
            if (e == null)
                throw new ArgumentNullException(nameof(e));

            return e;
        }
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
          MeasureItemEventArgs ex = GetValidArgument(e);

          if(ex.Index < 0 || ex.Index >= Items.Count) return;

          object item = Items[ex.Index];

          if (!(item is IOwnerDrawListBoxItem ownerDrawItem)) return;

          Size sizeObject = ownerDrawItem.MeasureItem(ex);

          ex.ItemWidth = sizeObject.Width;
          ex.ItemHeight = sizeObject.Height;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
          DrawItemEventArgs ex = GetValidArgument(e);

          if(ex.Index < 0 || ex.Index >= Items.Count) return;

          object item = Items[ex.Index];

          if (!(item is IOwnerDrawListBoxItem ownerDrawItem)) return;

          ownerDrawItem.DrawItem(ex);
        }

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

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
