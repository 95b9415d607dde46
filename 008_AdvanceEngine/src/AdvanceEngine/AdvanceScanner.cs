/*
 * Drives a structured-light scanner built from a projector, one or two stereo scan cameras and an
 * optional texture camera. It connects these devices and captures lens-calibration, texture,
 * marker and pattern-scan images, then runs calibration through a Calibrator. It packs the
 * calibration files into a 7z archive that can be written to camera flash memory and read back
 * from it. Every capture builds a CaptureWorker, enters scan mode, scans, reads the frames from
 * each camera and leaves scan mode in a finally block. Exposure is a pair of projector brightness
 * (gamma) and camera shutter speed snapped to the steps from GetValidScanExposures, and HDR scans
 * walk a ladder of such pairs built by GetHDRSteps. Fields tagged with InfoField are the persisted
 * scanner settings, and the device setters call Save after changing them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using AdvanceEngine.Properties;
using Common;
using Common.Resources;
using PluggableScannerBase;
using SevenZip;
using Size = System.Drawing.Size;

namespace AdvanceEngine
{
    /// <summary>
    /// Camera slots 0 and 1 hold the stereo scan pair and slot 2 holds the texture camera. The
    /// cameras, cameraIDs, cameraWhiteBalance, cameraWidth and cameraHeight arrays all use this
    /// same indexing.
    /// </summary>
    public class AdvanceScanner : Scanner
    {
        // serialized information we want to save
        [InfoField("TextureExposure")]
        internal string textureExposure;
        /// <summary>
        /// Marker shutter speed and brightness both stay 0 until SetMarkerExposure records them.
        /// HasMarkerExposure needs both above 0 before Scan captures marker images.
        /// </summary>
        [InfoField("MarkerExposure")]
        public double markerExposure = 0;
        [InfoField("MarkerGamma")]
        public double markerGamma = 0;

        /// <summary>
        /// Live projector, null until InternalSetProjectorID gets one from the factory. Most
        /// projector-facing members return a default value or false while it is null.
        /// </summary>
        internal Projector proj = null;
        /// <summary>
        /// Persisted projector id that OnConnect hands to InternalSetProjectorID to reconnect.
        /// </summary>
        [InfoField("Projector")]
        private string projectorID = null;

        #region Events

        #region Projector Events

        /// <summary>
        /// Raised by SetProjectorID after every change attempt, whether or not the new projector
        /// connected.
        /// </summary>
        public event EventHandler ProjectorChanged;
        private void CallProjectorChanged()
        {
            // Reading the delegate once into a local means a handler removed on another thread
            // between the null check and the call cannot cause a null dereference.
            var temp = Volatile.Read(ref ProjectorChanged);
            if (temp != null) temp(this, new EventArgs());
        }

        #endregion
        #region Camera Events

        public delegate void CameraChangedEventHandler(string scannerID, int camID);
        /// <summary>
        /// Carries this scanner's id and the slot index (0 to 2). It is raised by SetCameraID and
        /// SetCameraAlias.
        /// </summary>
        public event CameraChangedEventHandler CameraChanged;
        private void CallCameraChanged(int camID)
        {
            var temp = Volatile.Read(ref CameraChanged);
            if (temp != null) temp(this.scannerID, camID);
        }

        #endregion
        #region Camera Exposure Events

        internal delegate void CameraExposureChangedHandler(string camID);
        /// <summary>
        /// Unlike CameraChanged, this event carries a camera id string rather than a slot index.
        /// </summary>
        internal event CameraExposureChangedHandler CameraExposureChanged;
        internal void CallCameraExposureChanged(string camID)
        {
            var temp = Volatile.Read(ref CameraExposureChanged);
            if (temp != null) temp(camID);
        }

        #endregion

        #endregion
        #region Properites

        /// <summary>
        /// Fixed capability set, advertised whatever cameras are actually attached.
        /// </summary>
        public override Caps caps
        {
            get
            {
                return Caps.OptionsScanning | Caps.SaveWhenScanning | Caps.Texture | Caps.RotaryTable |
                    Caps.MarkerExposure | Caps.HighSensitivity;
            }
        }

        /// <summary>
        /// Milliseconds added after each projector pattern change in setProjectorPattern.
        /// EstimateDelays fills it from the projector manufacturer code.
        /// </summary>
        [InfoField("PostPatternDelay")] public int postPatternDelay { get; set; }
        /// <summary>
        /// Measured camera pre- plus post-capture time in milliseconds, filled by EstimateDelays.
        /// </summary>
        [InfoField("PostCaptureDelay")] public int postCaptureDelay { get; set; }

        /// <summary>
        /// Indexed 0, 1, 2 as described on the class; a slot is null when no camera is assigned or
        /// the factory returned none.
        /// </summary>
        internal Camera[] cameras = new Camera[3];

        /// <summary>
        /// InternalSetCameraID fills this through UpdateWhiteBalance when a camera connects, and
        /// resets it to 0 when the slot ends up empty.
        /// </summary>
        [InfoField("WhiteBalances", "WhiteBalance")] internal readonly uint[] cameraWhiteBalance = new uint[3];
        /// <summary>
        /// Persisted camera identifiers. OnConnect always re-applies slot 0, and applies slots 1
        /// and 2 only when they are not blank.
        /// </summary>
        [InfoField("Cameras", "CameraID")] private string[] cameraIDs = new string[3];

        /// <summary>
        /// Low end of the scan exposure range. High-exposure mode and the HDR ladder use
        /// scanExposure + hdrExposureSize as the top shutter speed.
        /// </summary>
        [InfoField("ScanExposure")]
        public double scanExposure = 16.66;
        /// <summary>
        /// Projector brightness paired with scanExposure. High-exposure mode uses full brightness
        /// 1.0 instead and keeps this value for the return to normal mode.
        /// </summary>
        [InfoField("ScanGamma")]
        public double scanGamma = 1.0;
        [InfoField("ExposureSize")]
        public double hdrExposureSize = 16.66;

        /// <summary>
        /// Shorthand for the fixed slots; each returns null when that slot is empty.
        /// </summary>
        internal Camera camera1 { get { return cameras[0]; } }
        internal Camera camera2 { get { return cameras[1]; } }
        internal Camera textureCamera { get { return cameras[2]; } }

        public bool showHighExposure { get; private set; }
        /// <summary>
        /// Switching to high mode sets brightness to 1.0 and shutter to scanExposure +
        /// hdrExposureSize, e.g. 16.66 + 16.66 = 33.32 before snapping. Switching back restores
        /// scanGamma and scanExposure. The flag is updated before gamma is written so the gamma
        /// setter does not overwrite scanGamma with 1.0.
        /// </summary>
        public void SetExposureMode(bool highExposureMode)
        {
            if (showHighExposure != highExposureMode)
            {
                showHighExposure = highExposureMode;
                gamma = showHighExposure ? 1.0 : scanGamma;
                var exp = showHighExposure ? scanExposure + hdrExposureSize : scanExposure;
                // The true argument is passed through to the base SetExposure; DoSetExposure below
                // snaps the value to a valid step.
                SetExposure(exp, true);
            }
        }

        public override double GetScanExposure()
        {
            return scanExposure;
        }
        public override double GetExposureSize()
        {
            return hdrExposureSize;
        }
        /// <summary>
        /// Zero or negative sizes are stored as 0, so the HDR top equals the base exposure; the
        /// method always reports success.
        /// </summary>
        public override bool SetExposureSize(double size)
        {
            hdrExposureSize = size > 0.0 ? size : 0;
            return true;
        }

        /// <summary>
        /// Empty string and -1 stand in for resolution and frequency when no projector is set.
        /// </summary>
        public string projectorResolution
        {
            get { return proj == null ? string.Empty : proj.resolution; }
        }
        public int frequency
        {
            get { return proj == null ? -1 : proj.frequency; }
        }

        /// <summary>
        /// Projector brightness. It reads 1.0 when there is no projector, and writes are dropped
        /// then. A write first announces a pending setting change, and in normal mode it also
        /// becomes scanGamma, so auto-exposure and IncrementExposure update the saved scan setting.
        /// </summary>
        [InfoField("Gamma")]
        public double gamma
        {
            get { return proj == null ? 1.0 : proj.gamma; }
            set
            {
                if (proj != null)
                {
                    EngineHandler.CallScannerPreSettingChange(this.scannerID);
                    proj.gamma = value;
                    if (!showHighExposure) scanGamma = value;
                }
            }
        }

        #endregion

        public AdvanceScanner(string _scannerID, string _scannerDir)
            : base(_scannerID, _scannerDir)
        {
        }
        /// <summary>
        /// Parameterless form used by ImportScannerFromCameras to load a throwaway copy from an
        /// archive.
        /// </summary>
        public AdvanceScanner() : base() { }

        #region Capture

        /// <summary>
        /// imageNames[0] receives the camera1 image and imageNames[1] the second image (the
        /// projector image with one camera, the camera2 image with two). imageNames[2], when
        /// present and a texture camera is configured, receives a texture capture taken first.
        /// Projector state is saved before and restored in finally so the patterns shown here do
        /// not persist.
        /// </summary>
        public override bool LensCapture(List<string> imageNames)
        {
            if (proj == null) return Report.Error(Errors.ProjectorNotFound);
            if (camera1 == null) return Report.Error(Errors.Camera1NotDefined);
            try
            {
                // save projector state
                proj.saveState(false);
                if (IsTexture() && imageNames.Count > 2)
                    CaptureTexture(imageNames[2]);
                return IsDuo() ? LensCaptureDuo(imageNames) : LensCaptureSingle(imageNames);
            }
            finally
            {
                proj.restoreState();
            }
        }
        /// <summary>
        /// With one camera, shoots the full lens pattern sequence into a freshly emptied temp
        /// folder and requires exactly 28 saved images. It merges them into Projector.bmp with
        /// CC_GenerateProjectorImage, where a non-zero result means failure. It then copies the
        /// second captured image and the projector image to the requested names.
        /// </summary>
        private bool LensCaptureSingle(List<string> imageNames)
        {
            bool retValue = true;
            try
            {
                proj.setPattern(Messages.UI_Black);
                var patterns = ScanImages.GetLensPatterns();
                string lensCalibFolderPath = Paths.TempPath();
                // Deleting and recreating the folder keeps images from an earlier run out of it.
                Files.DeleteDirectory(lensCalibFolderPath);
                Files.CreateDirectory(lensCalibFolderPath);

                var worker = new CaptureWorker(this, patterns, new Camera[] { camera1 });

                if (!worker.EnterScanMode()) return false;
                var progress = new List<string>();
                List<Image> lcImages;
                try
                {
                    worker.Scan();

                    // construct filenames which will be used to do lens calibration and create fake data for stereo calibrator
                    lcImages = camera1.GetImages();
                    // A frame count different from the pattern count means frames were dropped, so
                    // nothing is saved.
                    if (lcImages.Count != patterns.Length)
                        return Report.Error(Errors.CalibrationInconsistentNumberOfImages);

                    var retCalibration = true;
                    for (var imgNum = 0; imgNum < lcImages.Count; imgNum++)
                    {
                        try
                        {
                            // Image 5 becomes "Image_005" plus the configured scan file extension,
                            // so files sort in capture order.
                            var filenameCam1 = Path.Combine(lensCalibFolderPath,
                                string.Format("Image_{0:000}{1}", imgNum, Settings.Default.Scanning_Image_ScanFileFormat));
                            lcImages[imgNum].Save(filenameCam1, Utility.GetImageFormat(filenameCam1));
                            // Each frame is disposed right after saving so only one full bitmap is
                            // held at a time.
                            lcImages[imgNum].Dispose();
                            progress.Add(filenameCam1);
                        }
                        catch (Exception ex)
                        {
                            Report.Error(string.Format(Errors.Cameras_PTGrey_ImageSaveFail,
                                this.camera1.alias, lensCalibFolderPath, ex.Message));
                            retCalibration = false;
                            // Stops at the first save failure; the finally block still takes the
                            // worker out of scan mode.
                            break;
                        }
                    }
                    if (!retCalibration) return false;
                }
                finally
                {
                    worker.LeaveScanMode();
                }
                var imgName = Path.Combine(lensCalibFolderPath, "Projector.bmp");
                var imageFiles = progress.ToArray();
                // Only paths that saved successfully are in progress, so any save failure or short
                // sequence lands here.
                if (imageFiles.Length != 28) return Report.Error(Errors.CalibrationInconsistentNumberOfImages);
                retValue &= Calibration.CC_GenerateProjectorImage(imageFiles, 7, 6, imgName) == 0;
                if (!retValue) return false;

                // since successful copy the image(s) to the right location for storage in calib input
                Files.CopyFile(imageFiles[1], imageNames[0]);
                Files.CopyFile(imgName, imageNames[1]);
            }
            catch (Exception ex)
            {
                return Report.Error(string.Format(Errors.CalibrationLensCaptureFail, ex.Message));
            }
            return retValue;
        }

        /// <summary>
        /// With two cameras, one white frame is shot per camera and camera i's frame is saved to
        /// imageNames[i]. An empty slot or a camera that returned no frame is skipped without
        /// failing. The worker leaves scan mode only if it was created.
        /// </summary>
        private bool LensCaptureDuo(List<string> imageNames)
        {
            Camera[] camList = { this.camera1, this.camera2 };
            CaptureWorker worker = null;
            try
            {
                proj.setPattern(Messages.UI_White);
                var images = new[] { ScanImages.generateWhiteImage(proj.size, Settings.Default._Scanning_BinaryImagesHigh) };
                worker = new CaptureWorker(this, images, new Camera[] { camera1, camera2 });
                if (!worker.EnterScanMode()) return false;
                worker.Scan();
                for (int i = 0; i < camList.Length; i++)
                {
                    if (camList[i] != null)
                    {
                        var img = camList[i].GetImages();
                        if (img != null && img.Count > 0) img[0].Save(imageNames[i], Utility.GetImageFormat(imageNames[i]));
                    }
                }
            }
            catch (Exception ex)
            {
                return Report.Error(string.Format(Errors.CalibrationLensCaptureFail, ex.Message));
            }
            finally
            {
                if (worker != null)
                    worker.LeaveScanMode();
            }
            return true;
        }

        /// <summary>
        /// Projects one image, captures one frame from one camera and returns it, or null when scan
        /// mode could not be entered, no frame arrived or an exception was reported. Auto-exposure
        /// and the HDR check rely on this null instead of an exception.
        /// </summary>
        private Image CaptureProjectedImage(Camera cam, Image img)
        {
            Image retImg = null;
            try
            {
                proj.setImage(img);
                var worker = new CaptureWorker(this, new[] { img }, new Camera[] { cam });
                if (!worker.EnterScanMode()) return null;
                try
                {
                    worker.Scan();

                    var images = cam.GetImages();
                    if (images != null && images.Count > 0)
                        retImg = images[0];
                }
                finally
                {
                    worker.LeaveScanMode();
                }
            }
            catch (Exception ex)
            {
                Report.Error(Errors.Exception, ex.Message);
            }
            return retImg;
        }
        /// <summary>
        /// Two-camera variant that returns frames through out parameters; cam2 may be null for a
        /// single-camera capture.
        /// </summary>
        [ProfileOnly()]
        private bool CaptureProjectedImage(Camera cam1, Camera cam2, Image projImg, out Bitmap retCam1Img, out Bitmap retCam2Img)
        {
            using (new Tracker())
            {
                retCam1Img = null;
                retCam2Img = null;
                try
                {
                    proj.setImage(projImg);
                    var worker = new CaptureWorker(this, new[] { projImg }, new Camera[] { cam2 == null ? cam1 : cam1, cam2 });
                    if (!worker.EnterScanMode()) return false;
                    try
                    {
                        worker.Scan();

                        var img1 = cam1.GetImages().Cast<Bitmap>().ToList();
                        if (img1 != null && img1.Count > 0)
                            retCam1Img = img1[0];
                        if (cam2 != null)
                        {
                            var img2 = cam2.GetImages().Cast<Bitmap>().ToList();
                            if (img2 != null && img2.Count > 0)
                                retCam2Img = img2[0];
                        }
                    }
                    finally
                    {
                        worker.LeaveScanMode();
                    }
                }
                catch (Exception ex)
                {
                    Report.Error(Errors.Exception, ex.Message);
                }
                // Success needs a camera1 frame and, when cam2 was requested, a cam2 frame too.
                return retCam1Img != null && (cam2 == null || retCam2Img != null);
            }
        }

        #endregion
        #region Calibration

        /// <summary>
        /// Needs lens point lists for all three slots (Count == 3) and a non-empty list for
        /// camera1. It builds a stereo calibrator from slots 0 and 1 with the board geometry and
        /// both camera resolutions. Otherwise it returns null, which the callers turn into false.
        /// </summary>
        private Calibrator GenerateCalibrator()
        {
            var lensPointsNames = this.lensPointsNamesFullPath;
            if (lensPointsNames == null || lensPointsNames.Count != 3 ||
                lensPointsNames[0] == null || lensPointsNames[0].Count == 0)
                return null;
            var calibrator = new Calibrator(
                lensPointsNames[0], lensPointsNames[1],
                boardWidth, boardHeight, boardPointDistance,
                cameraWidth[0], cameraHeight[0],
                cameraWidth[1], cameraHeight[1]);
            return calibrator;
        }

        /// <summary>
        /// The existing calibration is deleted first and again on failure, so a failed run leaves
        /// no stale calibration behind. Coverage output goes to the XY1, XY2 and Z files. After
        /// success the metrics are reported, and the calibration is exported to camera flash only
        /// when Save succeeds.
        /// </summary>
        public override bool Calibrate(out Calibrator calibrator)
        {
            this.DeleteCalibration();
            calibrator = GenerateCalibrator();
            if (calibrator == null) return false;
            var ret = calibrator.Calibrate(calibrationFullName, false,
                new[] { coverageXY1FullName, coverageXY2FullName, coverageZFullName });
            if (!ret)
            {
                DeleteCalibration();
                return false;
            }
            ReportCalibration(calibrator);
            var retValue = Save();
            if (retValue) ExportCalibration();
            return retValue;
        }
        /// <summary>
        /// Same flow as Calibrate, but it passes true as the extra Calibrate argument and never
        /// deletes the existing calibration, even when the run fails.
        /// </summary>
        public override bool CalibrateCameraAlignment(out Calibrator calibrator)
        {
            calibrator = GenerateCalibrator();
            if (calibrator == null) return false;
            if (!calibrator.Calibrate(calibrationFullName, false,
                new[] { coverageXY1FullName, coverageXY2FullName, coverageZFullName }, true))
                return false;
            ReportCalibration(calibrator);
            var retValue = Save();
            if (retValue) ExportCalibration();
            return retValue;
        }
        /// <summary>
        /// Copies the calibrator metrics into the scanner's fields, then builds a multi-line
        /// report. The reprojection error is multiplied by 1000 before printing with the micrometer
        /// unit, e.g. 0.0123 shows as "12.300". Coverage uses "00.0", so 7.5 shows as "07.5".
        /// </summary>
        private void ReportCalibration(Calibrator calibrator)
        {
            averageReprojectionError = calibrator.averageReprojectionError;
            standardDeviation = calibrator.standardDeviation;
            zNear = calibrator.zNear;
            zFar = calibrator.zFar;
            coverage = calibrator.coverage;

            string report = "";
            report += Messages.CalibrationSuccess + Environment.NewLine;
            report += string.Format(Messages.Calibration_AverageReprojectionError,
                                    (calibrator.averageReprojectionError * 1000).ToString(".000"),
                                    Messages.Unit_Micrometer) + Environment.NewLine;
            report += string.Format(Messages.Calibration_StandardDeviation,
                (calibrator.standardDeviation).ToString(".0"),
                Messages.Unit_Micrometer) + Environment.NewLine;
            report += string.Format(Messages.Calibration_ZNear,
                                    (calibrator.zNear).ToString(".0"), Messages.Unit_Millimeter) + Environment.NewLine;
            report += string.Format(Messages.Calibration_ZFar,
                                    (calibrator.zFar).ToString(".0"), Messages.Unit_Millimeter) + Environment.NewLine;
            report += string.Format(Messages.Calibration_SpaceCoverage,
                                    calibrator.coverage.ToString("00.0")) + Environment.NewLine;

            Report.Info(report);
        }

        /// <summary>
        /// Deletes any old texture calibration first; without a texture camera it returns true with
        /// a null calibrator because there is nothing to do. The calibrator pairs camera1 (slot 0)
        /// with the texture camera (slot 2). CC_PrepTextureCalib is given the main and texture
        /// calibration paths before calibrating, and its failure aborts the run.
        /// </summary>
        public override bool CalibrateTexture(out Calibrator calibrator)
        {
            Files.DeleteFile(calibrationTextureFullName);
            calibrator = null;
            if (!IsTexture()) return true;

            var lensPointsNames = this.lensPointsNamesFullPath;
            if (lensPointsNames == null || lensPointsNames.Count != 3)
                return false;

            // When the texture resolution was never recorded, it is taken from the first slot-2
            // lens image that loads. If none loads, the run fails with an abnormal-resolution
            // error.
            if (cameraWidth[2] <= 0)
            {
                var lensImagesNames = this.lensImagesNamesFullPath;
                if (lensImagesNames == null || lensImagesNames.Count != 3) return false;
                for (var i = 0; i < lensImagesNames[2].Count; i++)
                {
                    var img = Utility.loadImage(lensImagesNames[2][i]);
                    if (img != null)
                    {
                        cameraWidth[2] = img.Width;
                        cameraHeight[2] = img.Height;
                        break;
                    }
                }
                if (cameraWidth[2] <= 0)
                    return Report.Error(Errors.AbnormalTextureResolution);
            }

            calibrator = new Calibrator(
                lensPointsNames[0], lensPointsNames[2],
                boardWidth, boardHeight, boardPointDistance,
                cameraWidth[0], cameraHeight[0],
                cameraWidth[2], cameraHeight[2]);

            if (!Calibration.CC_PrepTextureCalib(calibrationFullName, calibrationTextureFullName))
                return Report.Error(Errors.UI_CalibrationTextureCameraFail);

            // Runs with true as the second argument and no coverage outputs, unlike the stereo
            // calibration.
            var ret = calibrator.Calibrate(calibrationTextureFullName, true, null);
            if (!ret)
            {
                DeleteCalibration();
                return false;
            }
            string report = "";
            report += Messages.CalibrationTextureSuccess + Environment.NewLine;
            report += string.Format(Messages.Calibration_AverageReprojectionError,
                                    (calibrator.averageReprojectionError * 1000).ToString(".000"),
                                    Messages.Unit_Micrometer) + Environment.NewLine;
            report += string.Format(Messages.Calibration_StandardDeviation,
                (calibrator.standardDeviation).ToString(".0"),
                Messages.Unit_Micrometer) + Environment.NewLine;
            report += string.Format(Messages.Calibration_ZNear,
                                    (calibrator.zNear).ToString(".0"), Messages.Unit_Millimeter) + Environment.NewLine;
            report += string.Format(Messages.Calibration_ZFar,
                                    (calibrator.zFar).ToString(".0"), Messages.Unit_Millimeter) + Environment.NewLine;
            report += string.Format(Messages.Calibration_SpaceCoverage,
                                    calibrator.coverage.ToString("00.0")) + Environment.NewLine;
            Report.Info(report);

            // Unlike Calibrate, success here ends with Save only and no flash export.
            return Save();
        }

        /// <summary>
        /// Packs the settings and calibration files into memory and writes that stream to each scan
        /// camera that supports data flash. Any failed step makes the result false, but a later
        /// camera is still written after an earlier one fails.
        /// </summary>
        public bool ExportCalibration()
        {
            var tmp = new MemoryStream();
            var ret = Export(tmp, false);
            if (ret)
            {
                if (camera1 != null && camera1.SupportsDataFlash())
                    ret &= camera1.DataFlashWrite(tmp);
                if (camera2 != null && camera2.SupportsDataFlash())
                    ret &= camera2.DataFlashWrite(tmp);
            }
            return ret;
        }
        /// <summary>
        /// Without preserveImages, the archive holds the settings file plus whichever calibration
        /// files exist. With preserveImages, it holds every file GetFilesPattern lists under the
        /// settings file's directory. The output is 7z with LZMA at normal level, and any
        /// compressor exception is printed to the console and returns false.
        /// </summary>
        public override bool Export(Stream packStream, bool preserveImages)
        {
            if (packStream == null) return false;
            List<String> files = new List<String>();
            if (!preserveImages)
            {
                files.Add(infFileFullPath);
                if (File.Exists(calibrationFullName))
                    files.Add(calibrationFullName);
                if (File.Exists(calibrationTextureFullName))
                    files.Add(calibrationTextureFullName);
            }
            else
            {
                files.AddRange(Files.GetFilesPattern(Path.GetDirectoryName(infFileFullPath), "*", true));
            }

            try
            {
                SevenZipCompressor szc = new SevenZipCompressor
                {
                    CompressionLevel = CompressionLevel.Normal,
                    ArchiveFormat = OutArchiveFormat.SevenZip,
                    CompressionMethod = CompressionMethod.Lzma,
                    CompressionMode = CompressionMode.Create
                };
                szc.CompressFiles(packStream, files.ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
            return true;
        }

        #endregion

        #region Cameras

        /// <summary>
        /// Returns a copy of all three ids, null entries included, in slot order.
        /// </summary>
        public override List<string> GetCameraNames()
        {
            return new List<string>(cameraIDs);
        }
        /// <summary>
        /// Slots 0 and 1 use the scan image format and slot 2 uses the texture format, matching the
        /// slot order of GetCameraNames.
        /// </summary>
        public override List<string> GetCameraExtensions()
        {
            List<string> ret = new List<string>()
            {
                Settings.Default.Scanning_Image_ScanFileFormat,
                Settings.Default.Scanning_Image_ScanFileFormat,
                Settings.Default.Scanning_Image_TextureFileFormat 
            };
            return ret;
        }
        /// <summary>
        /// If the slot already holds the same id, it only makes sure that camera is connected.
        /// Otherwise the old camera is disconnected and the slot cleared before the factory is
        /// asked for the new id. A null factory result leaves the slot empty with white balance 0,
        /// yet still returns true. The new camera stays in the slot even when a connect or matching
        /// check below returns false.
        /// </summary>
        private bool InternalSetCameraID(int camID, string name)
        {
            var camera = cameras[camID];
            if (camera != null)
            {
                if (camera.cameraID == name) return camera.IsConnected() || camera.Connect();
                camera.Disconnect();
                cameraIDs[camID] = null;
                cameras[camID] = null;
            }
            camera = CameraFactory.Get(name);
            cameraIDs[camID] = name;
            cameras[camID] = camera;
            if (camera != null)
            {
                if (!camera.Connect())
                    return Report.Error(Errors.Camera_ConnectionError);
                camera.UpdateWhiteBalance(ref cameraWhiteBalance[camID]);
                // Slot 0 is checked against slot 1 and slot 1 against slot 0; the texture slot has
                // no partner.
                var otherCam = camID == 0 ? cameras[1] : (camID == 1 ? cameras[0] : null);
                if (otherCam != null)
                {
                    // The make must always match; the model must also match unless the override
                    // setting disables the model check.
                    if (!String.Equals(camera.makeName, otherCam.makeName))
                        return Report.Error(Errors.CameraTypeMismatch);
                    if (!PluggableScannerBase.Properties.Settings.Default.Cameras_Override_ModelCheck &&
                        !String.Equals(camera.model, otherCam.model))
                        return Report.Error(Errors.CameraModelMismatch);
                    if (!otherCam.AreSettingsEqual(camera))
                    {
                        Report.Info(string.Format(Messages.CopySettingsFromCamera, otherCam.alias));
                        // When the settings differ, the already-present camera's settings are
                        // copied onto the new one, so the stereo pair shoots alike.
                        otherCam.CopySettingsTo(camera);
                    }
                    // Exposure is taken from the partner too, and for a scan slot it then becomes
                    // scanExposure.
                    camera.exposureTime = otherCam.exposureTime;
                }
                if (camID == 0 || camID == 1)
                    scanExposure = camera.exposureTime;
            }
            else
            {
                cameraWhiteBalance[camID] = 0;
            }
            return true;
        }

        /// <summary>
        /// After the internal switch, delays are re-estimated only when the switch succeeded and a
        /// camera is present. The recorded resolution becomes 0x0 for an empty slot. Video restart,
        /// the CameraChanged event and Save happen even when the switch failed.
        /// </summary>
        public bool SetCameraID(int camID, String name)
        {
            var ret = InternalSetCameraID(camID, name);
            var camera = cameras[camID];
            Size cameraResolution = Size.Empty;
            if (camera != null)
            {
                if (ret) ret = EstimateDelays();
                cameraResolution = camera.resolution;
            }
            this.cameraWidth[camID] = cameraResolution.Width;
            this.cameraHeight[camID] = cameraResolution.Height;
            // Texture exposure falls back to camera1's setting, then to an empty string, which
            // CaptureTexture treats as "keep camera1's exposure".
            if (camID == 2)
            {
                if (camera != null)
                    textureExposure = camera.GetExposure();
                else if (camera1 != null) 
                    textureExposure = camera1.GetExposure();
                else
                    textureExposure = string.Empty;
            }
            StartVideo();
            this.CallCameraChanged(camID);
            Save();
            return ret;
        }

        public string GetCameraAlias(int camID)
        {
            var camera = cameras[camID];
            // An empty slot reports the localized "no camera" text instead of null.
            return camera == null ? Messages.UI_NoCamera : camera.alias;
        }
        public bool SetCameraAlias(int camID, string alias)
        {
            var camera = this.cameras[camID];
            if (camera == null) return false;
            camera.alias = alias;
            Save();
            CallCameraChanged(camID);
            return true;
        }
        /// <summary>
        /// Takes the min and max shutter range from the first connected scan camera and steps it
        /// with Utility.GetExposureSteps at the projector refresh rate. It returns an empty list
        /// when no scan camera is connected. GetValidExposure, AdjustShutterSpeed and
        /// GetNextHDRStep all walk this list by index.
        /// </summary>
        public List<double> GetValidScanExposures()
        {
            double minExp = 0;
            double currentExp = 0;
            double maxExp = 0;
            if (!GetExposureInfo(out minExp, out currentExp, out maxExp))
                return new List<double>();
            return Utility.GetExposureSteps(minExp, maxExp, Settings.Default.Projectors_RefreshRate);
        }

        public bool IsCameraConnected(int camID)
        {
            var camera = this.cameras[camID];
            if (camera == null) return false;
            return camera.IsConnected();
        }
        /// <summary>
        /// Requires the projector and camera1. camera2 is optional but must be connected when
        /// assigned, and the texture camera is not checked at all.
        /// </summary>
        public override bool IsConnected()
        {
            if (proj == null || !proj.IsConnected()) return false;

            if (camera1 == null || !camera1.IsConnected())
                return false;
            if (camera2 != null && !camera2.IsConnected())
                return false;
            return true;
        }
        public override bool IsNormal()
        {
            return enabled;
        }
        public override bool IsVideoRunning()
        {
            foreach (var camera in cameras)
                if (camera != null && camera.IsVideoRunning()) return true;
            return false;
        }
        public override bool IsVideoRunning(int camID)
        {
            if (cameras[camID] == null) return false;
            return cameras[camID].IsVideoRunning();
        }
        /// <summary>
        /// Searches the flash memory of the listed cameras that are not busy for an archive
        /// belonging to this scanner. Each camera's flash is read into memory and checked as 7z,
        /// and its scannerInfo.xml is loaded into a temporary scanner. Only a matching scannerID
        /// causes extraction into Dir, a reload and a calibration-update event. Exceptions for one
        /// camera are swallowed and the next camera is tried.
        /// </summary>
        private bool ImportScannerFromCameras()
        {
            var cameraInfo = CameraFactory.GetCameraList("PTGrey");
            foreach (var info in cameraInfo)
            {
                if (!CameraFactory.IsCameraBusy(info.id))
                {
                    var cam = CameraFactory.Get(info.id);
                    try
                    {
                        if (cam.Connect() && cam.SupportsDataFlash())
                        {
                            using (var ms = new MemoryStream())
                            {
                                cam.DataFlashRead(ms);
                                // continue still runs the finally block, so each probed camera is
                                // disconnected before the next one is tried.
                                if (ms == null || ms.Length == 0) continue;
                                using (var sze = new SevenZipExtractor(ms))
                                {
                                    if (!sze.Check()) continue;
                                    using (var mss = new MemoryStream())
                                    {
                                        sze.ExtractFile("scannerInfo.xml", mss);
                                        // Rewinds the extracted XML so Load reads it from the
                                        // start.
                                        mss.Position = 0;
                                        var tmpScanner = new AdvanceScanner();
                                        if (!tmpScanner.Load(mss)) continue;
                                        if (tmpScanner.scannerID != this.scannerID) continue;
                                    }
                                    var files = sze.ArchiveFileNames.ToArray<string>();
                                    sze.ExtractFiles(this.Dir, files);
                                    // A failed reload after extraction stops the search with false
                                    // instead of trying other cameras.
                                    if (!Load()) return false;
                                    EngineHandler.CallCalibrationUpdate(EngineHandler.CalibrationEventState.ImportedFromCamera, scannerID);
                                    return true;
                                }
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        cam.Disconnect();
                    }
                }
            }
            return false;
        }
        #endregion
        #region Status

        /// <summary>
        /// When uncalibrated, it first tries to import calibration from camera flash. Slot 0 is
        /// always re-applied, slots 1 and 2 only when configured, and then the projector is set and
        /// connected. Only full success reapplies scanGamma to the projector and raises the
        /// connection event early; the event is raised again unconditionally at the end.
        /// </summary>
        public override bool OnConnect()
        {
            if (!IsCalibrated())
            {
                ImportScannerFromCameras();
            }

            bool retValue = true;

            retValue &= InternalSetCameraID(0, cameraIDs[0]);
            if (!string.IsNullOrWhiteSpace(cameraIDs[1]))
                retValue &= InternalSetCameraID(1, cameraIDs[1]);
            if (!string.IsNullOrWhiteSpace(cameraIDs[2]))
                retValue &= InternalSetCameraID(2, cameraIDs[2]);

            // A failure inside InternalSetProjectorID makes the whole connect fail. Otherwise a
            // projector must exist and its Connect call must also return true.
            if (InternalSetProjectorID(projectorID))
                retValue &= proj != null && proj.Connect();
            else
                retValue = false;

            if (retValue) gamma = scanGamma;
            if (retValue) EngineHandler.CallScannerConnectionChanged(this.scannerID);

            if (PluggableScannerBase.Properties.Settings.Default.Calibrating_Scanner_EnableVideoOnConnect)
                StartVideo();

            EngineHandler.CallScannerConnectionChanged(this.scannerID);
            return retValue;
        }

        /// <summary>
        /// Saves first, and optionally exports calibration to flash, while the cameras are still
        /// connected. It then disconnects every device, and any failure makes the result false.
        /// </summary>
        public override bool Disconnect()
        {
            Save();
            if (Settings.Default.Calibrating_AutoExportCalibration) ExportCalibration();

            bool retValue = true;
            if (proj != null) retValue &= proj.Disconnect();
            if (camera1 != null) retValue &= camera1.Disconnect();
            if (camera2 != null) retValue &= camera2.Disconnect();
            if (textureCamera != null) retValue &= textureCamera.Disconnect();

            EngineHandler.CallScannerConnectionChanged(this.scannerID);
            return retValue;
        }

        #endregion

        /// <summary>
        /// PreScan remembers whether video was running so PostScan can restart it. scanWorker and
        /// scan hold the scan in progress.
        /// </summary>
        bool isVideoRunning = false;
        CaptureWorker scanWorker;
        AdvanceScan scan;

        /// <summary>
        /// Stops live or starting video so the cameras are free for scan mode. It saves projector
        /// state for PostScan to restore and blanks the projector before capture.
        /// </summary>
        public override bool PreScan()
        {
            if (!IsConnected()) return false;

            isVideoRunning = IsVideoRunning() || IsVideoStarting();
            if (isVideoRunning) StopVideo();
            proj.saveState(false);
            proj.setPattern(Messages.UI_Black);

            return true;
        }

        public override bool Scan(PluggableScannerBase.Scan _scan)
        {
            return Scan(_scan, false);
        }
        public override bool ScanHDR(PluggableScannerBase.Scan _scan)
        {
            return Scan(_scan, true);
        }

        /// <summary>
        /// Image count per camera is 2 + binary + phase, plus phase again when high sensitivity is
        /// on; e.g. 10 binary and 8 phase with high sensitivity gives 2 + 10 + 8 + 8 = 28. The
        /// order is: file names, texture, markers, a black projector and a saved scan record, then
        /// the pattern run. Out-of-memory is reported separately from other exceptions.
        /// </summary>
        public bool Scan(PluggableScannerBase.Scan _scan, bool hdr)
        {
            scan = _scan as AdvanceScan;
            if (scan == null) return false;

            bool ret = true;
            // Texture capture here follows the global setting, not IsTexture as in LensCapture.
            bool isTexture = PluggableScannerBase.Properties.Settings.Default.Scanning_Texture_EnableTextureCapture;
            bool capMarkers = HasMarkerExposure();
            try
            {
                // Image names are generated for one camera when camera2 is absent, two otherwise.
                int numCameras = camera2 == null ? 1 : 2;
                int numImages = 2 /*Both*/ + scan.numBinaryImages + scan.numPhaseImages +
                    (this.CapsHighSensitivityEnabled ? scan.numPhaseImages : 0);
                if (this.CapsHighSensitivityEnabled)
                    scan.numWidePhaseBinaryImages = PluggableScannerBase.Properties.Settings.Default.Scanning_WidePhase_NumBinaryImages;

                scan.Init(this, rotaryAngles, isTexture);
                scan.GenerateScanImageNamesList(numCameras, numImages, Settings.Default.Scanning_Image_ScanFileFormat);

                if (isTexture)
                    CaptureTexture(scan.textureImageFullName);

                if (capMarkers)
                    CaptureMarkers(this.scan);

                proj.setPattern(Messages.UI_Black);
                scan.Save();

                // The final true and the high-sensitivity flag are passed to ScanImages as given,
                // matching the numImages count above.
                Image[] patterns = ScanImages.GetScanPatterns(proj.size, scan.numBinaryImages, scan.numPhaseImages, true, CapsHighSensitivityEnabled);
                scanWorker = new CaptureWorker(this, patterns, new Camera[] { camera1, camera2 });

                if (!hdr)
                {
                    ret = RunScan(_scan, scanWorker, camera1, camera2);
                }
                else
                {
                    ret = RunScanHDR(_scan, scanWorker, numImages, camera1, camera2, isTexture);
                }

            }
            catch (OutOfMemoryException)
            {
                return Report.Error(Errors.OutOfMemory);
            }
            catch (Exception e)
            {
                return Report.Error(Errors.Exception, e.Message);
            }
            return ret;
        }

        /// <summary>
        /// Timing covers only the projected pattern sequence. CaptureCompleted is raised on a
        /// background task so its handlers do not delay saving the images. Each camera's frames go
        /// to its own name list, and a count mismatch fails that camera.
        /// </summary>
        private bool RunScan(PluggableScannerBase.Scan _scan, CaptureWorker scanWorker, Camera camera1, Camera camera2)
        {
            var ret = true;
            if (!scanWorker.EnterScanMode()) return false;
            try
            {
                Stopwatch scanTimer = new Stopwatch();
                scanTimer.Start();
                scanWorker.Scan();
                scanTimer.Stop();
                Task.Factory.StartNew(() =>
                {
                    EngineHandler.CallCaptureCompleted(scannerID);
                });
                Report.Info(Messages.CaptureTiming, scanTimer.Elapsed.TotalSeconds.ToString("0.##"));
                proj.setPattern(Messages.UI_Black);
                ret &= SaveImages(camera1, scan.ScanImageNamesFullPath[0]);
                if (camera2 != null) ret &= SaveImages(camera2, scan.ScanImageNamesFullPath[1]);
            }
            finally
            {
                scanWorker.LeaveScanMode();
            }
            return ret;
        }

        /// <summary>
        /// Repeats the whole pattern sequence once per exposure step from GetHDRSteps and feeds
        /// each camera's frames into a ScanHDRManager that merges them. Unless a texture was
        /// captured separately, camera1's second frame of every step is averaged into an HDR
        /// texture. The abort flag is checked between steps, and an abort returns false without
        /// saving anything.
        /// </summary>
        private bool RunScanHDR(PluggableScannerBase.Scan _scan, CaptureWorker scanWorker, int numImages, Camera camera1, Camera camera2, bool customTexture)
        {
            var ret = true;

            ImageProcessing.ScanHDRManager manager1 = new ImageProcessing.ScanHDRManager(camera1.resolution.Width, camera1.resolution.Height, numImages, 1/*white*/, 2 + scan.numBinaryImages, scan.numPhaseImages);
            ImageProcessing.ScanHDRManager manager2 = camera2 != null ? new ImageProcessing.ScanHDRManager(camera2.resolution.Width, camera2.resolution.Height, numImages, 1/*white*/, 2 + scan.numBinaryImages, scan.numPhaseImages) : null;
            ImageProcessing.ImageHDR texture = customTexture ? null : new ImageProcessing.ImageHDR(camera1.resolution.Width, camera1.resolution.Height, ImageProcessing.ImageHDR.HDRCombineMode.Average);
            var exposureSteps = this.GetHDRSteps();

            Stopwatch scanTimer = new Stopwatch();
            scanTimer.Start();

            for (var i = 0; i < exposureSteps.Count && !UIHook.abort; i++)
            {
                SetProjectorBrightnessAndShutterSpeed(exposureSteps[i]);
                // Exposure is changed before scan mode is entered, and scan mode is left again
                // after every step.
                if (!scanWorker.EnterScanMode()) return false;
                try
                {
                    scanWorker.Scan();
                    proj.setPattern(Messages.UI_Black);

                    var images1 = camera1.GetImages().Cast<Bitmap>().ToList();
                    manager1.AddScan(images1);
                    // Frame index 1 feeds the texture, so this needs at least two frames.
                    if (texture != null && images1.Count > 1) texture.AddImage(images1[1]);
                    // Frames are disposed once merged so only one step's images are held at a
                    // time.
                    for (var j = 0; j < images1.Count; j++) images1[j].Dispose();
                    var images2 = camera2 == null ? null : camera2.GetImages().Cast<Bitmap>().ToList();
                    if (manager2 != null && images2 != null) manager2.AddScan(images2);
                    if (images2 != null) for (var j = 0; j < images2.Count; j++) images2[j].Dispose();
                }
                finally
                {
                    scanWorker.LeaveScanMode();
                }
            }

            if (UIHook.abort) return false;

            scanTimer.Stop();
            Task.Factory.StartNew(() =>
            {
                EngineHandler.CallCaptureCompleted(scannerID);
            });
            Report.Info(Messages.CaptureTiming, scanTimer.Elapsed.TotalSeconds.ToString("0.##"));

            // The merged images go to the same file names a normal scan would use, so later
            // processing does not depend on the scan mode.
            ret &= manager1.SaveImages(scan.ScanImageNamesFullPath[0]);
            if (camera2 != null) ret &= manager2.SaveImages(scan.ScanImageNamesFullPath[1]);
            if (texture != null)
            {
                // The averaged texture is normalized to the output range before saving; a null
                // result saves nothing.
                var txImg = texture.GetImage(ImageProcessing.ImageHDR.HDRNormalizeMode.ToRange);
                if (txImg != null)
                    txImg.Save(scan.textureImageFullName, Utility.GetImageFormat(scan.textureImageFullName));
            }
            return ret;
        }
        /// <summary>
        /// Restores the projector saved in PreScan and reads its brightness back into scanGamma. It
        /// restarts video only if it had been running before the scan.
        /// </summary>
        public override bool PostScan()
        {
            proj.restoreState();
            scanGamma = proj.gamma;
            if (isVideoRunning) StartVideo();
            return true;
        }

        /// <summary>
        /// Frame count and name count must match exactly, e.g. 28 names need 28 frames, or nothing
        /// is saved for that camera.
        /// </summary>
        private static bool SaveImages(Camera camera, List<string> names)
        {
            var imgList = camera.GetImages();
            if (imgList.Count != names.Count)
                return Report.Error(Errors.AbnormalScanImageCount, camera.alias);
            for (int i = 0; i < names.Count; i++)
                imgList[i].Save(names[i], Utility.GetImageFormat(names[i]));
            return true;
        }

        /// <summary>
        /// The texture camera starts only if it supports video and is not the same object as
        /// camera1, so a shared camera is not started twice.
        /// </summary>
        protected override bool DoStartVideo()
        {
            bool ret = true;
            if (camera1 != null) ret &= camera1.StartVideo();
            if (camera2 != null) ret &= camera2.StartVideo();
            if (textureCamera != null && textureCamera.SupportsVideo() &&
                textureCamera != camera1) ret &= textureCamera.StartVideo();
            return ret;
        }

        protected override bool DoStopVideo()
        {
            bool ret = true;
            if (camera1 != null) ret &= camera1.StopVideo();
            if (camera2 != null) ret &= camera2.StopVideo();
            // Stopping skips the SupportsVideo check that starting uses.
            if (textureCamera != null && textureCamera != camera1) ret &= textureCamera.StopVideo();
            return ret;
        }

        public override PixelFormat GetCameraPixelFormat()
        {
            // Always 24-bit RGB, whatever cameras are attached.
            return PixelFormat.Format24bppRgb;
        }
        public override bool CaptureVideoImage(int camID, ref Bitmap bmp)
        {
            // Fails when that slot has no running video or no camera.
            if (!IsVideoRunning(camID) || cameras[camID] == null) return false;
            return cameras[camID].CaptureVideoImage(ref bmp);
        }

        /// <summary>
        /// Uses the texture camera, or camera1 when slot 2 is empty. When camera1 serves, it
        /// temporarily applies textureExposure and restores the previous exposure in finally. It
        /// projects the solid colour from settings and sets the global texture-capture flag while
        /// shooting. It returns the first frame, or null on failure with the error reported.
        /// </summary>
        public Image CaptureTexture()
        {
            if (proj == null) return null;
            var camera = textureCamera ?? camera1;
            if (camera == null) return null;
            float prevExposureTime = 0;
            try
            {
                Settings.Default._Scanning_IsCapturingTexture = true;
                if (camera == camera1 && !String.IsNullOrWhiteSpace(textureExposure))
                {
                    prevExposureTime = camera1.exposureTime;
                    camera1.SetExposure(textureExposure);
                }
                Image img = Utility.GetRGBImage(proj.size,
                    System.Drawing.Color.FromArgb(PluggableScannerBase.Properties.Settings.Default.Scanning_Texture_ProjectedColour));
                proj.setImage(img);
                var worker = new CaptureWorker(this, new[] { img }, new Camera[] { camera });
                if (!worker.EnterScanMode()) return null;
                List<Image> images;
                try
                {
                    worker.Scan();
                    images = camera.GetImages();
                }
                finally
                {
                    worker.LeaveScanMode();
                }
                return images == null || images.Count == 0 ? null : images[0];
            }
            catch
            {
                Report.Error(Errors.Capture_CaptureFail, camera.alias);
                return null;
            }
            finally
            {
                Settings.Default._Scanning_IsCapturingTexture = false;
                // Restoring only happens when a positive earlier value was recorded, i.e. when
                // camera1 got the texture exposure.
                if (prevExposureTime > 0) camera1.exposureTime = prevExposureTime;
            }
        }
        /// <summary>
        /// Returns false only for a blank file name; a failed capture still returns true with
        /// nothing saved.
        /// </summary>
        private bool CaptureTexture(string filename)
        {
            if (String.IsNullOrWhiteSpace(filename)) return false;
            var img = CaptureTexture();
            if (img != null)
                img.Save(filename, Utility.GetImageFormat(filename));
            return true;
        }

        /// <summary>
        /// Frames come back as all camera1 frames followed by all camera2 frames and are saved to
        /// the generated .bmp names in that order. Nothing is saved unless the counts match.
        /// </summary>
        public bool CaptureMarkers(AdvanceScan scan)
        {
            var markers = CaptureMarkers();
            scan.GenerateMarkerNamesList(scan.NumScanCameras(), ".bmp");
            var markerNames = scan.MarkerImageNamesFullPath;
            if (markers == null || markerNames == null || markers.Count != markerNames.Count) return false;
            for (int i = 0; i < markers.Count; i++)
                markers[i].Save(markerNames[i], Utility.GetImageFormat(markerNames[i]));
            return true;
        }
        /// <summary>
        /// Needs both scan cameras. It snapshots the current brightness and shutter, switches to
        /// the marker values and shoots one white frame per camera, then restores the snapshot in
        /// finally. The snapshot is only taken if the code gets that far, so an early failure
        /// restores nothing.
        /// </summary>
        public List<Image> CaptureMarkers()
        {
            if (proj == null) return null;
            if (camera1 == null || camera2 == null) return null;
            AdvanceExposure prevExp = null;
            try
            {
                double minExp, curExp, maxExp;
                this.GetExposureInfo(out minExp, out curExp, out maxExp);
                prevExp = new AdvanceExposure(this.gamma, curExp);
                SetProjectorBrightnessAndShutterSpeed(new AdvanceExposure(markerGamma, markerExposure));
                Image img = ScanImages.generateWhiteImage(proj.size, Settings.Default._Scanning_BinaryImagesHigh);
                var worker = new CaptureWorker(this, new[] { img }, new Camera[] { camera1, camera2 });
                if (!worker.EnterScanMode()) return null;
                var images = new List<Image>();
                try
                {
                    worker.Scan();
                    images.AddRange(camera1.GetImages());
                    images.AddRange(camera2.GetImages());
                }
                finally
                {
                    worker.LeaveScanMode();
                }
                return images == null || images.Count == 0 ? null : images;
            }
            catch
            {
                Report.Error(Errors.Capture_CaptureFail, camera1.alias + " / " + camera2.alias);
                return null;
            }
            finally
            {
                if (prevExp != null) SetProjectorBrightnessAndShutterSpeed(prevExp);
            }
        }

        /// <summary>
        /// Returns the first valid step at or above exp, with a 0.01 tolerance so rounding noise
        /// does not skip a step. Above every step it returns the largest, and with no steps it
        /// returns 0. With steps [10, 20, 30]: 19.995 gives 20, 25 gives 30, and 40 gives 30.
        /// </summary>
        internal double GetValidExposure(double exp)
        {
            var exps = GetValidScanExposures();
            if (exps.Count == 0) return 0;
            exp -= 0.01;
            for (int i = 0; i < exps.Count; i++)
                if (exps[i] >= exp) return exps[i];
            return exps[exps.Count - 1];
        }

        /// <summary>
        /// A 0 from GetValidExposure means no connected camera, so nothing is changed. The snapped
        /// value goes to both scan cameras. In normal mode it also becomes scanExposure and the HDR
        /// size is re-snapped so the top stays a valid step: with steps [10, 20, 30, 40], base 20
        /// and size 15, the top 35 snaps to 40 and the size becomes 20.
        /// </summary>
        protected override bool DoSetExposure(double exp)
        {
            var nearest = GetValidExposure(exp);
            if (nearest == 0) return false;

            if (camera1 != null) camera1.exposureTime = (float)nearest;
            if (camera2 != null) camera2.exposureTime = (float)nearest;
            if (!showHighExposure)
            {
                scanExposure = nearest;
                hdrExposureSize = GetValidExposure(scanExposure + hdrExposureSize) - scanExposure;
            }
            return true;
        }

        /// <summary>
        /// camera1 is preferred, then camera2. Without a connected scan camera all three outputs
        /// are 0 and the result is false.
        /// </summary>
        public override bool GetExposureInfo(out double min, out double current, out double max)
        {
            min = current = max = 0;
            Camera camera = null;
            if (camera1 != null && camera1.IsConnected()) camera = camera1;
            else if (camera2 != null && camera2.IsConnected()) camera = camera2;
            if (camera == null) return false;
            return camera.GetExposureInfo(ref min, ref current, ref max);
        }

        /// <summary>
        /// Ladder from (scanGamma, scanExposure) up to full brightness at scanExposure +
        /// hdrExposureSize.
        /// </summary>
        public List<AdvanceExposure> GetHDRSteps()
        {
            var exp1 = new AdvanceScanner.AdvanceExposure(scanGamma, scanExposure);
            var exp2 = new AdvanceScanner.AdvanceExposure(1, scanExposure + hdrExposureSize);
            return GetHDRSteps(exp1, exp2);
        }
        /// <summary>
        /// Orders steps by CombinedExposure (brightness times shutter) and keeps adding
        /// GetNextHDRStep results while the gap to max exceeds 0.01. It stops early if a step no
        /// longer increases exposure, so the result always holds at least min. With steps [10, 20,
        /// 30, 40], min (1, 20), max (1, 40) and step size 1, the ladder is 20, 30, 40.
        /// </summary>
        public List<AdvanceExposure> GetHDRSteps(AdvanceExposure min, AdvanceExposure max)
        {
            var ret = new List<AdvanceExposure>();
            ret.Add(min);
            for (var i = min; max.CombinedExposure - i.CombinedExposure - 0.01 > 0; )
            {
                var next = GetNextHDRStep(i, Settings.Default.Scanning_HDR_StepSize);
                if (next.CombinedExposure <= i.CombinedExposure) break;
                ret.Add(next);
                i = next;
            }
            return ret;
        }

        #region Calibration

        /// <summary>
        /// Polls the clock and gives up the time slice on each pass until the requested
        /// milliseconds have passed.
        /// </summary>
        private void wait(int waitTimeMilliSeconds)
        {
            DateTime start_time = DateTime.Now;
            while ((DateTime.Now - start_time).TotalMilliseconds < waitTimeMilliSeconds)
            {
                Thread.Sleep(0);
            }
        }

        /// <summary>
        /// Waits one projector frame rounded up plus postPatternDelay; at 60 Hz that is ceil(16.67)
        /// = 17 ms plus the delay.
        /// </summary>
        private void setProjectorPattern(string patternID)
        {
            int patternWait = (int)Math.Ceiling(1000f / Settings.Default.Projectors_RefreshRate);
            proj.setPattern(patternID);
            wait(patternWait + postPatternDelay);
        }

        /// <summary>
        /// Measures the overexposed percentage inside the central crop set by the view-percent
        /// settings. A failed capture reads as 0, i.e. not overexposed.
        /// </summary>
        private double GetCamOverexposedPercentage(Camera cam, Image projImage)
        {
            var bmp = this.CaptureProjectedImage(cam, projImage) as Bitmap;
            if (bmp == null) return 0;
            int viewWidth = PluggableScannerBase.Properties.Settings.Default.Scanning_AutoExposure_ViewPercentX;
            int viewHeight = PluggableScannerBase.Properties.Settings.Default.Scanning_AutoExposure_ViewPercentY;

            bmp = ImageProcessing.CropImageCenter(bmp, viewWidth, viewHeight);
            double percent = Utility.GetOverexposedPercentage(bmp);
            return percent;
        }

        /// <summary>
        /// The worse of the two scan cameras decides; without camera1 the result is 0.
        /// </summary>
        private double GetOverexposedPercentage(Image projImage)
        {
            if (camera1 == null) return 0;

            double percent = GetCamOverexposedPercentage(camera1, projImage);
            if (camera2 != null)
                percent = Math.Max(percent, GetCamOverexposedPercentage(camera2, projImage));
            return percent;
        }

        /// <summary>
        /// Forces normal mode so the gamma setter and DoSetExposure record scanGamma and
        /// scanExposure while adjusting. It runs the lower search, then the upper size, and
        /// restores the previous mode. An HDR recommendation survives only if the resulting ladder
        /// has more than one step. Any exception returns false with no recommendation.
        /// </summary>
        public override bool AutoSetExposure(out bool hdrRecommended)
        {
            var phasePattern = ScanImages.generatePhasePattern(proj.size, Settings.Default._Scanning_PhaseImagesHigh);
            var prevHDRMode = this.showHighExposure;
            this.SetExposureMode(false);
            try
            {
                var finalState = AutoSetLowerExposure(phasePattern, out hdrRecommended);
                if (finalState) finalState = AutoSetUpperExposure(phasePattern);
                if (finalState && hdrRecommended) hdrRecommended = this.GetHDRSteps().Count > 1;
                this.SetExposureMode(prevHDRMode);

                setProjectorPattern(Messages.UI_Black);
                return finalState;
            }
            catch
            {
                hdrRecommended = false;
                return false;
            }
        }

        /// <summary>
        /// At full brightness, it first shortens the shutter until overexposure is at or below the
        /// limit, then lengthens it until the limit is reached or passed. It records that shutter
        /// as scanExposure and then lowers brightness by 0.1 until within the limit, never reaching
        /// 0. For example, with a 2% limit, readings 5% then 1% give one step down and one step
        /// back up, and a 3% reading then lowers gamma to 0.9.
        /// </summary>
        private bool AutoSetLowerExposure(Image projImage, out bool hdrRecommended)
        {
            var maxPercent = PluggableScannerBase.Properties.Settings.Default.Scanning_AutoExposure_MaxOverexposed;
            gamma = 1;
            var tryIncrease = true;
            while (tryIncrease && !UIHook.abort)
            {
                var overBy = GetOverexposedPercentage(projImage);
                if (overBy <= maxPercent)
                    tryIncrease = false;
                else if (!AdjustShutterSpeed(-1))
                    break;
            }
            var tryDecrease = true;
            while (tryDecrease && !UIHook.abort)
            {
                var overby = GetOverexposedPercentage(projImage);
                if (overby >= maxPercent)
                    tryDecrease = false;
                else if (!AdjustShutterSpeed(1))
                    break;
            }
            double minExposure, currExposure, maxExposure;
            GetExposureInfo(out minExposure, out currExposure, out maxExposure);
            // The shutter is recorded before the brightness pass, so the later gamma changes do
            // not alter scanExposure.
            this.scanExposure = currExposure;

            bool tryDecGamma = true;
            while (tryDecGamma && !UIHook.abort)
            {
                var overby = GetOverexposedPercentage(projImage);
                if (overby <= maxPercent)
                    tryDecGamma = false;
                else if (gamma - 0.1 <= 0.0)
                    tryDecGamma = false;
                else
                    gamma -= 0.1;
            }
            this.scanGamma = gamma;

            var whiteImage = ScanImages.generateWhiteImage(proj.size, Settings.Default._Scanning_BinaryImagesHigh);
            var blackImage = ScanImages.generateBlackImage(proj.size);
            // White and black test frames decide whether HDR is worth recommending.
            hdrRecommended = CheckHDR(whiteImage, blackImage);
            return true;
        }
        /// <summary>
        /// The HDR top lies NumSteps - 1 ladder steps above the base, and only the shutter
        /// difference is kept as hdrExposureSize. With brightness 1.0, shutter 20, steps [10, 20,
        /// 30, 40] and NumSteps 3, the top is 40 and the size is 20. Always returns true.
        /// </summary>
        private bool AutoSetUpperExposure(Image projImage)
        {
            var startExp = new AdvanceExposure(this.scanGamma, this.scanExposure);
            var endExp = this.GetNextHDRStep(startExp, Settings.Default.Scanning_AutoHDR_NumSteps - 1);
            this.hdrExposureSize = endExp.ShutterSpeed - startExp.ShutterSpeed;
            return true;
        }
        /// <summary>
        /// HDR is recommended if either scan camera's check says so.
        /// </summary>
        private bool CheckHDR(Image projImageWhite, Image projImageBlack)
        {
            if (camera1 == null) return false;
            var hdr = CheckHDRCam(camera1, projImageWhite, projImageBlack);
            if (camera2 != null)
                hdr |= CheckHDRCam(camera2, projImageWhite, projImageBlack);
            return hdr;
        }
        /// <summary>
        /// The answer comes from Utility.CheckHDR on the centre crop of the white-pattern capture.
        /// </summary>
        private bool CheckHDRCam(Camera cam, Image projImage, Image projImageBlack)
        {
            var bmp = this.CaptureProjectedImage(cam, projImage) as Bitmap;
            var bmpBlack = this.CaptureProjectedImage(cam, projImageBlack) as Bitmap;
            int viewWidth = PluggableScannerBase.Properties.Settings.Default.Scanning_AutoExposure_ViewPercentX;
            int viewHeight = PluggableScannerBase.Properties.Settings.Default.Scanning_AutoExposure_ViewPercentY;

            bmp = ImageProcessing.CropImageCenter(bmp, viewWidth, viewHeight);
            bmpBlack = ImageProcessing.CropImageCenter(bmpBlack, viewWidth, viewHeight);
            return Utility.CheckHDR(bmp);
        }

        /// <summary>
        /// The base exposure state and the projector state are saved and restored together, so a
        /// later restore brings back both brightness and pattern.
        /// </summary>
        public override bool SaveExposureState()
        {
            base.SaveExposureState();
            this.SaveProjectorState(false);
            return true;
        }
        public override bool RestoreExposureState()
        {
            base.RestoreExposureState();
            this.RestoreProjectorState();
            return true;
        }
        /// <summary>
        /// Forwards to the projector, so a projector must be set.
        /// </summary>
        public override void SaveProjectorState(bool patternOnly)
        {
            proj.saveState(patternOnly);
        }
        public override void RestoreProjectorState()
        {
            proj.restoreState();
        }

        /// <summary>
        /// Each step is 0.2 of brightness. Going down moves the shutter first and lowers brightness
        /// only when the shutter cannot go lower. Going up raises brightness while it stays below
        /// 1, e.g. 0.5 + 1 step gives 0.7. From 0.9, one step pins brightness to 1.0 and moves the
        /// shutter one step up instead.
        /// </summary>
        public override void IncrementExposure(int nSteps)
        {
            if (!IsConnected()) return;
            double amt = nSteps * 0.2;
            if (nSteps < 0)
            {
                // Lower the shutter speed first, then the brightness, which stays above zero.
                if (!AdjustShutterSpeed(nSteps) && Math.Round(gamma + amt, 2) > 0.0) gamma += amt;
            }
            else if (gamma < 1.0 - amt) gamma += amt;
            else
            {
                gamma = 1.0;
                AdjustShutterSpeed(nSteps);
            }
        }

        /// <summary>
        /// Brightness and shutter pair; CombinedExposure, e.g. 0.8 × 20 = 16, orders steps in the
        /// HDR ladder.
        /// </summary>
        public class AdvanceExposure
        {
            public double Brightness;
            public double ShutterSpeed;
            public AdvanceExposure(double brightness, double shutterSpeed)
            {
                Brightness = brightness;
                ShutterSpeed = shutterSpeed;
            }
            public double CombinedExposure { get { return Brightness * ShutterSpeed; } }
        }

        /// <summary>
        /// Brightness is applied first, then the shutter through the base SetExposure, which snaps
        /// it to a valid step.
        /// </summary>
        public void SetProjectorBrightnessAndShutterSpeed(AdvanceExposure exposure)
        {
            gamma = exposure.Brightness;
            SetExposure(exposure.ShutterSpeed, true);
        }

        /// <summary>
        /// Finds the current shutter in the valid list by whole-number match and moves nSteps along
        /// the list. It returns false when the current value is not found or the move leaves the
        /// list. With [10, 20.4, 30] and current 20.4, +1 gives 30 and +2 fails.
        /// </summary>
        private bool AdjustShutterSpeed(int nSteps)
        {
            double minExposure, currentExposure, maxExposure;
            if (!GetExposureInfo(out minExposure, out currentExposure, out maxExposure))
                return false;
            currentExposure = Math.Floor(currentExposure);
            var expSteps = GetValidScanExposures();
            var stepIndex = -1;
            for (int i = 0; i < expSteps.Count; i++)
            {
                if (Math.Floor(expSteps[i]) == currentExposure)
                {
                    stepIndex = i;
                    break;
                }
            }
            var currIndex = stepIndex + nSteps;
            if (stepIndex < 0 || currIndex < 0 || currIndex >= expSteps.Count) return false;
            double exp = expSteps[stepIndex + nSteps];
            return SetExposure(exp, true);
        }

        /// <summary>
        /// Raises brightness by 0.2 × nSteps while that stays below 1. Otherwise it pins brightness
        /// to 1, subtracts the whole 0.2 steps the brightness rise used, and moves the shutter by
        /// the rest. The shutter is clamped to the last valid step and left unchanged when the
        /// current value is not in the list. From brightness 0.5, one step gives 0.7 with the same
        /// shutter.
        /// </summary>
        public AdvanceExposure GetNextHDRStep(AdvanceExposure current, int nSteps)
        {
            var ret = new AdvanceExposure(current.Brightness, current.ShutterSpeed);
            var amt = nSteps * 0.2;

            if (ret.Brightness < 1.0 - amt)
            {
                ret.Brightness += amt;
                return ret;
            }
            ret.Brightness = 1.0;
            nSteps -= (int)Math.Floor((ret.Brightness - current.Brightness) / 0.2);

            var exps = GetValidScanExposures();
            var exposureIndex = -1;
            for (int i = 0; i < exps.Count; i++)
                if (Math.Floor(exps[i]) == Math.Floor(current.ShutterSpeed))
                {
                    exposureIndex = i;
                    break;
                }

            var index = exposureIndex + nSteps;
            // Overshooting the list lands on the longest valid shutter instead of failing.
            if (index >= exps.Count) index = exps.Count - 1;
            if (exposureIndex < 0 || index < 0 || index >= exps.Count) return ret;
            ret.ShutterSpeed = exps[index];
            return ret;
        }
        #endregion

        #region Projector
        public bool IsProjectorConnected()
        {
            return proj != null && proj.IsConnected();
        }
        public Size GetProjectorResolution()
        {
            if (proj == null) return Size.Empty;
            return proj.size;
        }
        public string GetProjectorID()
        {
            return proj == null ? string.Empty : proj.projectorID;
        }
        public bool SetProjectorImage(Image bmp)
        {
            if (proj == null || bmp == null) return false;
            proj.setImage(bmp);
            return true;
        }

        /// <summary>
        /// The same id returns true without reconnecting. Otherwise the old projector is unhooked
        /// and disconnected; a failed disconnect returns false with projectorID already cleared. A
        /// null factory result counts as success. The pattern handler is attached even if Connect
        /// fails.
        /// </summary>
        private bool InternalSetProjectorID(string id)
        {
            if (proj != null)
            {
                if (proj.projectorID == id) return true;
                proj.PatternChanged -= proj_PatternChanged;
                projectorID = null;
                if (!proj.Disconnect()) return false;
            }
            proj = ProjectorFactory.Get(id);
            this.projectorID = id;

            var ret = true;
            if (proj != null)
            {
                ret = proj.Connect();
                proj.PatternChanged += proj_PatternChanged;
            }
            return ret;
        }

        /// <summary>
        /// Delays are re-estimated only after a successful switch; the change event and Save always
        /// run.
        /// </summary>
        public bool SetProjectorID(string id)
        {
            var ret = InternalSetProjectorID(id);
            if (ret) EstimateDelays();
            CallProjectorChanged();
            this.Save();
            return ret;
        }

        /// <summary>
        /// Projector pattern changes are reported to the engine as scanner setting changes.
        /// </summary>
        void proj_PatternChanged(string patternID)
        {
            EngineHandler.CallScannerSettingChanged(scannerID);
        }

        public override string[] GetPatternNames()
        {
            // Without a projector, a single localized "none" entry stands in for the pattern list.
            return proj == null ? new[] { Messages.UI_None } : proj.getPatternIDs().ToArray();
        }
        public override string GetPattern()
        {
            return proj == null ? Messages.UI_None : proj.getPattern();
        }
        protected override bool OnSetPattern(string patternName)
        {
            if (proj == null) return false;
            proj.setPattern(patternName);
            return true;
        }

        /// <summary>
        /// Works only when camera1 is a colour camera of the type the helper supports. The
        /// calculation runs as a progress job with the UI left active. The result is true once the
        /// job has run, whatever it produced.
        /// </summary>
        public bool CalculateWhiteBalance()
        {
            var camera = camera1 as CameraPTGrey;
            if (camera == null || !camera.IsColor()) return false;
            var job = new GenericJob(() =>
            {
                PTGreyHelper.AutoCalculateWhiteBalance(camera);
            });
            Utility.ProcessingProgress.pauseUI = false;
            Utility.ProcessingProgress.perform(job, Messages.White_Balance, Messages.Calculating);
            return true;
        }

        /// <summary>
        /// Times the pre- and post-capture calls on camera2, or camera1 when there is no camera2.
        /// The exposure wait in between, clamped to 0 up to the configured maximum, is not counted.
        /// postCaptureDelay becomes the pre plus post time, and postPatternDelay comes from the
        /// configured input lag for the projector's manufacturer code. Video is stopped for the
        /// measurement and restarted afterwards.
        /// </summary>
        public bool EstimateDelays()
        {
            var camera = camera2 ?? camera1;
            if (camera == null) return false;

            var wasRunning = false;
            var inScanMode = false;
            try
            {
                wasRunning = IsVideoRunning();
                if (wasRunning) DoStopVideo();
                if (!camera.EnterScanMode()) return false;
                inScanMode = true;

                Stopwatch sw = new Stopwatch();
                var exposure = camera.exposureTime;
                Utility.Clamp<float>(0f, ref exposure, (float)Settings.Default.Cameras_General_MaxExposureTime);
                var captureTime = 0L;

                sw.Start();
                camera.PreCaptureScanImage();
                sw.Stop();
                captureTime = sw.ElapsedMilliseconds;

                sw.Reset();
                camera.CaptureScanImage();
                sw.Start();
                // Busy-waits for the exposure time in milliseconds so the post-capture timing
                // starts after the frame would be exposed.
                do { }
                while (sw.ElapsedMilliseconds < exposure);
                sw.Reset();

                sw.Start();
                camera.PostCaptureScanImage();
                sw.Stop();
                captureTime += sw.ElapsedMilliseconds;

                switch (proj.manufacturerID)
                {
                    case ("BNQ"):
                        postPatternDelay = Settings.Default.Projectors_BenqInputLag;
                        break;
                    case ("OTM"):
                        postPatternDelay = Settings.Default.Projectors_OptomaInputLag;
                        break;
                    default:
                        postPatternDelay = Settings.Default.Projectors_DefaultInputLag;
                        break;
                }
                postCaptureDelay = (int)captureTime;

                // Clearing the flag before leaving scan mode keeps the finally block from leaving
                // a second time; after an exception the finally block leaves it instead.
                inScanMode = false;
                camera.LeaveScanMode();
                Save();
            }
            catch
            {
                return false;
            }
            finally
            {
                if (inScanMode) camera.LeaveScanMode();
                if (wasRunning) StartVideo();
            }
            return true;
        }

        #endregion

        #region Rotary

        /// <summary>
        /// Needs at least two rotary point lists, and passes the first list's count as the point
        /// count for both. It uses the main calibration file, the board size and the three scale
        /// factors.
        /// </summary>
        public override bool RotaryAxisCalibrate(int axis)
        {
            var rotaryPointsNames = this.rotaryPointsNamesFullPath;
            if (rotaryPointsNames == null || rotaryPointsNames.Count < 2) return false;

            return AdvanceCore.CC_RotaryAxis(
                calibrationFullName, rotaryCalibFullPath, axis,
                boardWidth, boardHeight, scaleFXYZ[0], scaleFXYZ[1], scaleFXYZ[2],
                rotaryPointsNames[0].ToArray(),
                rotaryPointsNames[1].ToArray(),
                rotaryPointsNames[0].Count);
        }

        #endregion

        public override double GetMarkerExposure()
        {
            return markerExposure;
        }
        /// <summary>
        /// Records the current shutter and brightness as the marker exposure. With no connected
        /// scan camera the shutter reads 0, so HasMarkerExposure stays false.
        /// </summary>
        public override void SetMarkerExposure()
        {
            double min, curr, max;
            GetExposureInfo(out min, out curr, out max);
            markerExposure = curr;
            markerGamma = gamma;
            EngineHandler.CallScannerSettingChanged(scannerID);
        }
        public override void ClearMarkerExposure()
        {
            markerExposure = 0;
            markerGamma = 0;
            EngineHandler.CallScannerSettingChanged(scannerID);
        }
        /// <summary>
        /// Both values must be positive; ClearMarkerExposure zeroes them to switch marker capture
        /// off.
        /// </summary>
        public override bool HasMarkerExposure()
        {
            return markerExposure > 0 && markerGamma > 0;
        }
    }
}
