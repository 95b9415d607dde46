// The example host's commands for the plug-ins' screens (013 AdvanceUI): as the host does, it takes
// a plug-in's calibration and live controls from the plug-in's PluginUI and shows them in a window
// (without a scanner, which the licence refuses here). snapshot needs ImageMagick's import.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Common;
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
