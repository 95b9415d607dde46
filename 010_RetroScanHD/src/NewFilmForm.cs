/*
 * A modal dialog for entering or editing a film's title, date, reel number, description and
 * thumbnail frame. Each constructor calls Initialize, which opens the film's frames with
 * FilmFile.Read and fills the controls; the track bar then picks which frame is scaled into the
 * preview. OK validates the title, checks that it is unique, and writes the edits into a separate
 * working Film with a newly built file name. Cancel resets that working film to the original
 * values, and Delete only returns Abort. Callers read the outcome through FilmUpdate, which
 * returns an independent copy, and through FinalFileName.
 */
#region Includes

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AlbumLibrary;
using Common;
using RetroScanHD.Controls;
using RetroScanHD.Properties;
#endregion

namespace RetroScanHD
{
    public class NewFilmForm : FlatForm
    {
        #region Inner window controls

        private IContainer components;

        #region Thumbnail UI Items

        private WhiteLabel   lblThumbnail;
        private PictureBox   pbxThumbnail;
        private BlueWhiteTrackBar tbrThumbnail;
        #endregion Thumbnail UI Items

        #region Title UI Items

        private WhiteLabel lblTitle;
        private TextBox    tbxTitle;
        #endregion Title UI Items

        #region Date UI Items

        private WhiteLabel lblDate;
        private DateTimePicker dtpDate;
        #endregion Date UI Items

        #region Reel UI Items

        private WhiteLabel lblReel;
        private NumericUpDown nudReel;
        #endregion Reel UI Items

        #region Description UI Items
        private WhiteLabel   lblDescription;
        private TextBox      tbxDescription;
        #endregion Description UI Items

        #region Control Buttons
        private LightBlueHighlightedButton btnOK;
        private LightBlueHighlightedButton btnCancel;
        private LightBlueHighlightedButton btnDeleteFilm;
        #endregion Control Buttons
        #endregion Inner window controls

        #region Instance Variables

        /// <summary>
        /// Reader over the film's stored frames. It is opened in Initialize and disposed by OK,
        /// Cancel, Release or Dispose, and GetFrame returns null once it is gone.
        /// </summary>
        private FilmFile filmRepresentation;

        /// <summary>
        /// Working copy filled in by the dialog. It holds only frame counts until OK or Cancel sets
        /// the rest, and this form disposes it.
        /// </summary>
        private Film filmUpdate;

        private IAlbumPhysical albumPhysical;

        private IAlbumLibraryMemory albumLibrary;

        /// <summary>
        /// Folder of the input film's file. It is used both for the rename uniqueness check and as
        /// the folder of the new file name.
        /// </summary>
        private string path;
        
        /// <summary>
        /// Original film information
        /// </summary>
        private Film original;

        /// <summary>
        /// Indicates whether or not this is from a new film call
        /// </summary>
        private bool newFilmCall;

        /// <summary>
        /// Album Title associated to the film
        /// </summary>
        private readonly string _albumTitle;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The form owns the reader and the working copy; a copy taken through FilmUpdate
                // is separate and survives this disposal.
                if (filmRepresentation != null)
                {
                    filmRepresentation.Dispose();
                }

