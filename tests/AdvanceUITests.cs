/*
 * Drives the plug-in's screens from AdvancePluginUI: each control is placed in its own form, and
 * buttons, combos and spin edits are set in code. The test then checks the scanner objects behind
 * those screens. The constructor points every camera kind at a folder holding one blank frame,
 * Scanner registers a scanner with chosen camera IDs, and All and Find locate child controls by
 * type or name. Answer queues a reply for the next modal box before the click that opens it.
 * Dispose closes every open form and then exits the plug-in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AdvanceEngine;
using AdvanceUI;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using PluggableScannerBase;
using PluggableScannerBaseUI;
using Xunit;
using HostSettings = PluggableScannerBase.Properties.Settings;

namespace RetroScan.Tests
{
    /// <summary>
    /// The 013 plug-in's screens, as the host gets them from AdvancePluginUI, shown in a window and
    /// driven in code (under Xvfb). Scanners are made directly, behind the licence check; cameras are
    /// folders of small images, the projector is the primary screen.
    /// </summary>
    [Collection("Camera")]
    public class AdvanceUITests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "advanceui-" + Guid.NewGuid().ToString("N"));
        private readonly AdvancePlugin plugin = new AdvancePlugin();
        private readonly PluginUI ui = new AdvancePluginUI();
        private readonly List<Form> windows = new List<Form>();

        public AdvanceUITests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("SCANNER_HOST_DATA", Path.Combine(dir, "data"));
            // Two folders for the two PTGrey indices, plus one each for the Canon and WIA cameras.
            Environment.SetEnvironmentVariable("FLYCAPTURE_FRAMES", Frames("cam1") + Path.PathSeparator + Frames("cam2"));
            Environment.SetEnvironmentVariable("CANON_FRAMES", Frames("canon"));
            Environment.SetEnvironmentVariable("WIA_FRAMES", Frames("wia"));
        }

        public void Dispose()
        {
            // The open forms are copied into a list first because disposing a form changes
            // Application.OpenForms.
            foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
            plugin.Exit();
            ScannerManager.scannerList.Clear();
            foreach (var v in new[] { "FLYCAPTURE_FRAMES", "CANON_FRAMES", "WIA_FRAMES" })
                Environment.SetEnvironmentVariable(v, null);
            Directory.Delete(dir, true);
        }

        private string Frames(string name)
        {
            var folder = Path.Combine(dir, name);
            Directory.CreateDirectory(folder);
            // A blank 16×12 image; these tests only need frames to exist.
            using (var b = new Bitmap(16, 12))
                b.Save(Path.Combine(folder, "frame.png"), ImageFormat.Png);
            return folder;
        }

        /// <summary>A scanner with these cameras (1, 2, texture) and the primary screen as projector, registered with the host.</summary>
        private AdvanceScanner Scanner(string name, params string[] cameras)
        {
            var scanner = new AdvanceScanner(name, Path.Combine(dir, name));
            ScannerManager.scannerList.Add(scanner);
            // Without camera IDs no projector is set either, which the calibration control test
            // relies on.
            if (cameras.Length == 0) return scanner;
            Assert.True(scanner.SetProjectorID(Screen.PrimaryScreen.DeviceName));
            // The position in cameras is the camera index, so a third entry would be the texture
            // camera.
            for (var i = 0; i < cameras.Length; i++)
                Assert.True(scanner.SetCameraID(i, cameras[i]));
            return scanner;
        }

        private T Show<T>(T ctrl) where T : Control
        {
            var f = new Form { Size = new Size(900, 760) };
            ctrl.Dock = DockStyle.Fill;
            f.Controls.Add(ctrl);
            f.Show();
            // Lets the form process pending messages so the control has loaded before it is used.
            Application.DoEvents();
            return ctrl;
        }

        private static IEnumerable<Control> All(Control c)
        {
            // Depth-first, each child before its own children, through the whole tree.
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        private static T Find<T>(Control c, string name) where T : Control
        {
            // First throws if no control has that name, which fails the test.
            return All(c).OfType<T>().First(x => x.Name == name);
        }

        /// <summary>Answers the next message box (the next modal window) as a user would.</summary>
        private static void Answer(DialogResult result)
        {
            // A WinForms timer ticks on the UI thread, so it still fires inside the modal loop
            // that the following click starts.
            var t = new Timer { Interval = 50 };
            t.Tick += (o, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                // Keeps polling every 50 ms until the box is open.
                if (box == null) return;
                t.Dispose();
                // Setting DialogResult on a modal form closes it with that result.
                box.DialogResult = result;
            };
            t.Start();
        }

        /// <summary>Clicks the settings button of a camera panel (the last item of its bar) and returns the window it opens.</summary>
        private static T OpenSettings<T>(Control live, int camID) where T : Form
        {
            var panel = All(live).OfType<CameraPanel>().First(p => p.cameraID == camID);
            // The first Bar of the panel holds the camera's buttons, and the settings button is
            // its last item.
            panel.Controls.OfType<Bar>().First().Items.Cast<ToolStripItem>().Last().PerformClick();
            Application.DoEvents();
            // Single fails the test if no settings window, or more than one, is visible.
            return Application.OpenForms.OfType<T>().Single(f => f.Visible);
        }

        [Fact]
        public void CalibrationControl_ListsDeletesAndResetsTheCalibrationImages()
        {
            var scanner = Scanner("S1");
            var ids = new[] { scanner.NewLensImage(), scanner.NewLensImage() };
            foreach (var id in ids)
                foreach (var name in scanner.GetLensImageNames(id).Take(2).Concat(scanner.GetLensPointsNames(id).Take(2)))
                    File.WriteAllText(name, "x");
            File.WriteAllText(scanner.calibrationFullName, "calibrated");

            var ctrl = Show(ui.createCalibrationCtrl("S1"));
            var list = All(ctrl).OfType<ImageListBoxControl>().Single();
            Assert.Equal(ids.Select(id => "Image " + id), list.Items.Cast<object>().Select(i => i.ToString()));

            // The selection is cleared before picking index 0, so only the first image is
            // selected.
            list.ClearSelected();
            list.SelectedIndex = 0;
            // Answering No leaves both IDs in place.
            Answer(DialogResult.No);
            Find<SimpleButton>(ctrl, "buttonDelete").PerformClick();
            Assert.Equal(ids, scanner.lensImageIDs);

            Answer(DialogResult.Yes);
            Find<SimpleButton>(ctrl, "buttonDelete").PerformClick();
            Assert.Equal(new[] { ids[1] }, scanner.lensImageIDs);
            Assert.False(File.Exists(scanner.GetLensImageNames(ids[0])[0]));
            Assert.True(File.Exists(scanner.GetLensImageNames(ids[1])[0]));
            Assert.Equal(new[] { "Image " + ids[1] }, list.Items.Cast<object>().Select(i => i.ToString()));

            Answer(DialogResult.Yes);
            Find<SimpleButton>(ctrl, "buttonResetCalibration").PerformClick();
            Assert.Empty(scanner.lensImageIDs);
            // Reset also removes the calibration, not only the images.
            Assert.False(scanner.IsCalibrated());
            Assert.Empty(list.Items);
        }

        [Fact]
        public void LiveControl_ShowsTheCamerasAndSetsPatternBrightnessExposureAndHDR()
        {
            var scanner = Scanner("S1", "PTGrey:0", "PTGrey:1");
            var live = Show(ui.createLiveCtrl("S1"));

            var panels = All(live).OfType<CameraPanel>().OrderBy(p => p.cameraID).ToList();
            // Three panels appear for two cameras; index 2 is the empty texture slot.
            Assert.Equal(new[] { 0, 1, 2 }, panels.Select(p => p.cameraID));
            Assert.Equal(scanner.GetCameraAlias(1), panels[1].Controls.OfType<Bar>().First().Items[0].Text);

            var settings = All(live).OfType<AdvanceSettingCtrl>().Single();
            Assert.True(settings.Visible);
            var pattern = Find<ComboBoxEdit>(settings, "comboPattern");
            Assert.Equal(scanner.GetPatternNames(), pattern.Properties.Items.Cast<string>());
            // Picking the last pattern in the combo sets it on the scanner right away.
            pattern.SelectedIndex = pattern.Properties.Items.Count - 1;
            Assert.Equal(scanner.GetPatternNames().Last(), scanner.GetPattern());

            Find<ZoomTrackBarControl>(settings, "gammaTrackBar").Value = 50;
            // A track bar value of 50 becomes a gamma of 0.5, the value divided by 100.
            Assert.Equal(0.5, scanner.gamma, 3);

            var exposures = scanner.GetValidScanExposures();
            var exposure = Find<ComboBoxEdit>(settings, "comboBoxExposure");
            Assert.Equal(exposures.Count, exposure.Properties.Items.Count);
            exposure.SelectedIndex = 1;
            Assert.Equal(exposures[1], scanner.GetScanExposure(), 2);

            // This is a shared host setting, so the finally block restores it for other tests.
            HostSettings.Default.Scanning_HDR_Enabled = true;
            try
            {
                var hdr = All(live).OfType<AdvanceHDRSettingCtrl>().Single();
                Assert.True(hdr.Visible);
                // With HDR on, the HDR control replaces the plain exposure control.
                Assert.False(settings.Visible);
                var high = Find<ComboBoxEdit>(hdr, "comboBoxHighExposure");
                // The form is activated and the combo focused before the change, as a user's
                // selection would be.
                high.FindForm().Activate();
                high.Focus();
                Application.DoEvents();
                high.SelectedIndex = 3;
                // The exposure size is the span from the scan exposure (index 1) to the high one
                // (index 3), and the low end stays at index 1.
                Assert.Equal(exposures[3] - exposures[1], scanner.GetExposureSize(), 2);
                Assert.Equal(exposures[1], scanner.GetScanExposure(), 2);
            }
            finally
            {
                HostSettings.Default.Scanning_HDR_Enabled = false;
            }
        }

        [Fact]
        public void AdvancedControl_SetsTheCamerasButRefusesOneCameraTwice()
        {
            var scanner = Scanner("S1", "PTGrey:0");
            var live = Show(ui.createLiveCtrl("S1"));
            var camera2 = Find<ComboBoxEdit>(live, "comboCamera1");
            Assert.Contains("PTGrey:1", camera2.Properties.Items.Cast<string>());

            camera2.SelectedItem = "PTGrey:0";
            // PTGrey:0 is already camera 0, so choosing it for slot 1 leaves that slot empty.
            Assert.Equal(new[] { "PTGrey:0", null, null }, scanner.GetCameraNames());

            camera2.SelectedItem = "PTGrey:1";
            Assert.Equal(new[] { "PTGrey:0", "PTGrey:1", null }, scanner.GetCameraNames());
            // A valid choice is also connected immediately.
            Assert.True(scanner.IsCameraConnected(1));
        }

        [Fact]
        public void LiveControl_NamesAWIACameraByItsDevice()
        {
            Scanner("W", "WIA:wia");
            var panel = All(Show(ui.createLiveCtrl("W"))).OfType<CameraPanel>().First(p => p.cameraID == 0);
            Assert.Equal("WIA still camera (WIA:wia)", panel.Controls.OfType<Bar>().First().Items[0].Text);
        }

        [Fact]
        public void ScannerSettings_AppliedValueIsOnTheCameras_AfterDisconnectAndConnect()
        {
            var scanner = Scanner("P", "PTGrey:0", "PTGrey:1");
            var live = Show(ui.createLiveCtrl("P"));
            // The last item of the live control's own bar, not a camera panel's bar, opens the
            // settings for the whole scanner.
            All(live).OfType<Bar>().First(b => b.Parent == live).Items.Cast<ToolStripItem>().Last().PerformClick();
            Application.DoEvents();
            var form = Application.OpenForms.OfType<PTGreyScannerSettings>().Single();
            Find<SpinEdit>(form, "spinEditShutterTime").Value = 25;
            // Apply pushes the 25 ms shutter time to the scanner.
            Find<SimpleButton>(form, "buttonApply").PerformClick();

            Assert.True(scanner.Disconnect());
            Assert.True(scanner.Connect());
            // After a reconnect both cameras still have 25 ms.
            Assert.Equal(25.0, scanner.cameras[0].exposureTime, 2);
            Assert.Equal(25.0, scanner.cameras[1].exposureTime, 2);
        }

        [Fact]
        public void CameraSettings_ShowTheCamerasValuesAndSetAChangedOne()
        {
            // Canon
            var canonScanner = Scanner("C", "Canon:0");
            var canon = (CameraCanon)canonScanner.cameras[0];
            var canonForm = OpenSettings<CanonSettings>(Show(ui.createLiveCtrl("C")), 0);
            var shutter = Find<ComboBoxEdit>(canonForm, "comboBoxShutterSpeed");
            Assert.Equal(canon.properties.shutterSpeed, shutter.SelectedItem);
            // Moves to the next shutter speed, wrapping to the first at the end of the list, so
            // the value always changes.
            shutter.SelectedIndex = (shutter.SelectedIndex + 1) % shutter.Properties.Items.Count;
            Assert.Equal(shutter.SelectedItem, canon.properties.shutterSpeed);

            // WIA
            var wiaScanner = Scanner("W", AdvancePlugin.GetCameraList("WIA").First().id);
            var wia = (CameraWIA)wiaScanner.cameras[0];
            var wiaForm = OpenSettings<WIASettings>(Show(ui.createLiveCtrl("W")), 0);
            var aperture = Find<ComboBoxEdit>(wiaForm, "comboBoxAperture");
            Assert.Equal(wia.GetAperture(), aperture.SelectedItem);
            aperture.SelectedIndex = (aperture.SelectedIndex + 1) % aperture.Properties.Items.Count;
            Assert.Equal(aperture.SelectedItem, wia.GetAperture());

            // PTGrey, one camera and the whole scanner
            var ptScanner = Scanner("P", "PTGrey:0", "PTGrey:1");
            var live = Show(ui.createLiveCtrl("P"));
            // Opens the settings of camera 1 only.
            var ptForm = OpenSettings<PTGreySettings>(live, 1);
            var time = Find<SpinEdit>(ptForm, "spinEditShutterTime");
            Assert.Equal((double)ptScanner.cameras[1].exposureTime, (double)time.Value, 2);
            time.Value = 20;
            Assert.Equal(20.0, ptScanner.cameras[1].exposureTime, 2);
            // Camera 0 keeps its own exposure.
            Assert.NotEqual(20.0, ptScanner.cameras[0].exposureTime, 2);

            var settingsButton = All(live).OfType<Bar>().First(b => b.Parent == live).Items.Cast<ToolStripItem>().Last();
            settingsButton.PerformClick();
            Application.DoEvents();
            var scannerForm = Application.OpenForms.OfType<PTGreyScannerSettings>().Single();
            // Here no Apply is pressed: changing the value sets both cameras and the scan exposure
            // to 25 ms.
            Find<SpinEdit>(scannerForm, "spinEditShutterTime").Value = 25;
            Assert.Equal(25.0, ptScanner.cameras[0].exposureTime, 2);
            Assert.Equal(25.0, ptScanner.cameras[1].exposureTime, 2);
            Assert.Equal(25.0, ptScanner.scanExposure, 2);
        }
    }
}
