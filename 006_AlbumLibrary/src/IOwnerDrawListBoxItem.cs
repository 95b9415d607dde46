using System.Drawing;
using System.Windows.Forms;

namespace AlbumLibrary
{
    public interface IOwnerDrawListBoxItem
    {
        /// <summary>
        /// Gets or sets the title for sorting purposes only.
        /// </summary>
        /// <value>The title.</value>
        string Title { get; set; }

        /// <summary>
        /// Sets the size of the item.
        /// </summary>
        /// <param name="args">Arguments for item measuring..</param>
        /// <param name="width">Desired item width.</param>
        /// <returns>Item size.</returns>
        Size MeasureItem(MeasureItemEventArgs args, int width);

        /// <summary>
        /// Draws the item.
        /// </summary>
        /// <param name="args">Draw item arguments.</param>
        void DrawItem(DrawItemEventArgs args);
    }
}
