using System;
using System.Drawing;
using System.Threading.Tasks;
using Common;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using HostViews;
using RetroScanHD;
using Xunit;

namespace RetroScan.Tests
{
    /// <summary>The camera stand-in's folder is process-wide, and scans are heavy: these tests run alone.</summary>
    [CollectionDefinition("Camera", DisableParallelization = true)]
    public class CameraCollection
    {
    }

    /// <summary>
    /// Scanning through the camera reader add-ins (019, 015) as the program's Host loads them, with the
    /// stand-in camera fed from a folder of frames the test writes.
    /// </summary>
    [Collection("Camera")]
    public class ScanningTests
    {
        private static readonly Color Red = Color.FromArgb(200, 30, 30);
        private static readonly Color Blue = Color.FromArgb(30, 30, 200);

        public ScanningTests()
        {
            MainProgramTests.DeploySettings();
        }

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

        /// <summary>
        /// Runs the scan pipeline as the Start button does, writing to a new .film, until it has shown
        /// the given number of frames (then cancels) or ends; returns the film path and what it reported.
        /// </summary>
        private static (string film, string report) Scan(bool negate, int frames, Action<int> onFrame = null, bool trigger = false)
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string report = null;
            using (var pipeline = new ImagePipeline())
            using (var done = new ManualResetEventSlim())
            {
                ImagePipeline.ColorOffset = new ColorAdjustment(0, 0, 0, 0, negate);
                ImagePipeline.Sharpening = 3.0;
                pipeline.DoneAction = t => { report = t.IsFaulted ? t.Exception.ToString() : ((Task<string>)t).Result; done.Set(); };
                var shown = 0;
                pipeline.PipelineStart(0, "Chameleon", output, 17f, false, false, false, false, false, false, false, 2481,
                    trigger, false, !trigger, false, 0, bitmap =>
                    {
                        shown++;
                        onFrame?.Invoke(shown);
                        if (shown == frames)
                            pipeline.PipelineCancel();
                    });
                Assert.True(done.Wait(60000), "the scan did not end");
            }
            return (output + ".film", report);
        }

        [Theory]
        [InlineData(false)] // positive: the picture as it is
        [InlineData(true)]  // negative: the picture inverted, red turning cyan
        public void ScanWritesTheFramedPicturesToTheFilm(bool negate)
        {
            CameraFrames((Color.Green, false), (Red, true));
            var (film, report) = Scan(negate, 3);
            Assert.Equal(string.Empty, report);
            Assert.Equal(3, ImagePipeline.Super8Frames);
            using (var read = FilmFile.Read(film))
            {
                Assert.Equal(3, read.Count);
                for (var i = 0; i < read.Count; i++)
                using (var frame = new Bitmap(read[i]))
                {
                    Assert.Equal(new Size(1002, 720), frame.Size);
                    foreach (var p in new[] { frame.GetPixel(10, 10), frame.GetPixel(990, 710) })
                        Assert.True(negate ? p.G > p.R + 60 && p.B > p.R + 60 : p.R > p.G + 60 && p.R > p.B + 60, p.ToString());
                }
            }
            File.Delete(film);
        }

        [Fact]
        public void TriggeredScanWithoutStabilisationWritesTheFixedCrop()
        {
            // Trigger mode is what a registration would allow; the test sets it behind that check.
            CameraFrames((Red, true));
            var (film, report) = Scan(false, 2, trigger: true);
            Assert.Equal(string.Empty, report);
            using (var read = FilmFile.Read(film))
            using (var frame = new Bitmap(read[1]))
            {
                Assert.Equal(new Size(1002, 720), frame.Size);
                var top = frame.GetPixel(500, 600);
                var bottom = frame.GetPixel(500, 714);
                Assert.True(top.R > top.G + 60, top.ToString());
                Assert.True(Math.Abs(bottom.R - bottom.G) < 30, bottom.ToString()); // below the picture: the fixed crop
            }
            File.Delete(film);
        }

