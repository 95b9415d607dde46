/*
 * Builds .film files byte for byte in the fixed-record layout, and checks that FilmFile.Read
 * reports the frame count, decodes each frame, refuses an index past the end and writes an
 * assigned frame back to the file. AlbumLibraryTests and MainProgramTests build their sample films
 * with WriteFilm.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Common;
using Xunit;

namespace RetroScan.Tests
{
    public class FilmFileTests
    {
        /// <summary>Writes a .film as FilmWriter does: Int32 record size, then records of Int32 length + JPEG.</summary>
        internal static string WriteFilm(string path, params Color[] colors)
        {
            // Every record is padded to FilmFile.ImageBufferSize, so each JPEG must fit after the
            // 4-byte length. A small solid 64x48 image does.
            const int recordSize = FilmFile.ImageBufferSize;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(recordSize);
                foreach (var color in colors)
                {
                    using (var bitmap = new Bitmap(64, 48))
                    using (var jpeg = new MemoryStream())
                    {
                        // The Graphics is disposed before Save, so the fill is finished before the
                        // bitmap is encoded.
                        using (var g = Graphics.FromImage(bitmap)) g.Clear(color);
                        bitmap.Save(jpeg, ImageFormat.Jpeg);
                        var record = new byte[recordSize];
                        // The record holds the JPEG length at offset 0 and the JPEG bytes from
                        // offset 4, with zeros after them.
                        System.BitConverter.GetBytes((int)jpeg.Length).CopyTo(record, 0);
                        jpeg.ToArray().CopyTo(record, 4);
                        writer.Write(record);
                    }
                }
            }
            return path;
        }

        [Fact]
        public void ReadsCountAndEachFrame()
        {
            // GetTempFileName creates an empty file, which File.Create in WriteFilm then
            // overwrites.
            var path = WriteFilm(Path.GetTempFileName(), Color.Red, Color.Blue);
            using (var film = FilmFile.Read(path))
            {
                Assert.Equal(2, film.Count);
                using (var frame = new Bitmap(film[1]))
                {
                    Assert.Equal(new Size(64, 48), frame.Size);
                    var pixel = frame.GetPixel(32, 24);
                    Assert.True(pixel.B > 200 && pixel.R < 50);
                }
                // Index 2 equals the count of 2; out of range throws InvalidOperationException.
                Assert.Throws<System.InvalidOperationException>(() => film[2]);
                // The assignment happens before the film is disposed, and the second read confirms
                // that frame 0 is now blue on disk.
                film[0] = film[1];
            }
            // The frame set at an index is stored in the file.
            using (var film = FilmFile.Read(path))
            using (var frame = new Bitmap(film[0]))
            {
                Assert.True(frame.GetPixel(32, 24).B > 200);
            }
        }
    }
}
