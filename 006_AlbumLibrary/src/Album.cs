using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using AlbumLibrary.Properties;
using System;

namespace AlbumLibrary
{
    /// <summary>
    /// This class implements IOwnerDrawListBoxItem.  The contents of the mapped control hold a collection of IOwnerDrawListBoxItem.
    /// </summary>
    public class Album : IOwnerDrawListBoxItem
    {
        /// <summary>
        /// This is the longest a title can be.
        /// </summary>
        public const int MaximumTitleLength = 40;
        public const int MinimumTimeframe   = 1878;
        public const int MaximumTimeframe   = 3000;

        #region properties

        public string Title { get; set; }
        public string Timeframe { get; set; }
        public string FolderName { get; set; }
        public double Feet { get; set; }

        #endregion properties
        #region IOwnerDrawListBox methods

        public Size MeasureItem(MeasureItemEventArgs args, int width)
        {
            // The album size is the album size plus some space for the album label.
            Size itemSize = Resources.album_icon_off.Size;
            itemSize.Height += 20;
            return itemSize;
        }

        public void DrawItem(DrawItemEventArgs args)
        {
            // Validate.
            if (null == args) { throw new ArgumentNullException("args"); }

            // Figure out how to draw this item.
            Size albumSize   = Resources.album_icon_off.Size;
            Rectangle bounds = new Rectangle(args.Bounds.Left, args.Bounds.Top, albumSize.Width, albumSize.Height);

            // Clear out the background.
            using (SolidBrush clearBrush = new SolidBrush(Color.Black))
            {
                args.Graphics.FillRectangle(clearBrush, args.Bounds);
            }

            using (SolidBrush whiteBrush   = new SolidBrush(Color.White))
            using (SolidBrush nicelyLitBlue = new SolidBrush(Color.FromArgb(64, 68, 210)))
            using (Font font = new Font("Arial Narrow", 13, FontStyle.Bold))
            {
                Bitmap albumImage        = string.IsNullOrWhiteSpace(Title) ? Resources.album_icon_make_new : Resources.album_icon_off;
                SolidBrush brushToUse    = nicelyLitBlue;

                // Pick the selected image and brush.
                if ((DrawItemState.Selected & args.State)  == DrawItemState.Selected)
                {
                    albumImage = string.IsNullOrWhiteSpace(Title) ? Resources.album_icon_make_new : Resources.album_icon_on;
                    brushToUse = whiteBrush;
                }

                // Draw the image.
                args.Graphics.DrawImage(albumImage, bounds, 0, 0, albumSize.Width, albumSize.Height, GraphicsUnit.Pixel);

                // Get ready to draw the text.
                // Exit if we don't need to draw any text.
                if (string.IsNullOrWhiteSpace(Title))
                {
                    return;
                }
                CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");
                string textToDraw = Resources.Album_DrawItem_Title__ + Title +
                                    Environment.NewLine +
                                    Resources.Album_DrawItem_Date__ + Timeframe +
                                    Environment.NewLine +
                                    Resources.Album_DrawItem_Feet__ + Feet.ToString("0.00", culture);

                // Draw the text.                                
                SizeF sizeOfString = args.Graphics.MeasureString(textToDraw, font, (args.Bounds.Width - 15 - albumSize.Width));
                RectangleF textBoundingBox = new RectangleF(args.Bounds.Left + albumSize.Width + 15,
                                                            args.Bounds.Top  + (albumSize.Height - sizeOfString.Height) / 2,
                                                            (float)(args.Bounds.Width - 15 - albumSize.Width),
                                                            (float)(albumSize.Height));
                args.Graphics.DrawString(textToDraw, font, brushToUse, textBoundingBox);
            }
        }

        #endregion IOwnerDrawListBox methods
    }
}
