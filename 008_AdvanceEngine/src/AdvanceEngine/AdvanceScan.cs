using System.Collections.Generic;
using System.IO;
using System.Linq;

using Common;
using PluggableScannerBase;

namespace AdvanceEngine
{
    /// <summary>
    /// A structured-light scan: black and white images, then binary and phase patterns, per camera,
    /// with a copy of the scanner's calibration at the time of the scan.
    /// </summary>
    public class AdvanceScan : Scan
    {
        internal const int CurrentVersion = 5;

        [InfoField("NumBinaryImages")] public int numBinaryImages = 8;
        [InfoField("NumPhaseImages")] public int numPhaseImages = 4;
        [InfoField("NumWidePhaseBinaryImages")] public int numWidePhaseBinaryImages;
        [InfoField("Markers", "Marker")] List<string> markerImageNames = new List<string>();

        public AdvanceScan(string scanDir) : base(scanDir)
        {
            version = CurrentVersion;
        }

        public string calibrationFileFullName { get { return Path.Combine(Dir, "calibration.txt"); } }
        public string calibrationTextureFullName { get { return Path.Combine(Dir, "calibrationTexture.txt"); } }

        /// <summary>
        /// Makes this the scan of the scanner, keeping the scanner's calibration with it.
        /// </summary>
        public override void Init(Scanner scanner, List<double> angles, bool texture)
        {
            base.Init(scanner, angles, texture);
            version = CurrentVersion;
            if (File.Exists(scanner.calibrationFullName)) Files.CopyFile(scanner.calibrationFullName, calibrationFileFullName);
            if (File.Exists(scanner.calibrationTextureFullName)) Files.CopyFile(scanner.calibrationTextureFullName, calibrationTextureFullName);
        }

        public void GenerateMarkerNamesList(int numCameras, string extension)
        {
            markerImageNames = Enumerable.Range(1, numCameras).Select(c => "Marker" + c + extension).ToList();
        }

        public List<string> MarkerImageNamesFullPath
        {
            get { return markerImageNames.Select(n => Path.Combine(Dir, n)).ToList(); }
        }

        /// <summary>
        /// Brings a scan saved before version 4, which recorded no image counts, to the current version:
        /// the counts are taken from the images in its folder. False if it is no scan.
        /// </summary>
        public bool UpconvertLegacy_v4()
        {
            if (!Load()) return false;
            if (version >= 4) return true;

            var cam1 = Files.GetSupportedImages(Dir, "Cam1_*");
            if (cam1.Count < 2 + numPhaseImages) return false;
            numCameras = Files.GetSupportedImages(Dir, "Cam2_*").Count == cam1.Count ? 2 : 1;
            numImages = cam1.Count;
            imageExtension = Path.GetExtension(cam1[0]);
            numBinaryImages = numImages - 2 - numPhaseImages;
            version = CurrentVersion;
            return Save();
        }
    }
}
