/*
 * Maps albums and films onto the file system and back. An album is a folder named "Title.Year",
 * and each film is a ".film" file in that folder whose name holds the film's title, date, reel
 * number, frame count and thumbnail index. ParseFilmFileName reads that name and
 * GetFilmPhysicalName builds it again, so the two must keep the same layouts. Descriptions are not
 * kept in the film file; they live in one zip archive at the shared FilmDescriptionFile path,
 * keyed "albumTitle|filmTitle". Update and delete change the file or folder first and the archive
 * second, so an archive failure leaves the rename or deletion already done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using Common;
using Ionic.Zip;

namespace AlbumLibrary
{
    /// <summary>
    /// Physical representation of album and film.
    /// </summary>
    public class AlbumPhysical : IAlbumPhysical
    {
        /// <summary>
        /// Contains film description.
        /// </summary>
        static readonly string FilmDescriptionFile = Path.Combine(Environment.GetFolderPath(GlobalValues.SpecialInstallFolder), System.Windows.Forms.Application.CompanyName, System.Windows.Forms.Application.ProductName, "Films.library");

        /// <summary>
        /// Parses film file name into a valid album entry.
        /// </summary>
        /// <param name="filmFile">Film file to parse.</param>
        /// <returns>Parsed film record; null if failed.</returns>
        static Film ParseFilmFileName(string filmFile)
        {
            // Stays null unless every step below succeeds, so callers get null rather than a
            // half-filled film.
            var returnValue = default(Film);

            var tempFilm = default(Film);

            // Each validation failure below throws InvalidOperationException, and only that type
            // is swallowed, which turns it into a null result.
            try
            {
                // Created before the checks so the finally block can dispose it on any failure
                // path.
                tempFilm = new Film();

                // File exists?
                if (null == filmFile || string.IsNullOrWhiteSpace(filmFile))
                {
                    throw new System.InvalidOperationException();
                }

                // Only the bare name is matched, so folder names in the path cannot affect the
                // pattern.
                var filmFileName = Path.GetFileName(filmFile);
                if (null == filmFileName || string.IsNullOrWhiteSpace(filmFileName))
                {
                    throw new System.InvalidOperationException();
                }

                // Parse out file name.
                var matches = System.Text.RegularExpressions.Regex.Matches(filmFileName, @"(?<Title>[^\.]+)\.(?<Date>\d{4,4}\-\d{1,2}\-\d{1,2})\.(?<ReelNumber>\d+)\.(?<Super8>S\d+)\.(?<Regular8>R\d+)\.(?<ThumbnailIndex>\d+)\.film");

                // Version 0 of parsing not found!
                tempFilm.FileNameVersionNumber = 0;

                // Check for frame V1 type.
                if (1 != matches.Count)
                {
                    // Version 1 layout has one frame group with a letter prefix, e.g.
                    // "Beach.yyyy-M-d.2.R3600.5.film" gives reel 2, Regular8 3600 and thumbnail 5,
                    // while version 0 (tried first) has separate S and R groups as in
                    // "Beach.yyyy-M-d.2.S0.R3600.5.film". Title excludes dots because dots
                    // separate the fields.
                    matches = System.Text.RegularExpressions.Regex.Matches(filmFileName, @"(?<Title>[^\.]+)\.(?<Date>\d{4,4}\-\d{1,2}\-\d{1,2})\.(?<ReelNumber>\d+)\.(?<FrameCount>[S|R|X|U|N]\d+)\.(?<ThumbnailIndex>\d+)\.film");

                    // No match, or more than one, means the name fits neither layout.
                    if (1 != matches.Count)
                    {
                        throw new System.InvalidOperationException();
                    }

                    // Recorded so GetFilmPhysicalName writes the film back in the same layout it
                    // was read from.
                    tempFilm.FileNameVersionNumber = 1;
                }

                // Our version of film found!
                var match = matches[0];

                var title = match.Groups["Title"].Value;

                DateTimeOffset dateValue;
                if (!DateTimeOffset.TryParse(match.Groups["Date"].Value, out dateValue))
                {
                    throw new System.InvalidOperationException();
                }

                // Rebuilds the date without leading zeros using invariant digits, e.g. month "07"
                // becomes "7", which is the form GetFilmPhysicalName writes.
                var timeframe = string.Format(CultureInfo.InvariantCulture, "{0}-{1}-{2}", dateValue.Year, dateValue.Month, dateValue.Day);

                int reelNumber;
                if (!int.TryParse(match.Groups["ReelNumber"].Value, out reelNumber))
                {
                    throw new System.InvalidOperationException();
                }

                if (reelNumber < 0)
                {
                    throw new System.InvalidOperationException();
                }

                // Process frame information.

                var super8Frames = 0;
                // In a version 1 match this group took no part, so its Value is empty and the
                // count stays 0; Substring(1) drops the "S" prefix.
                if (!string.IsNullOrWhiteSpace(match.Groups["Super8"].Value))
                {
                    super8Frames = int.Parse(match.Groups["Super8"].Value.Substring(1), System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                }

                var regular8Frames = 0;
                if (!string.IsNullOrWhiteSpace(match.Groups["Regular8"].Value))
                {
                    // Same handling as Super8, e.g. "R3600" gives 3600.
                    regular8Frames = int.Parse(match.Groups["Regular8"].Value.Substring(1), System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                }

                var sixteenFrames = 0;

                var superFrames = 0;

                var nineFrames = 0;

                // Only version 1 matches fill FrameCount; exactly one of the five counts is then
                // set from it.
                if (!string.IsNullOrWhiteSpace(match.Groups["FrameCount"].Value))
                {
                    // Parse our frame count
                    var templateFrames = int.Parse(match.Groups["FrameCount"].Value.Substring(1), System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

                    // The prefix letter picks the format; the default branch handles "S", so "S0"
                    // yields Super8 0.
                    switch (match.Groups["FrameCount"].Value.Substring(0, 1))
                    {
                        case "X":
                            sixteenFrames = templateFrames;
                            break;
                        case "R":
                            regular8Frames = templateFrames;
                            break;
                        case "N":
                            nineFrames = templateFrames;
                            break;
                        case "U":
                            superFrames = templateFrames;
                            break;
                        default:
                            super8Frames = templateFrames;
                            break;
                    }
                }

                int thumbnailIndex;
                if (!int.TryParse(match.Groups["ThumbnailIndex"].Value, out thumbnailIndex))
                {
                    throw new System.InvalidOperationException();
                }

                if (thumbnailIndex < 0)
                {
                    throw new System.InvalidOperationException();
                }

                // Assign values to our return film object.

                tempFilm.Title = title;
                // Keeps the path exactly as passed in, not only the file name.
                tempFilm.FileName = filmFile;
                tempFilm.ReelNumber = reelNumber;
                tempFilm.Regular8Frames = regular8Frames;
                tempFilm.Super8Frames = super8Frames;
                tempFilm.SixteenFrames = sixteenFrames;
                tempFilm.SuperFrames = superFrames;
                tempFilm.NineFrames = nineFrames;
                tempFilm.Timeframe = timeframe;
                tempFilm.ThumbnailIndex = thumbnailIndex;

                // Handing the film over and nulling tempFilm keeps the finally block from
                // disposing the returned object.
                returnValue = tempFilm;
                tempFilm = null;
            }
            catch (InvalidOperationException)
            {
            }
            finally
            {
                // Only reached with a non-null value when a check threw before the hand-off.
                if (null != tempFilm)
                {
                    tempFilm.Dispose();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Retrieves the film description for the provided film.
        /// </summary>
        /// <param name="filmFile">The film's file name.</param>
        /// <returns>Film description; if not found or error occurs, empty or null string is returned.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Ionic.Zip throws Exception type")]
        static string GetFilmDescription(string filmFile)
        {
            // File doesn't exist?
            if (!File.Exists(filmFile))
            {
                // A missing film file or archive is not an error here; callers just get an empty
                // description.
                return string.Empty;
            }

            if (!File.Exists(FilmDescriptionFile))
            {
                return string.Empty;
            }

            // The album is the film's parent folder; its name before the first dot is the album
            // title, e.g. "Holidays.yyyy" gives "Holidays".
            var filmAlbum = Path.GetFileName(Path.GetDirectoryName(filmFile));
            if (null == filmAlbum || string.IsNullOrWhiteSpace(filmAlbum))
            {
                return string.Empty;
            }

            var filmAlbumTitle = filmAlbum.Split('.')[0];

            try
            {
                // The archive is opened fresh on each call. If the name cannot be parsed, film is
                // null and reading its Title throws, which the general catch turns into an empty
                // string.
                using (var zipFile = ZipFile.Read(FilmDescriptionFile))
                {
                    // Parse our film first.
                    using (var film = ParseFilmFileName(filmFile))
                    {
                        // Entry found?
                        if (!zipFile.ContainsEntry(filmAlbumTitle + "|" + film.Title))
                        {
                            // No entry for this album and title means no description was ever
                            // saved.
                            return string.Empty;
                        }

                        using (var ms = new MemoryStream())
                        {
                            using (var sr = new StreamReader(ms))
                            {
                                zipFile[filmAlbumTitle + "|" + film.Title].Extract(ms);

                                // Extract leaves the stream at its end; without rewinding,
                                // ReadToEnd would return an empty string.
                                ms.Seek(0, SeekOrigin.Begin);

                                return sr.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Any archive or read failure gives an empty description instead of failing the
                // whole film load.
                return string.Empty;
            }
        }

        /// <summary>
        /// Retrieves the thumbnail image.
        /// </summary>
        /// <param name="filmFile">Film file.</param>
        /// <param name="thumbnailIndex">Thumbnail index.</param>
        /// <returns>Thumbnail image; throws exception if failed.</returns>
        static Image GetThumbnailImage(string filmFile, int thumbnailIndex)
        {
            // Input valid?
            if (!File.Exists(filmFile))
            {
                // Checked before opening the film, so a missing file fails fast with this message.
                throw new System.InvalidOperationException("File doesn't exist.");
            }

            var returnValue = default(Bitmap);

            var tempImage = default(Bitmap);

            try
            {
                // The reader exposes a Count of stored images and an indexer that returns a
                // disposable stream for one of them.
                using (var filePointer = FilmFile.Read(filmFile))
                {
                    // Thumbnail index exists in file?
                    var useDefaultImage = thumbnailIndex < 0 || thumbnailIndex >= filePointer.Count;

                    // Pick thumbnail index; if not found, use 0; if 0 not found set to empty; Retrieve full size image from file to help conserve time later on.
                    var tempThumbnailIndex = useDefaultImage ? 0 : thumbnailIndex;
                        // Index 0 is fetched even when the requested index is out of range; in
                        // that case the stream is not decoded and the built-in placeholder image
                        // is drawn instead.
                        using (var ms = filePointer[tempThumbnailIndex])
                        {
                            using (var fullImage = useDefaultImage ? AlbumLibrary.Properties.Resources.no_preview : Image.FromStream(ms))
                            {
                                // The thumbnail is always 120 by 90 at 24 bits per pixel; the
                                // whole source is stretched into it, so the aspect ratio is not
                                // kept.
                                tempImage = new Bitmap(120, 90, PixelFormat.Format24bppRgb);
                                using (var g = Graphics.FromImage(tempImage))
                                {
                                    using (var pen = new Pen(Color.White, 1))
                                    {
                                        var sourceSize = new Rectangle(0, 0, fullImage.Width, fullImage.Height);

                                        var drawSize = new Rectangle(0, 0, tempImage.Width, tempImage.Height);

                                        g.DrawImage(fullImage, drawSize, sourceSize, GraphicsUnit.Pixel);

                                        // Inset alignment with Width - 1 and Height - 1 keeps the
                                        // one-pixel white border inside the bitmap, from pixel 0
                                        // to pixel 119 across.
                                        pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                                        g.DrawRectangle(pen, 0, 0, tempImage.Width - 1, tempImage.Height - 1);
                                    }
                                }
                            }
                        }
                    }

                // Ownership passes to the caller; nulling tempImage stops the finally block from
                // disposing it.
                returnValue = tempImage;
                tempImage = null;
            }
            catch (Exception ex)
            {
                // Every failure becomes InvalidOperationException carrying only the original
                // message.
                throw new System.InvalidOperationException(ex.Message);
            }
            finally
            {
                if (null != tempImage)
                {
                    tempImage.Dispose();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Album folder valid?
        /// </summary>
        /// <param name="albumFolder">Album name in form &quot;&quot;album.yyyy.</param>
        /// <returns>True; valid, false, not valid.</returns>
        static bool IsAlbumFolderValid(string albumFolder)
        {
            // Null, empty or whitespace names are rejected without touching the path APIs.
            if (string.IsNullOrWhiteSpace(albumFolder))
            {
                return false;
            }

            try
            {
                // Only the last path segment is checked, e.g. "...\Holidays.yyyy" is judged by
                // "Holidays.yyyy".
                var albumName = Path.GetFileName(albumFolder);
                if (null == albumName || string.IsNullOrWhiteSpace(albumName))
                {
                    return false;
                }

                // A title containing a dot yields three or more parts and is rejected, which is
                // why titles may not contain dots.
                var nameParts = albumName.Split('.');

                // Must be only 2 items.
                if (2 != nameParts.Length)
                {
                    return false;
                }

                // Name can't be blank.
                if (string.IsNullOrWhiteSpace(nameParts[0]) || string.IsNullOrWhiteSpace(nameParts[1]))
                {
                    return false;
                }

                // Year must be between 1878-3000.
                int year;
                // The second part must be a whole number, so "Holidays.abc" fails here.
                if (!int.TryParse(nameParts[1], out year))
                {
                    return false;
                }

                if (year < 1878 || year > 3000)
                {
                    return false;
                }
            }
            catch (ArgumentException)
            {
                // Malformed paths from Path.GetFileName count as invalid rather than throwing.
                return false;
            }
            catch (PathTooLongException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Retrieves the specified album feet.
        /// </summary>
        /// <param name="albumFolder">The album folder.</param>
        /// <returns>Feet in the album; if folder is invalid or another error occurs, exception is thrown.</returns>
        private static double GetAlbumFeet(string albumFolder)
        {
            if (null == albumFolder || string.IsNullOrWhiteSpace(albumFolder))
            {
                throw new ArgumentNullException("albumFolder");
            }

            // Must follow the same file and path rules as creating the album itself...
            if (!IsAlbumFolderValid(albumFolder))
            {
                // Uses the same folder rules as album creation, so any folder that can be read
                // back passes.
                throw new System.ArgumentException(Properties.Resources.AlbumPhysical_GetAlbumFeet_Invalid_album_folder, "albumFolder");
            }

            string[] albumFiles;
            try
            {
                // Only .film files directly in the album folder count; subfolders are ignored.
                albumFiles = Directory.GetFiles(albumFolder, "*.film", SearchOption.TopDirectoryOnly);

                var feet = 0.0;

                // Formatting and parsing with one fixed culture makes the two-decimal strings
                // round-trip.
                var sciCult = CultureInfo.CreateSpecificCulture("en-US"); // for decimal feet

                // Rounds each film's footage to two decimals before it is summed.
                string FormatFeet(double lFeet)
                {
                    return string.Format(sciCult, "{0:0.00}", lFeet);
                }

                // Files whose names fail to parse are skipped. Each remaining film's frames are
                // divided by the divisor for its format, e.g. Regular8 3600 / 80 = 45.00 and
                // Super8 3600 / 72 = 50.00, so the album total is 95.00, a sum of the
                // already-rounded values.
                foreach (var feetString in albumFiles.Select(f => ParseFilmFileName(f)).Where(film => null != film).Select(film => film.Regular8Frames / 80.0 + film.Super8Frames / 72.0 + film.SixteenFrames / 40.0 + film.SuperFrames / 40.0 + film.NineFrames / 40.2).Select(FormatFeet))
                {
                    double lFeet;
                    // The string was produced in sciCult, so parsing it back with the same culture
                    // should not fail.
                    if (!double.TryParse(feetString, NumberStyles.Float, sciCult, out lFeet))
                    {
                        throw new System.InvalidOperationException("Invalid film footage.");
                    }

                    feet += lFeet;
                }

                return feet;
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access and missing-folder errors are rethrown as InvalidOperationException with
                // the same message.
                throw new System.InvalidOperationException(ex.Message);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new System.InvalidOperationException(ex.Message);
            }
        }

        #region IAlbumPhysical Members

        /// <summary>
        /// Creates a physical representation of an album on disk if not exists already.
        /// </summary>
        /// <param name="album">Album to create.</param>
        public void CreatePhysicalAlbum(Album album)
        {
            if (null == album)
            {
                throw new ArgumentNullException("album");
            }

            // The folder name must be "Title.Year" before anything is created.
            if (!IsAlbumFolderValid(album.FolderName))
            {
                throw new System.InvalidOperationException("Invalid album path.");
            }

            // An existing folder is left as it is; this is not treated as an error.
            if (Directory.Exists(album.FolderName))
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(album.FolderName);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only access errors are converted; other IO exceptions reach the caller
                // unchanged.
                throw new System.InvalidOperationException(ex.Message);
            }
        }

        /// <summary>
        /// Gets the album from physical file system.
        /// </summary>
        /// <param name="albumFolder">Path to album folder.</param>
        /// <returns>Album from folder; throws exception if failed.</returns>
        public Album GetAlbumFromPhysical(string albumFolder)
        {
            if (null == albumFolder || string.IsNullOrWhiteSpace(albumFolder))
            {
                throw new System.InvalidOperationException("Empty album folder.");
            }

            // The name rules were already checked here; the split below repeats them to get the
            // title and year.
            if (!IsAlbumFolderValid(albumFolder))
            {
                throw new System.InvalidOperationException("Invalid album folder path.");
            }

            // Process our album folder into album object...

            try
            {
                // Inside the try, so this message is rethrown unchanged by the catch below.
                if (!Directory.Exists(albumFolder))
                {
                    throw new System.InvalidOperationException("Album folder doesn't exist.");
                }

                var albumName = Path.GetFileName(albumFolder);
                if (null == albumName || string.IsNullOrWhiteSpace(albumName))
                {
                    throw new System.InvalidOperationException("Invalid album folder name.");
                }

                var nameParts = albumName.Split('.');

                // Must be only 2 items.
                if (2 != nameParts.Length)
                {
                    throw new System.InvalidOperationException("Invalid album folder name.");
                }

                // Name can't be blank.
                if (string.IsNullOrWhiteSpace(nameParts[0]) || string.IsNullOrWhiteSpace(nameParts[1]))
                {
                    throw new System.InvalidOperationException("Invalid album folder name.");
                }

                int year;
                if (!int.TryParse(nameParts[1], out year))
                {
                    throw new System.InvalidOperationException("Invalid album folder name.");
                }

                // Timeframe is the year as invariant text, and Feet comes from scanning the
                // folder's film files, so building an album reads every film name.
                return new Album
                           {
                               Title = nameParts[0],
                               Timeframe = year.ToString(CultureInfo.InvariantCulture),
                               Feet = GetAlbumFeet(albumFolder),
                               FolderName = albumFolder
                           };
            }
            catch (Exception ex)
            {
                // Every failure, including the ones thrown above, leaves as
                // InvalidOperationException with the original message.
                throw new System.InvalidOperationException(ex.Message);
            }
        }

        /// <summary>
        /// Parses a film from disk.
        /// </summary>
        /// <param name="filmFile">Film file to parse.</param>
        /// <returns>Film object; throws exception if failed.</returns>
        public Film GetFilmFromPhysical(string filmFile)
        {
            // Returns null on any name problem instead of throwing, hence the check below.
            var film = ParseFilmFileName(filmFile);

            // Failed?
            if (null == film)
            {
                throw new System.InvalidOperationException("Could not parse film file.");
            }

            // Attempt to retrieve image and description.
            try
            {
                // Description lookup gives an empty string on failure, while the thumbnail load
                // throws, so only the thumbnail can cause the catch below.
                film.Description = GetFilmDescription(filmFile);
                film.Thumbnail = GetThumbnailImage(filmFile, film.ThumbnailIndex);
            }
            catch (Exception ex)
            {
                // The film is not returned on this path, so it is disposed here.
                film.Dispose();

                throw new System.InvalidOperationException(ex.Message);
            }

            return film;
        }

        /// <summary>
        /// Updates the physical album.
        /// </summary>
        /// <param name="albumFolder">The album folder.</param>
        /// <param name="album">The album.</param>
        public void UpdatePhysicalAlbum(string albumFolder, Album album)
        {
            // Validate existing information up-front.
            if (!IsAlbumFolderValid(albumFolder))
            {
                throw new System.InvalidOperationException("Invalid album folder.");
            }

            if (null == album)
            {
                throw new ArgumentNullException("album");
            }

            // Re-reads the album from disk, which also requires the folder to exist.
            var originalAlbum = GetAlbumFromPhysical(albumFolder);

            var cult = CultureInfo.CreateSpecificCulture("en-US");
            // Feet is compared as two-decimal text, so values such as 45.004 and 45.0 both become
            // "45.00" and count as equal.
            var formattedOldFeet = string.Format(cult, "{0:0.00}", originalAlbum.Feet);
            var formattedNewFeet = string.Format(cult, "{0:0.00}", album.Feet);

            // No change in information?
            if (originalAlbum.Title == album.Title && originalAlbum.Timeframe == album.Timeframe && formattedOldFeet == formattedNewFeet)
            {
                return;
            }

            // Same 40-character limit as film titles.
            if (album.Title.Length > 40)
            {
                throw new System.InvalidOperationException("Invalid album title.");
            }

            // A dot is banned too because it separates title from year in the folder name.
            var albumFolderChar = new List<Char>(Path.GetInvalidFileNameChars()) {'.'};
            if (-1 != album.Title.IndexOfAny(albumFolderChar.ToArray()))
            {
                throw new System.InvalidOperationException("Invalid album name.");
            }

            int albumYear;
            // Timeframe must be a whole year, the same part IsAlbumFolderValid checks.
            if (!int.TryParse(album.Timeframe, out albumYear))
            {
                throw new System.InvalidOperationException("Invalid album time frame.");
            }

            if (albumYear < 1878 || albumYear > 3000)
            {
                throw new System.InvalidOperationException("Album time frame is out of bounds.");
            }

            // Footage is derived from the film files, so the caller's album object has its Feet
            // overwritten with the value on disk.
            album.Feet = originalAlbum.Feet;

            // Attempt to update if everything is okay.
            string parent;
            string newFolder;
            try
            {
                parent = Path.GetDirectoryName(originalAlbum.FolderName);

                if (null == parent || string.IsNullOrWhiteSpace(parent))
                {
                    throw new System.InvalidOperationException("Invalid folder directory.");
                }

                // The new folder sits beside the old one, e.g. title "Trips" and year yyyy give
                // "Trips.yyyy".
                newFolder = Path.Combine(parent, album.Title + "." + albumYear);

                // No movement needed now; the albums are still the same...
                if (originalAlbum.FolderName == newFolder)
                {
                    return;
                }

                // Renames the folder in place; Directory.Move fails if the target already exists,
                // and that error is rethrown below.
                Directory.Move(originalAlbum.FolderName, newFolder);
            }
            catch (Exception ex)
            {
                throw new System.InvalidOperationException(ex.Message);
            }
        }

        /// <summary>
        /// Updates the physical film.
        /// </summary>
        /// <param name="filmFile">The film file.</param>
        /// <param name="film">The film.</param>
        public void UpdatePhysicalFilm(string filmFile, Film film)
        {
            // Validate everything being thrown at us!
            if (null == filmFile || string.IsNullOrWhiteSpace(filmFile))
            {
                throw new ArgumentNullException("filmFile");
            }

            // The current name gives the original title, which is needed to find the old
            // description key.
            using (var originalFilm = ParseFilmFileName(filmFile))
            {
                if (null == originalFilm)
                {
                    throw new System.InvalidOperationException("Invalid film file.");
                }

                if (null == film)
                {
                    throw new System.InvalidOperationException("Invalid film information.");
                }

                // Attempt to update...

                var fileTitle = GetFilmPhysicalName(film);
                // The new name was built before this try, so its validation errors reach the
                // caller unwrapped.
                try
                {
                    if (!File.Exists(filmFile))
                    {
                        throw new System.InvalidOperationException("Film file doesn't exist.");
                    }

                    var parent = Path.GetDirectoryName(filmFile);

                    var parentFolderName = Path.GetFileName(parent);
                    if (null == parentFolderName || string.IsNullOrWhiteSpace(parentFolderName))
                    {
                        throw new System.InvalidOperationException("Album title is not valid.");
                    }

                    // The album title is the parent folder name up to its first dot, matching the
                    // key used by GetFilmDescription.
                    var albumTitlePart = parentFolderName.Split('.')[0];

                    if (null == parent || string.IsNullOrWhiteSpace(parent))
                    {
                        throw new System.InvalidOperationException("Film path is not valid.");
                    }

                    // Rename filename first and if description is changed...change it next (less area to be concerned with errors).
                    var newFilePath = Path.Combine(parent, fileTitle);

                    // The file is renamed before the archive changes, so an archive failure leaves
                    // the rename in place.
                    File.Move(filmFile, newFilePath);

                    // Nothing to be done...
                    if (originalFilm.Description == film.Description)
                    {
                        // An unchanged description leaves the archive alone.
                        return;
                    }

                    // Get new zip file created...
                    if (!File.Exists(FilmDescriptionFile))
                    {
                        // Creates and saves an empty archive on first use so ZipFile.Read below
                        // has a file to open.
                        using (var createdZipFile = new ZipFile(FilmDescriptionFile))
                        {
                            createdZipFile.Save();
                        }
                    }

                    // Make new entry replacing the old.
                    using (var zipFile = ZipFile.Read(FilmDescriptionFile))
                    {
                        // The old key uses the original title, so a retitled film ends up with a
                        // single entry under its new title.
                        if (zipFile.ContainsEntry(albumTitlePart + "|" + originalFilm.Title))
                        {
                            zipFile.RemoveEntry(albumTitlePart + "|" + originalFilm.Title);
                        }

                        // The description is stored as a text entry keyed "albumTitle|filmTitle"
                        // and saved right away.
                        zipFile.AddEntry(albumTitlePart + "|" + film.Title, film.Description);
                        zipFile.Save();
                    }
                }
                catch (System.Exception ex)
                {
                    // Move and archive errors are rethrown as InvalidOperationException with their
                    // original messages.
                    throw new System.InvalidOperationException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Gets the film physical name.
        /// </summary>
        /// <param name="film">The film object.</param>
        /// <returns>Physical filename of the film.</returns>
        public string GetFilmPhysicalName(Film film)
        {
            if (null == film)
            {
                throw new ArgumentNullException("film");
            }

            // Work on our film title first.

            // Title present?
            if (null == film.Title || string.IsNullOrWhiteSpace(film.Title))
            {
                // A blank title would give a name starting with a dot, which the parser's Title
                // group cannot match.
                throw new System.InvalidOperationException("Invalid film title.");
            }

            // Not in file...or folder...
            var filmTitleCharacters = new List<Char>(Path.GetInvalidFileNameChars()) {'.'};
            // Dots are banned because the parser's Title group stops at the first dot; a dotted
            // title would not read back.
            if (-1 != film.Title.IndexOfAny(filmTitleCharacters.ToArray()))
            {
                throw new System.InvalidOperationException("Invalid film title.");
            }

            // Reasonably sized...
            if (film.Title.Length > 40)
            {
                // Same 40-character limit as album titles.
                throw new System.InvalidOperationException("Film title is too long.");
            }

            // Work on our film file name...

            DateTimeOffset filmDate;
            // Timeframe must parse as a date; the "yyyy-M-d" text produced by the parser does.
            if (!DateTimeOffset.TryParse(film.Timeframe, out filmDate))
            {
                throw new System.InvalidOperationException("Invalid film time frame.");
            }

            var filmFile = string.Empty;
            // Version 1 writes one prefixed frame count; every other version number falls through
            // to the version 0 layout at the end, which writes only Super8 and Regular8 counts and
            // drops the other three.
            if (1 == film.FileNameVersionNumber)
            {
                filmFile = film.Title + "." + filmDate.Year + "-" + filmDate.Month + "-" + filmDate.Day + "." + film.ReelNumber + ".";

                // Version 1 has room for one frame count, so more than one positive count cannot
                // be encoded.
                var frameFormats = new[] { film.Regular8Frames, film.Super8Frames, film.SixteenFrames, film.SuperFrames, film.NineFrames }.Count(f => f > 0);
                if (frameFormats > 1)
                {
                    throw new System.InvalidOperationException("Film frame counts span more than one format.");
                }

                if (0 == frameFormats)
                {
                    // With no positive count, "S0" is written, which parses back as Super8 0
                    // through the parser's default case.
                    filmFile += "S0";
                }

                if (film.Regular8Frames > 0)
                {
                    filmFile += "R" + film.Regular8Frames;
                }

                if (film.Super8Frames > 0)
                {
                    filmFile += "S" + film.Super8Frames;
                }

                if (film.SixteenFrames > 0)
                {
                    filmFile += "X" + film.SixteenFrames;
                }

                if (film.SuperFrames > 0)
                {
                    filmFile += "U" + film.SuperFrames;
                }

                if (film.NineFrames > 0)
                {
                    filmFile += "N" + film.NineFrames;
                }

                // E.g. title "Beach", reel 2, Regular8 3600 and thumbnail 5 give
                // "Beach.yyyy-M-d.2.R3600.5.film".
                filmFile += "." + film.ThumbnailIndex + ".film";

                return filmFile;
            }

            // Version 0 file name.
            return film.Title + "." + filmDate.Year + "-" + filmDate.Month + "-" + filmDate.Day + "." + film.ReelNumber + ".S" + film.Super8Frames + ".R" + film.Regular8Frames + "." + film.ThumbnailIndex + ".film";
        }

        /// <summary>
        /// Deletes the physical film.
        /// </summary>
        /// <param name="filmFile">Film file.</param>
        /// <remarks>Also, adjusts the Films.library file to represent change.</remarks>
        public void DeletePhysicalFilm(string filmFile)
        {
            if (string.IsNullOrWhiteSpace(filmFile))
            {
                // A blank path is rejected instead of being treated as a missing file.
                throw new System.InvalidOperationException();
            }

            // Not found?
            if (!File.Exists(filmFile))
            {
                // A missing file is a no-op, and the archive is left untouched too.
                return;
            }

            var parent = Path.GetDirectoryName(filmFile);

            var parentFolderName = Path.GetFileName(parent);
            if (null == parentFolderName || string.IsNullOrWhiteSpace(parentFolderName))
            {
                throw new System.InvalidOperationException("Album title is not valid.");
            }

            // Taken before the delete, from the path string alone, for the description key.
            var albumTitlePart = parentFolderName.Split('.')[0];

            // Attempt deletion.
            File.Delete(filmFile);

            // Remove film from description file...
            if (!File.Exists(FilmDescriptionFile))
            {
                // With no archive there is no description to remove.
                return;
            }

            // Parsing uses only the name string, so it still works after the file itself is gone.
            using (var film = ParseFilmFileName(filmFile))
            {
                if (null == film)
                {
                    // An unparseable name means no key can be built; the file stays deleted.
                    return;
                }

                using (var zipFile = ZipFile.Read(FilmDescriptionFile))
                {
                    if (zipFile.ContainsEntry(albumTitlePart + "|" + film.Title))
                    {
                        zipFile.RemoveEntry(albumTitlePart + "|" + film.Title);
                    }

                    // The archive is saved even when no entry was removed.
                    zipFile.Save();
                }
            }
        }

        #endregion
    }
}
