/*
 * Drives the RetroScanHD main window and its dialogs through their own controls. It covers
 * settings deployment, starting past the registration prompt, album and film editing, playback,
 * snapshots, saved settings and export. Each UI body goes through OnUi onto one STA thread.
 * WhenShown polls with a Forms timer on that thread, so a dialog opened by a simulated click can
 * be answered before the click returns. Private handlers and fields are reached by reflection
 * through Get and Call, and Pump lets the message loop run until playback or export has finished.
 * Fixture folders under Capture and Export are deleted in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using AlbumLibrary;
using RetroScanHD;
using Xunit;
using Film = AlbumLibrary.Film;

namespace RetroScan.Tests
{
    /// <summary>
    /// The main program's jobs, driven in code through its own forms (under Xvfb). Albums are made in the
    /// capture folder of the drive "/" (the capture drive of the shipped RetroScan.xml) with unique titles,
    /// and removed afterwards. Other UI tests use its helpers: Mono's Windows Forms posts to the first UI thread it saw,
    /// so every form of the test run lives on the one thread of OnUi.
    /// </summary>
    public class MainProgramTests
    {
        /// <summary>
        /// These are the folders under "/" where the program looks for albums and writes exports,
        /// once Start sets both drives to "/".
        /// </summary>
        private static readonly string Capture = Path.Combine("/", "RetroScan Capture");
        private static readonly string Export = Path.Combine("/", "RetroScan Export");

        /// <summary>Each test starts as the program does: RetroScan.xml is deployed before a setting is read.</summary>
        public MainProgramTests()
        {
            // xUnit makes a new instance for each test, so this runs before every test of the
            // class.
            DeploySettings();
        }

        #region helpers

        /// <summary>
        /// Writes RetroScan.xml where the settings live, as MainForm's constructor does before it reads one
        /// (a new machine has none; the settings' static initializer reads the file once), and so makes the folder
        /// of Films.library, which lies beside it in the program (under the test host AlbumPhysical names another).
        /// </summary>
        internal static void DeploySettings()
        {
            // Calls a private static method of MainForm; null target and null arguments suit a
            // static method without parameters.
            typeof(MainForm).GetMethod("DeployConfigurationFile", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            // Reads the path of the description store from a private static field of
            // AlbumPhysical. CreateDirectory does nothing if the folder already exists.
            var library = (string)typeof(AlbumPhysical).GetField("FilmDescriptionFile", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Directory.CreateDirectory(Path.GetDirectoryName(library));
        }

        /// <summary>The one UI thread of the test run (Mono's WinForms posts to the first UI thread it saw).</summary>
        private static readonly BlockingCollection<Action> UiWork = StartUiThread();

        /// <summary>
        /// Runs once, from the static field initializer, so the whole test run shares one UI
        /// thread.
        /// </summary>
        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                // GetConsumingEnumerable blocks until work arrives. Nothing ever completes the
                // collection, so the loop lasts for the whole process.
                foreach (var action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            // The apartment state must be set before Start. The forms and the WPF image control
            // read in Shown run on this thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>Runs the test body on the UI thread, as the program's Main does.</summary>
        internal static void OnUi(Action body)
        {
            // The body runs on the UI thread. Its exception is kept here and rethrown on the test
            // thread once done is set.
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                UiWork.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { failure = e; }
                    finally { done.Set(); }
                });
                // Blocks the test thread until the body has finished. OnUi must not be called from
                // inside another OnUi body, or the UI thread would wait on itself.
                done.Wait();
            }
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        internal static T Get<T>(object owner, string name)
        {
            // Looks only at instance non-public fields of the object's runtime type. A wrong name
            // gives null from GetField and then a NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        internal static void Call(object owner, string name, params object[] args)
        {
            // Finds non-public instance methods, including inherited protected ones such as
            // OnClick. An exception inside the method comes out wrapped in
            // TargetInvocationException.
            owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
        }

        /// <summary>Lets the message loop run until the condition holds.</summary>
        internal static void Pump(Func<bool> until, int milliseconds = 10000)
        {
            // DateTime.Now defines the deadline; the default timeout is 10 seconds.
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!until())
            {
                // The condition is checked before each wait, so a condition that already holds
                // returns at once without pumping.
                Assert.True(DateTime.Now < end, "timed out");
                // DoEvents processes pending messages, including the ticks of WhenShown timers and
                // any playback timers.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Acts on the next form of this type once it shows (a modal dialog, say).</summary>
        internal static void WhenShown<TForm>(Action<TForm> act) where TForm : Form
        {
            // A Forms timer ticks on the UI thread during any message loop, including DoEvents in
            // Pump and the loop of a modal dialog.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only a visible form counts, so a form that has been created but not yet shown is
                // skipped.
                var form = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                // The timer is stopped and disposed before act runs, so a tick from act's own
                // message pumping cannot run it a second time.
                timer.Stop();
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        internal static void Click(object form, string button)
        {
            var control = Get<Control>(form, button);
            // PerformClick is found by reflection because Control declares none, while the button
            // and radio button types used here do.
            control.GetType().GetMethod("PerformClick", Type.EmptyTypes).Invoke(control, null);
        }

        /// <summary>Answers a message box or a Yes/No question, and returns its text.</summary>
        internal static Func<string> Answer<TForm>(string button) where TForm : Form
        {
            string text = null;
            WhenShown<TForm>(f =>
            {
                // The message is read before clicking, since the click closes the form.
                text = Get<Label>(f, "lblMessage").Text;
                Click(f, button);
            });
            return () => text;
        }

        internal static string NewTitle()
        {
            // Nine characters, "T" plus eight hex digits, with no dot and well under the
            // 40-character title limit checked in NewAlbumFormRefusesABlankOrOverLongTitle.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>Makes an album folder with .film files named as the program names them.</summary>
        internal static string MakeAlbum(string title, int year, params (string name, Color[] frames)[] films)
        {
            // Title.Year is the folder form that AlbumPhysical parses.
            var folder = Path.Combine(Capture, title + "." + year);
            Directory.CreateDirectory(folder);
            foreach (var film in films)
                FilmFileTests.WriteFilm(Path.Combine(folder, film.name), film.frames);
            return folder;
        }

        internal static void Remove(params string[] folders)
        {
            // Folders that were never created, or were already renamed away, are skipped.
            foreach (var folder in folders.Where(Directory.Exists))
                Directory.Delete(folder, true);
        }

        /// <summary>Starts the main window as Program.Main does, declining the registration it asks for.</summary>
        internal static MainForm Start()
        {
            // Both drives are set before the form is constructed.
            RetroScanConfiguration.CaptureDrive = "/";
            RetroScanConfiguration.ExportDrive = "/";
            var form = new MainForm();
            // The handler is registered before Show, so the registration form is dismissed
            // whenever it appears.
            WhenShown<RegisterForm>(r => Click(r, "btnContinue"));
            form.Show();
            // Returns only once the main window is visible and no registration form is left open.
            Pump(() => form.Visible && !Application.OpenForms.OfType<RegisterForm>().Any());
            return form;
        }

        internal static AlbumDisplay List(MainForm form)
        {
            return Get<AlbumDisplay>(form, "lbxAlbum");
        }

        internal static int IndexOf(MainForm form, string title)
        {
            var items = List(form).Items.Cast<IOwnerDrawListBoxItem>().ToList();
            // FindIndex gives -1 when absent, so tests read < 0 as "not listed" and > 0 as "listed
            // below the entry at index 0".
            return items.FindIndex(i => i.Title == title);
        }

        private static MouseEventArgs At(MainForm form, int index, MouseButtons button, int clicks = 1)
        {
            var r = List(form).GetItemRectangle(index);
            // Aims at the middle of the item's rectangle in list client coordinates, so the
            // handler's hit test lands on that item.
            return new MouseEventArgs(button, clicks, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
        }

        internal static void OpenAlbum(MainForm form, string title)
        {
            // Calls the private double-click handler with a two-click left-button event, instead
            // of sending real mouse input.
            Call(form, "lbxAlbum_MouseDoubleClick", List(form), At(form, IndexOf(form, title), MouseButtons.Left, 2));
        }

        private static void SelectFilm(MainForm form, string title)
        {
            // The selection is set first, and then the click handler is called with it in place.
            List(form).SelectedIndex = IndexOf(form, title);
            Call(form, "lbxAlbum_Click", List(form), EventArgs.Empty);
        }

        /// <summary>The colour in the middle of what the image control shows.</summary>
        internal static Color Shown(MainForm form)
        {
            // Reads the pixels of the WriteableBitmap that the WPF Image inside the control
            // currently shows.
            var control = Get<ScalableImageControl>(form, "scalableImageControl");
            var bitmap = (WriteableBitmap)Get<System.Windows.Controls.Image>(control, "img").Source;
            // Centre pixel at 4 bytes per pixel: for a 100x50 bitmap the offset is 25 × stride +
            // 50 × 4.
            int offset = (bitmap.PixelHeight / 2) * bitmap.BackBufferStride + (bitmap.PixelWidth / 2) * 4;
            int bgr = Marshal.ReadInt32(bitmap.BackBuffer, offset);
            // A little-endian Int32 read of B,G,R,A bytes puts red in bits 16–23, green in 8–15
            // and blue in 0–7.
            return Color.FromArgb((bgr >> 16) & 255, (bgr >> 8) & 255, bgr & 255);
        }

        private static void AssertNear(Color expected, Color actual)
        {
            // Each channel may differ by under 40, which allows for JPEG and scaling changes to
            // the solid test colours.
            Assert.True(Math.Abs(expected.R - actual.R) < 40 && Math.Abs(expected.G - actual.G) < 40 &&
                        Math.Abs(expected.B - actual.B) < 40, expected + " expected, " + actual + " shown");
        }

        #endregion

        [Fact]
        public void StartListsTheAlbumsAndFilmsOfTheCaptureDriveBehindTheRefusedRegistration()
        {
            var title = NewTitle();
            // One film: "S3" gives three Super 8 frames, coloured red, lime and blue.
            var folder = MakeAlbum(title, 1975, ("Beach.1975-7-4.1.S3.0.film", new[] { Color.Red, Color.Lime, Color.Blue }));
            try
            {
                OnUi(() =>
                {
                    using (var form = Start())
                    {
                        Assert.True(Get<Form>(form, "splashScreen").Visible);
                        Assert.EndsWith(" v1.0.0", form.Text);
                        // The new album is listed after the entry at index 0.
                        Assert.True(IndexOf(form, title) > 0);

                        OpenAlbum(form, title);
                        // Single fails unless exactly one film is listed.
                        var film = List(form).Items.Cast<Film>().Single();
                        Assert.Equal("Beach", film.Title);
                        Assert.Equal(3, film.Super8Frames);
                        // The wait stays inside the using, so the form is still alive while the
                        // splash screen hides.
                        Pump(() => !Get<Form>(form, "splashScreen").Visible);
                    }
                });
            }
            finally
            {
                // Runs even when the UI body failed, since OnUi rethrows on this thread.
                Remove(folder);
            }
        }

        [Fact]
        public void BitmapButtonClickedWithTheMouseRaisesOneClickAndItsMouseUp()
        {
            OnUi(() =>
            {
                using (var form = new Form())
                {
                    var button = new RetroScanHD.Controls.BitmapButton { Width = 40, Height = 40 };
                    form.Controls.Add(button);
                    form.Show();
                    int clicks = 0, ups = 0;
                    button.Click += (s, e) => clicks++;
                    button.MouseUp += (s, e) => ups++;
                    var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
                    // For the down message, wParam 1 is the left-button flag. lParam packs y in
                    // the high word and x in the low word: (10 << 16) | 10.
                    foreach (var message in new[] { 0x201, 0x202 })   // left button down, up at (10, 10)
                        wndProc.Invoke(button, new object[] { Message.Create(button.Handle, message, new IntPtr(message == 0x201 ? 1 : 0), new IntPtr((10 << 16) | 10)) });
                    Application.DoEvents();
                    // A mouse press and release must give exactly one Click and one MouseUp.
                    Assert.Equal(new[] { 1, 1 }, new[] { clicks, ups });
                }
            });
        }

        [Fact]
        public void NewAlbumFormRefusesABlankOrOverLongTitle()
        {
            OnUi(() =>
            {
                using (var form = new NewAlbumForm())
                {
                    form.Show();
                    // Four titles to refuse: whitespace only, 41 characters, one containing a dot,
                    // and one with a leading space.
                    foreach (var bad in new[] { "  ", new string('a', 41), "a.b", " Home" })
                    {
                        form.Title = bad;
                        // Registered before the click, so the message box opened by btnOK is
                        // answered.
                        var message = Answer<MessageForm>("btnOK");
                        Click(form, "btnOK");
                        Pump(() => message() != null);
                        // A refused title leaves DialogResult at None, so the dialog stays open.
                        Assert.Equal(DialogResult.None, form.DialogResult);
                    }

                    // A title of 40 characters is accepted, so 40 is the longest allowed.
                    form.Title = new string('a', 40);
                    Click(form, "btnOK");
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
            });
        }

        [Fact]
        public void AlbumsAreCreatedRenamedDeletedOpenedClosedAndSorted()
        {
            // The A, B and C prefixes fix the title order whatever the GUID digits are.
            string a = "A" + NewTitle(), b = "B" + NewTitle(), renamed = "C" + NewTitle();
            // Album b has year 1960 and album a will get 1980, so date order and title order can
            // both be checked. Film One is reel 2 of 1960 and Two is reel 1 of 1961.
            var other = MakeAlbum(b, 1960, ("One.1960-1-1.2.S2.0.film", new[] { Color.Red, Color.Red }),
                                           ("Two.1961-1-1.1.S2.0.film", new[] { Color.Blue, Color.Blue }));
            try
            {
                OnUi(() =>
                {
                    using (var form = Start())
                    {
                        // Create: the "new album" entry at the top opens NewAlbumForm.
                        WhenShown<NewAlbumForm>(f => { f.Title = a; f.Timeframe = 1980; Click(f, "btnOK"); });
                        // A left-button up at (10,10) lands on item 0, the new-album entry, and
                        // the dialog answered above creates a.1980.
                        Call(form, "lbxAlbum_MouseUp", List(form), new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                        Assert.True(Directory.Exists(Path.Combine(Capture, a + ".1980")));
                        Assert.True(IndexOf(form, a) > 0);

                        // Sort by title both ways, then by date (1960 before 1980) both ways.
                        Click(form, "rbSortTitle");
                        // Clicking a sort button again reverses the order. After Start, the first
                        // title click puts B above A (descending), and the first date click puts
                        // 1960 above 1980 (ascending).
                        Assert.True(IndexOf(form, b) < IndexOf(form, a));
                        Click(form, "rbSortTitle");
                        Assert.True(IndexOf(form, a) < IndexOf(form, b));
                        Click(form, "rbSortDate");
                        Assert.True(IndexOf(form, b) < IndexOf(form, a));
                        Click(form, "rbSortDate");
                        Assert.True(IndexOf(form, a) < IndexOf(form, b));

                        // Open, sort the films by reel both ways, close.
                        OpenAlbum(form, b);
                        Click(form, "rbSortNumber");
                        // The first reel click lists Two (reel 1) before One (reel 2).
                        Assert.Equal(new[] { "Two", "One" }, List(form).Items.Cast<Film>().Select(f => f.Title));
                        Click(form, "rbSortNumber");
                        Assert.Equal(new[] { "One", "Two" }, List(form).Items.Cast<Film>().Select(f => f.Title));
                        Click(form, "btnCloseAlbum");
                        // Closing the album brings back the album list.
                        Assert.True(IndexOf(form, a) > 0);

                        // Rename and change the year.
                        WhenShown<NewAlbumForm>(f => { f.Title = renamed; f.Timeframe = 1999; Click(f, "btnOK"); });
                        // A right-button up on an album opens NewAlbumForm for editing, and OK
                        // renames the folder to the new Title.Year.
                        Call(form, "lbxAlbum_MouseUp", List(form), At(form, IndexOf(form, a), MouseButtons.Right));
                        Assert.False(Directory.Exists(Path.Combine(Capture, a + ".1980")));
                        Assert.True(Directory.Exists(Path.Combine(Capture, renamed + ".1999")));
                        Assert.True(IndexOf(form, renamed) > 0 && IndexOf(form, a) < 0);

                        // Delete, after a Yes.
                        WhenShown<NewAlbumForm>(f =>
                        {
                            // Registered inside the dialog's handler, before the delete click, so
                            // the confirmation opened by btnDeleteAlbum is answered with Yes.
                            Answer<YesNoForm>("btnYes");
                            Click(f, "btnDeleteAlbum");
                        });
                        Call(form, "lbxAlbum_MouseUp", List(form), At(form, IndexOf(form, renamed), MouseButtons.Right));
                        Assert.False(Directory.Exists(Path.Combine(Capture, renamed + ".1999")));
                        Assert.True(IndexOf(form, renamed) < 0);
                    }
                });
            }
            finally
            {
                // Lists every name the created album could have, since which one exists depends on
                // how far the test got.
                Remove(other, Path.Combine(Capture, a + ".1980"), Path.Combine(Capture, renamed + ".1999"));
            }
        }

        [Fact]
        public void HiddenSortByReelButtonTakesNoClickWhileAlbumsAreListed()
        {
            OnUi(() =>
            {
                using (var form = Start())
                {
                    // OnClick is called directly, so the click reaches the hidden button, which
                    // must still stay unchecked.
                    Call(Get<Control>(form, "rbSortNumber"), "OnClick", EventArgs.Empty);
                    Assert.False(Get<RadioButton>(form, "rbSortNumber").Checked);
                }
            });
        }

        [Fact]
        public void TheListScrollsToItsLastAlbum()
        {
            // Six albums with years 1970 to 1975, so the list has more rows than it can show at
            // once.
            var folders = Enumerable.Range(0, 6).Select(i => MakeAlbum(NewTitle(), 1970 + i)).ToArray();
            try
            {
                OnUi(() =>
                {
                    using (var form = Start())
                    {
                        var list = List(form);
                        list.SelectedIndex = list.Items.Count - 1;
                        Application.DoEvents();
                        var r = list.GetItemRectangle(list.Items.Count - 1);
                        // After selecting the last album, the list must have scrolled (TopIndex
                        // above 0), and the last row must lie fully inside the client area.
                        Assert.True(list.TopIndex > 0 && r.Top >= 0 && r.Bottom <= list.ClientSize.Height, r + " " + list.ClientSize);
                    }
                });
            }
            finally
            {
                Remove(folders);
            }
        }

        [Fact]
        public void EachSettingIsSavedToAndReadBackFromRetroScanXml()
        {
            var keys = new[] { "VideoStandard", "ExportSpeed", "HiDefResolution", "StillImageFormat", "CaptureUncompressed", "GrainReductionLevel",
                               "HardwareTrigger", "Stabilization", "AutoExposure" };
            // The file is read before changes so that the finally block can put every setting
            // back.
            var before = XElement.Load(RetroScanConfiguration.Location);
            try
            {
                // The trigger options show only with a hardware trigger set (the registration, which stays refused, shows its box).
                RetroScanConfiguration.HardwareTrigger = true;
                RetroScanConfiguration.AutoExposure = true;
                OnUi(() =>
                {
                    using (var form = Start())
                    {
                        Func<string> warning = null;
                        WhenShown<SettingsForm>(f =>
                        {
                            // The capture drive box shows "/", set by Start.
                            Assert.Equal("/", Get<ComboBox>(f, "cbxCapture").SelectedItem);
                            Click(f, "rbPal");
                            Click(f, "rbOneToOne");
                            Get<RadioButton>(f, "rb1080p").Checked = true;
                            Get<ComboBox>(f, "cbxStillFormat").SelectedItem = "PNG";
                            Get<RadioButton>(f, "rbGrainHeavy").Checked = true;
                            warning = Answer<MessageForm>("btnOK");
                            Get<CheckBox>(f, "chkUncompressed").Checked = !RetroScanConfiguration.CaptureUncompressed;
                            Assert.False(Get<CheckBox>(f, "chkHardwareTrigger").Visible);
                            Assert.True(Get<CheckBox>(f, "chkAutoExposure").Checked);
                            Get<CheckBox>(f, "chkStabilization").Checked = true;
                            // Checking Stabilization clears Auto exposure, which was checked on
                            // entry.
                            Assert.False(Get<CheckBox>(f, "chkAutoExposure").Checked);
                            Click(f, "btnOk");
                        });
                        // The Setup click opens SettingsForm, and the WhenShown handler above
                        // fills it in and presses OK before the click returns.
                        Click(form, "btnSetup");
                        Assert.NotNull(warning());
                    }
                });

                var saved = XElement.Load(RetroScanConfiguration.Location);
                Assert.Equal(new[] { "PAL", "1:1", "1080p", "PNG", "True", "Heavy", "True", "True", "False" },
                             keys.Select(k => saved.Element(k).Value));
                Assert.Equal("/", saved.Element("CaptureDrive").Value);

                // And the dialog shows what is saved.
                OnUi(() =>
                {
                    using (var form = Start())
                    {
                        WhenShown<SettingsForm>(f =>
                        {
                            Assert.True(Get<RadioButton>(f, "rbPal").Checked && Get<RadioButton>(f, "rbOneToOne").Checked &&
                                        Get<RadioButton>(f, "rb1080p").Checked && Get<RadioButton>(f, "rbGrainHeavy").Checked &&
                                        Get<CheckBox>(f, "chkUncompressed").Checked && Get<CheckBox>(f, "chkStabilization").Checked &&
                                        !Get<CheckBox>(f, "chkAutoExposure").Checked);
                            Assert.Equal("PNG", Get<ComboBox>(f, "cbxStillFormat").Text);
                            // Cancel closes the dialog without saving.
                            Click(f, "btnCancel");
                        });
                        Click(form, "btnSetup");
                    }
                });
            }
            finally
            {
                // Back to the settings before the test (the start also sets some, such as the gamma under auto exposure).
                foreach (var element in before.Elements())
                {
                    // Each element maps to the property of the same name, except HiDefResolution,
                    // which maps to HighDefinitionResolution. Elements with no writable property
                    // are skipped.
                    var property = typeof(RetroScanConfiguration).GetProperty(element.Name.LocalName == "HiDefResolution" ? "HighDefinitionResolution" : element.Name.LocalName);
                    if (property != null && property.CanWrite)
                        property.SetValue(null, Convert.ChangeType(element.Value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
        }

        [Fact]
        public void ViewScrubsStepsPlaysBothWaysPlaysTheAlbumAndSnapshotsInTheChosenFormat()
        {
            var title = NewTitle();
            var folder = MakeAlbum(title, 1975, ("Beach.1975-7-4.1.S3.0.film", new[] { Color.Red, Color.Lime, Color.Blue }),
                                                ("Picnic.1975-8-1.2.S2.0.film", new[] { Color.Yellow, Color.White }));
            // Kept so that the finally block can restore the still-image format.
            var format = RetroScanConfiguration.StillImageFormat;
            // Snapshots go to Export/<album title>/Snapshots.
            var snapshots = Path.Combine(Export, title, "Snapshots");
            try
            {
                OnUi(() =>
                {
                    using (var form = Start())
                    {
                        var trackbar = Get<Control>(form, "trackbar");
                        // dynamic resolves Value and Maximum on the trackbar at run time.
                        dynamic bar = trackbar;
                        Func<bool> stopped = () => Get<RadioButton>(form, "rbStopPlay").Checked;
                        OpenAlbum(form, title);
                        SelectFilm(form, "Beach");
                        // Three frames give a maximum of 2, the index of the last frame, and frame
                        // 0 (red) is shown first.
                        Assert.Equal(2, (int)bar.Maximum);
                        AssertNear(Color.Red, Shown(form));

                        bar.Value = 2;
                        AssertNear(Color.Blue, Shown(form));
                        // Step back from frame 2 lands on frame 1 (lime), and step forward returns
                        // to 2.
                        Click(form, "btnStepBack");
                        Assert.Equal(1, (int)bar.Value);
                        AssertNear(Color.Lime, Shown(form));
                        Click(form, "btnStepForward");
                        Assert.Equal(2, (int)bar.Value);

                        Click(form, "rbPlayBackwards");
                        // Playing backwards runs to frame 0 and then stops by itself, which checks
                        // rbStopPlay.
                        Pump(() => stopped() && bar.Value == 0);
                        AssertNear(Color.Red, Shown(form));
                        Click(form, "rbPlayForward");
                        Pump(() => stopped() && bar.Value == 2);
                        AssertNear(Color.Blue, Shown(form));

                        // Snapshots of the frame shown, numbered on, in the chosen format.
                        RetroScanConfiguration.StillImageFormat = "PNG";
                        // Two snapshots of the same frame are numbered from 00001 with five
                        // digits, after the film title.
                        Click(form, "btnSnapshot");
                        Click(form, "btnSnapshot");
                        foreach (var n in new[] { "00001", "00002" })
                        {
                            var bytes = File.ReadAllBytes(Path.Combine(snapshots, "Beach " + n + ".png"));
                            // 0x89 followed by "PNG" is the start of the PNG file signature.
                            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes.Take(4));
                        }

                        // Play album: at the end of a film the next one plays.
                        Get<CheckBox>(form, "chkPlayAlbum").Checked = true;
                        // From frame 0 of Beach, play-album must continue into Picnic and stop on
                        // its last frame, index 1 (white).
                        bar.Value = 0;
                        Click(form, "rbPlayForward");
                        Pump(() => stopped() && ((Film)List(form).SelectedItem).Title == "Picnic" && bar.Value == 1);
                        AssertNear(Color.White, Shown(form));
                    }
                });
            }
            finally
            {
                // Restores the format even when the test failed.
                RetroScanConfiguration.StillImageFormat = format;
                Remove(folder, Path.Combine(Export, title));
            }
        }

        [Fact]
        public void FilmIsEditedAndDeleted()
        {
            var title = NewTitle();
            var folder = MakeAlbum(title, 1975, ("Beach.1975-7-4.1.S3.0.film", new[] { Color.Red, Color.Lime, Color.Blue }));
            try
            {
                OnUi(() =>
                {
                    using (var form = Start())
                    {
                        OpenAlbum(form, title);
                        WhenShown<NewFilmForm>(f =>
                        {
                            Get<TextBox>(f, "tbxTitle").Text = "Sunset";
                            Get<DateTimePicker>(f, "dtpDate").Value = new DateTime(1976, 5, 6);
                            Get<NumericUpDown>(f, "nudReel").Value = 7;
                            Get<TextBox>(f, "tbxDescription").Text = "At the lake";
                            ((dynamic)Get<Control>(f, "tbrThumbnail")).Value = 2;
                            Click(f, "btnOK");
                        });
                        // A right-button up on a film opens NewFilmForm for that film.
                        Call(form, "lbxAlbum_MouseUp", List(form), At(form, IndexOf(form, "Beach"), MouseButtons.Right));
                        // The file is renamed, not copied, to title, date without zero padding,
                        // reel 7, the unchanged S3 count and thumbnail index 2.
                        Assert.Equal(new[] { "Sunset.1976-5-6.7.S3.2.film" }, Directory.GetFiles(folder).Select(Path.GetFileName));
                    }

                    // Read back from the capture drive by a new start: the description and the thumbnail frame.
                    using (var form = Start())
                    {
                        OpenAlbum(form, title);
                        var film = List(form).Items.Cast<Film>().Single();
                        Assert.Equal(("Sunset", 7, 2, "At the lake"), (film.Title, film.ReelNumber, film.ThumbnailIndex, film.Description));
                        // Thumbnail index 2 is the blue frame.
                        AssertNear(Color.Blue, ((Bitmap)film.Thumbnail).GetPixel(60, 45));

                        WhenShown<NewFilmForm>(f =>
                        {
                            Answer<YesNoForm>("btnYes");
                            Click(f, "btnDeleteFilm");
                        });
                        // Index 0 is the only film, since a film list has no new-album entry.
                        Call(form, "lbxAlbum_MouseUp", List(form), At(form, 0, MouseButtons.Right));
                        Assert.Empty(Directory.GetFiles(folder));
                        // The deleted film disappears from the list as well as from the folder.
                        Assert.Empty(List(form).Items);
                    }
                });
            }
            finally
            {
                Remove(folder);
            }
        }

        /// <summary>Presses Go on the export page and waits for the progress form to say Done.</summary>
        private static void ExportAndWait(MainForm form)
        {
            var sawProgress = false;
            WhenShown<ProgressForm>(p =>
            {
                sawProgress = true;
                // Export may take up to 30 seconds; the button reads Done when it has finished.
                Pump(() => p.ButtonText == "Done", 30000);
                // At the end, the progress value must equal the bar's maximum.
                Assert.Equal(p.ProgressValue, ((dynamic)Get<Control>(p, "progressBar")).Maximum);
                // Closes the progress form.
                Click(p, "btnCancel");
            });
            Click(form, "btnExportGo");
            Assert.True(sawProgress);
        }

        [Fact]
        public void FilmAndAlbumAreExportedAsImageArchiveAndAsMovie()
        {
            var title = NewTitle();
            var folder = MakeAlbum(title, 1975, ("Beach.1975-7-4.1.S3.0.film", new[] { Color.Red, Color.Lime, Color.Blue }),
                                                ("Picnic.1975-8-1.2.S2.0.film", new[] { Color.Yellow, Color.White }));
            var exported = Path.Combine(Export, title);
            var standard = RetroScanConfiguration.VideoStandard;
            var format = RetroScanConfiguration.StillImageFormat;
            try
            {
                // NTSC standard-definition frames are expected at 720x480, and JPEG snapshots with
                // the .jpg extension.
                RetroScanConfiguration.VideoStandard = "NTSC";
                RetroScanConfiguration.StillImageFormat = "JPEG";
                OnUi(() =>
                {
                    using (var form = Start())
                    {
                        OpenAlbum(form, title);
                        SelectFilm(form, "Beach");
                        Click(form, "btnExport");
                        // Opens the export page and chooses standard definition.
                        Click(form, "rbExportSD");

                        // The album as an image archive: a folder of frames for each film.
                        Click(form, "rbExportArchive");
                        Get<CheckBox>(form, "chkExportAlbum").Checked = true;
                        ExportAndWait(form);
                        // Frames are numbered from _00001 after the film title. OrderBy is used
                        // because Directory.GetFiles gives no order.
                        Assert.Equal(new[] { "Beach_00001.jpg", "Beach_00002.jpg", "Beach_00003.jpg" },
                                     Directory.GetFiles(Path.Combine(exported, "Beach")).Select(Path.GetFileName).OrderBy(n => n));
                        Assert.Equal(2, Directory.GetFiles(Path.Combine(exported, "Picnic")).Length);
                        using (var frame = new Bitmap(Path.Combine(exported, "Beach", "Beach_00003.jpg")))
                        {
                            // Frame 3 of Beach is scaled to 720x480 and keeps its blue.
                            Assert.Equal(new Size(720, 480), frame.Size);
                            AssertNear(Color.Blue, frame.GetPixel(360, 240));
                        }

                        // The selected film as a movie, through the QuickTime add-in.
                        Get<CheckBox>(form, "chkExportAlbum").Checked = false;
                        Click(form, "rbExportMov");
                        ExportAndWait(form);
                        var header = File.ReadLines(Path.Combine(exported, "Beach.mov")).First();
                        // The .mov written here starts with a text line giving width 720, height
                        // 480, 24 bits per pixel, 17 fps and a ten-digit frame count of 3.
                        Assert.StartsWith("MOV-STANDIN width=720 height=480 bpp=24 fps=17.000 frames=0000000003", header);
                        // With chkExportAlbum off, only the selected film is exported.
                        Assert.False(File.Exists(Path.Combine(exported, "Picnic.mov")));
                    }
                });
            }
            finally
            {
                // Restores the video standard and still format changed for this test, then deletes
                // its folders.
                RetroScanConfiguration.VideoStandard = standard;
                RetroScanConfiguration.StillImageFormat = format;
                Remove(folder, exported);
            }
        }
    }
}
