/*
 * Checks the album library at three levels: AlbumPhysical reads and renames album folders and
 * .film files on disk, AlbumLibraryMemory keeps albums and films in memory and enforces its
 * uniqueness and date checks, and AlbumDisplay orders them for the list box. The physical tests
 * build real folders under the temp directory with NewAlbumFolder and FilmFileTests.WriteFilm. The
 * description test first calls MainProgramTests.DeploySettings so that the folder of the
 * description store exists. The memory and display test runs through MainProgramTests.OnUi because
 * AlbumDisplay is a Windows Forms control.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using AlbumLibrary;
using Xunit;

namespace RetroScan.Tests
{
    public class AlbumLibraryTests
    {
        /// <summary>
        /// Nests the named folder inside a fresh GUID directory. Two tests can then both use a name
        /// like "Holiday.1975" without clashing, and a rename leaves a sibling that can be found
        /// through Path.GetDirectoryName.
        /// </summary>
        static string NewAlbumFolder(string name)
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void PhysicalFindsAlbumsAndFilmsOfBothNameVersions()
        {
            // Album folders are named Title.Year, and the assertions below expect that name to
            // split into Title "Holiday" and Timeframe "1975".
            var folder = NewAlbumFolder("Holiday.1975");
            // A name with both an S and an R count parses as file name version 0. Here that gives
            // 144 Super 8 frames, 0 Regular 8 frames and reel 2. The film has one red frame.
            var oldName = FilmFileTests.WriteFilm(Path.Combine(folder, "Beach.1975-7-4.2.S144.R0.0.film"), Color.Red);
            // A name with a single R count parses as version 1, and its last field gives
            // ThumbnailIndex 1. With red then blue frames, the thumbnail must come from the blue
            // one.
            var newName = FilmFileTests.WriteFilm(Path.Combine(folder, "Picnic.1975-8-1.3.R160.1.film"), Color.Red, Color.Blue);
            File.WriteAllText(Path.Combine(folder, "notes.film"), "not a film");
            var physical = new AlbumPhysical();

            var album = physical.GetAlbumFromPhysical(folder);
            Assert.Equal("Holiday", album.Title);
            Assert.Equal("1975", album.Timeframe);
            // Footage is the frame counts divided by 72 for Super 8 and by 80 for Regular 8, then
            // summed: 144/72 + 160/80 = 2 + 2 = 4.0, compared to two decimals. The unreadable
            // notes.film adds nothing.
            Assert.Equal(144 / 72.0 + 160 / 80.0, album.Feet, 2);

            using (var beach = physical.GetFilmFromPhysical(oldName))
            using (var picnic = physical.GetFilmFromPhysical(newName))
            {
                // Boxed values in object arrays are compared element by element, so each int must
                // match in both value and type.
                Assert.Equal(new object[] { "Beach", "1975-7-4", 2, 144, 0, 0 }, new object[] { beach.Title, beach.Timeframe, beach.ReelNumber, beach.Super8Frames, beach.Regular8Frames, beach.FileNameVersionNumber });
                Assert.Equal(new object[] { "Picnic", 160, 0, 1, 1 }, new object[] { picnic.Title, picnic.Regular8Frames, picnic.Super8Frames, picnic.ThumbnailIndex, picnic.FileNameVersionNumber });
                // The thumbnail is scaled to the fixed Film thumbnail size, whatever the 64x48
                // size of the stored frame.
                Assert.Equal(new Size(Film.ThumbnailImageWidth, Film.ThumbnailImageHeight), picnic.Thumbnail.Size);
                // A strong blue channel in the thumbnail shows that frame 1 (blue) was used rather
                // than frame 0 (red).
                Assert.True(((Bitmap)picnic.Thumbnail).GetPixel(60, 45).B > 200, "thumbnail is frame 1");
                // The physical name is rebuilt in the same name version it was read from, so both
                // the old and the new form round-trip unchanged.
                Assert.Equal(Path.GetFileName(oldName), physical.GetFilmPhysicalName(beach));
                Assert.Equal(Path.GetFileName(newName), physical.GetFilmPhysicalName(picnic));
            }

            Assert.Throws<InvalidOperationException>(() => physical.GetFilmFromPhysical(Path.Combine(folder, "notes.film")));
            // A folder name without a year part is refused.
            Assert.Throws<InvalidOperationException>(() => physical.GetAlbumFromPhysical(NewAlbumFolder("NoYear")));
            // An album year of 1800 is refused.
            Assert.Throws<InvalidOperationException>(() => physical.GetAlbumFromPhysical(NewAlbumFolder("Old.1800")));
        }

        [Fact]
        public void PhysicalRenamesAlbumFolder()
        {
            var folder = NewAlbumFolder("Holiday.1975");
            var physical = new AlbumPhysical();
            // Updating the album renames its folder in place to the new Title.Timeframe.
            physical.UpdatePhysicalAlbum(folder, new Album { Title = "Trips", Timeframe = "1976" });
            Assert.True(Directory.Exists(Path.Combine(Path.GetDirectoryName(folder), "Trips.1976")));
            // A title containing a dot is refused, since the dot separates title from year in the
            // folder name.
            Assert.Throws<InvalidOperationException>(() => physical.UpdatePhysicalAlbum(Path.Combine(Path.GetDirectoryName(folder), "Trips.1976"), new Album { Title = "Bad.Name", Timeframe = "1976" }));
        }

        [Fact]
        public void DescriptionIsKeptInTheLibraryZip()
        {
            // Creates the folder of the description store before any description is saved.
            MainProgramTests.DeploySettings();
            // The description store lies outside the temp folder and is not emptied here, so the
            // album name is made unique for each run.
            var folder = NewAlbumFolder("Described" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".1980");
            var file = FilmFileTests.WriteFilm(Path.Combine(folder, "Party.1980-1-2.1.S72.0.film"), Color.Green);
            var physical = new AlbumPhysical();
            using (var film = physical.GetFilmFromPhysical(file))
            {
                // A film with nothing stored reads back an empty description, not null.
                Assert.Equal(string.Empty, film.Description);
                film.Title = "Birthday";
                film.Description = "Cake and candles";
                physical.UpdatePhysicalFilm(file, film);
            }

            var renamed = Path.Combine(folder, "Birthday.1980-1-2.1.S72.0.film");
            Assert.False(File.Exists(file));
            using (var film = physical.GetFilmFromPhysical(renamed))
            {
                Assert.Equal("Cake and candles", film.Description);
            }

            physical.DeletePhysicalFilm(renamed);
            Assert.False(File.Exists(renamed));
            var again = FilmFileTests.WriteFilm(renamed, Color.Green);
            using (var film = physical.GetFilmFromPhysical(again))
            {
                Assert.Equal(string.Empty, film.Description);
            }
        }

        static Film NewFilm(string title, string date, int reel)
        {
            return new Film { Title = title, Timeframe = date, ReelNumber = reel, Super8Frames = 72, Description = string.Empty, Thumbnail = new Bitmap(4, 4), FileName = Path.Combine("old", title + ".film") };
        }

        [Fact]
        public void MemoryAddsUpdatesAndTheDisplaySortsAlbumsAndFilms()
        {
            // Runs on the single test UI thread because AlbumDisplay is a Windows Forms control.
            MainProgramTests.OnUi(() =>
            {
                using (var library = new AlbumLibraryMemory())
                using (var display = new AlbumDisplay())
                {
                    library.AddAlbum(new Album { Title = "Birthdays", Timeframe = "1980", FolderName = "Birthdays.1980" });
                    library.AddAlbum(new Album { Title = "Autumn", Timeframe = "1990", FolderName = "Autumn.1990" });
                    library.AddAlbum(new Album { Title = "Cars", Timeframe = "1970", FolderName = "Cars.1970" });
                    // Album titles must be unique on their own: "Cars" with a different year is
                    // still refused.
                    Assert.Throws<InvalidOperationException>(() => library.AddAlbum(new Album { Title = "Cars", Timeframe = "1971" }));
                    // A dot in an album title is refused here too, not only on disk.
                    Assert.Throws<InvalidOperationException>(() => library.AddAlbum(new Album { Title = "Cars.2", Timeframe = "1971" }));

                    // Films are added out of both reel and date order so that each sort below has
                    // work to do.
                    library.AddFilm("Cars", NewFilm("Race", "1970-5-1", 2));
                    library.AddFilm("Cars", NewFilm("Show", "1970-3-1", 1));
                    library.AddFilm("Cars", NewFilm("Garage", "1970-9-1", 3));
                    // A film title already in the album is refused even with a different reel
                    // number.
                    Assert.Throws<InvalidOperationException>(() => library.AddFilm("Cars", NewFilm("Race", "1970-5-1", 4)));
                    // A film dated 1877 is refused.
                    Assert.Throws<InvalidOperationException>(() => library.AddFilm("Cars", NewFilm("Old", "1877-5-1", 4)));

                    // Renaming the album re-keys it under the new title and moves each film's
                    // FileName into the new folder name, so "old/Race.film" becomes
                    // "Motors.1971/Race.film".
                    library.UpdateAlbum("Cars", new Album { Title = "Motors", Timeframe = "1971", FolderName = "Motors.1971" });
                    Assert.False(library.HasAlbum("Cars"));
                    Assert.Equal(Path.Combine("Motors.1971", "Race.film"), library.GetFilms("Motors").First(f => f.Title == "Race").FileName);
                    // An album year of 3001 is refused.
                    Assert.Throws<InvalidOperationException>(() => library.UpdateAlbum("Motors", new Album { Title = "Motors", Timeframe = "3001" }));

                    // Replaces "Show" with "Parade" under the same reel 1 and date, so the number
                    // and date sorts below see Parade where Show was.
                    library.UpdateFilm("Motors", "Show", NewFilm("Parade", "1970-3-1", 1));
                    Assert.True(library.HasFilm("Motors", "Parade"));
                    library.RemoveFilm("Motors", "Race");
                    Assert.False(library.HasFilm("Motors", "Race"));
                    // Race is removed and then added back; the sorts below still find it by reel 2
                    // and date 1970-5-1.
                    library.AddFilm("Motors", NewFilm("Race", "1970-5-1", 2));

                    display.Initialize(library);
                    display.SortMethod = SortType.TitleDescending;
                    display.Refresh();
                    Func<string[]> titles = () => display.Items.Cast<IOwnerDrawListBoxItem>().Select(i => i.Title).ToArray();
                    // Item 0 has an empty title and stays first under every album sort. Titles
                    // descending give Motors, Birthdays, Autumn.
                    Assert.Equal(new[] { "", "Motors", "Birthdays", "Autumn" }, titles());
                    display.SortMethod = SortType.DateAscending;
                    // Setting SortMethod re-sorts without a further Refresh. Date ascending gives
                    // Motors (1971), Birthdays (1980), Autumn (1990).
                    Assert.Equal(new[] { "", "Motors", "Birthdays", "Autumn" }, titles());
                    display.SortMethod = SortType.TitleAscending;
                    Assert.Equal(new[] { "", "Autumn", "Birthdays", "Motors" }, titles());

                    display.ActiveAlbum = "Motors";
                    // A film list has no empty first entry, and the title-ascending order carries
                    // over from the album list.
                    Assert.Equal(new[] { "Garage", "Parade", "Race" }, titles());
                    display.SortMethod = SortType.NumberDescending;
                    // Reel descending: Garage 3, Race 2, Parade 1.
                    Assert.Equal(new[] { "Garage", "Race", "Parade" }, titles());
                    display.SortMethod = SortType.DateAscending;
                    // Date ascending: Parade 1970-3-1, Race 1970-5-1, Garage 1970-9-1.
                    Assert.Equal(new[] { "Parade", "Race", "Garage" }, titles());
                }
            });
        }
    }
}