                if (filmUpdate != null)
                {
                    filmUpdate.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize the components of the new film form
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(NewFilmForm));
            this.lblThumbnail = new WhiteLabel();
            this.pbxThumbnail = new System.Windows.Forms.PictureBox();
            this.tbrThumbnail = new BlueWhiteTrackBar();
            this.lblTitle = new WhiteLabel();
            this.tbxTitle = new System.Windows.Forms.TextBox();
            this.lblDate = new WhiteLabel();
            this.dtpDate = new System.Windows.Forms.DateTimePicker();
            this.lblReel = new WhiteLabel();
            this.nudReel = new System.Windows.Forms.NumericUpDown();
            this.lblDescription = new WhiteLabel();
            this.tbxDescription = new System.Windows.Forms.TextBox();
            this.btnOK = new LightBlueHighlightedButton();
            this.btnCancel = new LightBlueHighlightedButton();
            this.btnDeleteFilm = new LightBlueHighlightedButton();
            ((System.ComponentModel.ISupportInitialize)(this.pbxThumbnail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudReel)).BeginInit();
            this.SuspendLayout();
            // 
            // lblThumbnail
            this.lblThumbnail.AllowVisible = null;
            resources.ApplyResources(this.lblThumbnail, "lblThumbnail");
            this.lblThumbnail.ForeColor = System.Drawing.Color.White;
            this.lblThumbnail.Name = "lblThumbnail";
            // 
            // pbxThumbnail
            // 
            resources.ApplyResources(this.pbxThumbnail, "pbxThumbnail");
            this.pbxThumbnail.Name = "pbxThumbnail";
            this.pbxThumbnail.TabStop = false;
            // 
            // tbrThumbnail
            // 
            this.tbrThumbnail.AllowScroll = null;
            resources.ApplyResources(this.tbrThumbnail, "tbrThumbnail");
            this.tbrThumbnail.Name = "tbrThumbnail";
            this.tbrThumbnail.ValueChanged += new System.EventHandler(this.tbrThumbnail_ValueChanged);
            // 
            // lblTitle
            // 
            this.lblTitle.AllowVisible = null;
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Name = "lblTitle";
            // 
            // tbxTitle
            // 
            this.tbxTitle.BackColor = System.Drawing.Color.Black;
            this.tbxTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbxTitle, "tbxTitle");
            this.tbxTitle.ForeColor = System.Drawing.Color.White;
            this.tbxTitle.Name = "tbxTitle";
            // 
            // lblDate
            // 
            this.lblDate.AllowVisible = null;
            resources.ApplyResources(this.lblDate, "lblDate");
            this.lblDate.ForeColor = System.Drawing.Color.White;
            this.lblDate.Name = "lblDate";
            // 
            // dtpDate
            // 
            resources.ApplyResources(this.dtpDate, "dtpDate");
            this.dtpDate.CalendarForeColor = System.Drawing.Color.Black;
            this.dtpDate.CalendarMonthBackground = System.Drawing.Color.Black;
            this.dtpDate.CalendarTitleBackColor = System.Drawing.Color.Black;
            this.dtpDate.CalendarTitleForeColor = System.Drawing.Color.Black;
            this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDate.MaxDate = new System.DateTime(3000, 12, 31, 0, 0, 0, 0);
            this.dtpDate.MinDate = new System.DateTime(1878, 1, 1, 0, 0, 0, 0);
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.ShowUpDown = true;
            this.dtpDate.Value = new System.DateTime(1878, 1, 1, 0, 0, 0, 0);
            // 
            // lblReel
            // 
            this.lblReel.AllowVisible = null;
            resources.ApplyResources(this.lblReel, "lblReel");
            this.lblReel.ForeColor = System.Drawing.Color.White;
            this.lblReel.Name = "lblReel";
            // 
            // nudReel
            // 
            this.nudReel.BackColor = System.Drawing.Color.Black;
            this.nudReel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.nudReel, "nudReel");
            this.nudReel.ForeColor = System.Drawing.Color.White;
            this.nudReel.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.nudReel.Name = "nudReel";
            // 
            // lblDescription
            // 
            this.lblDescription.AllowVisible = null;
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.ForeColor = System.Drawing.Color.White;
            this.lblDescription.Name = "lblDescription";
            // 
            // tbxDescription
            // 
            this.tbxDescription.BackColor = System.Drawing.Color.Black;
            this.tbxDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbxDescription, "tbxDescription");
            this.tbxDescription.ForeColor = System.Drawing.Color.White;
            this.tbxDescription.Name = "tbxDescription";
            // 
            // btnOK
            this.btnOK.AllowPress = null;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.FlatAppearance.BorderSize = 0;
            this.btnOK.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnOK.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(88)))), ((int)(((byte)(76)))), ((int)(((byte)(220)))));
            this.btnOK.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnOK.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(38)))), ((int)(((byte)(110)))));
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.AllowPress = null;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(88)))), ((int)(((byte)(76)))), ((int)(((byte)(220)))));
            this.btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnCancel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(38)))), ((int)(((byte)(110)))));
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // btnDeleteFilm
            //
            this.btnDeleteFilm.AllowPress = null;
            resources.ApplyResources(this.btnDeleteFilm, "btnDeleteFilm");
            this.btnDeleteFilm.FlatAppearance.BorderSize = 0;
            this.btnDeleteFilm.FlatAppearance.CheckedBackColor = System.Drawing.Color.Black;
            this.btnDeleteFilm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(88)))), ((int)(((byte)(76)))), ((int)(((byte)(220)))));
            this.btnDeleteFilm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            this.btnDeleteFilm.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(38)))), ((int)(((byte)(110)))));
            this.btnDeleteFilm.Name = "btnDeleteFilm";
            this.btnDeleteFilm.UseVisualStyleBackColor = true;
            this.btnDeleteFilm.Click += new System.EventHandler(this.btnDeleteFilm_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnDeleteFilm);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbxDescription);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.nudReel);
            this.Controls.Add(this.lblReel);
            this.Controls.Add(this.dtpDate);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.tbxTitle);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.tbrThumbnail);
            this.Controls.Add(this.pbxThumbnail);
            this.Controls.Add(this.lblThumbnail);
            this.Name = "NewFilmForm";
            ((System.ComponentModel.ISupportInitialize)(this.pbxThumbnail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudReel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #region Instance Properties

        public Film FilmUpdate
        {
            get
            {
                // Builds a new Film with a cloned thumbnail, so the caller owns an object that
                // outlives the form. If any copy step throws, finally disposes the half-built
                // film. On success film is set to null first, so the returned copy is not
                // disposed.
                Film film = null;

                try
                {
                    film = new Film();
                    film.Title = filmUpdate.Title;
                    film.Timeframe = filmUpdate.Timeframe;
                    film.Description = filmUpdate.Description;
                    film.FileName = filmUpdate.FileName;
                    film.FileNameVersionNumber = filmUpdate.FileNameVersionNumber;
                    film.ThumbnailIndex = filmUpdate.ThumbnailIndex;
                    film.ReelNumber = filmUpdate.ReelNumber;
                    film.Regular8Frames = filmUpdate.Regular8Frames;
                    film.Super8Frames = filmUpdate.Super8Frames;
                    film.SixteenFrames = filmUpdate.SixteenFrames;
                    film.SuperFrames = filmUpdate.SuperFrames;
                    film.NineFrames = filmUpdate.NineFrames;
                    // Thumbnail is assigned only by the OK and Cancel handlers, so this getter
                    // expects one of them to have run.
                    film.Thumbnail = (Image)filmUpdate.Thumbnail.Clone();
                    Film result = film;
                    film = null;
                    return result;
                }
                finally
                {
                    if (film != null)
                    {
                        film.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Final file name of the film; this is important so that one can read in the file if met that contidion
        /// 
        /// </summary>
        public String FinalFileName
        {
            get
            {                
                // OK sets this to the newly built name in the film's folder, and Cancel sets it
                // back to the original file name.
                return filmUpdate.FileName;                
            }
        }
        #endregion Instance Properties

        /// <summary>
        /// Procedural usage of dispose; this is critical because when you are popping-up the dialog and you are loading a film, it has an active reader;
        /// </summary>
        public void Release()
        {
            // Frees the reader while the dialog may still be open. After this, GetFrame returns
            // null and the preview no longer changes.
            filmRepresentation.Dispose();
            filmRepresentation = null;
        }

        /// <summary>
        /// Populates all of the controls on the new film form
        /// </summary>
        /// <param name="film">Film object to retrieve information from</param>
        private void PopulateControls(Film film)
        {
            tbxTitle.Text = film.Title;
            DateTimeOffset dateTimeOffset;
            // A Timeframe that does not parse, including null, falls back to today's date.
            if (!DateTimeOffset.TryParse(film.Timeframe , out dateTimeOffset))
            {
                dateTimeOffset = DateTimeOffset.Now;
            }
            // A date outside the picker's 1878 to 3000 range, or a reel number outside 0 to 999 on
            // the next line, makes the control throw.
            dtpDate.Value = dateTimeOffset.Date;
            nudReel.Value = film.ReelNumber;
            tbxDescription.Text = film.Description;

            // An out-of-range thumbnail index is reset on the film that was passed in, so the
            // original film changes too. For example, index 60 with 50 frames becomes 0 and the
            // track bar runs from 0 to 49.
            if (film.ThumbnailIndex >= filmRepresentation.Count)
            {
                film.ThumbnailIndex = 0;
            }
            tbrThumbnail.Minimum = 0;
            tbrThumbnail.Maximum = (int)filmRepresentation.Count - 1;
            tbrThumbnail.Value = film.ThumbnailIndex;

            // The old preview is disposed before it is replaced because each GetFrame call returns
            // a new bitmap owned by the caller.
            if (pbxThumbnail.Image != null)
            {
                pbxThumbnail.Image.Dispose();
                pbxThumbnail.Image = null;
            }

            pbxThumbnail.Image = GetFrame(film.ThumbnailIndex);
        }

        /// <summary>
        /// Retrieves the needed frame from the collection of frames within the film
        /// </summary>
        /// <param name="index">Index of the frame</param>
        /// <returns>Frame</returns>
        private Image GetFrame(int index)
        {
            // Returns null when the reader is closed or the index is past the last frame.
            if (filmRepresentation == null || index >= filmRepresentation.Count)
            {
                return null;
            }

            Image image = null;

            try
            {
                // The stream and the decoded frame are disposed here. The frame is redrawn onto a
                // new bitmap, so the result does not depend on the stream staying open.
                using (Stream stream = filmRepresentation[index])
                {
                    using (Image frame = Image.FromStream(stream))
                    {
                        // Every thumbnail is a 120 by 90 pixel 24-bit image, and the whole frame
                        // is stretched to fit whatever its aspect ratio.
                        image = new Bitmap(120, 90, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        
                        using (Graphics g = Graphics.FromImage(image))
                        {
                            using (Pen pen = new Pen(Color.White, 1))
                            {
                                pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                                Rectangle source = new Rectangle(0, 0, frame.Width, frame.Height);
                                Rectangle destination = new Rectangle(0, 0, image.Width, image.Height);

                                g.DrawImage(frame,
                                            destination,
                                            source,
                                            GraphicsUnit.Pixel);
                                // The one-pixel white border runs along the outermost pixels, x 0
                                // to 119 and y 0 to 89.
                                g.DrawRectangle(pen, 0, 0, image.Width - 1, image.Height - 1);
                            }
                        }
                    }
                }
                
                // Clearing image keeps the finally block from disposing the bitmap handed to the
                // caller, while an exception above leaves it set so it gets disposed.
                Image result = image;
                image = null;
                return result;
            }
            finally
            {
                if (image != null)
                {
                    image.Dispose();
                }
            }
        }

        /// <summary>
        /// Initialize the member variables of the new film form
        /// </summary>
        /// <param name="inputFilm">Film to update</param>
        /// <param name="physical">Physical control for file naming</param>
        /// <param name="library">Library to check against</param>
        /// <param name="newFilm">Indicates whether or not this is from a new file call</param>
        private void Initialize(Film inputFilm, IAlbumPhysical physical, IAlbumLibraryMemory library, bool newFilm)
        {
            // Any null argument makes Initialize return silently, leaving the controls empty and
            // the fields unset.
            if (physical == null)
            {
               
                return;
            }
                        
            if (library == null)
            {
                return;
            }

            if (inputFilm == null)
            {
                return;
            }

            newFilmCall = newFilm;
            original = inputFilm;
            albumPhysical = physical;
            albumLibrary = library;

            // get the path to the underlying film; this is needed to detemrine there there is already a file named with the film
            path = System.IO.Path.GetDirectoryName(inputFilm.FileName);

            // Only the frame counts are copied now; OK or Cancel sets every other field of the
            // working copy.
            filmUpdate = new Film();
            filmUpdate.Regular8Frames = inputFilm.Regular8Frames;
            filmUpdate.Super8Frames = inputFilm.Super8Frames;
            filmUpdate.SixteenFrames = inputFilm.SixteenFrames;
            filmUpdate.SuperFrames = inputFilm.SuperFrames;
            filmUpdate.NineFrames = inputFilm.NineFrames;
            // The track bar starts at a single position, and PopulateControls then widens it to
            // the frame count.
            tbrThumbnail.Minimum = 0;
            tbrThumbnail.Maximum = 0;
            // 40 matches the title length limit checked in btnOK_Click.
            tbxTitle.MaxLength = 40;
            tbxDescription.MaxLength = 255;
            // The reader must be open before PopulateControls, which reads the frame count and the
            // first preview from it.
            filmRepresentation = FilmFile.Read(inputFilm.FileName);
            PopulateControls(inputFilm);
        }

        /// <summary>
        /// Can not use the Hiden constructor
        /// </summary>
        private NewFilmForm():base()
        {
        }
        #region Constructor
        
        /// <summary>
        /// Constructor for the new film form
        /// </summary>
        /// <param name="inputFilm">Film to operate on</param>
        /// <param name="physical">Physical control for file naming</param>
        /// <param name="library">Library to check against</param>
        /// <param name="albumTitle">Title of album</param>
        public NewFilmForm(Film inputFilm, IAlbumPhysical physical, IAlbumLibraryMemory library, string albumTitle)
        {
            InitializeComponent();
            // Editing an existing film: renames are checked against files in the folder, and the
            // delete button is shown.
            Initialize(inputFilm, physical, library, false);
            _albumTitle = albumTitle;
            btnDeleteFilm.Visible = true;
        }

        /// <summary>
        /// Constructor for the new film form
        /// </summary>
        /// <param name="inputFilm">Film to operate on</param>
        /// <param name="physical">Physical control for file naming</param>
        /// <param name="library">Library to check against</param>
        /// <param name="albumTitle">Title of album</param>
        /// <param name="newFilm">Indicates whether or not this is from a new file call</param>
        public NewFilmForm(Film inputFilm, IAlbumPhysical physical, IAlbumLibraryMemory library, string albumTitle,
            bool newFilm)
        {
            InitializeComponent();
            // With newFilm true, the delete button is hidden and Cancel first asks whether to
            // delete the capture.
            Initialize(inputFilm, physical, library, newFilm);
            _albumTitle = albumTitle;
            btnDeleteFilm.Visible = false;
        }
        #endregion

        #region User Events

        /// <summary>
        /// User selected a new frame to use as the thumbnail
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        private void tbrThumbnail_ValueChanged(object sender, EventArgs e)
        {
            // Runs the same dispose-then-replace step as PopulateControls each time the track bar
            // value changes.
            if (pbxThumbnail.Image != null)
            {
                pbxThumbnail.Image.Dispose();
                pbxThumbnail.Image = null;
            }

            pbxThumbnail.Image = GetFrame(tbrThumbnail.Value);
        }

        /// <summary>
        /// User wishes to make the album official with the updated information
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // RS-766: Not allow the user to input a filename with "." extensions in it
            List<char> invalidChars = new List<char>(Path.GetInvalidFileNameChars()) { '.' };
            // Rejects empty, blank or over-40-character titles, and titles with a character not
            // allowed in file names or a dot, because the title is used as a file-name pattern
            // below.
            if (String.IsNullOrEmpty(tbxTitle.Text) || String.IsNullOrWhiteSpace(tbxTitle.Text)
                || tbxTitle.Text.Length > 40 || tbxTitle.Text.IndexOfAny(invalidChars.ToArray()) != -1)
            {
                FlatForm.ShowMessage(Resources.NewFilmForm_btnOK_Click_Please_provide_a_film_title_with_no_special_characters_);
                return;
            }

            // A new capture is checked against the album library by album title and film title,
            // not against the folder.
            if (newFilmCall)
            {
                // there is an issue...need to make sure that a folder doesn't exist already with the naming convention
                if (albumLibrary.HasFilm(_albumTitle, tbxTitle.Text))
                {
                    FlatForm.ShowMessage(Resources.NewFilmForm_btnOK_Click_A_film_by_that_title_already_exists__Please_select_another_title_);
                    tbxTitle.Focus();
                    tbxTitle.SelectAll();
                    return;
                }
            }
            // For an existing film with a changed title, any file in the folder named with the new
            // title and a dot blocks the save; for example, Beach matches Beach.avi. An unchanged
            // title skips this check.
            if (!newFilmCall && original.Title != tbxTitle.Text) // new title, see if it is uniqu
            {
                var files = Directory.GetFiles(path, tbxTitle.Text + ".*");
                if (files.Length > 0)
                {
                    FlatForm.ShowMessage(Resources.NewFilmForm_btnOK_Click_A_film_by_that_title_already_exists__Please_select_another_title_);
                    tbxTitle.Focus();
                    tbxTitle.SelectAll();
                    return;
                }
            }

            // update the values of the film update
            filmUpdate.Title = tbxTitle.Text;
            // Stored as a short date string in the current culture, which PopulateControls parses
            // back with DateTimeOffset.TryParse.
            filmUpdate.Timeframe = dtpDate.Value.ToShortDateString();
            filmUpdate.ReelNumber = (int)nudReel.Value;
            filmUpdate.ThumbnailIndex = tbrThumbnail.Value;
            // A new bitmap from the reader, so it must be taken before the reader is disposed
            // below.
            filmUpdate.Thumbnail = GetFrame(tbrThumbnail.Value);
            filmUpdate.Description = tbxDescription.Text;
            // Copied before the file name is built, because GetFilmPhysicalName receives the whole
            // working copy.
            filmUpdate.FileNameVersionNumber = original.FileNameVersionNumber; // set the same
            // The new name is always placed in the original film's folder.
            filmUpdate.FileName = Path.Combine(path, albumPhysical.GetFilmPhysicalName(filmUpdate));
            
            // Closed here so the reader is not left open once the dialog returns.
            if (filmRepresentation != null)
            {
                filmRepresentation.Dispose();
                filmRepresentation = null;
            }

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// User wishes to cancel the new film operation
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // not providing the correct information like name so it will be deleted
            if (newFilmCall)
            {
                // For a new capture, answering No keeps the dialog open and restores nothing.
                if (DialogResult.No == FlatForm.ShowYesNo(Resources.NewFilmForm_btnCancel_Click_Warning__If_you_exit_without_providing_a_unique_name_for_your_capture__it_will_be_deleted__Do_you_wish_to_delete_your_capture_, this))
                {
                    return;
                }
            }
            // changes the film update now to the original
            filmUpdate.Title = original.Title;
            // Reset to the original values so a caller reading FilmUpdate after Cancel sees the
            // film unchanged.
            filmUpdate.Timeframe = original.Timeframe;
            filmUpdate.ReelNumber = original.ReelNumber;
            filmUpdate.ThumbnailIndex = original.ThumbnailIndex;
            // The original thumbnail is cloned so the working copy owns its own bitmap. With no
            // thumbnail, one is built from the reader, which is still open here.
            filmUpdate.Thumbnail = original.Thumbnail == null ? GetFrame(original.ThumbnailIndex) : (Bitmap)original.Thumbnail.Clone();
            filmUpdate.Description = original.Description;
            filmUpdate.FileName = original.FileName;
            filmUpdate.FileNameVersionNumber = original.FileNameVersionNumber;

            if (filmRepresentation != null)
            {
                filmRepresentation.Dispose();
                filmRepresentation = null;
            }

            DialogResult = DialogResult.Cancel;
        }

        private void btnDeleteFilm_Click(object sender, EventArgs e)
        {
            // Only asks for confirmation and returns Abort. This form deletes nothing and leaves
            // the working copy and the reader as they are.
            if (DialogResult.No == FlatForm.ShowYesNo(Properties.Resources.NewFilmForm_DeleteFilm, this))
                return;
            else
                this.DialogResult = DialogResult.Abort;
        }

        #endregion
    }
}
