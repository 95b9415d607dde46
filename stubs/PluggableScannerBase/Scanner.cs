// Stand-in for the scanner host's plug-in SDK (PluggableScannerBase.Scanner): the base of a plug-in's
// scanner. It keeps the scanner's folder and info file (scannerInfo.xml, the [InfoField] members), its
// calibration files, lens (calibration) images and rotary points, and the video/exposure/pattern calls
// the host makes, which it hands to the plug-in's overrides.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Common;

namespace PluggableScannerBase
{
    public abstract class Scanner
    {
        [InfoField("ScannerID")] public string scannerID { get; protected set; }
        [InfoField("Enabled")] public bool enabled = true;
        [InfoField("HighSensitivity")] public bool highSensitivity;
        [InfoField("BoardWidth")] public int boardWidth = 7;
        [InfoField("BoardHeight")] public int boardHeight = 6;
        [InfoField("BoardPointDistance")] public float boardPointDistance = 20f;
        [InfoField("CameraWidths", "Width")] public int[] cameraWidth = new int[3];
        [InfoField("CameraHeights", "Height")] public int[] cameraHeight = new int[3];
        [InfoField("Scale", "Factor")] public float[] scaleFXYZ = { 1f, 1f, 1f };
        [InfoField("RotaryAngles", "Angle")] public List<double> rotaryAngles = new List<double>();
        [InfoField("LensImages", "ID")] public List<int> lensImageIDs = new List<int>();
        [InfoField("AverageReprojectionError")] public double averageReprojectionError;
        [InfoField("StandardDeviation")] public double standardDeviation;
        [InfoField("ZNear")] public double zNear;
        [InfoField("ZFar")] public double zFar;
        [InfoField("Coverage")] public double coverage;

        private double savedExposure;

        protected Scanner() { }

        protected Scanner(string _scannerID, string _scannerDir)
        {
            scannerID = _scannerID;
            Dir = _scannerDir;
        }

        public string Dir { get; private set; }
        public string ScannerName { get { return scannerID; } }

        #region Files
        public string infFileFullPath { get { return Path.Combine(Dir, "scannerInfo.xml"); } }
        public string calibrationFullName { get { return Path.Combine(Dir, "calibration.txt"); } }
        public string calibrationTextureFullName { get { return Path.Combine(Dir, "calibrationTexture.txt"); } }
        public string coverageXY1FullName { get { return Path.Combine(Dir, "coverageXY1.bmp"); } }
        public string coverageXY2FullName { get { return Path.Combine(Dir, "coverageXY2.bmp"); } }
        public string coverageZFullName { get { return Path.Combine(Dir, "coverageZ.bmp"); } }
        public string rotaryCalibFullPath { get { return Path.Combine(Dir, "rotaryCalibration.txt"); } }
        private string lensDir { get { return Path.Combine(Dir, "Lens"); } }

        public bool Save()
        {
            if (Dir == null) return false;
            Files.CreateDirectory(Dir);
            using (var f = File.Create(infFileFullPath)) InfoFile.Write(this, "Scanner", f);
            return true;
        }

        public bool Load()
        {
            if (Dir == null || !File.Exists(infFileFullPath)) return false;
            using (var f = File.OpenRead(infFileFullPath)) return Load(f);
        }

        /// <summary>Reads a scanner info file; false if it is none or names no scanner.</summary>
        public bool Load(Stream s)
        {
            return InfoFile.Read(this, "Scanner", s) && !string.IsNullOrEmpty(scannerID);
        }

        public bool IsCalibrated() { return Dir != null && File.Exists(calibrationFullName); }

        public void DeleteCalibration()
        {
            Files.DeleteFile(calibrationFullName);
            Files.DeleteFile(calibrationTextureFullName);
            Files.DeleteFile(coverageXY1FullName);
            Files.DeleteFile(coverageXY2FullName);
            Files.DeleteFile(coverageZFullName);
        }
        #endregion

        #region Lens (calibration) images
        /// <summary>Adds a lens image slot; its files are named by GetLensImageNames and GetLensPointsNames.</summary>
        public int NewLensImage()
        {
            var id = lensImageIDs.Count == 0 ? 0 : lensImageIDs.Max() + 1;
            lensImageIDs.Add(id);
            for (int c = 0; c < 3; c++) Files.CreateDirectory(Path.Combine(lensDir, c.ToString()));
            return id;
        }

        /// <summary>The image file of each camera (1, 2 or projector, texture) for a lens image.</summary>
        public List<string> GetLensImageNames(int id)
        {
            var ext = GetCameraExtensions();
            return Enumerable.Range(0, 3).Select(c => Path.Combine(lensDir, c.ToString(), string.Format("Image_{0:000}{1}", id, ext[c]))).ToList();
        }

        /// <summary>The board corner file found in each lens image.</summary>
        public List<string> GetLensPointsNames(int id)
        {
            return Enumerable.Range(0, 3).Select(c => Path.Combine(lensDir, c.ToString(), string.Format("Points_{0:000}.txt", id))).ToList();
        }

        public void DeleteLensImage(int id)
        {
            foreach (var f in GetLensImageNames(id).Concat(GetLensPointsNames(id))) Files.DeleteFile(f);
            lensImageIDs.Remove(id);
        }

        public void DeleteLensImages()
        {
            DeleteLensImages(lensImageIDs.ToList());
        }

