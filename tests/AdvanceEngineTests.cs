/*
 * Exercises the plug-in's engine jobs without the host's UI: the plug-in object's own methods,
 * scanners built directly and registered in ScannerManager.scannerList, the still-camera classes
 * and the Canon call proxy. Each test instance gets its own temp folder, and the host data folder
 * is pointed inside it through SCANNER_HOST_DATA. Camera frames come from folders named in
 * environment variables that are read when a camera is set or connected. Scanner tests run inside
 * MainProgramTests.OnUi, and Dispose exits the plug-in on that same thread. Dispose then empties
 * the static scanner list so the next test starts without scanners.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using AdvanceEngine;
using CanonProxyInterface;
using Common;
using EDSDKLibProxy;
using PluggableScannerBase;
using SevenZip;
using Xunit;

namespace RetroScan.Tests
{
    /// <summary>
    /// The 008 plug-in's jobs. The host's licence refuses its scanners, so the scanners here are made
    /// directly, behind the check. Cameras are folders of tiny images (FLYCAPTURE_FRAMES, CANON_FRAMES);
    /// the projector is the primary screen. Tests with the projector window run on the test run's one UI thread.
    /// </summary>
    [Collection("Camera")]
    public class AdvanceEngineTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID-named folder per test instance, so parallel or repeated runs never share
        /// files; Dispose deletes it recursively.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "advance-" + Guid.NewGuid().ToString("N"));
        private readonly AdvancePlugin plugin = new AdvancePlugin();

        public AdvanceEngineTests()
        {
            Directory.CreateDirectory(dir);
            // Points the host's data folder inside the temp folder, so whatever the plug-in writes
            // there is removed with it.
            Environment.SetEnvironmentVariable("SCANNER_HOST_DATA", Path.Combine(dir, "data"));
        }

        public void Dispose()
        {
            // Exit runs on the UI thread because the scanners and projector windows of the OnUi
            // tests were created there.
            MainProgramTests.OnUi(plugin.Exit);
            // scannerList is static and Engine methods look scanners up in it by ID, so leftovers
            // would leak into the next test.
            ScannerManager.scannerList.Clear();
            Environment.SetEnvironmentVariable("FLYCAPTURE_FRAMES", null);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes a one-row 24-bit image with one pixel per colour, saved in the format
        /// Utility.GetImageFormat picks for the file name (the HDR test uses ".bmp").
        /// </summary>
        private static void Bmp(string file, params Color[] pixels)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Width equals the number of colours and height is 1, so pixel x holds pixels[x].
            using (var b = new Bitmap(pixels.Length, 1, PixelFormat.Format24bppRgb))
            {
                for (int x = 0; x < pixels.Length; x++) b.SetPixel(x, 0, pixels[x]);
                b.Save(file, Utility.GetImageFormat(file));
            }
        }

        /// <summary>
        /// Equal R, G and B, so reading back only the R channel is enough in the HDR assertions.
        /// </summary>
        private static Color Gray(int v) { return Color.FromArgb(v, v, v); }

        /// <summary>A camera folder: a lit board on black, tinted.</summary>
        private string CameraFolder(string name, Color tint)
        {
            // Each camera reads its frames from this folder; for example, "cam1" becomes
            // dir/cam1/frame.png.
            var folder = Path.Combine(dir, name);
            Directory.CreateDirectory(folder);
            using (var b = new Bitmap(16, 12))
            using (var g = Graphics.FromImage(b))
            {
                g.Clear(Color.Black);
                // A 10×8 rectangle at (3,2) inside the 16×12 black frame, leaving a black border
                // that the camera code can tell apart from the lit board.
                g.FillRectangle(new SolidBrush(tint), 3, 2, 10, 8);
                b.Save(Path.Combine(folder, "frame.png"), ImageFormat.Png);
            }
            return folder;
        }

        /// <summary>A two-camera scanner on the primary screen, connected, registered with the host.</summary>
        private AdvanceScanner Scanner(Color? tint = null)
        {
            // The two folders are joined with the platform path separator, one per camera index,
            // so "PTGrey:0" reads cam1 and "PTGrey:1" reads cam2.
            Environment.SetEnvironmentVariable("FLYCAPTURE_FRAMES",
                CameraFolder("cam1", tint ?? Color.White) + Path.PathSeparator + CameraFolder("cam2", tint ?? Color.White));
            // CreateScanner is expected to return null because the licence refuses it, which is
            // why the scanner is constructed directly on the next line.
            Assert.Null(plugin.CreateScanner("S1", Path.Combine(dir, "S1")));
            var scanner = new AdvanceScanner("S1", Path.Combine(dir, "S1"));
            // Registration is needed because Engine calls and the host find scanners by ID in this
            // list.
            ScannerManager.scannerList.Add(scanner);
            // The projector is set first, then both cameras; the final IsConnected check confirms
            // that setting the IDs alone connects the scanner.
            Assert.True(scanner.SetProjectorID(Screen.PrimaryScreen.DeviceName));
            Assert.True(scanner.SetCameraID(0, "PTGrey:0"));
            Assert.True(scanner.SetCameraID(1, "PTGrey:1"));
            Assert.True(scanner.IsConnected());
            return scanner;
        }

        [Fact]
        public void Plugin_IsRefusedByTheLicence_AndRunsItsScriptMethods()
        {
            Assert.Equal("QUADALIO Advance", plugin.friendlyID);
            Assert.False(plugin.canCreateNew);
            Assert.Null(plugin.scannerIDs);
            // The licence refusal holds even for a directory that exists.
            Assert.Null(plugin.CreateScanner("S1", dir));

            var scanner = new AdvanceScanner("S1", dir);
            ScannerManager.scannerList.Add(scanner);
            // Any content is enough here; the test only checks that DeleteCalibration removes the
            // file.
            File.WriteAllText(scanner.calibrationFullName, "calibrated");
            var methods = plugin.GetMethods();
            Assert.Contains(methods, m => m.Name == "CaptureCalibrationImage");
            // The method is invoked with a null target, so the scripted method is static and takes
            // the scanner ID as its only argument.
            Assert.True((bool)methods.First(m => m.Name == "DeleteCalibration").Invoke(null, new object[] { "S1" }));
            Assert.False(File.Exists(scanner.calibrationFullName));
            // An unknown ID gives false rather than an exception.
            Assert.False(AdvanceEngine.Engine.DeleteCalibration("no such scanner"));
        }

        [Fact]
        public void Plugin_ChecksAScannerToImport()
        {
            var saved = new AdvanceScanner("S7", dir);
            // Save writes the scanner's info file, whose path infFileFullPath then provides to the
            // import check.
            Assert.True(saved.Save());
            using (var info = File.OpenRead(saved.infFileFullPath))
                Assert.True(plugin.CanImportScanner(info));
            // Three arbitrary bytes are not a valid info file, so the import check must refuse
            // them.
            using (var junk = new MemoryStream(new byte[] { 1, 2, 3 }))
                Assert.False(plugin.CanImportScanner(junk));
        }

        [Fact]
        public void Plugin_HDRCombine_KeepsTheUnsaturatedValues()
        {
            var scans = new[] { "a", "b" }.Select(n => (AdvanceScan)plugin.CreateScan(Path.Combine(dir, n))).ToList();
            // One camera and two images per scan, so ScanImageNamesFullPath[0] holds two paths per
            // scan.
            foreach (var s in scans) s.GenerateScanImageNamesList(1, 2, ".bmp");
            // First pixels across the exposures: image 0 has 100 and 120, image 1 has 0 and 2;
            // second pixels: image 0 has 255 and 200, image 1 has 10 and 255.
            Bmp(scans[0].ScanImageNamesFullPath[0][0], Gray(100), Gray(255));
            Bmp(scans[0].ScanImageNamesFullPath[0][1], Gray(0), Gray(10));
            Bmp(scans[1].ScanImageNamesFullPath[0][0], Gray(120), Gray(200));
            Bmp(scans[1].ScanImageNamesFullPath[0][1], Gray(2), Gray(255));
            var output = new List<string> { Path.Combine(dir, "o0.bmp"), Path.Combine(dir, "o1.bmp") };

            // The four images of both scans are passed in order with 2 images per exposure, so
            // output i combines image i of each scan.
            Assert.True(plugin.HDRCombine(scans[0], scans.SelectMany(s => s.ScanImageNamesFullPath[0]).ToList(), 2, output));
            using (var o0 = new Bitmap(output[0]))
            using (var o1 = new Bitmap(output[1]))
            {
                // The unsaturated values are averaged and 255 is left out: (100+120)/2 = 110, and
                // 255 is dropped against 200, giving 200.
                Assert.Equal(new[] { 110, 200 }, new[] { o0.GetPixel(0, 0).R, o0.GetPixel(1, 0).R }.Select(v => (int)v));
                // The same rule for the second image: (0+2)/2 = 1, and 10 is kept while 255 is
                // dropped.
                Assert.Equal(new[] { 1, 10 }, new[] { o1.GetPixel(0, 0).R, o1.GetPixel(1, 0).R }.Select(v => (int)v));
            }
            // Only two inputs for two outputs gives a single exposure, which HDRCombine refuses.
            Assert.False(plugin.HDRCombine(scans[0], scans[0].ScanImageNamesFullPath[0], 2, output));
            // A null scan, from the failed cast, also yields false.
            Assert.False(plugin.HDRCombine(new object() as Scan, output, 1, output));
        }

        [Fact]
        public void Plugin_ReprojectsTheTexture_OnlyWithTheScansCalibration()
        {
            var scanDir = Path.Combine(dir, "scan");
            var scan = (AdvanceScan)plugin.CreateScan(scanDir);
            Assert.True(scan.Save());
            var texture = Path.Combine(dir, "t.bmp");
            Bmp(texture, Color.Red, Color.Blue);
            var output = Path.Combine(dir, "uv.bmp");
            // Only the texture, the scan folder and the trailing numbers matter here; the empty
            // arrays and strings fill the other parameters.
            Func<bool> reproject = () => plugin.ReprojectUVTexture(new string[0], 0, new string[0], new string[0], "", "", "",
                new[] { texture }, new[] { scanDir }, 1, 1, 1, 2, 4, output);

            // Fails while the scan folder has no calibration file.
            Assert.False(reproject());
            File.WriteAllText(scan.calibrationFileFullName, "calibrated");
            Assert.True(reproject());
            using (var uv = new Bitmap(output))
            {
                // The output is 4 wide and 2 high, built from the 2×1 red/blue texture.
                Assert.Equal(new Size(4, 2), uv.Size);
                // The bottom-right texel comes from the texture's right pixel, which is blue.
                Assert.Equal(Color.Blue.ToArgb(), uv.GetPixel(3, 1).ToArgb());
            }
        }

        [Fact]
        public void Plugin_UpconvertsALegacyScan_AndGivesTheCalibrationHandle()
        {
            // A legacy scan: version 3 with no binary image count.
            var scan = new AdvanceScan(dir) { version = 3, numBinaryImages = 0 };
            Assert.True(scan.Save());
            // Seven single-pixel frames named Cam1_000 to Cam1_006 stand for the legacy scan's
            // images.
            for (int i = 0; i < 7; i++) Bmp(Path.Combine(dir, string.Format("Cam1_{0:000}.bmp", i)), Color.Black);

            var upconverted = (AdvanceScan)plugin.UpconvertScan(dir);
            Assert.Equal(AdvanceScan.CurrentVersion, upconverted.version);
            // After the upconversion the binary count is 1 and all seven legacy files are listed
            // for camera 0.
            Assert.Equal(1, upconverted.numBinaryImages);
            Assert.Equal(7, upconverted.ScanImageNamesFullPath[0].Count);
            // A folder with nothing saved gives null.
            Assert.Null(plugin.UpconvertScan(Path.Combine(dir, "none")));

            // Without calibration.txt the handle is IntPtr.Zero.
            Assert.Equal(IntPtr.Zero, plugin.GetCalibration(dir));
            File.WriteAllText(Path.Combine(dir, "calibration.txt"), "board 7 6");
            // The handle points to an ANSI copy of the file's text.
            Assert.Equal("board 7 6", Marshal.PtrToStringAnsi(plugin.GetCalibration(dir)));
        }

        [Fact]
        public void Scanner_ScansAndHDRScans_IntoTheScanFolder()
        {
            MainProgramTests.OnUi(() =>
            {
                var scanner = Scanner();
                Assert.True(scanner.SetPattern("Focus"));
                foreach (var hdr in new[] { false, true })
                {
                    var scan = (AdvanceScan)plugin.CreateScan(Path.Combine(dir, "scan" + hdr));
                    // With two binary and two phase images, each camera's list is expected to hold
                    // six files.
                    scan.numBinaryImages = 2;
                    scan.numPhaseImages = 2;
                    Assert.True(scanner.PreScan());
                    // Both the plain and the HDR path are bracketed by PreScan and PostScan.
                    Assert.True(hdr ? scanner.ScanHDR(scan) : scanner.Scan(scan));
                    Assert.True(scanner.PostScan());
                    var images = scan.ScanImageNamesFullPath;
                    // One image list per camera of the two-camera scanner.
                    Assert.Equal(2, images.Count);
                    Assert.All(images.SelectMany(l => l), f => Assert.True(File.Exists(f), f));
                    Assert.Equal(6, images[0].Count);
                    // The scan must be loadable back from its folder after scanning.
                    Assert.True(scan.Load());
                }
                // The pattern set before both scans is still the one reported after them.
                Assert.Equal("Focus", scanner.GetPattern());
                Assert.True(scanner.Disconnect());
                Assert.False(scanner.IsConnected());
            });
        }

        [Fact]
        public void Scanner_ConnectsItsCamerasAgain_AfterADisconnect()
        {
            MainProgramTests.OnUi(() =>
            {
                var scanner = Scanner();
                Assert.True(scanner.Disconnect());
                // Connect after Disconnect must reopen the same cameras from their IDs, as the
                // scan that follows shows.
                Assert.True(scanner.Connect());
                Assert.True(scanner.IsConnected());
                var scan = (AdvanceScan)plugin.CreateScan(Path.Combine(dir, "scan"));
                Assert.True(scanner.PreScan());
                Assert.True(scanner.Scan(scan));
                Assert.True(scanner.PostScan());
            });
        }

        [Fact]
        public void Scanner_LoadedAgain_HasTheWhiteBalanceSavedToTheCamera()
        {
            MainProgramTests.OnUi(() =>
            {
                var scanner = Scanner();
                var camera = (CameraPTGrey)scanner.camera1;
                // 440 and 1023 are the red and blue gains; SaveSettings stores them on the camera
                // itself.
                PTGreyHelper.SetWhiteBalance(camera, 440, 1023);
                Assert.True(camera.SaveSettings());
                Assert.True(scanner.Disconnect());
                // Exit and clearing the list drop the first scanner completely, so the loaded one
                // has to find the values again.
                plugin.Exit();
                ScannerManager.scannerList.Clear();

                var loaded = new AdvanceScanner("S1", Path.Combine(dir, "S1"));
                ScannerManager.scannerList.Add(loaded);
                Assert.True(loaded.Load());
                Assert.True(loaded.Connect());
                uint red, blue;
                // The loaded scanner's recorded white balance for camera 0 must match what the
                // camera reports after reconnecting.
                Assert.Equal(loaded.cameraWhiteBalance[0], PTGreyHelper.GetWhiteBalance((CameraPTGrey)loaded.camera1, out red, out blue));
                Assert.Equal(new[] { 440u, 1023u }, new[] { red, blue });
            });
        }

        [Fact]
        public void Scanner_CalibratesFromLensImages_ThenExportsAndImportsBack()
        {
            MainProgramTests.OnUi(() =>
            {
                var scanner = Scanner();
                // A third camera at index 2 reads its frames from the WIA folder; the variable is
                // cleared right after the ID is set, so nothing later depends on it.
                Environment.SetEnvironmentVariable("WIA_FRAMES", CameraFolder("wia", Color.White));
                Assert.True(scanner.SetCameraID(2, "WIA:wia"));
                Environment.SetEnvironmentVariable("WIA_FRAMES", null);
                int id;
                // Calibrate fails while no calibration image has been captured.
                Assert.False(AdvanceEngine.Engine.Calibrate("S1"));
                Assert.True(AdvanceEngine.Engine.CaptureCalibrationImage("S1", out id));
                Calibrator calibrator;
                Assert.False(AdvanceEngine.Engine.CalibrateCameraAlignment("S1", out calibrator));   // one view is too few
                Assert.True(AdvanceEngine.Engine.CaptureCalibrationImage("S1", out id));
                // Capture IDs start at 0, so the second capture returns 1.
                Assert.Equal(1, id);
                // The log is cleared so the Contains checks only see messages from this
                // calibration.
                Report.Log.Clear();
                Assert.True(AdvanceEngine.Engine.Calibrate("S1"));
                Assert.True(scanner.IsCalibrated());
                Assert.True(File.Exists(scanner.calibrationTextureFullName));
                Assert.Contains(Report.Log, l => l.Contains("Calibration succeeded") && l.Contains("Near depth"));
                Assert.Contains(Report.Log, l => l.Contains("Texture calibration succeeded"));
                Assert.True(AdvanceEngine.Engine.CalibrateCameraAlignment("S1", out calibrator));
                // A successful alignment gives a depth range whose far bound lies beyond its near
                // bound.
                Assert.True(calibrator.zFar > calibrator.zNear);

                var archive = new MemoryStream();
                // Export writes a 7-Zip archive into the memory stream, which Check then verifies.
                Assert.True(scanner.Export(archive, false));
                var extractor = new SevenZipExtractor(archive);
                Assert.True(extractor.Check());
                var info = new MemoryStream();
                extractor.ExtractFile("scannerInfo.xml", info);
                Assert.False(plugin.CanImportScanner(info));   // its cameras are busy (connected)
                Assert.True(scanner.Disconnect());
                // The same info stream is checked again after Disconnect and is now accepted,
                // because the cameras are free.
                Assert.True(plugin.CanImportScanner(info));
                var importDir = Path.Combine(dir, "imported");
                extractor.ExtractFiles(importDir, extractor.ArchiveFileNames.ToArray());
                // With a null ID, the ID comes from the imported files, as the next assertion
                // shows.
                var imported = new AdvanceScanner(null, importDir);
                Assert.True(imported.Load());
                Assert.Equal("S1", imported.scannerID);
                Assert.Equal(scanner.GetCameraNames(), imported.GetCameraNames());
                // The calibration file and texture travel through the archive unchanged.
                Assert.Equal(File.ReadAllText(scanner.calibrationFullName), File.ReadAllText(imported.calibrationFullName));
                Assert.True(File.Exists(imported.calibrationTextureFullName));
            });
        }

        [Fact]
        public void Scanner_SetsExposure_StepsIt_AndKeepsTheMarkerExposure()
        {
            MainProgramTests.OnUi(() =>
            {
                var scanner = Scanner();
                // 33 is snapped to 33.33, the exposure in milliseconds of a 1/30 s shutter.
                Assert.True(scanner.SetExposure(33, true));
                Assert.Equal(33.33, scanner.GetScanExposure(), 2);
                scanner.IncrementExposure(1);
                // One step up moves to 50, that is 1/20 s.
                Assert.Equal(50, scanner.GetScanExposure(), 2);
                // Steps down lower the shutter speed, then the brightness, which stays above zero.
                for (int i = 0; i < 7; i++) scanner.IncrementExposure(-1);
                // 16.67 (1/60 s) is the shortest shutter speed here; the remaining steps lower
                // gamma, which ends at 0.2.
                Assert.Equal(16.67, scanner.GetScanExposure(), 2);
                Assert.Equal(0.2, scanner.gamma, 2);
                // Gamma is reset so the HDR steps below start at full brightness.
                scanner.gamma = 1.0;
                Assert.True(scanner.SetExposure(50, true));
                Assert.True(scanner.SetExposureSize(20));
                // With a scan exposure of 50 and an exposure size of 20, the expected steps are
                // 50, 66.67 and 83.33.
                Assert.Equal(new[] { 50.0, 66.67, 83.33 }, scanner.GetHDRSteps().Select(e => Math.Round(e.ShutterSpeed, 2)));
                Assert.False(scanner.HasMarkerExposure());
                scanner.SetMarkerExposure();
                Assert.True(scanner.HasMarkerExposure());
                Assert.Equal(50, scanner.GetMarkerExposure(), 2);
                scanner.ClearMarkerExposure();
                Assert.False(scanner.HasMarkerExposure());
                Assert.True(scanner.SetExposure(5000, true));
                // 5000 is clamped to 200, the largest exposure.
                Assert.Equal(200, scanner.GetScanExposure(), 2);
                // Past the largest exposure the steps end there, also when asked for more.
                var beyond = System.Threading.Tasks.Task.Run(() => scanner.GetHDRSteps(new AdvanceScanner.AdvanceExposure(1, 200), new AdvanceScanner.AdvanceExposure(1, 10000)));
                Assert.True(beyond.Wait(10000));
                Assert.Single(beyond.Result);

                bool hdr;
                Assert.True(scanner.SetExposure(16, true));
                // Only success is checked; the HDR flag it returns is not asserted.
                Assert.True(scanner.AutoSetExposure(out hdr));
            });
        }

        [Fact]
        public void Scanner_ShowsLiveVideo_AndTheProjectorPatterns()
        {
            MainProgramTests.OnUi(() =>
            {
                var scanner = Scanner();
                Bitmap frame = null;
                // Video starts by itself once the scanner is connected.
                Assert.True(scanner.IsVideoRunning());
                Assert.True(scanner.StopVideo());
                // Capturing while the video is stopped fails.
                Assert.False(scanner.CaptureVideoImage(0, ref frame));
                Assert.True(scanner.StartVideo());
                Assert.True(scanner.CaptureVideoImage(1, ref frame));
                // The live frame is 1296×964 even though the source frames are 16×12.
                Assert.Equal(new Size(1296, 964), frame.Size);
                Assert.True(scanner.StopVideo());
                Assert.False(scanner.IsVideoRunning());

                Assert.Equal(new[] { "None", "Focus", "Phase", "White", "Black" }, scanner.GetPatternNames());
                foreach (var pattern in scanner.GetPatternNames())
                {
                    Assert.True(scanner.SetPattern(pattern));
                    Assert.Equal(pattern, scanner.GetPattern());
                }
                // An unknown name is accepted, but the pattern falls back to "None".
                Assert.True(scanner.SetPattern("no such pattern"));
                Assert.Equal("None", scanner.GetPattern());
            });
        }

        [Fact]
        public void Scanner_CalibratesTheRotaryAxis_AndTheWhiteBalance()
        {
            MainProgramTests.OnUi(() =>
            {
                // A red-heavy, blue-weak tint (255, 200, 100), so the white balance has a known
                // direction to correct.
                var scanner = Scanner(Color.FromArgb(255, 200, 100));
                File.WriteAllText(scanner.calibrationFullName, "calibrated");
                // Fails before the Rotary point sets exist.
                Assert.False(scanner.RotaryAxisCalibrate(1));
                foreach (var set in new[] { "1", "2" })
                {
                    Directory.CreateDirectory(Path.Combine(scanner.Dir, "Rotary", set));
                    // Set 1 has the points (10,20) and (30,40); set 2 has the point (50,60).
                    File.WriteAllText(Path.Combine(scanner.Dir, "Rotary", set, "p.txt"), set == "1" ? "10 20\n30 40" : "50 60");
                }
                Assert.True(scanner.RotaryAxisCalibrate(1));
                // 35 45 is the mean of the two sets' means: (20,30) and (50,60). It is not the
                // mean of all three points, which would be (30,40).
                Assert.Contains("centre 35 45", File.ReadAllText(scanner.rotaryCalibFullPath));

                var camera = (CameraPTGrey)scanner.camera1;
                uint red, blue;
                PTGreyHelper.SetWhiteBalance(camera, 500, 500);
                Assert.True(scanner.CalculateWhiteBalance());
                PTGreyHelper.GetWhiteBalance(camera, out red, out blue);
                // Against the red-heavy board the red gain must fall below 500 and the blue gain
                // rise above it.
                Assert.True(red < 500 && blue > 500, red + "/" + blue);
            });
        }

        [Fact]
        public void Scanner_WithOneCamera_CapturesTheLensPatterns_AndTheProjectorImage()
        {
            MainProgramTests.OnUi(() =>
            {
                // Only one camera folder is given, so this scanner gets a single camera.
                Environment.SetEnvironmentVariable("FLYCAPTURE_FRAMES", CameraFolder("cam1", Color.White));
                var scanner = new AdvanceScanner("S1", Path.Combine(dir, "S1"));
                ScannerManager.scannerList.Add(scanner);
                Assert.True(scanner.SetProjectorID(Screen.PrimaryScreen.DeviceName));
                Assert.True(scanner.SetCameraID(0, "PTGrey:0"));
                Assert.False(scanner.IsDuo());
                int id;
                Assert.True(AdvanceEngine.Engine.CaptureCalibrationImage("S1", out id));
                // One capture writes the first two lens images and the first two lens point files.
                Assert.All(scanner.GetLensImageNames(id).Take(2).Concat(scanner.GetLensPointsNames(id).Take(2)), f => Assert.True(File.Exists(f), f));
            });
        }

        [Fact]
        public void StillCameras_ServeFrames_AndSetTheirShutterSpeed()
        {
            Environment.SetEnvironmentVariable("CANON_FRAMES", CameraFolder("canon", Color.White));
            Environment.SetEnvironmentVariable("WIA_FRAMES", CameraFolder("wia", Color.White));
            try
            {
                var wia = (CameraWIA)CameraFactory.Get("WIA:wia");
                Assert.True(wia.Connect());
                wia.SetShutterSpeed("1/30");
                Assert.Equal("1/30", wia.GetShutterSpeed());
                // "1/30" is stored as an exposure time of about 33.3 ms.
                Assert.Equal(33.3, wia.exposureTime, 1);
                wia.SetAperture("f/5.6");
                Assert.Equal("f/5.6", wia.GetAperture());
                Assert.True(wia.EnterScanMode());
                wia.CaptureScanImage();
                wia.PostCaptureScanImage();
                // A capture yields one image, the size of the folder's 16×12 frame.
                Assert.Equal(new Size(16, 12), wia.GetImages().Single().Size);

                var camera = (CameraCanon)CameraFactory.Get("Canon:0");
                Assert.True(camera.Connect());
                camera.exposureTime = 8;
                Assert.Equal(8, camera.exposureTime, 2);
                // An exposure time of 8 ms reads back as the shutter speed 1/125 s.
                Assert.Equal("1/125", camera.GetExposure());
                Assert.True(camera.EnterScanMode());
                camera.CaptureScanImage();
                camera.PostCaptureScanImage();
                Assert.Equal(new Size(16, 12), camera.GetImages().Single().Size);
                Assert.True(camera.Disconnect());
            }
            finally
            {
                Environment.SetEnvironmentVariable("CANON_FRAMES", null);
                Environment.SetEnvironmentVariable("WIA_FRAMES", null);
            }
        }

        /// <summary>An outside Canon proxy: records the calls it gets; EdsOpenSession fails.</summary>
        private class RecordingProxy : RealProxy
        {
            public readonly List<string> calls = new List<string>();
            /// <summary>
            /// The transparent proxy made from this object implements ICanonProxy, and every call
            /// on it comes to Invoke.
            /// </summary>
            public RecordingProxy() : base(typeof(ICanonProxy)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                calls.Add(call.MethodName);
                // The exception is returned inside the message, so the caller of the transparent
                // proxy sees it thrown.
                if (call.MethodName == "EdsOpenSession") return new ReturnMessage(new InvalidOperationException("camera gone"), call);
                var args = call.Args.ToArray();
                // Index 3 is the out parameter of EdsGetPropertyData; 0x68 is only a marker value
                // that the test reads back.
                if (call.MethodName == "EdsGetPropertyData") args[3] = 0x68u;
                // Return code 0 with the arguments echoed back, including the filled-in out value.
                return new ReturnMessage(0u, args, args.Length, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void EDSDKProxy_ForwardsEachCall_AndWrapsItsErrors()
        {
            var outside = new RecordingProxy();
            var proxy = new EDSDKProxy((ICanonProxy)outside.GetTransparentProxy());
            Assert.Equal(0u, proxy.EdsInitializeSDK());
            uint value;
            Assert.Equal(0u, proxy.EdsGetPropertyData(new IntPtr(5), 0x406, 0, out value));
            Assert.Equal(0x68u, value);
            // The inner exception keeps the proxy's original message.
            var e = Assert.Throws<CanonProxyException>(() => proxy.EdsOpenSession(new IntPtr(5)));
            Assert.Equal("camera gone", e.InnerException.Message);
            Assert.Equal(new[] { "EdsInitializeSDK", "EdsGetPropertyData", "EdsOpenSession" }, outside.calls);

            Exception fromOtherThread = null;
            var thread = new System.Threading.Thread(() =>
            {
                try { proxy.EdsGetPropertyData(IntPtr.Zero, 0, 0, out value); }
                catch (Exception x) { fromOtherThread = x; }
            });
            thread.Start();
            thread.Join();
            // A call from a thread other than the test's fails with CanonProxyException.
            Assert.IsType<CanonProxyException>(fromOtherThread);
            // The count stays at 3, so that failing call never reached the outside proxy.
            Assert.Equal(3, outside.calls.Count);
        }
    }
}
