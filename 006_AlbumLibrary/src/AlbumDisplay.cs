using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using AlbumLibrary.Properties;

namespace AlbumLibrary
{
    /// <summary>
    /// This class implements IAlbumDisplay.
    /// </summary>
    public class AlbumDisplay : ListBox, IAlbumDisplay
    {
        #region fields

        /// <summary>
        /// This is the AlbumLibrary for this control.
        /// </summary>
        private IAlbumLibraryMemory library;

        /// <summary>
        /// This is the album that is "active" in the control.
        /// It will display the albums by default.
        /// If the album is "set", then this control will only display the films contained in that album.
        /// A blank string means the album is "not set"  (i.e. the control will display albums).
        /// </summary>
        private string activeAlbum;

        /// <summary>
        /// This is the SortType that should be used to sort list items.
        /// </summary>
        private SortType sortMethod;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion fields
        #region accessors

        public Func<bool> AllowClick { get; set; }
        
        /// <summary>
        /// This is the album that is "active" in the control.
        /// It will display the albums by default.
        /// If the album is "set", then this control will only display the films contained in that album.
        /// A blank string means the album is "not set"  (i.e. the control will display albums).
        /// </summary>
        public string ActiveAlbum
        {
            get { return activeAlbum; }
            set
            {
                // Exit if the album is already set.
                if (value == activeAlbum) { return; }

                // Validate/Throw.
                if ((null        != value    ) && 
                    (!string.IsNullOrWhiteSpace(value)) &&
                    (!library.HasAlbum(value)))
                {
                    throw new InvalidOperationException("The album is not valid.");
                }

                // Set and update.
                activeAlbum = value;
                UpdateList();
            }
        }

        /// <summary>
        /// This is the SortType to use for sorting items.
        /// </summary>
        public SortType SortMethod
        {
            get { return sortMethod; }
            set
            {
                // Exit if already set.
                if (value == sortMethod) { return; }

                // Set and sort.
                sortMethod = value;
                Sort();
                Refresh();
            }
        }

        #endregion accessors
        #region IAlbumDisplayBox methods

        /// <summary>
        /// This method initializes the object to a particular AlbumLibrary.
        /// </summary>
        /// <param name="albumLibrary">The albumLibrary to use.</param>
        public void Initialize(IAlbumLibraryMemory albumLibrary)
        {
            // Validate.
            if (null == albumLibrary) { throw new ArgumentNullException("albumLibrary"); }
            library = albumLibrary;
        }

        /// <summary>
        /// This method refreshes the contents of the control.
        /// </summary>
        public override void Refresh()
        {
            UpdateList();

            // Hack to account for a possible change in the height of each (owner draw) item in the list.
            DrawMode = DrawMode.Normal;
            DrawMode = DrawMode.OwnerDrawVariable;
            base.Refresh();
        }

        #endregion IAlbumDisplayBox methods
        #region constructors

        public AlbumDisplay()
        {
            InitializeComponent();

            AllowClick  = null;

            // AlbumDisplayBox initialization.
            BackColor     = Color.Black;
            BorderStyle   = BorderStyle.None;
            DrawMode      = DrawMode.OwnerDrawVariable;
            IntegralHeight = false; // Mono would cut the height to whole ItemHeights (set in OnMeasureItem); Windows ignores it here.
            activeAlbum   = string.Empty;
            sortMethod    = SortType.TitleAscending;
        }

        #endregion constructors
        #region methods
        #region overrides

        /// <summary>
        /// This method is called to find the size of a given item.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            MeasureItemEventArgs properArguments = GetEventArgs(e);
            
            if ((-1 == properArguments.Index) || (Items.Count < 1)) { return; }

            IOwnerDrawListBoxItem iItem = Items[properArguments.Index] as IOwnerDrawListBoxItem;
            if (null == iItem) { return; }

            Size itemSize = iItem.MeasureItem(properArguments, this.ClientRectangle.Width);            
            properArguments.ItemWidth  = itemSize.Width;
            properArguments.ItemHeight = itemSize.Height;

            // Mono's ListBox scrolls by pages of (height / ItemHeight) items: keep ItemHeight the tallest item's height.
            ItemHeight = Math.Max(ItemHeight, Math.Min(itemSize.Height, 255));
        }

        /// <summary>
        /// This method returns the given arguments if they are of the right type
        /// and non-null.
        /// </summary>
        /// <typeparam name="TEventArgs">The type of the arguments.</typeparam>
        /// <param name="e">The arguments.</param>
        /// <returns>The arguments.</returns>
        private static TEventArgs GetEventArgs<TEventArgs>(TEventArgs e)
            where TEventArgs : class
        {
            if (null == e) { throw new ArgumentNullException("e"); }
            return e;
        }

        /// <summary>
        /// This method is called to draw one of the items in the list.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            DrawItemEventArgs properArguments = GetEventArgs(e);

            if ((-1 == properArguments.Index) || (Items.Count < 1)) { return; }

            IOwnerDrawListBoxItem iItem = Items[properArguments.Index] as IOwnerDrawListBoxItem;
            if (null == iItem) { return; }

