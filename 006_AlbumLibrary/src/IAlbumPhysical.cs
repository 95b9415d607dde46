namespace AlbumLibrary
{
    public interface IAlbumPhysical
    {
        /// <summary>
        /// Creates a physical representation of an album on disk if not exists already.
        /// </summary>
        /// <param name="album">Album to create.</param>
        void CreatePhysicalAlbum(Album album);

        /// <summary>
        /// Gets the album from physical file system.
        /// </summary>
        /// <param name="albumFolder">Path to album folder.</param>
        /// <returns>Album from folder; throws exception if failed.</returns>
        Album GetAlbumFromPhysical(string albumFolder);

        /// <summary>
        /// Parses a film from disk.
        /// </summary>
        /// <param name="filmFile">Film file to parse.</param>
        /// <returns>Film object; throws exception if failed.</returns>
        Film GetFilmFromPhysical(string filmFile);

        /// <summary>
        /// Updates the physical album.
        /// </summary>
        /// <param name="albumFolder">The album folder.</param>
        /// <param name="album">The album.</param>
        void UpdatePhysicalAlbum(string albumFolder, Album album);

        /// <summary>
        /// Updates the physical film.
        /// </summary>
        /// <param name="filmFile">The film file.</param>
        /// <param name="film">The film.</param>
        void UpdatePhysicalFilm(string filmFile, Film film);

        /// <summary>
        /// Gets the film physical name.
        /// </summary>
        /// <param name="film">The film object.</param>
        /// <returns>Physical filename of the film.</returns>
        string GetFilmPhysicalName(Film film);

        /// <summary>
        /// Deletes the physical film.
        /// </summary>
        /// <param name="filmFile">Film file.</param>
        /// <remarks>Also, adjusts the Films.library file to represent change.</remarks>
        void DeletePhysicalFilm(string filmFile);
    }
}
