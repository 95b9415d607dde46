using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace AlbumLibrary
{
    /// <summary>
    /// Class that handles the album library in memory.
    /// </summary>
    public class AlbumLibraryMemory : IAlbumLibraryMemory, IDisposable
    {
        /// <summary>
        /// Property that stores the in-memory movie library.
        /// </summary>
        private readonly Dictionary<Album, List<Film>> albumLibrary = null;  

        /// <summary>
        /// Stores whether the class has been disposed or not.
        /// </summary>
        private bool disposed = false;   

        /// <summary>
        /// Default constructor. Creates a new instance of the AlbumLibraryMemory class.
        /// </summary>
        public AlbumLibraryMemory() 
        {
            this.albumLibrary = new Dictionary<Album, List<Film>>();
            this.disposed = false;
        } // /.Constructor

        #region Public Method members

        /// <summary>
        /// Validates a film class property to be not null and to contain valid data.
        /// </summary>
        /// <param name="film">A filled in film to be tested.</param>
        /// <returns>Returns true when valid, false otherwise.</returns>
        public bool ValidateFilm(Film film)
        {
            if(null == film) { return(false); } 

            // The film title cannot be empty, and must be a valid Windows file name.
            if(null == film.Title || string.IsNullOrWhiteSpace(film.Title)) { return(false); } 
            var badCharacters = new List<char>(Path.GetInvalidFileNameChars()) { '.' };
            if(-1 != film.Title.IndexOfAny(badCharacters.ToArray())) 
            { return(false); }

            // Validate the description field of the film.
            if(film.Description.Length > 255) { return(false); }

            // Validate the timeframe with the restriction that it be between
            // Sept. 01, 1878 (the invention of motion pictures) to Dec 31, 3000 
            // which would be far too long to live.
            DateTimeOffset dateParsed;
            if(false == DateTimeOffset.TryParse(film.Timeframe, out dateParsed)) { return(false); }
            if(dateParsed.Year < 1878 || dateParsed.Year > 3000) { return(false); }

            // Validate the reel number. NOTE: just in case a library grows to
            // more than 2.1 Billion reels...
            if(film.ReelNumber < 0) { return(false); }

            /* You must have film in the film reel. Less than zero will not do, 
             * and you cannot have a reel full of only zero film.*/
            if(film.Regular8Frames < 0 || film.Super8Frames < 0 || film.SixteenFrames < 0 || film.SuperFrames < 0 || film.NineFrames < 0) { return(false); }
            if(film.Regular8Frames == 0 && film.Super8Frames == 0 && film.SixteenFrames == 0 && film.SuperFrames == 0 && film.NineFrames == 0) { return(false); }
                        
            // The film thumbnail index must be between 0 and the number of
            // frames available minus 1. Core safeguards will not allow the
            // user to set this value out of bounds, but we check anyway.
            if(film.ThumbnailIndex < 0) { return(false); }

            // The film thumbnail cannot be null...
            if(null == film.Thumbnail) { return(false); }

            // This film has valid parameters.
            return(true);
        } // ValidateFilm

        /// <summary>
        /// Clears the whole in-memory album library.
        /// </summary>
        public void Clear()
        {
            if(null == this.albumLibrary) { return; } // Paranoid checking...

            // Properly clean up disposable .NET Framework resources...
            foreach(var film in this.albumLibrary.Values.SelectMany(list => list))
            { film.Dispose(); }

            // Clear the actual data structures...
            this.albumLibrary.Clear();
        } // Clear

        /// <summary>
        /// Checks if the in-memory album library has the specific album.
        /// </summary>
        /// <param name="albumTitle">Check if the album exists.</param>
        /// <returns>Returns true if the in-memory albums library has the specified album, false otherwise.</returns>
        public bool HasAlbum(string albumTitle)
        { 
            return(this.albumLibrary.Keys.Any(k => k.Title == albumTitle)); 
        } // HasAlbum(1)

        /// <summary>
        /// Checks if the in-memory album library has the specified album and film.
        /// </summary>
        /// <param name="albumTitle">The title of the album to check.</param>
        /// <param name="filmTitle">The title of the film to check.</param>
        /// <returns>Returns true if specified film in the specified album is available, false otherwise.</returns>
        public bool HasFilm(string albumTitle, string filmTitle)
        {
            return(this.albumLibrary.Keys.Any(k => k.Title == albumTitle && 
                                                   this.albumLibrary[k].Any(f => f.Title == filmTitle)));
        } // HasFilm(2)

        /// <summary>
        /// Outputs all the available albums as an IEnumerable. Can be used in
        /// LINQ statements which deal with all albums.
        /// </summary>
        /// <returns>An enumeration of Album objects.</returns> 
        public IEnumerable<Album> AllAlbums()
        {
            return(this.albumLibrary.Keys);
        } // AllAlbums

        /// <summary>
        /// Returns the album specified or a NULL of the album does not exist.
        /// </summary>
        /// <param name="albumTitle">The title of the album to be retrieved.</param>
        /// <returns>An album with that title, if available, or a NULL otherwise.</returns>
        public Album GetAlbum(string albumTitle)
        {
            // If the album does not exist, we must return NULL...
            if(this.albumLibrary.Keys.All(k => k.Title != albumTitle)) { return(null); }

            // Else, we *are* assured that the album exists.
            var matching = from album in this.albumLibrary.Keys
                           where album.Title == albumTitle
                           select album;

            return(matching.FirstOrDefault());
        } // GetAlbum

        /// <summary>
        /// Gets the collection of Film objects for the specified album.
        /// </summary>
        /// <param name="albumTitle">The album title of the list to be retrieved.</param>
        /// <returns>The List of films, if album exists, or a null value otherwise.</returns>
        public IEnumerable<Film> GetFilms(string albumTitle)
        {
            // If the album does not exist, we must return NULL...
            if(this.albumLibrary.Keys.All(k => k.Title != albumTitle)) { return(null); }

            // Else, we *are* assured that the album exists.
            var matching = from album in this.albumLibrary.Keys
                           where album.Title == albumTitle
                           select album;

            // Matching should have at most one item.
            var found = matching.FirstOrDefault();
            return(found != null ? this.albumLibrary[found] : null);
        } // GetFilms

        /// <summary>
        /// Adds the album to the library. Assumes that the album has the correct
        /// parameters. Checks for errors.
        /// </summary>
        /// <param name="album">The album object to be added.</param>
        public void AddAlbum(Album album)
        {
            // Repeat preconditions...
            if(null == album) { throw(new ArgumentNullException("album")); }
            if(null == album.Title || string.IsNullOrWhiteSpace(album.Title))
            { throw(new InvalidOperationException("Album title is not valid.")); }

            // The album title must not contain invalid path characters or a period,
            // so that it can safely be used as a folder name.
            var badPathCharacters = new List<char>(Path.GetInvalidFileNameChars()) {'.'};
            if(-1 != album.Title.IndexOfAny(badPathCharacters.ToArray()))
            { throw(new InvalidOperationException("Illegal characters in album title")); }

            // Only add if the album does not exist...
            if(this.albumLibrary.Keys.Any(k => k.Title == album.Title)) 
            { throw(new InvalidOperationException("Album already exists.")); }

            // At last, add the album to the dictionary...
            this.albumLibrary.Add(album, new List<Film>());
        } // /.AddAlbum

        /// <summary>
        /// Removes the specified album from the library. Does NOT do file
        /// system checks!
        /// </summary>
        /// <param name="albumTitle">The title of the album to be removed.</param>
        public void RemoveAlbum(string albumTitle)
        {
            if(null == albumTitle || string.IsNullOrWhiteSpace(albumTitle))
            { throw(new InvalidOperationException("Album title is not valid.")); }

            // Album does not exist, then return...
            if(this.albumLibrary.Keys.All(k => k.Title != albumTitle)) { return; } 
            
            // Get the album to be edited...
            var query = from a in this.albumLibrary.Keys
                        where a.Title == albumTitle
                        select a;

            // Do this check for paranoid code coverage sake...
            var album = query.FirstOrDefault();
            if(album == null) { return; } // Should never happen, but check anyway...

            // Get the list of films and dispose of each film...
            List<Film> list = this.albumLibrary[album];
            foreach(Film f in list) { f.Dispose(); }

            // Remove the album and all the films associated with the album...
            this.albumLibrary.Remove(album);
        } // RemoveAlbum

        /// <summary>
        /// Updates an existing album. Checks for errors.
        /// </summary>
        /// <param name="albumTitle">The original album title.</param>
        /// <param name="album">The new album attributes.</param>
        public void UpdateAlbum(string albumTitle, Album album)
        {
            if(null == album) { throw(new ArgumentNullException("album")); }

            // Album title must be valid if not null...
            if(null == album.Title || string.IsNullOrWhiteSpace(album.Title))
            { throw(new InvalidOperationException("New album title is not valid.")); }

            // Album title must have valid file path characters...
            var badPathCharacters = new List<char>(Path.GetInvalidFileNameChars()) {'.'};
            if(-1 != album.Title.IndexOfAny(badPathCharacters.ToArray()))
            { throw(new InvalidOperationException("Illegal characters in new album title.")); }

            // Album title must be 40 characters of less.
            if(album.Title.Length > 40)
            { throw(new InvalidOperationException("New album title is too long.")); }

            // Album must exist...
            if(this.albumLibrary.Keys.All(k => k.Title != albumTitle))
            { throw(new InvalidOperationException("Album does not exist.")); }

            // New album title must not belong to another album...
            if(album.Title != albumTitle && this.albumLibrary.Keys.Any(k => k.Title == album.Title))
            { throw(new InvalidOperationException("Album already exists.")); }

            // Album timeframe must be an integer...
            int intParseResult = 0;
            if(false == int.TryParse(album.Timeframe, out intParseResult))
            { throw(new InvalidOperationException("New album time frame is invalid.")); }

            // Album timeframe must be within bounds...
            if(intParseResult < 1878 || intParseResult > 3000) 
            { throw(new InvalidOperationException("New album time frame is out of bounds.")); }

            /* In this DirectShow Master, negative feet is not available to you at this time. */
            if(album.Feet < 0) { throw(new InvalidOperationException("New album feet value is negative.")); }

            // Validation has finished...
            Album editing = GetAlbum(albumTitle);

            // Point the file name of each film in the album to the new folder...
            foreach(Film film in albumLibrary[editing])
            {
                string fileName = Path.GetFileName(film.FileName);
                if(null == fileName) { continue; } 

                var newFilePath = Path.Combine(album.FolderName, fileName);
                film.FileName = newFilePath;
            } // /.Foreach...

            // Update the album now, to determine what the new folder is and such...
            editing.Title = album.Title;
            editing.Timeframe = album.Timeframe;
            editing.FolderName = album.FolderName;
            editing.Feet = album.Feet;
        } // UpdateAlbum

        /// <summary>
        /// Adds a Film object to the specified album. Checks parameters.
        /// </summary>
        /// <param name="albumTitle">Title of the album to add the film to.</param>
        /// <param name="film">The filled film to be added to the album.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void AddFilm(string albumTitle, Film film)
        {
            // Basic check if the album exists to avoid a radioactive meltdown...
            if(null == albumTitle || string.IsNullOrWhiteSpace(albumTitle))
            { throw(new InvalidOperationException("Album title is not valid.")); }
            if(null == film) { throw(new ArgumentNullException("film")); }
            // Film title is not valid... 
            if(null == film.Title || string.IsNullOrWhiteSpace(film.Title))
            { throw(new InvalidOperationException("Film title is not valid.")); }

            // Finally check for bad characters...
            var badCharacters = new List<char>(Path.GetInvalidFileNameChars()) { '.' };
            if(-1 != film.Title.IndexOfAny(badCharacters.ToArray()))
            { throw(new InvalidOperationException("Illegal characters in film title")); }
         
            // The album must exist for this to work...
            if(this.albumLibrary.Keys.All(k => k.Title != albumTitle))
            { throw(new InvalidOperationException("Album does not exist.")); }

            // Get the album to be edited...
            Album editing = GetAlbum(albumTitle);
            
            // Only add the film to the album if it does not exist...
            if(this.albumLibrary.Keys.Any(k => k.Title == albumTitle && 
                                               this.albumLibrary[k].Any(f => f.Title == film.Title)))
            { throw(new InvalidOperationException("Film already exists.")); }

            // Validate the description field of the film.
            if(film.Description.Length > 255) 
            { throw(new InvalidOperationException("Film description is too long.")); }

            // Validate the timeframe with the restriction that it be between
            // Sept. 01, 1878 (the invention of motion pictures) to Dec 31, 3000 
            // which would be far too long to live.
            DateTimeOffset dateParsed;
            if(false == DateTimeOffset.TryParse(film.Timeframe, out dateParsed))
            { throw(new InvalidOperationException("Film time frame is invalid.")); }
            if(dateParsed.Year < 1878 || dateParsed.Year > 3000) 
            { throw(new InvalidOperationException("Film time frame is out of bounds.")); }

            // Validate the reel number. NOTE: just in case a library grows to
            // more than 2.1 Billion reels...
            if(film.ReelNumber < 0)
            { throw(new InvalidOperationException("Film reel number cannot be negative.")); }

            /* You must have film in the film reel. Less than zero will not do, 
             * and you cannot have a reel full of only zero film.*/
            if(film.Regular8Frames < 0 || film.Super8Frames < 0 || film.SixteenFrames < 0 || film.SuperFrames < 0 || film.NineFrames < 0)
            { throw(new InvalidOperationException("Film frame counts cannot be less than zero.")); }
            if(film.Regular8Frames == 0 && film.Super8Frames == 0 && film.SixteenFrames == 0 && film.SuperFrames == 0 && film.NineFrames == 0) 
            { throw(new InvalidOperationException("Film frame counts cannot all be zero.")); }

            // The film thumbnail index must be between 0 and the number of
            // frames available minus 1. Core safeguards will not allow the
            // user to set this value out of bounds, but we check anyway.
            if(film.ThumbnailIndex < 0)
            { throw(new InvalidOperationException("Film thumbnail index cannot be less than zero.")); }

            // The film thumbnail cannot be null...
            if(null == film.Thumbnail) 
            { throw(new InvalidOperationException("Film thumbnail is not present.")); }

            // Now add the movie...
            this.albumLibrary[editing].Add(film);
        } // AddFilm

        /// <summary>
        /// Removes the specified film from the specified album, if found.
        /// </summary>
        /// <param name="albumTitle">The title of the album to search.</param>
        /// <param name="filmTitle">The title of the film to remove.</param>
        public void RemoveFilm(string albumTitle, string filmTitle)
        {
            // Check for valid album title and film title to avoid a radioactive meltdown...
            if(null == albumTitle || string.IsNullOrWhiteSpace(albumTitle))
            { throw(new InvalidOperationException("Album title is not valid.")); }
            if(null == filmTitle || string.IsNullOrWhiteSpace(filmTitle))
            { throw(new InvalidOperationException("Film title is not valid.")); }
            
            // Then check if album *does* exist and the film in the album exists...
            if(!this.albumLibrary.Keys.Any(k => k.Title == albumTitle && 
                                                this.albumLibrary[k].Any(f => f.Title == filmTitle)))
            { return; } // We do not want the Infinite Improbability Drive...

            // Get a list of films depending on the album title supplied.
            var query = from key in (from k in this.albumLibrary.Keys
                                     where k.Title == albumTitle
                                     select k)
                        select this.albumLibrary[key];

            List<Film> filmSelected = query.FirstOrDefault();
            
            // This check is paranoia driven acceptance testing... 
            if(null == filmSelected) { return; }

            // Remove the film from the selected list of films the heavy way…
            int index = filmSelected.FindIndex(f => f.Title == filmTitle);
            filmSelected.RemoveAt(index);
        } // RemoveFilm

        /// <summary>
        /// Updates a Film object in the specified album. Checks parameters.
        /// </summary>
        /// <param name="albumTitle">Title of the album to add the film to.</param>
        /// <param name="filmTitle">Title of the film in the album to edit.</param>
        /// <param name="film">The new film edited attributes.</param>
        public void UpdateFilm(string albumTitle, string filmTitle, Film film)
        {
            // No album, no film and already exists result in exceptions. 
            // Everything is checked and wigged out...
            if(null == albumTitle || string.IsNullOrWhiteSpace(albumTitle))
            { throw(new InvalidOperationException("Existing album title is not valid.")); }

            if(null == filmTitle || string.IsNullOrWhiteSpace(filmTitle)) 
            { throw(new InvalidOperationException("Existing film title is not valid.")); }

            if(null == film) { throw(new InvalidOperationException("Film parameter is null.")); }

            // Validate the incoming Film object...
            if(false == this.ValidateFilm(film)) 
            { throw(new InvalidOperationException("Film parameters are not valid.")); }
              
            // Nested LINQ statements require pair objects...
            var query = from kvp in (from kvp in this.albumLibrary
                                     where kvp.Key.Title == albumTitle
                                     select new {key = kvp.Key, index = kvp.Value.FindIndex(f => f.Title == filmTitle)})
                        where kvp.index >= 0
                        select this.albumLibrary[kvp.key][kvp.index];

            // Perform the update... 
            var filmMatch = query.FirstOrDefault();
            if(filmMatch == null) 
            { throw(new InvalidOperationException("No matching film found.")); }

            // The new film title must not belong to another film in the album...
            if(this.GetFilms(albumTitle).Any(f => !ReferenceEquals(f, filmMatch) && f.Title == film.Title))
            { throw(new InvalidOperationException("Film already exists.")); }

            // Just to make sure it's properly de-allocated...
            if(filmMatch.Thumbnail != null)
            {
                filmMatch.Thumbnail.Dispose();
                filmMatch.Thumbnail = null;
            } // Forcefully dispose of any resources...
            
            filmMatch.Title = film.Title;
            filmMatch.Timeframe = film.Timeframe;
            filmMatch.Description = film.Description;
            filmMatch.FileName = film.FileName;
            filmMatch.FileNameVersionNumber = film.FileNameVersionNumber;
            filmMatch.ReelNumber = film.ReelNumber;
            filmMatch.Regular8Frames = film.Regular8Frames;
            filmMatch.Super8Frames = film.Super8Frames;
            filmMatch.SixteenFrames = film.SixteenFrames;
            filmMatch.SuperFrames = film.SuperFrames;
            filmMatch.NineFrames = film.NineFrames;
            filmMatch.ThumbnailIndex = film.ThumbnailIndex;

            filmMatch.Thumbnail = (Image)film.Thumbnail.Clone();
        } // UpdateFilm
        #endregion

        #region Protected/Private Method members

        /// <summary>
        /// Dispose of any resources if needed...
        /// </summary>
        /// <param name="disposing">Typically true, set to false to ignore resources and prevent a memory leak...</param>
        protected virtual void Dispose(bool disposing) 
        {
            if(this.disposed) { return; }

            // Resource clean-up code goes here...
            if(disposing && null != this.albumLibrary)
            {
                // Properly clean up disposable .NET Framework resources...
                foreach(var film in this.albumLibrary.Values.SelectMany(list => list))
                { film.Dispose(); }

                // Clear the actual data structures...
                this.albumLibrary.Clear();
            } // /.if

            this.disposed = true;
        } // /.Dispose(1)
                
        /// <summary>
        /// Disposes the objects by suppressing the finalizer on the AlbumLibraryMemory object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        } // /.Dispose(2)

        /// <summary>
        /// Destructor calls dispose with false...
        /// </summary>
        ~AlbumLibraryMemory() { Dispose(false); } // /.Destructor
        #endregion
    } // /.AlbumLibraryMemory
} // /.root
