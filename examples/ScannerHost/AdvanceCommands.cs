// The example host's commands for the Advance scanner plug-in (008 AdvanceEngine). The host's licence
// refuses the plug-in's scanners: "create" and "import" report the refusal and make no scanner, so the
// scanner's own jobs are not here (tests/AdvanceEngineTests.cs and AdvanceUITests.cs try them behind the check).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AdvanceEngine;
using PluggableScannerBase;
using SevenZip;

namespace ScannerHost
{
    internal static class AdvanceCommands
    {
        /// <summary>
        /// Looks up the first loaded AdvancePlugin on every read. If none was loaded, First throws,
        /// and Program.Run prints the exception and reports the command as failed.
        /// </summary>
        private static AdvancePlugin plugin
        {
            get { return Program.plugins.OfType<AdvancePlugin>().First(); }
        }

        /// <summary>A scanner as the host makes it; null (reported) when the licence refuses it.</summary>
        private static AdvanceScanner Create(string name, string dir)
        {
            // The as cast turns both a refusal and a scanner of some other type into null.
            var scanner = plugin.CreateScanner(name, dir) as AdvanceScanner;
            if (scanner == null) Console.WriteLine("refused: the licence refuses the plug-in's scanners");
            return scanner;
        }

        public static void Register()
        {
            Program.Add("advance", "", "the plug-in: name, can-create and scanner list (licence), script methods", a =>
            {
                // scannerIDs is null when the licence refuses, and that case prints "(refused)".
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
                if (scanner == null) return false;
                // An existing info file means DIR already holds a scanner, so it is loaded first
                // and Save writes that state back. A failed load stops before the scanner joins
                // the list.
                if (File.Exists(scanner.infFileFullPath) && !scanner.Load()) return false;
                ScannerManager.scannerList.Add(scanner);
                return scanner.Save();
            });
            Program.Add("import", "FILE DIR", "imports a scanner archive into DIR", a =>
            {
                // Only scannerInfo.xml is extracted into memory for the CanImportScanner check.
                // The full extraction into DIR happens only after the plug-in accepts it.
                using (var f = File.OpenRead(a[0]))
                using (var info = new MemoryStream())
                using (var x = new SevenZipExtractor(f))
                {
                    x.ExtractFile("scannerInfo.xml", info);
                    if (!plugin.CanImportScanner(info)) return false;
                    x.ExtractFiles(a[1], x.ArchiveFileNames.ToArray());
                }
                // The scanner is made with no name, and Load then reads the files just extracted
                // into DIR.
                var scanner = Create(null, a[1]);
                if (scanner == null || !scanner.Load()) return false;
                ScannerManager.scannerList.Add(scanner);
                Console.WriteLine("imported scanner " + scanner.scannerID);
                return true;
            });
            Program.Add("script", "METHOD [ARGS]", "runs one of the plug-in's script methods", a =>
            {
                // Picks the method by name and by how many non-out parameters it has, which must
                // equal the words after METHOD. For example, "script M 3 x" matches an M with two
                // non-out parameters plus any out parameters.
                var m = plugin.GetMethods().First(x => x.Name == a[0] && x.GetParameters().Count(p => !p.IsOut) == a.Length - 1);
                var ps = m.GetParameters();
                var args = new object[ps.Length];
                // i walks every parameter while j walks only the command words. Out slots stay
                // null, and each word is converted with the invariant culture, so 1.5 needs a dot.
                for (int i = 0, j = 1; i < ps.Length; i++)
                    if (!ps[i].IsOut) args[i] = Convert.ChangeType(a[j++], ps[i].ParameterType, CultureInfo.InvariantCulture);
                // The target is null, so only static methods can be invoked.
                var ret = m.Invoke(null, args);
                Console.WriteLine("{0} returned {1}", m.Name, ret);
                // A bool result decides success. Any other result, including null from a void
                // method, counts as success.
                return !(ret is bool) || (bool)ret;
            });
            Program.Add("hdr-combine", "OUTDIR SCANDIR...", "merges the camera 1 images of scans taken at several exposures", a =>
            {
                // The cast throws if CreateScan returns anything other than an AdvanceScan.
                var scans = a.Skip(1).Select(d => (AdvanceScan)plugin.CreateScan(d)).ToList();
                if (!scans.All(s => s.Load())) return false;
                // Camera 1 images of all scans are joined scan after scan. Outputs reuse the first
                // scan's file names inside OUTDIR. For example, three scans of 10 images each give
                // 30 inputs and 10 outputs.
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
                // A zero handle means failure. Otherwise the handle is read as a null-terminated
                // ANSI string.
                var handle = plugin.GetCalibration(a[0]);
                if (handle == IntPtr.Zero) return false;
                Console.WriteLine(Marshal.PtrToStringAnsi(handle));
                return true;
            });
        }
    }
}