        [Fact]
        public void ScanReportsALostCamera()
        {
            var folder = CameraFrames((Color.Green, false), (Red, true));
            var (film, report) = Scan(false, 0, shown => { if (shown == 1) Directory.Delete(folder, true); });
            Assert.Contains("not connected", report);
            File.Delete(film);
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
        [InlineData(0, 904, 644)]   // capture: placed from the found hole, its bottom rows still in the picture
        [InlineData(-1, 1296, 964)] // diagnostic: the full frame
        public void TriggeredReaderCropsFromTheHoleOrShowsTheFullFrame(int mode, int width, int height)
        {
            CameraFrames((Red, true));
            using (var host = new Host())
            using (var tokens = new CancellationTokenSource())
            {
                var reader = (IFileReaderAddIn)host.GetAddIn("Triggered Camera Frame Reader");
                reader.Open("camera", 0, 0, 0, 0, mode, mode, Color.White, true, false);
                using (var frame = reader.ReadFrame(tokens))
                {
                    Assert.StartsWith("S8,", (string)frame.Tag);
                    Assert.Equal(new Size(width, height), frame.Size);
                    AssertPicture(Red, frame, frame.Size, 400, 300);
                    AssertPicture(Red, frame, frame.Size, 400, 640);
                }
                reader.Close();
            }
        }

        /// <summary>Clicks a control of the main window as a user does (its OnClick, where the program's checks are).</summary>
        private static void Press(MainForm form, string name)
        {
            MainProgramTests.Call(MainProgramTests.Get<System.Windows.Forms.Control>(form, name), "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// A Super 16 scan is stored by STOP under a name its album reads as Super 16 (the letter U), the name it keeps
        /// when the computer shuts down after the scan instead of the film being named.
        /// </summary>
        [Fact]
        public void Super16ScanIsKeptInItsAlbum()
        {
            CameraFrames((Color.Green, false), (Red, true));
            var title = MainProgramTests.NewTitle();
            var folder = MainProgramTests.MakeAlbum(title, 1975);
            var filmType = RetroScanConfiguration.FilmType;
            try
            {
                MainProgramTests.OnUi(() =>
                {
                    using (var form = MainProgramTests.Start())
                    {
                        MainProgramTests.OpenAlbum(form, title);
                        MainProgramTests.Get<System.Windows.Forms.ComboBox>(form, "cbxFilmType").SelectedIndex = 3; // Super 16
                        Press(form, "chkCalibrate"); // every camera frame is taken, whatever holes it shows
                        Press(form, "rbStart");
                        MainProgramTests.Pump(() => int.Parse(MainProgramTests.Get<System.Windows.Forms.Label>(form, "labelFramesValue").Text) >= 2);
                        string stored = null;
                        var frames = 0;
                        MainProgramTests.WhenShown<NewFilmForm>(f =>
                        {
                            stored = Path.GetFileName(Directory.GetFiles(folder).Single());
                            try
                            {
                                using (var film = new AlbumLibrary.AlbumPhysical().GetFilmFromPhysical(Path.Combine(folder, stored)))
                                    frames = film.SuperFrames;
                            }
                            finally
                            {
                                MainProgramTests.Click(f, "btnOK");
                            }
                        });
                        Press(form, "rbStop");
                        Assert.True(frames >= 2, stored);
                    }
                });
            }
            finally
            {
                RetroScanConfiguration.FilmType = filmType;
                MainProgramTests.Remove(folder);
            }
        }

        /// <summary>
        /// START clicked while Setup is being switched off (the click handled while the program waits for the setup
        /// pipeline to let go of the camera) is refused, as a second Setup click is: a capture started then found
        /// the camera still taken, wrote no film, and STOP then ended the program.
        /// </summary>
        [Fact]
        public void StartIsRefusedWhileSetupIsStopping()
        {
            CameraFrames((Color.Green, false), (Red, true));
            var title = MainProgramTests.NewTitle();
            var folder = MainProgramTests.MakeAlbum(title, 1975);
            try
            {
                MainProgramTests.OnUi(() =>
                {
                    using (var form = MainProgramTests.Start())
                    using (var dismiss = new System.Windows.Forms.Timer { Interval = 50 })
                    {
                        // Without the mend the refused job runs on: close the dialogs it shows so the test ends.
                        dismiss.Tick += (s, e) =>
                        {
                            foreach (var f in System.Windows.Forms.Application.OpenForms.OfType<System.Windows.Forms.Form>().Where(f => f is MessageForm || f is NewFilmForm).ToList())
                                f.Close();
                        };
                        dismiss.Start();
                        MainProgramTests.OpenAlbum(form, title);
                        Action<string> click = name => Press(form, name);
                        var start = MainProgramTests.Get<System.Windows.Forms.RadioButton>(form, "rbStart");

                        click("chkSetup");
                        MainProgramTests.Pump(() => MainProgramTests.Get<System.Windows.Forms.Label>(form, "labelFramesValue").Text != "0");
                        Thread.Sleep(300); // a frame now waits to be shown, so switching Setup off waits for the setup pipeline
                        bool? started = null;
                        form.BeginInvoke(new Action(() => { click("rbStart"); started = start.Checked; }));
                        click("chkSetup");
                        MainProgramTests.Pump(() => started != null);

                        Assert.False(started);
                        if (start.Checked)
                            click("rbStop");
                    }
                });
            }
            finally
            {
                MainProgramTests.Remove(folder);
            }
        }

        [Fact]
        public void CalibrationOverlayShowsTheGuide()
        {
            MainProgramTests.OnUi(() =>
            {
                using (var form = MainProgramTests.Start())
                {
                    var host = MainProgramTests.Get<System.Windows.Forms.Control>(form, "ehostImage");
                    var calibrateMode = typeof(MainForm).GetProperty("CalibrateMode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    Func<int> guide = () =>
                    {
                        using (var shot = new Bitmap(host.Width, host.Height))
                        {
                            host.DrawToBitmap(shot, new Rectangle(Point.Empty, host.Size));
                            return shot.GetPixel(host.Width / 4, host.Height / 2).ToArgb();
                        }
                    };

                    calibrateMode.SetValue(form, true);
                    Assert.Equal(Color.Red.ToArgb(), guide());
                    calibrateMode.SetValue(form, false);
                    Assert.NotEqual(Color.Red.ToArgb(), guide());
                }
            });
        }
    }
}
