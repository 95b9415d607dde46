using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using HostViews;
using RetroScanHD;
using Xunit;

namespace RetroScan.Tests
{
    /// <summary>
    /// Scanning through the camera reader add-ins (019, 015) as the program's Host loads them, with the
    /// stand-in camera fed from a folder of frames the test writes.
    /// </summary>
    [Collection("Camera")]
    public class ScanningTests
    {
        private static readonly Color Red = Color.FromArgb(200, 30, 30);
        private static readonly Color Blue = Color.FromArgb(30, 30, 200);

        /// <summary>
        /// Writes Super 8 camera frames (1296x964) to a new folder and points the stand-in camera at it.
        /// A frame with a hole has its white sprocket hole at x 1100..1260, y 400..579 and its picture at
        /// (121, 134) 966x700, where 019 crops; a frame without one shows the film half a frame on, the
        /// holes at the edges.
        /// </summary>
        internal static string CameraFrames(params (Color picture, bool hole)[] frames)
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            for (var i = 0; i < frames.Length; i++)
            {
                using (var frame = new Bitmap(1296, 964))
                using (var g = Graphics.FromImage(frame))
                using (var picture = new SolidBrush(frames[i].picture))
                {
                    g.Clear(Color.FromArgb(40, 40, 40));
                    var shift = frames[i].hole ? 0 : 350;
                    g.FillRectangle(picture, 121, 134 - shift, 966, 700);
                    g.FillRectangle(Brushes.White, 1100, 400 - shift, 161, 180);
                    g.FillRectangle(Brushes.White, 1100, 400 - shift + 482, 161, 180);
                    frame.Save(Path.Combine(folder, i + ".png"), ImageFormat.Png);
                }
            }
            Environment.SetEnvironmentVariable("FLYCAPTURE_FRAMES", folder);
            return folder;
        }

        /// <summary>Asserts the size and that the point (x, y) shows the picture colour (red or blue dominant).</summary>
        internal static void AssertPicture(Color picture, Bitmap frame, Size size, int x, int y)
        {
            Assert.Equal(size, frame.Size);
            var p = frame.GetPixel(x, y);
            var shown = p.R > p.B + 60 ? Red : p.B > p.R + 60 ? Blue : Color.Empty;
            Assert.True(shown == picture, picture + " expected at " + x + "," + y + ", read " + p);
        }

        [Fact]
        public void CameraReaderCropsFramesAtTheGaugeSizeAndSkipsFramesWithoutAHole()
        {
            CameraFrames((Color.Green, false), (Red, true), (Color.Green, false), (Blue, true));
            using (var host = new Host())
            using (var tokens = new CancellationTokenSource())
            {
                var reader = (IFileReaderAddIn)host.GetAddIn("Camera Frame Reader");
                reader.Open("camera", 0, 0, 0, 0, 0, 0, Color.White, true, false);
                foreach (var picture in new[] { Red, Blue, Red })
                {
                    using (var frame = reader.ReadFrame(tokens))
                    {
                        Assert.Equal("S8,", frame.Tag);
                        AssertPicture(picture, frame, new Size(966, 700), 2, 2);
                        AssertPicture(picture, frame, new Size(966, 700), 963, 697);
                    }
                }
                reader.Close();
            }
        }

        [Theory]
        [InlineData(true, 0, 904, 644, true)]    // stabilised: placed from the found hole, inside the picture
        [InlineData(false, 0, 904, 644, false)]  // fixed: placed from the gauge's corner, 25 rows lower
        [InlineData(true, -1, 1296, 964, true)]  // diagnostic: the full frame
        public void TriggeredReaderCropsStabilisedFixedOrFullFrame(bool stabilization, int mode, int width, int height, bool bottomInPicture)
        {
            CameraFrames((Red, true));
            using (var host = new Host())
            using (var tokens = new CancellationTokenSource())
            {
                var reader = (IFileReaderAddIn)host.GetAddIn("Triggered Camera Frame Reader");
                reader.Open("camera", 0, 0, 0, 0, mode, mode, Color.White, stabilization, false);
                using (var frame = reader.ReadFrame(tokens))
                {
                    Assert.StartsWith("S8,", (string)frame.Tag);
                    Assert.Equal(new Size(width, height), frame.Size);
                    AssertPicture(Red, frame, frame.Size, 400, 300);
                    var bottom = frame.GetPixel(400, 640);
                    Assert.Equal(bottomInPicture, bottom.R > bottom.B + 60);
                }
                reader.Close();
            }
        }
    }
}
