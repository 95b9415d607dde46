// The example host's commands for the Advance scanner plug-in (008 AdvanceEngine). The host's licence
// refuses the plug-in's scanners; "create" then makes the scanner directly, behind the check, as a try.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AdvanceEngine;
using Common;
using PluggableScannerBase;
using SevenZip;

namespace ScannerHost
{
    internal static class AdvanceCommands
    {
        private static AdvancePlugin plugin
        {
            get { return Program.plugins.OfType<AdvancePlugin>().First(); }
        }

        private static AdvanceScanner Scanner(string name)
        {
            var s = ScannerManager.GetScannerByName(name) as AdvanceScanner;
            if (s == null) throw new ArgumentException("no scanner " + name + " (create it first)");
            return s;
        }

        private static double Number(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>A scanner as the host makes it; refused by the licence, it is made directly (a try behind the check).</summary>
        private static AdvanceScanner Create(string name, string dir)
        {
            var scanner = plugin.CreateScanner(name, dir) as AdvanceScanner;
            if (scanner == null)
            {
                Console.WriteLine("the licence refuses the plug-in's scanners; making the scanner directly (try)");
                scanner = new AdvanceScanner(name, dir);
            }
            return scanner;
        }

        public static void Register()
        {
            Program.Add("advance", "", "the plug-in: name, can-create and scanner list (licence), script methods", a =>
            {
                Console.WriteLine("name: {0}\ncan create: {1}\nscanners: {2}", plugin.friendlyID, plugin.canCreateNew,
                    plugin.scannerIDs == null ? "(refused)" : string.Join(", ", plugin.scannerIDs));
                Console.WriteLine("script methods: " + string.Join(", ", plugin.GetMethods().Select(m => m.Name)));
                return true;
            });
            Program.Add("devices", "", "lists the cameras of each type and the projectors (screens)", a =>
            {
                foreach (var type in AdvancePlugin.cameraTypes)
                    foreach (var c in AdvancePlugin.GetCameraList(type)) Console.WriteLine("  camera {0}", c.id);
                foreach (var s in Screen.AllScreens) Console.WriteLine("  screen {0} {1}{2}", s.DeviceName, s.Bounds, s.Primary ? " (primary)" : "");
                Console.WriteLine("  projectors: " + string.Join(", ", AdvancePlugin.GetProjectorIDs()));
                return true;
            });
            Program.Add("create", "NAME DIR", "makes scanner NAME in DIR (loads it if DIR holds one)", a =>
            {
                var scanner = Create(a[0], a[1]);
                if (File.Exists(scanner.infFileFullPath) && !scanner.Load()) return false;
                ScannerManager.scannerList.Add(scanner);
                return scanner.Save();
            });
            Program.Add("projector", "NAME SCREEN|primary", "sets the projector (a screen's device name)", a =>
                Scanner(a[0]).SetProjectorID(a[1] == "primary" ? Screen.PrimaryScreen.DeviceName : a[1]));
            Program.Add("camera", "NAME 0|1|2 ID|none", "sets camera 1, 2 or the texture camera (ids from devices)", a =>
                Scanner(a[0]).SetCameraID(int.Parse(a[1]), a[2] == "none" ? null : a[2]));
            Program.Add("connect", "NAME", "connects the scanner's cameras and projector", a => Scanner(a[0]).Connect());
            Program.Add("disconnect", "NAME", "disconnects them", a => Scanner(a[0]).Disconnect());
            Program.Add("status", "NAME", "shows the scanner's state", a =>
            {
                var s = Scanner(a[0]);
                double min, cur, max;
                s.GetExposureInfo(out min, out cur, out max);
                Console.WriteLine("connected {0}, calibrated {1}, cameras {2}, projector {3} {4}, exposure {5} ({6}-{7}), gamma {8}, pattern {9}",
                    s.IsConnected(), s.IsCalibrated(), string.Join(",", s.GetCameraNames()), s.GetProjectorID(), s.projectorResolution,
                    cur, min, max, s.gamma, s.GetPattern());
                return true;
            });
            Program.Add("scan", "NAME DIR [hdr] [BINARY PHASE]", "scans into DIR (pattern counts optional)", a =>
            {
                var s = Scanner(a[0]);
                var scan = (AdvanceScan)plugin.CreateScan(a[1]);
                var counts = a.Skip(2).Where(x => x != "hdr").Select(int.Parse).ToArray();
                if (counts.Length == 2) { scan.numBinaryImages = counts[0]; scan.numPhaseImages = counts[1]; }
                if (!s.SaveExposureState() || !s.PreScan()) return false;
                try
                {
                    return a.Contains("hdr") ? s.ScanHDR(scan) : s.Scan(scan);
                }
                finally
                {
                    s.PostScan();
                    s.RestoreExposureState();
                }
            });
            Program.Add("lens", "NAME", "captures a calibration image of the board", a =>
            {
                int id;
                var ok = AdvanceEngine.Engine.CaptureCalibrationImage(a[0], out id);
                Console.WriteLine("image " + id);
                return ok;
            });
            Program.Add("calibrate", "NAME", "calibrates geometry (and texture) from the calibration images", a => AdvanceEngine.Engine.Calibrate(a[0]));
            Program.Add("align", "NAME", "calibrates the camera alignment", a =>
            {
                Calibrator c;
                return AdvanceEngine.Engine.CalibrateCameraAlignment(a[0], out c);
            });
            Program.Add("export", "NAME FILE [images]", "exports the scanner to a 7z archive", a =>
            {
                using (var f = File.Create(a[1])) return Scanner(a[0]).Export(f, a.Length > 2);
            });
            Program.Add("import", "FILE DIR", "imports a scanner archive into DIR", a =>
            {
                using (var f = File.OpenRead(a[0]))
                using (var info = new MemoryStream())
                {
                    var x = new SevenZipExtractor(f);
                    x.ExtractFile("scannerInfo.xml", info);
                    if (!plugin.CanImportScanner(info)) return false;
                    x.ExtractFiles(a[1], x.ArchiveFileNames.ToArray());
                }
                var scanner = Create(null, a[1]);
                if (!scanner.Load()) return false;
                ScannerManager.scannerList.Add(scanner);
                Console.WriteLine("imported scanner " + scanner.scannerID);
                return true;
            });
            Program.Add("exposure", "NAME [MS|auto|+N|-N]", "shows, sets, auto-sets or steps the exposure; lists the HDR steps", a =>
            {
                var s = Scanner(a[0]);
                var ok = true;
                if (a.Length > 1 && a[1] == "auto")
                {
                    bool hdr;
                    ok = s.AutoSetExposure(out hdr);
                    Console.WriteLine("HDR recommended: " + hdr);
                }
                else if (a.Length > 1 && (a[1][0] == '+' || a[1][0] == '-')) s.IncrementExposure(int.Parse(a[1]));
                else if (a.Length > 1) ok = s.SetExposure(Number(a[1]), true);
                Console.WriteLine("exposure {0} ms, gamma {1}, HDR size {2}; HDR steps: {3}", s.GetScanExposure(), s.gamma, s.GetExposureSize(),
                    string.Join(" ", s.GetHDRSteps().Select(e => e.Brightness.ToString("0.0") + "/" + e.ShutterSpeed.ToString("0.##"))));
                return ok;
            });
            Program.Add("hdr-size", "NAME MS", "sets the HDR exposure range", a => Scanner(a[0]).SetExposureSize(Number(a[1])));
            Program.Add("marker", "NAME set|clear", "sets the marker exposure to the current one, or clears it", a =>
            {
                var s = Scanner(a[0]);
                if (a[1] == "set") s.SetMarkerExposure(); else s.ClearMarkerExposure();
                Console.WriteLine("marker exposure {0} (gamma {1})", s.GetMarkerExposure(), s.markerGamma);
                return s.HasMarkerExposure() == (a[1] == "set");
            });
            Program.Add("video", "NAME start|stop|grab CAM FILE", "live video: start, stop, or save a frame of camera CAM", a =>
            {
                var s = Scanner(a[0]);
                if (a[1] == "start") return s.StartVideo();
                if (a[1] == "stop") return s.StopVideo();
                Bitmap bmp = null;
                if (!s.CaptureVideoImage(int.Parse(a[2]), ref bmp)) return false;
                bmp.Save(a[3], Utility.GetImageFormat(a[3]));
                Console.WriteLine("frame {0}x{1}", bmp.Width, bmp.Height);
                return true;
            });
            Program.Add("pattern", "NAME [PATTERN]", "lists the projector patterns, or shows one", a =>
            {
                var s = Scanner(a[0]);
                Console.WriteLine("patterns: " + string.Join(", ", s.GetPatternNames()));
                return a.Length < 2 || (s.SetPattern(a[1]) && s.GetPattern() == a[1]);
            });
            Program.Add("brightness", "NAME 0..1", "sets the projector brightness (script method)", a =>
                AdvanceEngine.Engine.SetProjectorBrightness(a[0], (float)Number(a[1])));
            Program.Add("rotary", "NAME AXIS", "calibrates the rotary table's axis (points in DIR/Rotary/1 and 2)", a => Scanner(a[0]).RotaryAxisCalibrate(int.Parse(a[1])));
            Program.Add("white-balance", "NAME", "calculates camera 1's white balance", a => Scanner(a[0]).CalculateWhiteBalance());
            Program.Add("delays", "NAME", "estimates the projector and capture delays", a => AdvanceEngine.Engine.CalculateDelayTiming(a[0]));
            Program.Add("script", "METHOD [ARGS]", "runs one of the plug-in's script methods", a =>
            {
                var m = plugin.GetMethods().First(x => x.Name == a[0] && x.GetParameters().Count(p => !p.IsOut) == a.Length - 1);
                var ps = m.GetParameters();
                var args = new object[ps.Length];
                for (int i = 0, j = 1; i < ps.Length; i++)
                    if (!ps[i].IsOut) args[i] = Convert.ChangeType(a[j++], ps[i].ParameterType, CultureInfo.InvariantCulture);
                var ret = m.Invoke(null, args);
                Console.WriteLine("{0} returned {1}", m.Name, ret);
                return !(ret is bool) || (bool)ret;
            });
            Program.Add("hdr-combine", "OUTDIR SCANDIR...", "merges the camera 1 images of scans taken at several exposures", a =>
            {
                var scans = a.Skip(1).Select(d => (AdvanceScan)plugin.CreateScan(d)).ToList();
                if (!scans.All(s => s.Load())) return false;
                var names = scans.SelectMany(s => s.ScanImageNamesFullPath[0]).ToList();
                Directory.CreateDirectory(a[0]);
                var outNames = scans[0].ScanImageNamesFullPath[0].Select(n => Path.Combine(a[0], Path.GetFileName(n))).ToList();
                return plugin.HDRCombine(scans[0], names, scans.Count, outNames);
            });
            Program.Add("uv-texture", "OUT WIDTH HEIGHT TEXTURE SCANDIR", "reprojects a scan's texture onto a W x H texture", a =>
                plugin.ReprojectUVTexture(new string[0], 0, new string[0], new string[0], "", "", "", new[] { a[3] }, new[] { a[4] }, 1, 1, 1,
                    int.Parse(a[2]), int.Parse(a[1]), a[0]));
            Program.Add("upconvert", "SCANDIR", "brings a legacy scan to the current version", a =>
            {
                var scan = plugin.UpconvertScan(a[0]) as AdvanceScan;
                if (scan != null) Console.WriteLine("version {0}: {1} binary, {2} phase images", scan.version, scan.numBinaryImages, scan.numPhaseImages);
                return scan != null;
            });
            Program.Add("calibration", "DIR", "shows the calibration kept in DIR (through the plug-in's handle)", a =>
            {
                var handle = plugin.GetCalibration(a[0]);
                if (handle == IntPtr.Zero) return false;
                Console.WriteLine(Marshal.PtrToStringAnsi(handle));
                return true;
            });
        }
    }
}