            iItem.DrawItem(properArguments);
        }

        /// <summary>
        /// This method selects an item in the list with the given title.
        /// </summary>
        /// <param name="title">The title of the item.</param>
        public void SelectItem(string title)
        {
            // Exit if nothing to do.
            if ((null == title) || 
                (string.IsNullOrWhiteSpace(title))) { return; }

            // Find the item.            
            IEnumerable<IOwnerDrawListBoxItem> matches = 
                Items.Cast<IOwnerDrawListBoxItem>().Where(delegate(IOwnerDrawListBoxItem i)
                {
                    return (i.Title == title);
                });
            IOwnerDrawListBoxItem match = matches.FirstOrDefault();

            // Exit if not found.
            if (null == match) { return; }

            // Select the item.    
            SelectedItem = match;
        }

        /// <summary>
        /// This method updates the list of items to display, based on the active album.
        /// </summary>
        private void UpdateList()
        {
            // Mono's ListBox calls Refresh while the designer sets FormattingEnabled, before Initialize.
            if (null == library) { return; }

            // Suspend the layout.
            this.SuspendLayout();

            // Save the currently selected album.
            string selectedAlbum = (null != SelectedItem) ? ((IOwnerDrawListBoxItem)SelectedItem).Title : null;

            Items.Clear();
            ItemHeight = 1; // Grows to the tallest item again as the new items are measured.
            
            // Add the album or the films to the list.
            if ((string.IsNullOrWhiteSpace(activeAlbum)) || (!library.HasAlbum(activeAlbum)))
            {
                SetViewOfAllAlbums();
            }
            else
            {
                SetViewOfSpecificAlbum(activeAlbum);
            }

            // Sort the items.
            Sort();

            SelectItem(selectedAlbum);

            // Resume the layout.
            this.ResumeLayout();
        }

        /// <summary>
        /// This method adds all albums to the list.
        /// </summary>
        private void SetViewOfAllAlbums()
        {
            // Add the "New Album..." entry.  
            // It will just have a blank title, timeframe and folder name, and 0 feet.
            Album newAlbumEntry = new Album()
            {
                Title      = string.Empty,
                Timeframe  = string.Empty,
                Feet       = 0,
                FolderName = string.Empty
            };

            Items.Add(newAlbumEntry);

            // Add the existing albums.
            IEnumerable<Album> albums = library.AllAlbums();            
            foreach(Album a in albums)
            {
                Items.Add(a);
            }
        }

        /// <summary>
        /// This method adds the films contained in a particular album to the list.
        /// </summary>
        /// <param name="albumTitle">The title of the album to view.</param>
        private void SetViewOfSpecificAlbum(string albumTitle)
        {
            // Throw if the album doesn't exist.
            if (!library.HasAlbum(albumTitle)) { throw new InvalidOperationException("The album doesn't exist."); }

            // Add the films.
            IEnumerable<Film> films = library.GetFilms(albumTitle);
            foreach (Film f in films)
            {
                Items.Add(f);
            }
        }

        /// <summary>
        /// This method returns an (IComparable) object that specifies the item's value for the given comparison method.
        /// </summary>
        /// <typeparam name="TComparableObject">The (IOwnerDrawListBoxItem) type parameter.</typeparam>
        /// <param name="item">The item.</param>
        /// <param name="method">The comparison method.</param>
        /// <returns>The comparable object.</returns>
        private static IComparable GetComparisonObject<TComparableObject>(TComparableObject item, SortType method)
            where TComparableObject : IOwnerDrawListBoxItem
        {
            // Convert the item to either an album or film object so that we can get access to its properties.
            Album album = (typeof(Album) == item.GetType()) ? item as Album : null;
            Film  film  = (typeof(Film ) == item.GetType()) ? item as Film  : null;

            // Make sure we have a valid comparison.
            if ((null    == album) && (null    == film)) { throw new InvalidOperationException("Invalid comparison type."); }
            if ((null != album) && (SortType.NumberAscending  == method)) { throw new InvalidOperationException("Cannot sort album by number."); }
            if ((null != album) && (SortType.NumberDescending == method)) { throw new InvalidOperationException("Cannot sort album by number."); }

            // Determine what object we're going to return, based on the comparison method.
            object comparableObject;

            switch(method)
            {
                case SortType.TitleAscending:
                case SortType.TitleDescending:
                    comparableObject = (null != album) ? album.Title : film.Title;
                    break;

                case SortType.DateAscending:
                case SortType.DateDescending:
                    comparableObject = (null != album) ? album.Timeframe : film.Timeframe;
                    break;

                case SortType.NumberAscending:
                case SortType.NumberDescending:
                    comparableObject = (null != film) ? film.ReelNumber : 0;
                    break;

                default:
                    throw new InvalidOperationException("Invalid sort.");
            }

            // Return the object to use for comparisons.
            return comparableObject as IComparable;
        }

        /// <summary>
        /// This method compares two values.
        /// </summary>
        /// <typeparam name="TValue">The (IComparable) type parameter.</typeparam>
        /// <param name="itemA">The first item.</param>
        /// <param name="itemB">The second item.</param>
        /// <returns>-1, 0, or 1</returns>
        private static int Compare<TValue>(TValue itemA, TValue itemB)
            where TValue : IComparable
        {
            return itemA.CompareTo(itemB);
        }

        /// <summary>
        /// This method compares two items according to the current sort method.
        /// </summary>
        /// <typeparam name="TValue">The (IOwnerDrawListItem) type parameter.</typeparam>
        /// <param name="itemA">The first item.</param>
        /// <param name="itemB">The second item.</param>
        /// <returns>True / False.</returns>
        private bool ItemAIsLessThanItemB<TValue>(TValue itemA, TValue itemB)
            where TValue : IOwnerDrawListBoxItem
        {
            // Compare the proper text / numbers with the other.
            switch (sortMethod)
            {
                case SortType.TitleAscending:
                case SortType.DateAscending:
                case SortType.NumberAscending:
                    return (-1 == Compare(GetComparisonObject(itemA, sortMethod), 
                                          GetComparisonObject(itemB, sortMethod)));

                case SortType.TitleDescending:
                case SortType.DateDescending:
                case SortType.NumberDescending:
                    return (-1 == Compare(GetComparisonObject(itemB, sortMethod),
                                          GetComparisonObject(itemA, sortMethod)));

                default:
                    throw new InvalidOperationException("Invalid comparison.");
            }
        }

        /// <summary>
        /// This method sorts the items in the list.
        /// </summary>
        protected override void Sort()
        {
            // We want to keep the "New Album..." item pinned (if applicable) at the top.
            int numTopItemsToKeepPinned = (string.IsNullOrWhiteSpace(ActiveAlbum) || !library.HasAlbum(ActiveAlbum)) ? 3 : 2;
            int loopExitCount           = numTopItemsToKeepPinned - 2;

            // Exit if there's nothing to sort.
            if (Items.Count < numTopItemsToKeepPinned) { return; }

            // Apply bubble sort.
            bool switchMade;

            do
            {
                // Go through each item, and compare it to the one before it.  (We do not start at the beginning,
                // because we could exit the array.)  loopExitCount = 1 if we have a "New Album..." entry at the top,
                // and loopExitCount = 0 otherwise.
                // We need to keep that entry at the top.  
                // If that entry does not exist, then only films will exist in the list.
                switchMade = false;
                for (int i = (Items.Count - 1); i > loopExitCount; i--)
                {
                    // Initialize.
                    IOwnerDrawListBoxItem firstItem  = Items[i]     as IOwnerDrawListBoxItem;
                    IOwnerDrawListBoxItem secondItem = Items[i - 1] as IOwnerDrawListBoxItem;

                    // See if it's less than the one before it.  If so, switch them.               
                    if (ItemAIsLessThanItemB(firstItem, secondItem))
                    {                        
                        // Switch the two.
                        object storage = Items[i];
                        Items[i]       = Items[i - 1];
                        Items[i - 1]   = storage;

                        // Indicate the switch was made.
                        switchMade = true;
                    }
                }
            } while (switchMade);
        }

        protected override void OnClick(EventArgs e)
        {
            if ((null != AllowClick) &&
                (!AllowClick()))
            {
                return;
            }

            base.OnClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if ((null != AllowClick) &&
                (!AllowClick()))
            {
                return;
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if ((null != AllowClick) &&
                (!AllowClick()))
            {
                return;
            }

            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if ((null != AllowClick) &&
                (!AllowClick()))
            {
                return;
            }

            base.OnMouseDoubleClick(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if ((null != AllowClick) &&
                (!AllowClick()))
            {
                return;
            }

            base.OnSelectedIndexChanged(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if ((null != AllowClick) &&
                (!AllowClick()))
            {
                return;
            }

            base.OnMouseClick(e);
        }

        protected override void OnSelectedValueChanged(EventArgs e)
        {
            if ((null != AllowClick) &&
                (!AllowClick()))
            {
                return;
            }

            base.OnSelectedValueChanged(e);
        }

        protected override void DefWndProc(ref Message m)
        {
            // Mouse button messages (513 to 525), key messages (257 to 264),
            // reflected commands (8465) and WM_GETDLGCODE (135) are blocked
            // while clicks are not allowed.
            bool passEventToBaseClass = (((m.Msg <= 512) || (m.Msg >= 526)) &&
                                         ((m.Msg <= 256) || (m.Msg >= 265)) &&
                                         (m.Msg != 8465) &&
                                         (m.Msg != 135/*WM_GETDLGCODE*/));

            if ((null != AllowClick) &&
                (!AllowClick()) &&
                (!passEventToBaseClass))
            {
                return;
            }

            // Pass the message on.
            base.DefWndProc(ref m);
        }

        #endregion overrides

        #endregion methods

        #region Methods
        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Overrides
        #region InitializeComponent

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion InitializeComponent
        #endregion Methods
    }
}
