/*
 * Lets a list box item measure and draw itself during owner drawing.
 */
namespace RetroScanHD.Controls
{
    using System.Windows.Forms;
    using System.Drawing;
    public interface IOwnerDrawListBoxItem
    {
        Size MeasureItem(MeasureItemEventArgs args);
        void DrawItem(DrawItemEventArgs args);
    }
}
