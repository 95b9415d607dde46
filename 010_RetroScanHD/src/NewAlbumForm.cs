/*
 * Collects an album title and year in a modal dialog and reports the outcome through DialogResult:
 * OK once the title passes every check, Cancel from the designer-wired cancel button, and Abort
 * when deletion is confirmed. Title and Timeframe read and write the controls directly, so a
 * caller fills them before showing the dialog and reads them after it closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlbumLibrary;
using RetroScanHD.Controls;
using RetroScanHD.Properties;

namespace RetroScanHD
{
    public partial class NewAlbumForm : FlatForm
    {
        #region Public Properties

        public String Title
        {
            get { return tbxAlbumTitle.Text; }
            set { tbxAlbumTitle.Text = value; }
        }

        public int Timeframe
        {
            get { return (int) nudAlbumYear.Value; }
            // NumericUpDown throws ArgumentOutOfRangeException outside its Minimum and Maximum,
            // which the designer sets to 1878 and 3000, so a value of 1850 throws.
            set { nudAlbumYear.Value = value; }
        }

        #endregion

        #region Constructor

        public NewAlbumForm()
        {
            InitializeComponent();
            btnDeleteAlbum.Visible = false;
        }

        public NewAlbumForm(Album album)
        {
            InitializeComponent();
            if (album == null) return;
            Title = album.Title;
            int num;
            // The delete button becomes visible only when Timeframe parses as an integer;
            // otherwise the year keeps its designer value of 1974.
            if (!int.TryParse(album.Timeframe, out num)) return;
            Timeframe = num;
            btnDeleteAlbum.Visible = true;
        }

        #endregion

        #region GUI event handlers

        private void nudAlbumYear_Enter(object sender, EventArgs e)
        {
            // Selecting all the text lets a typed year replace the old one.
            nudAlbumYear.Select(0, nudAlbumYear.Text.Length);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Checks run in order, and the first failure returns without setting DialogResult, so
            // the dialog stays open; a 41-character title fails the length check.
            if (tbxAlbumTitle.Text == null || String.IsNullOrWhiteSpace(tbxAlbumTitle.Text))
            {
                ShowMessage(Resources.NewAlbumForm_btnOK_Click_Your_album_title_must_not_be_blank_);
                return;
            }
            if (tbxAlbumTitle.Text.Length > 40)
            {
                ShowMessage(Resources.NewAlbumForm_btnOK_Click_Your_album_title_is_too_long_);
                tbxAlbumTitle.Focus();
                tbxAlbumTitle.Select(0, tbxAlbumTitle.Text.Length);
                return;
            }

            var illegal = new List<Char>(System.IO.Path.GetInvalidFileNameChars()) {'.'};
            if (-1 != tbxAlbumTitle.Text.IndexOfAny(illegal.ToArray()))
            {
                ShowMessage(Resources.NewAlbumForm_btnOK_Click_Your_album_title_contains_illegal_characters_);
                tbxAlbumTitle.Focus();
                tbxAlbumTitle.Select(0, tbxAlbumTitle.Text.Length);
                return;
            }
            // An all-space title never gets here because the blank check already caught it, but "
            // Home" fails here.
            if (tbxAlbumTitle.Text.StartsWith(" ", StringComparison.OrdinalIgnoreCase)
                || tbxAlbumTitle.Text.EndsWith(" ", StringComparison.OrdinalIgnoreCase))
            {
                ShowMessage(Resources.NewAlbumForm_btnOK_Click_Please_remove_any_leading_or_trailing_spaces_from_your_album_name_);
                tbxAlbumTitle.Focus();
                tbxAlbumTitle.Select(0, tbxAlbumTitle.Text.Length);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        #endregion

        private void btnDeleteAlbum_Click(object sender, EventArgs e)
        {
            if (DialogResult.No == ShowYesNo(Resources.NewAlbumForm_DeleteAlbum, this)) return;
            // Abort closes the dialog and keeps deletion distinct from OK and Cancel.
            DialogResult = DialogResult.Abort;
        }
    }
}
