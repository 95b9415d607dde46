// Stand-in for the scanner host's plug-in SDK (PluggableScannerBase.Scan): the base of a plug-in's scan.
// It keeps the scan's folder and info file (scanInfo.xml, the [InfoField] members) and the names of the
// images each camera captures.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;

namespace PluggableScannerBase
{
    public abstract class Scan
    {
        [InfoField("ScannerID")] public string scannerID;
        [InfoField("Version")] public int version;
        [InfoField("Texture")] public bool hasTexture;
        [InfoField("RotaryAngles", "Angle")] public List<double> rotaryAngles = new List<double>();
        [InfoField("NumCameras")] public int numCameras;
        [InfoField("NumImages")] public int numImages;
        [InfoField("ImageExtension")] public string imageExtension = ".bmp";

        protected Scan(string scanDir) { Dir = scanDir; }

        public string Dir { get; private set; }
        public string infFileFullPath { get { return Path.Combine(Dir, "scanInfo.xml"); } }
        public string textureImageFullName { get { return Path.Combine(Dir, "Texture.png"); } }

        /// <summary>Makes this the scan of a scanner: its folder, which scanner, the rotary angles and whether a texture is taken.</summary>
        public virtual void Init(Scanner scanner, List<double> angles, bool texture)
        {
            Files.CreateDirectory(Dir);
            scannerID = scanner.scannerID;
            rotaryAngles = new List<double>(angles ?? new List<double>());
            hasTexture = texture;
        }

        public void GenerateScanImageNamesList(int cameras, int images, string extension)
        {
            numCameras = cameras;
            numImages = images;
            imageExtension = extension;
        }

        /// <summary>Per camera, the file of each scan image.</summary>
        public List<List<string>> ScanImageNamesFullPath
        {
            get
            {
                return Enumerable.Range(0, numCameras).Select(c => Enumerable.Range(0, numImages)
                    .Select(i => Path.Combine(Dir, string.Format("Cam{0}_{1:000}{2}", c + 1, i, imageExtension))).ToList()).ToList();
            }
        }

        public int NumScanCameras() { return numCameras; }

        public virtual bool Save()
        {
            Files.CreateDirectory(Dir);
            using (var f = File.Create(infFileFullPath)) InfoFile.Write(this, "Scan", f);
            return true;
        }

        public virtual bool Load()
        {
            if (!File.Exists(infFileFullPath)) return false;
            using (var f = File.OpenRead(infFileFullPath)) return InfoFile.Read(this, "Scan", f);
        }
    }
}
