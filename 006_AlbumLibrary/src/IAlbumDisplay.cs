using System;

namespace AlbumLibrary
{
    public interface IAlbumDisplay
    {
        /// <summary>
        /// Allow user selection?
        /// </summary>
        Func<bool> AllowClick { get; set; }

        /// <summary>
        /// Gets or sets the active album.
        /// </summary>
        /// <value>The active album.</value>
        string ActiveAlbum { get; set; }

        /// <summary>
        /// Gets or sets the sorting method.
        /// </summary>
        /// <value>The sort method.</value>
        SortType SortMethod { get; set; }

        /// <summary>
        /// Initializes the display with the specified album(s).
        /// </summary>
        /// <param name="albumLibrary">Album library.</param>
        void Initialize(IAlbumLibraryMemory albumLibrary);

        /// <summary>
        /// Refreshes the current set of films.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Selects an individual item.
        /// </summary>
        /// <param name="title">Title of item.</param>
        void SelectItem(string title);
    }
}