        public void DeleteLensImages(List<int> ids)
        {
            foreach (var id in ids) DeleteLensImage(id);
        }

        /// <summary>The name shown for the index-th lens image.</summary>
        public string LensImageFriendlyName(int index)
        {
            return "Image " + lensImageIDs[index];
        }

        /// <summary>The host's scan presets: this stand-in host keeps none, so there is nothing to delete.</summary>
        public void DeletePreset()
        {
        }

        public void DeleteRotaryCalibration()
        {
            Files.DeleteFile(rotaryCalibFullPath);
            Files.DeleteDirectory(Path.Combine(Dir, "Rotary"));
        }

        private List<List<string>> PerCamera(Func<int, List<string>> names)
        {
            var ret = new List<List<string>> { new List<string>(), new List<string>(), new List<string>() };
            foreach (var id in lensImageIDs)
            {
                var n = names(id);
                for (int c = 0; c < 3; c++) ret[c].Add(n[c]);
            }
            return ret;
        }

        public List<List<string>> lensImagesNamesFullPath { get { return PerCamera(GetLensImageNames); } }
        public List<List<string>> lensPointsNamesFullPath { get { return PerCamera(GetLensPointsNames); } }

        /// <summary>The board corner files found at the rotary table's positions, two sets (folders Rotary/1 and Rotary/2).</summary>
        public List<List<string>> rotaryPointsNamesFullPath
        {
            get
            {
                return new[] { "1", "2" }.Select(s => Files.GetFilesPattern(Path.Combine(Dir, "Rotary", s), "*.txt", false))
                    .Where(l => l.Count > 0).ToList();
            }
        }
        #endregion

        #region Capabilities and state
        public abstract Caps caps { get; }
        public bool CapsHighSensitivityEnabled { get { return (caps & Caps.HighSensitivity) != 0 && highSensitivity; } }

        public bool IsDuo()
        {
            var names = GetCameraNames();
            return names.Count > 1 && !string.IsNullOrWhiteSpace(names[1]);
        }

        public bool IsTexture()
        {
            var names = GetCameraNames();
            return (caps & Caps.Texture) != 0 && names.Count > 2 && !string.IsNullOrWhiteSpace(names[2]);
        }

        public abstract List<string> GetCameraNames();
        public abstract List<string> GetCameraExtensions();
        public abstract PixelFormat GetCameraPixelFormat();
        public abstract bool IsConnected();
        public abstract bool IsNormal();

        /// <summary>Connects the scanner's devices.</summary>
        public bool Connect() { return OnConnect(); }
        public abstract bool OnConnect();
        public abstract bool Disconnect();
        #endregion

        #region Video
        public abstract bool IsVideoRunning();
        public abstract bool IsVideoRunning(int camID);
        public bool IsVideoStarting() { return false; }
        public bool StartVideo()
        {
            if (IsVideoRunning()) return true;
            var ret = DoStartVideo();
            EngineHandler.CallVideoChanged(scannerID);
            return ret;
        }

        public bool StopVideo()
        {
            var ret = DoStopVideo();
            EngineHandler.CallVideoChanged(scannerID);
            return ret;
        }
        protected abstract bool DoStartVideo();
        protected abstract bool DoStopVideo();
        public abstract bool CaptureVideoImage(int camID, ref Bitmap bmp);
        #endregion

        #region Exposure
        public bool SetExposure(double exposure, bool notify)
        {
            var ret = DoSetExposure(exposure);
            if (ret && notify) EngineHandler.CallScannerSettingChanged(scannerID);
            return ret;
        }
        protected abstract bool DoSetExposure(double exposure);
        public abstract bool GetExposureInfo(out double min, out double current, out double max);
        public abstract double GetScanExposure();
        public abstract double GetExposureSize();
        public abstract bool SetExposureSize(double size);
        public abstract bool AutoSetExposure(out bool hdrRecommended);
        public abstract void IncrementExposure(int nSteps);

        public virtual bool SaveExposureState()
        {
            double min, max;
            GetExposureInfo(out min, out savedExposure, out max);
            return true;
        }

        public virtual bool RestoreExposureState()
        {
            return savedExposure <= 0 || SetExposure(savedExposure, true);
        }

        public abstract double GetMarkerExposure();
        public abstract void SetMarkerExposure();
        public abstract void ClearMarkerExposure();
        public abstract bool HasMarkerExposure();
        #endregion

        #region Projector
        public abstract void SaveProjectorState(bool patternOnly);
        public abstract void RestoreProjectorState();
        public abstract string[] GetPatternNames();
        public abstract string GetPattern();

        public bool SetPattern(string patternName)
        {
            var ret = OnSetPattern(patternName);
            if (ret) EngineHandler.CallScannerSettingChanged(scannerID);
            return ret;
        }
        protected abstract bool OnSetPattern(string patternName);
        #endregion

        #region Scanning and calibrating
        public abstract bool PreScan();
        public abstract bool Scan(Scan scan);
        public abstract bool ScanHDR(Scan scan);
        public abstract bool PostScan();
        public abstract bool LensCapture(List<string> imageNames);
        public abstract bool Calibrate(out Calibrator calibrator);
        public abstract bool CalibrateCameraAlignment(out Calibrator calibrator);
        public abstract bool CalibrateTexture(out Calibrator calibrator);
        public abstract bool RotaryAxisCalibrate(int axis);
        public abstract bool Export(Stream packStream, bool preserveImages);
        #endregion
    }
}
