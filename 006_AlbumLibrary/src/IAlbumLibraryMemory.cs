using System;
using System.Collections.Generic;

namespace AlbumLibrary
{
    public interface IAlbumLibraryMemory : IDisposable
    {
        /// <summary>
        /// Clears the entire library.
        /// </summary>
        void Clear();

        /// <summary>
        /// Has album?
        /// </summary>
        /// <param name="albumTitle">Album title.</param>
        /// <returns>Yes; album is found, no; album is not found.</returns>
        bool HasAlbum(string albumTitle);

        /// <summary>
        /// Has film?
        /// </summary>
        /// <param name="albumTitle">Album title.</param>
        /// <param name="filmTitle">Title of film.</param>
        /// <returns>Yes; film found; no; film is not found.</returns>
        bool HasFilm(string albumTitle, string filmTitle);

        /// <summary>
        /// Retrieves the list of albums based on current sort method.
        /// </summary>
        /// <returns>List of albums.</returns>
        IEnumerable<Album> AllAlbums();

        /// <summary>
        /// Gets the album information.
        /// </summary>
        /// <param name="albumTitle">Album title.</param>
        /// <returns>Album information, exception occurs if not found.</returns>
        Album GetAlbum(string albumTitle);

        /// <summary>
        /// Gets the films.
        /// </summary>
        /// <param name="albumTitle">Album title.</param>
        /// <returns>Films in album, exception if error occurs.</returns>
        IEnumerable<Film> GetFilms(string albumTitle);

        /// <summary>
        /// Adds the album.
        /// </summary>
        void AddAlbum(Album album);

        /// <summary>
        /// Removes the album.
        /// </summary>
        /// <param name="albumTitle">Album title.</param>
        void RemoveAlbum(string albumTitle);

        /// <summary>
        /// Updates the album.
        /// </summary>
        /// <param name="albumTitle">Album title.</param>
        /// <param name="album">Album.</param>
        void UpdateAlbum(string albumTitle, Album album);

        /// <summary>
        /// Adds the film.
        /// </summary>
        /// <param name="albumTitle">Album title.</param>
        /// <param name="film">Film.</param>
        void AddFilm(string albumTitle, Film film);

        /// <summary>
        /// Removes the film.
        /// </summary>
        /// <param name="albumTitle">Album title.</param>
        /// <param name="filmTitle">Film title.</param>
        void RemoveFilm(string albumTitle, string filmTitle);

        /// <summary>
        /// Updates the film.
        /// </summary>
        /// <param name="albumTitle">Album title.</param>
        /// <param name="filmTitle">Film title.</param>
        /// <param name="film">Film.</param>
        void UpdateFilm(string albumTitle, string filmTitle, Film film);

        /// <summary>
        /// Validates the film.
        /// </summary>
        /// <param name="film">Film.</param>
        /// <returns>True; valid, false, invalid.</returns>
        bool ValidateFilm(Film film);
    }
}
