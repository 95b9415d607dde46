// The example host's commands for the plug-ins' screens (013 AdvanceUI): as the host does, it takes
// a plug-in's calibration and live controls from the plug-in's PluginUI and shows them in a window,
// and its buttons are clicked as a user would click them. snapshot needs ImageMagick's import.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Common;
using DevExpress.XtraBars;
using PluggableScannerBaseUI;

namespace ScannerHost
{
    internal static class ScreenCommands
    {
        private static readonly Dictionary<string, Form> windows = new Dictionary<string, Form>();

        /// <summary>The UI of the loaded plug-ins: every PluginUI type beside the host.</summary>
        private static PluginUI pluginUI
        {
            get
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                    .First(t => typeof(PluginUI).IsAssignableFrom(t) && !t.IsAbstract);
                return (PluginUI)Activator.CreateInstance(type);
            }
        }

        private static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (var d in All(child)) yield return d;
            }
        }

        /// <summary>Clicks the last item of a control's tool bar, where the screens put their settings button; false if it isn't shown.</summary>
        private static bool ClickLast(Control c)
        {
            var item = c.Controls.OfType<Bar>().First().Items.Cast<ToolStripItem>().Last();
            if (!item.Available) return false;
            item.PerformClick();
            return true;
        }

        public static void Register()
        {
            Program.Add("screen", "NAME calibration|live", "shows the plug-in's calibration or live screen of scanner NAME in a window", a => EngineHandler.Invoke(() =>
            {
                var key = a[0] + " " + a[1];
                Form f;
                if (windows.TryGetValue(key, out f)) f.Close();
                Control ctrl = a[1] == "live" ? (Control)pluginUI.createLiveCtrl(a[0]) : pluginUI.createCalibrationCtrl(a[0]);
                f = new Form { Text = key, Size = new Size(900, 760) };
                ctrl.Dock = DockStyle.Fill;
                f.Controls.Add(ctrl);
                f.FormClosed += (o, e) => windows.Remove(key);
                windows[key] = f;
                f.Show();
                return true;
            }));
            Program.Add("settings", "NAME 0|1|2|scanner", "in the live screen of NAME, clicks a camera panel's settings button (or the scanner settings button)", a => EngineHandler.Invoke(() =>
            {
                Form f;
                if (!windows.TryGetValue(a[0] + " live", out f)) throw new ArgumentException("show the live screen first");
                var live = All(f).OfType<LiveCtrl>().First();
                return a[1] == "scanner" ? ClickLast(live) : ClickLast(All(live).OfType<CameraPanel>().First(p => p.cameraID == int.Parse(a[1])));
            }));
            Program.Add("snapshot", "FILE", "saves a picture of the screen (ImageMagick's import)", a =>
            {
                using (var p = Process.Start("import", "-window root \"" + a[0] + "\""))
                {
                    p.WaitForExit();
                    return p.ExitCode == 0;
                }
            });
        }
    }
}
