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
    /// and removed afterwards.
    /// </summary>
    public class MainProgramTests
    {
        private static readonly string Capture = Path.Combine("/", "RetroScan Capture");
        private static readonly string Export = Path.Combine("/", "RetroScan Export");

        #region helpers

        /// <summary>The one UI thread of the test run (Mono's WinForms posts to the first UI thread it saw).</summary>
        private static readonly BlockingCollection<Action> UiWork = StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                foreach (var action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>Runs the test body on the UI thread, as the program's Main does.</summary>
        private static void OnUi(Action body)
        {
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                UiWork.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { failure = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        private static T Get<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Call(object owner, string name, params object[] args)
        {
            owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
        }

        /// <summary>Lets the message loop run until the condition holds.</summary>
        private static void Pump(Func<bool> until, int milliseconds = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!until())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Acts on the next form of this type once it shows (a modal dialog, say).</summary>
        private static void WhenShown<TForm>(Action<TForm> act) where TForm : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        private static void Click(object form, string button)
        {
            var control = Get<Control>(form, button);
            control.GetType().GetMethod("PerformClick", Type.EmptyTypes).Invoke(control, null);
        }

        /// <summary>Answers a message box or a Yes/No question, and returns its text.</summary>
        private static Func<string> Answer<TForm>(string button) where TForm : Form
        {
            string text = null;
            WhenShown<TForm>(f =>
            {
                text = Get<Label>(f, "lblMessage").Text;
                Click(f, button);
            });
            return () => text;
        }

        private static string NewTitle()
        {
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>Makes an album folder with .film files named as the program names them.</summary>
        private static string MakeAlbum(string title, int year, params (string name, Color[] frames)[] films)
        {
            var folder = Path.Combine(Capture, title + "." + year);
            Directory.CreateDirectory(folder);
            foreach (var film in films)
                FilmFileTests.WriteFilm(Path.Combine(folder, film.name), film.frames);
            return folder;
        }

        private static void Remove(params string[] folders)
        {
            foreach (var folder in folders.Where(Directory.Exists))
                Directory.Delete(folder, true);
        }

        /// <summary>Starts the main window as Program.Main does, declining the registration it asks for.</summary>
        private static MainForm Start()
        {
            RetroScanConfiguration.CaptureDrive = "/";
            RetroScanConfiguration.ExportDrive = "/";
            var form = new MainForm();
            WhenShown<RegisterForm>(r => Click(r, "btnContinue"));
            form.Show();
            Pump(() => form.Visible && !Application.OpenForms.OfType<RegisterForm>().Any());
            return form;
        }

        private static AlbumDisplay List(MainForm form)
        {
            return Get<AlbumDisplay>(form, "lbxAlbum");
        }

        private static int IndexOf(MainForm form, string title)
        {
            var items = List(form).Items.Cast<IOwnerDrawListBoxItem>().ToList();
            return items.FindIndex(i => i.Title == title);
        }

        private static MouseEventArgs At(MainForm form, int index, MouseButtons button, int clicks = 1)
        {
            var r = List(form).GetItemRectangle(index);
            return new MouseEventArgs(button, clicks, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
        }

        private static void OpenAlbum(MainForm form, string title)
        {
            Call(form, "lbxAlbum_MouseDoubleClick", List(form), At(form, IndexOf(form, title), MouseButtons.Left, 2));
        }

        private static void SelectFilm(MainForm form, string title)
        {
            List(form).SelectedIndex = IndexOf(form, title);
            Call(form, "lbxAlbum_Click", List(form), EventArgs.Empty);
        }

        /// <summary>The colour in the middle of what the image control shows.</summary>
        private static Color Shown(MainForm form)
        {
            var control = Get<ScalableImageControl>(form, "scalableImageControl");
            var bitmap = (WriteableBitmap)Get<System.Windows.Controls.Image>(control, "img").Source;
            int offset = (bitmap.PixelHeight / 2) * bitmap.BackBufferStride + (bitmap.PixelWidth / 2) * 4;
            int bgr = Marshal.ReadInt32(bitmap.BackBuffer, offset);
            return Color.FromArgb((bgr >> 16) & 255, (bgr >> 8) & 255, bgr & 255);
        }

        private static void AssertNear(Color expected, Color actual)
        {
            Assert.True(Math.Abs(expected.R - actual.R) < 40 && Math.Abs(expected.G - actual.G) < 40 &&
                        Math.Abs(expected.B - actual.B) < 40, expected + " expected, " + actual + " shown");
        }

        #endregion

        [Fact]
        public void StartListsTheAlbumsAndFilmsOfTheCaptureDriveBehindTheRefusedRegistration()
        {
            var title = NewTitle();
            var folder = MakeAlbum(title, 1975, ("Beach.1975-7-4.1.S3.0.film", new[] { Color.Red, Color.Lime, Color.Blue }));
            try
            {
                OnUi(() =>
                {
                    using (var form = Start())
                    {
                        Assert.True(Get<Form>(form, "splashScreen").Visible);
                        Assert.EndsWith(" v1.0.0", form.Text);
                        Assert.True(IndexOf(form, title) > 0);

                        OpenAlbum(form, title);
                        var film = List(form).Items.Cast<Film>().Single();
                        Assert.Equal("Beach", film.Title);
                        Assert.Equal(3, film.Super8Frames);
                        Pump(() => !Get<Form>(form, "splashScreen").Visible);
                    }
                });
            }
            finally
            {
                Remove(folder);
            }
        }

        [Fact]
        public void NewAlbumFormRefusesABlankOrOverLongTitle()
        {
            OnUi(() =>
            {
                using (var form = new NewAlbumForm())
                {
                    form.Show();
                    foreach (var bad in new[] { "  ", new string('a', 41), "a.b", " Home" })
                    {
                        form.Title = bad;
                        var message = Answer<MessageForm>("btnOK");
                        Click(form, "btnOK");
                        Pump(() => message() != null);
                        Assert.Equal(DialogResult.None, form.DialogResult);
                    }

                    form.Title = new string('a', 40);
                    Click(form, "btnOK");
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
            });
        }

        [Fact]
        public void AlbumsAreCreatedRenamedDeletedOpenedClosedAndSorted()
        {
            string a = "A" + NewTitle(), b = "B" + NewTitle(), renamed = "C" + NewTitle();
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
                        Call(form, "lbxAlbum_MouseUp", List(form), new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                        Assert.True(Directory.Exists(Path.Combine(Capture, a + ".1980")));
                        Assert.True(IndexOf(form, a) > 0);

                        // Sort by title both ways, then by date (1960 before 1980) both ways.
                        Click(form, "rbSortTitle");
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
                        Assert.Equal(new[] { "Two", "One" }, List(form).Items.Cast<Film>().Select(f => f.Title));
                        Click(form, "rbSortNumber");
                        Assert.Equal(new[] { "One", "Two" }, List(form).Items.Cast<Film>().Select(f => f.Title));
                        Click(form, "btnCloseAlbum");
                        Assert.True(IndexOf(form, a) > 0);

                        // Rename and change the year.
                        WhenShown<NewAlbumForm>(f => { f.Title = renamed; f.Timeframe = 1999; Click(f, "btnOK"); });
                        Call(form, "lbxAlbum_MouseUp", List(form), At(form, IndexOf(form, a), MouseButtons.Right));
                        Assert.False(Directory.Exists(Path.Combine(Capture, a + ".1980")));
                        Assert.True(Directory.Exists(Path.Combine(Capture, renamed + ".1999")));
                        Assert.True(IndexOf(form, renamed) > 0 && IndexOf(form, a) < 0);

                        // Delete, after a Yes.
                        WhenShown<NewAlbumForm>(f =>
                        {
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
                Remove(other, Path.Combine(Capture, a + ".1980"), Path.Combine(Capture, renamed + ".1999"));
            }
        }
    }
}
