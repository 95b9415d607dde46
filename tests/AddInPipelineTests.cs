/*
 * Drives the add-ins through Host: each test gets an add-in by name, casts it to its writer or
 * reader interface, feeds it small solid-colour frames made here and checks the file it leaves
 * under a fresh temp path. Colours are checked at the centre pixel within a tolerance, 0 for
 * uncompressed film and 8 where JPEG may shift them. A Host built with true finds the QuickTime
 * File Writer but not the Film File Writer, and the plain Host the reverse. Each Host is disposed
 * at the end of its using block.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Common;
using HostViews;
using Ionic.Zip;
using RetroScanHD;
using Xunit;

namespace RetroScan.Tests
{
    /// <summary>
    /// The add-ins as the program's Host finds and activates them from Pipeline\ and AddIns\ beside the tests.
    /// </summary>
    public class AddInPipelineTests
    {
        /// <summary>
        /// A fresh path with no extension under the temp folder; the writers add .film, .zip or
        /// .mov to it, so no two tests or runs share a file.
        /// </summary>
        private static string TempPath()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// 64 x 48 at 24 bits, matching the size and depth later passed to Open; Tag carries the
        /// frame's tag string, such as "R8,1", which the zip writer tallies into its comment.
        /// </summary>
        private static Bitmap Frame(Color color, string tag)
        {
            var frame = new Bitmap(64, 48, PixelFormat.Format24bppRgb) { Tag = tag };
            using (var g = Graphics.FromImage(frame)) g.Clear(color);
            return frame;
        }

        /// <summary>
        /// Only the centre pixel (32, 24) of a 64 x 48 frame is read, and each channel may differ
        /// by up to tolerance: for Red with tolerance 8, a read of (250, 5, 3) passes and (240, 0,
        /// 0) fails.
        /// </summary>
        private static void AssertColor(Color expected, Image image, int tolerance)
        {
            using (var bitmap = new Bitmap(image))
            {
                var pixel = bitmap.GetPixel(32, 24);
                Assert.True(Math.Abs(pixel.R - expected.R) <= tolerance && Math.Abs(pixel.G - expected.G) <= tolerance &&
                            Math.Abs(pixel.B - expected.B) <= tolerance, expected + " expected, " + pixel + " read");
            }
        }

        [Fact]
        public void FilmFileWriterWritesJpegAndUncompressedFilms()
        {
            using (var host = new Host())
            {
                var writer = (IFileWriterAddIn)host.GetAddIn("Film File Writer");
                // The same writer is reused for both modes, opened each time on a new path, so
                // Close must leave it ready to open again.
                foreach (var mode in new[] { CompressionMode.LZW, CompressionMode.Uncompressed })
                {
                    var path = TempPath();
                    writer.SetCompressionMode((int)mode);
                    writer.Open(path, 64, 48, 24, 18);
                    using (var red = Frame(Color.Red, "R8,1")) writer.AppendFrame(red);
                    using (var blue = Frame(Color.Blue, "R8,2")) writer.AppendFrame(blue);
                    writer.Close();

                    // JPEG records have a fixed size; an uncompressed record holds a whole bitmap.
                    var recordSize = BitConverter.ToInt32(File.ReadAllBytes(path + ".film"), 0);
                    // Uncompressed: 64 * 3 * 48 = 9216 bytes of pixel rows plus 40 and 1024 more,
                    // 10280 in all; LZW mode gives 204800 per record.
                    Assert.Equal(mode == CompressionMode.Uncompressed ? 64 * 3 * 48 + 40 + 1024 : 204800, recordSize);
                    using (var film = FilmFile.Read(path + ".film"))
                    {
                        Assert.Equal(2, film.Count);
                        var tolerance = mode == CompressionMode.Uncompressed ? 0 : 8;
                        using (var first = Image.FromStream(film[0])) AssertColor(Color.Red, first, tolerance);
                        using (var second = Image.FromStream(film[1])) AssertColor(Color.Blue, second, tolerance);
                    }
                }
            }
        }

        [Fact]
        public void ZipFileWriterTalliesGaugesAndFilmFileReaderReadsItBack()
        {
            var path = TempPath();
            using (var host = new Host())
            {
                var writer = (IFileWriterAddIn)host.GetAddIn("Zip File Writer");
                writer.Open(path, 64, 48, 24, 18);
                foreach (var frame in new[] { Frame(Color.Red, "R8,1"), Frame(Color.Lime, "R8,2"), Frame(Color.Blue, "S8,") })
                {
                    using (frame) writer.AppendFrame(frame);
                }
                writer.Close();
                using (var zip = ZipFile.Read(path + ".zip"))
                {
                    // Frames are counted by the text before the comma in each Tag: two tagged R8
                    // and one S8, with the three other kinds listed at zero.
                    Assert.Equal("R8:2|S8:1|16:0|S16:0|9M:0", zip.Comment);
                }

                // The reader steps before each read: from entry 0 by 1 it returns entries 1 and 2.
                var reader = (IFileReaderAddIn)host.GetAddIn("Film File Reader");
                reader.Open(path + ".zip", 0, 1, 0, 0, 64, 48, Color.Black, false, false);
                using (var frame = reader.ReadFrame(null)) AssertColor(Color.Lime, frame, 8);
                using (var frame = reader.ReadFrame(null)) AssertColor(Color.Blue, frame, 8);
                Assert.Throws<EndOfStreamException>(() => reader.ReadFrame(null));
                reader.Close();
            }
        }

        [Fact]
        public void QuickTimeFileWriterIsFoundOnlyIsolatedAndWritesAMovie()
        {
            var path = TempPath();
            using (var host = new Host())
            {
                Assert.Null(host.GetAddIn("QuickTime File Writer"));
            }
            using (var host = new Host(true))
            {
                Assert.Null(host.GetAddIn("Film File Writer"));
                var writer = (IFileWriterAddIn)host.GetAddIn("QuickTime File Writer");
                writer.Open(path, 64, 48, 24, 24f);
                for (var i = 0; i < 3; i++)
                {
                    using (var frame = Frame(Color.Red, "S8," + i)) writer.AppendFrame(frame);
                }
                writer.Close();
            }
            // The first line of the .mov holds the header: frames=0000000003 counts the three
            // appended frames, and the 24f rate shows as 24.000.
            Assert.StartsWith("MOV-STANDIN width=64 height=48 bpp=24 fps=24.000 frames=0000000003 ", File.ReadAllLines(path + ".mov")[0]);
        }

        [Fact]
        public void QuickTimeFileWriterRefusesABadWidthAndAnExistingFile()
        {
            var path = TempPath();
            using (var host = new Host(true))
            {
                var writer = (IFileWriterAddIn)host.GetAddIn("QuickTime File Writer");
                // A zero width is refused with an ArgumentException naming the width parameter,
                // and no .mov is left behind.
                Assert.Equal("width", Assert.Throws<ArgumentException>(() => writer.Open(path, 0, 48, 24, 24f)).ParamName);
                Assert.False(File.Exists(path + ".mov"));

                // With a .mov already at the path, Open throws and the file keeps its text.
                File.WriteAllText(path + ".mov", "kept");
                Assert.Throws<InvalidOperationException>(() => writer.Open(path, 64, 48, 24, 24f));
                Assert.Equal("kept", File.ReadAllText(path + ".mov"));
            }
        }
    }
}
