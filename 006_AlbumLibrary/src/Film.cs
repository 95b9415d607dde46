using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace AlbumLibrary
{
    /// <summary>
    /// A Film object can be though of as a logical MediaPreview .film file...
    /// </summary>
    public class Film : IOwnerDrawListBoxItem, IDisposable 
    {
        #region CONSTANT Member Properties

        /// <summary>
        /// The maximum title length any film can have before being truncated.
        /// </summary>
        public const int MaximumTitleLength = 40;

        /// <summary>
        /// The maximum number of characters a film description can be before
        /// the description is truncated.
        /// </summary>
        public const int MaximumDescriptionLength = 255;

        /// <summary>
        /// The width of the thumbnail image in a film, in pixels...
        /// </summary>
        public const int ThumbnailImageWidth = 120;

        /// <summary>
        /// The height of the thumbnail image in a film, in pixels...
        /// </summary>
        public const int ThumbnailImageHeight = 90;

        /// <summary>
        /// A ToString() formatting parameter to tell the program to use
        /// two decimal places for feet calculations...
        /// </summary>
        public const string FeetReportingFormat = "{0:0.00}";
        #endregion

        #region Private Member Properties
        // Stores whether the class has been disposed or not...
        private bool disposed = false;
        #endregion

        #region Public Property Members
        /// <summary>
        /// Title of the film (Together with the album this is a unique id).
        /// Corresponds to the "Title" of a .film file.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Goes to the timeframe of this film. Corresponds to the "DateTime" parameter
        /// in a .film file.
        /// </summary>
        public string Timeframe { get; set; }

        /// <summary>
        /// The reel number of the film. Corresponds to "ReelNumber" parameter
        /// inside the .film file.
        /// </summary>
        public int ReelNumber { get; set; }

        /// <summary>
        /// Description of the film. Corresponds to "Description" parameter.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Filename that appears after the "MovieLocation" parameter in the 
        /// .film file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The number of Super-8 frames in the movie that are defective and must be skipped, if any.
        ///  Corresponds to "BadSuper8Frames" parameter.
        /// </summary>
        public int Super8Frames { get; set; }

        /// <summary>
        /// The number of Regular-8 frames in the movie that are defective and must be skipped, if any.
        /// Corresponds to "BadRegular8Frames" parameter.
        /// </summary>
        public int Regular8Frames { get; set; }

        /// <summary>
        /// The number of Sixteen-millimeter frames in the movie that are defective and
        /// must be skipped, if any. Corresponds to "BadSixteenFrames" parameter.
        /// </summary>
        public int SixteenFrames { get; set; }

        /// <summary>
        /// The number of Super-16 mm (16EM) frames in the movie that are defective and
        /// must be skipped, if any. Corresponds to "BadSuperFrames" parameter.
        /// </summary>
        public int SuperFrames { get; set; }

        /// <summary>
        /// The number of 9.5 milimeter frames in the movie that are defective and
        /// must be skipped, if any. Corresponds to "BadNine5Frames" parameter.
        /// </summary>
        public int NineFrames { get; set; }

        /// <summary>
        /// The thumbnail image to display in the main form of the application.
        /// </summary>
        public Image Thumbnail { get; set; }

        /// <summary>
        /// The thumbnail index of the image to display in the main form...
        /// </summary>
        public int ThumbnailIndex { get; set; }

        /// <summary>
        /// Since certain film makers might make a copy of the same story but of 
        /// varying lengths because of digitization, the Film class should should
        /// have a "file name version number" to differentiate between multiple versions
        /// of the same SiSe file.
        /// </summary>
        public int FileNameVersionNumber { get; set; }
        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Default constructor of the Film class.
        /// </summary> 
        public Film()
        { FileNameVersionNumber = 1; }
        
        #endregion

        #region Private Method members

        /// <summary>
        /// GetEventArgs() method positively checks that (1) the event arguments are not
        /// null (and throws an appropriate exception otherwise).
        /// </summary>
        /// <typeparam name="TEventArgs">Type of event argument we are testing.</typeparam>
        /// <param name="e">The eventargs variable to test for not containing null/radioactivity.</param>
        /// <returns>
        /// The same event argument that was passed on iff the arguments ARE, NOT NULL.
        /// </returns>
        private static TEventArgs GetEventArgs<TEventArgs>(TEventArgs e) where TEventArgs : class {
            if(e == null) { throw(new ArgumentNullException("e")); }
            return(e);
        } // GetEventArgs

        /// <summary>
        /// A utility routine that returns the display text based on the reporting settings... 
        /// </summary>
        /// <returns>Format's the text are region.</returns>
        private string GetDisplayText()
        {
            // Force the program to use a U.S. culture to compute the display.
            var us = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

            double feetSuper8   = Convert.ToDouble(this.Super8Frames)   / 72.0;
            double feetRegular8 = Convert.ToDouble(this.Regular8Frames) / 80.0;
            double feetSixteen  = Convert.ToDouble(SixteenFrames) / 40.0;
            double feetSuper16  = Convert.ToDouble(SuperFrames)   / 40.0;
            double feetNine5    = Convert.ToDouble(NineFrames)    / 40.2;

            // Attempt to parse the datetimeoffset...
            string dateString = Timeframe;
            DateTimeOffset dateParsed;
            if(DateTimeOffset.TryParse(Timeframe, out dateParsed)) 
            { dateString = dateParsed.ToString("d MMM yyyy"); }

            // Return the combinatorial property...
            if(feetSuper8 < 0.013888888888888888 &&
               feetSixteen < 0.025 && feetSuper16 < 0.025 && 
               feetNine5 < 0.02487562189054726)
            {
                return(Properties.Resources.Film_GetDisplayText_Title__ + this.Title + Environment.NewLine +
                       Properties.Resources.Film_GetDisplayText_Date__ + dateString + Environment.NewLine +
                       Properties.Resources.Film_GetDisplayText_Reel____ + this.ReelNumber + Environment.NewLine +
                       Properties.Resources.Film_GetDisplayText_Feet__Regular8__ + String.Format(us, FeetReportingFormat, feetRegular8) + ")");
            }

            if(feetRegular8 < 0.0125 && 
               feetSixteen  < 0.025 && feetSuper16 < 0.025 &&
               feetNine5    < 0.02487562189054726)
            {
                return(Properties.Resources.Film_GetDisplayText_Title__  + this.Title + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Date__  + dateString + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Reel____ + this.ReelNumber + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Feet__Super8__  + String.Format(us, FeetReportingFormat, feetSuper8) + ")");
            }

            if(feetRegular8 < 0.0125 && 
               feetSuper8   < 0.013888888888888888 && 
               feetSuper16  < 0.025 && 
               feetNine5    < 0.02487562189054726)
            {
                return(Properties.Resources.Film_GetDisplayText_Title__  + this.Title + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Date__  + dateString + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Reel____ + this.ReelNumber + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Feet__Sixteen__ + String.Format(us, FeetReportingFormat, feetSixteen) + ")");
            }
                 
            if(feetRegular8 < 0.0125 && 
               feetSuper8   < 0.013888888888888888 && 
               feetSixteen  < 0.025 && 
               feetNine5    < 0.02487562189054726)
            {
                return(Properties.Resources.Film_GetDisplayText_Title__ + this.Title + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Date__ + dateString + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Reel____ + this.ReelNumber + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Feet__Super_16_mm__ + String.Format(us, FeetReportingFormat, feetSuper16) + ")");
            }

            if(feetRegular8 < 0.0125 && 
               feetSuper8   < 0.013888888888888888 && 
               feetSixteen  < 0.025 && feetSuper16 < 0.025)
            {
                return(Properties.Resources.Film_GetDisplayText_Title__ + this.Title + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Date__ + dateString + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Reel____ + this.ReelNumber + Environment.NewLine +
                        Properties.Resources.Film_GetDisplayText_Feet__9_5_mm__ + String.Format(us, FeetReportingFormat, feetNine5)+ ")");
            }

            // The fall back position...
            return(Properties.Resources.Film_GetDisplayText_Title__ + this.Title + Environment.NewLine +
                   Properties.Resources.Film_GetDisplayText_Date__ + dateString + Environment.NewLine + 
                   Properties.Resources.Film_GetDisplayText_Reel____ + this.ReelNumber + Environment.NewLine +
                   Properties.Resources.Film_GetDisplayText_Feet__Regular8__ + String.Format(us, FeetReportingFormat, feetRegular8) + 
                                                  Properties.Resources.Film_GetDisplayText____Super8__ + String.Format(us, FeetReportingFormat, feetSuper8) + ")");
        } // GetDisplayText
        #endregion

        #region Public Owner Drawn Listbox Method member

        /// <summary>
        /// Measures an item of an owner drawn listbox.
        /// </summary>
        /// <param name="args">The MeasureItemEventArgs that came with the notification of the OnMeasureItem method.</param>
        /// <param name="width">The width of the .NET listbox.</param>
        public Size MeasureItem(MeasureItemEventArgs args, int width)
        {
            // Make sure the event arguments are not null...
            var e = GetEventArgs(args);
            var itemSize = new Size(width, 0);

            using (var font = new Font("Arial Narrow", 13.0f, FontStyle.Bold))
            {
                SizeF textSize = e.Graphics.MeasureString(this.Description, font, width);

                using (var noPreview = Properties.Resources.no_preview)
                { itemSize.Height = noPreview.Height + 30 + (int)(textSize.Height); }
            } // /.font

            return(itemSize);
        } // /.MeasureItem

        /// <summary>
        /// An overloaded virtual function that implements owned-drawn fixed-sized
        /// listbox drawing...
        /// </summary>
        /// <param name="args">The DrawItemEventArgs that came with the notification of the OnDrawItem method.</param>
        public void DrawItem(DrawItemEventArgs args)
        {
            // Make sure the event arguments are not null...
            var e = GetEventArgs(args);

            var imageRectangle = new Rectangle(e.Bounds.Left, 
                                               e.Bounds.Top,
                                               this.Thumbnail.Size.Width, 
                                               this.Thumbnail.Size.Height);

            // Erases images artifacts from item...
            using(var backgroundBrush = new SolidBrush(Color.Black)) 
            { e.Graphics.FillRectangle(backgroundBrush, e.Bounds); }

            using (var whiteBrush = new SolidBrush(Color.White))
            using (var blueBrush = new SolidBrush(Color.FromArgb(64, 68, 210)))
            using(var font = new Font("Arial Narrow", 13.0f, FontStyle.Bold))
            {   // Determine highlighting...
                var foregroundBrush = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? 
                                      whiteBrush : blueBrush;
                
                // Draw the preview image if available...
                e.Graphics.DrawImage(this.Thumbnail, imageRectangle, 
                                    0, 0, this.Thumbnail.Size.Width, 
                                    this.Thumbnail.Size.Height, GraphicsUnit.Pixel);

                // Build the reporting string...
                string displayString = GetDisplayText();

                SizeF titleSize = e.Graphics.MeasureString(displayString, font, 
                                                          e.Bounds.Width - 15 - this.Thumbnail.Size.Width);
                var titleRectangle = new RectangleF(e.Bounds.Left + this.Thumbnail.Size.Width + 15, 
                                                    e.Bounds.Top + (this.Thumbnail.Size.Height - titleSize.Height) / 2,
                                                    e.Bounds.Width - 15 - this.Thumbnail.Size.Width, 
                                                    this.Thumbnail.Size.Height);

                // Drawing the first part of the film path object complete i.e. the thumbnail image and the film information about the film.
                e.Graphics.DrawString(displayString, font, foregroundBrush, titleRectangle);

                // Get the film description...
                SizeF descSize = e.Graphics.MeasureString(this.Description, font, e.Bounds.Width);
                var descRectangle = new RectangleF(e.Bounds.Left, 
                                                    e.Bounds.Top + this.Thumbnail.Size.Height + 15, 
                                                    descSize.Width, 
                                                    descSize.Height);

                // Draw the description...
                e.Graphics.DrawString(this.Description, font, foregroundBrush, descRectangle);
            } // /.whitebrush_blueBrush_font
        }// /.DrawItem
        #endregion

        #region Dispose helper methods...

        /// <summary>
        /// Dispose of any resources if needed...
        /// </summary>
        /// <param name="disposing">Typically true, set to false to ignore resources and prevent a memory leak...</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed ) { return; }

            // Always check if we are disposing before we dispose of resources...
            if (disposing && this.Thumbnail != null) 
            { this.Thumbnail.Dispose(); this.Thumbnail = null; }

            // This object has been disposed...
            this.disposed = true;
        } // Dispose #1
        
        /// <summary>
        /// Disposes the objects by suppressing the finalizer on the Film object.
        /// </summary>
        public void Dispose() 
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        } // Dispose #2
             
        /// <summary>
        /// Destructor calls dispose with false...
        /// </summary>
        ~Film() { Dispose(false); }
        #endregion
    } // /.Film
} // /.root
