/*
 * Script commands for Advance scanners, each resolving a scanner by name through ScannerManager
 * inside a Tracker scope and returning false or an Error result when the name does not resolve.
 * Calibration commands hand long work to ProcessingProgress.perform as a job and read the job's
 * fields afterwards. Several then raise EngineHandler.CallCalibrationUpdate so listeners refresh,
 * and persist the scanner with Save. The one-argument Calibrate chains the out-parameter
 * overloads: geometry first, then texture. Projector commands either clamp a brightness into the
 * scanner's gamma or load an image file and send it to the projector.
 */
using Common;

using PluggableScannerBase;
using System.Drawing;
using static Common.Utility;
using Common.Resources;
using static Common.Report;

namespace AdvanceEngine
{
    /// <summary>
    /// All advance-specific scripting commands are availalbe here.
    /// </summary>
    public static class Engine
    {
        // Calibrating //
        #region Calibrating

        [RegisterScriptMethod]
        [Category("Calibrating")]
        [Description("Auto calculate the delay timing values for a scanner.")]
        [Parameter("scannerID", "The scanner name.", "\"Scanner-001\"")]
        [Returns("true if successful, false if unsuccessful.")]
        public static bool CalculateDelayTiming(string scannerName)
        {
            using (new Tracker(scannerName))
            {
                // Find scanner
                AdvanceScanner scanner = ScannerManager.GetScannerByName(scannerName) as AdvanceScanner;
                // The as-cast gives null both when no scanner has this name and when the scanner
                // is not an AdvanceScanner, so both cases return false here with no error report.
                if (scanner == null)
                    return false;

                // The boolean comes straight from the scanner's own delay estimation, so nothing
                // is saved or signalled from this command.
                return scanner.EstimateDelays();
            }
        }

        [CategoryAttribute("Calibrating")]
        [ParameterAttribute("scannerID", "The scanner name.", "\"Scanner-001\"")]
        [RegisterScriptMethod]
        [DescriptionAttribute("Auto calculate the white balance for a scanner.")]
        [ReturnsAttribute("true if successful, false if unsuccessful.")]
        public static bool CalculateWhiteBalance(string scannerName)
        {
            using (new Tracker(scannerName))
            {
                // Find scanner
                AdvanceScanner scanner = ScannerManager.GetScannerByName(scannerName) as AdvanceScanner;
                // Same silent false as CalculateDelayTiming, covering both an unknown name and a
                // non-Advance scanner.
                if (scanner == null)
                    return false;

                return scanner.CalculateWhiteBalance();
            }
        }

        [RegisterScriptMethod]
        [Category("Calibrating")]
        [Description("Captures a calibration image.")]
        [Returns("true if successful, false if unsuccessful.")]
        [Parameter("scannerName", "The name of the scanner.", "GetScannerNameFromIndex(0)")]
        public static bool CaptureCalibrationImage(string scannerName, out int imageID)
        {
            using (new Tracker(scannerName))
            using (new Report.Quiet())
            {
                // An out parameter must be assigned before any return, so -1 is what the caller
                // sees when the scanner lookup fails.
                imageID = -1;

                // Find scanner
                AdvanceScanner scanner = ScannerManager.GetScannerByName(scannerName) as AdvanceScanner;
                if (scanner == null)
                    return Error(Errors.ScannerNotFound, scannerName);

                var job = new LensScanJob(scanner);

                // The capture runs as a LensScanJob under the progress display; job.imageID and
                // job.result are read only after perform returns.
                ProcessingProgress.perform(job, Messages.UI_Calibration, string.Format(Messages.UI_CapturingCalibrationImage, scanner.ScannerName));

                imageID = job.imageID;

                // A failed capture is reported only as a corner-detection warning, and imageID is
                // still handed back.
                if (!job.result)
                    Warning(Warnings.CornerFail);

                // Save runs whether the capture succeeded or not.
                scanner.Save();

                return job.result;
            }
        }

        [RegisterScriptMethod]
        [Category("Calibrating")]
        [Description("Delete a calibration image.")]
        [Returns("true if successful, false if unsuccessful.")]
        [Parameter("scannerName", "The name of the scanner.", "GetScannerNameFromIndex(0)")]
        [Parameter("imageID", "The id of the image to delete.", "15")]
        public static bool DeleteCalibrationImage(string scannerName, int imageID)
        {
            using (new Tracker(scannerName, imageID))
            using (new Report.Quiet())
            {
                // Find scanner
                AdvanceScanner scanner = ScannerManager.GetScannerByName(scannerName) as AdvanceScanner;
                if (scanner == null)
                    return Error(Errors.ScannerNotFound, scannerName);

                // The deletion's outcome is not checked, so once the scanner is found this command
                // returns true.
                scanner.DeleteLensImage(imageID);

                // Force full update
                EngineHandler.CallCalibrationUpdate(EngineHandler.CalibrationEventState.Image, scanner.scannerID);

                scanner.Save();

                return true;
            }
        }

        [RegisterScriptMethod]
        [Category("Calibrating")]
        [Description("Calibrates a scanner based on its calibration images.")]
        [Returns("true if successful, false if unsuccessful.")]
        [Parameter("scannerName", "The name of the scanner.", "GetScannerNameFromIndex(0)")]
        // This is just a wrapper so that two python scripting commands can be used instead of one
        public static bool Calibrate(string scannerName)
        {
            using (new Tracker(scannerName))
            {
                var scanner = ScannerManager.GetScannerByName(scannerName);
                // This lookup accepts any scanner type, not only AdvanceScanner, and fails
                // silently with false.
                if (scanner == null)
                    return false;

                using (new Report.Quiet())
                {
                    Calibrator calibrator = null;
                    // The calibrator from this call is overwritten by the texture call below and
                    // is never returned to the script caller.
                    if (!Calibrate(scannerName, out calibrator))
                        return false;

                    // Texture calibration runs only for scanners reporting IsTexture, and only
                    // after geometry succeeded, because the earlier return stops the chain.
                    if (scanner.IsTexture() && !CalibrateTexture(scannerName, out calibrator))
                        return false;
                }

                return true;
            }
        }

        [RegisterScriptMethod]
        [Category("Calibrating")]
        [Description("Deletes all calibration data in a scanner.")]
        [Returns("true if successful, false if unsuccessful.")]
        [Parameter("scannerName", "The name of the scanner.", "GetScannerNameFromIndex(0)")]
        public static bool DeleteCalibration(string scannerName)
        {
            using (new Tracker(scannerName))
            {
                var scanner = ScannerManager.GetScannerByName(scannerName);
                if (scanner == null)
                    return false;

                // Calibration data is deleted, then the lens images; neither result is checked.
                scanner.DeleteCalibration();
                scanner.DeleteLensImages();

                // Force full update
                EngineHandler.CallCalibrationUpdate(EngineHandler.CalibrationEventState.ScannerLoad, scanner.scannerID);

                return true;
            }
        }

        #region Legacy/Python

        // Added for compatibility with calls from python source for Pluggable Scanner Assistant.

        public static bool Calibrate(string scannerName, out Calibrator calibrator)
        {
            using (new Tracker(scannerName))
            {
                calibrator = null;

                var scanner = ScannerManager.GetScannerByName(scannerName);
                if (scanner == null)
                    return false;

                // A lambda cannot capture an out parameter in C#, so the job writes into this
                // local and the value is copied to calibrator after perform.
                Calibrator calibratorTmp = null;

                var job = new GenericJob<bool>(() => scanner.Calibrate(out calibratorTmp));
                ProcessingProgress.perform(job, Messages.UI_Calibration, Messages.CalibratingGeometry);

                calibrator = calibratorTmp;

                // The update event fires even when calibration failed, so listeners refresh on
                // every attempt.
                EngineHandler.CallCalibrationUpdate(EngineHandler.CalibrationEventState.ScannerLoad, scanner.scannerID);

                return job.result;
            }
        }

        public static bool CalibrateCameraAlignment(string scannerName, out Calibrator calibrator)
        {
            using (new Tracker(scannerName))
            {
                calibrator = null;

                var scanner = ScannerManager.GetScannerByName(scannerName);
                if (scanner == null)
                    return false;

                Calibrator calibratorTmp = null;

                // Same pattern as Calibrate, but running the scanner's camera-alignment step
                // instead of full geometry calibration.
                var job = new GenericJob<bool>(() => scanner.CalibrateCameraAlignment(out calibratorTmp));
                ProcessingProgress.perform(job, Messages.UI_Calibration, Messages.CalibratingGeometry);

                calibrator = calibratorTmp;

                // The update event fires here as well whatever the job's result.
                EngineHandler.CallCalibrationUpdate(EngineHandler.CalibrationEventState.ScannerLoad, scanner.scannerID);

                return job.result;
            }
        }

        public static bool CalibrateTexture(string scannerName, out Calibrator calibrator)
        {
            using (new Tracker(scannerName))
            {
                calibrator = null;

                var scanner = ScannerManager.GetScannerByName(scannerName);
                if (scanner == null)
                    return false;

                Calibrator calibratorTmp = null;

                // Unlike the geometry and alignment overloads, this one raises no calibration
                // update event afterwards.
                var job = new GenericJob<bool>(() => scanner.CalibrateTexture(out calibratorTmp));
                ProcessingProgress.perform(job, Messages.UI_Calibration, Messages.CalibratingTexture);

                calibrator = calibratorTmp;

                return job.result;
            }
        }

        #endregion // Legacy/Python

        #endregion // Calibrating

        // Projector //
        #region Projector

        [RegisterScriptMethod]
        [Category("Projector")]
        [Description("Sets the brightness of the projector for a specific scanner.")]
        [Parameter("scannerName", "The name of a scanner in the current calibration.", "\"AdvancePlugin::1\"")]
        [Parameter("brightness", "A brightness level from full black (0.0) to full white (1.0).", "0.85")]
        public static bool SetProjectorBrightness(string scannerName, float brightness)
        {
            using (new Tracker(scannerName, brightness))
            {
                // Find scanner
                AdvanceScanner scanner = ScannerManager.GetScannerByName(scannerName) as AdvanceScanner;
                if (scanner == null)
                    return Error(Errors.ScannerNotFound, scannerName);

                // Brightness is forced into the range 0 to 1, so 1.3 becomes 1.0 and -0.2 becomes
                // 0.0 before it is stored.
                Utility.Clamp(0f, ref brightness, 1f);

                // The clamped brightness is stored in the scanner's gamma property; no other
                // projector call is made here.
                scanner.gamma = brightness;

                return true;
            }
        }

        [RegisterScriptMethod]
        [Category("Projector")]
        [Description("Displays an image on the projector.")]
        [Parameter("scannerName", "The name of a scanner in the current calibration.", "\"AdvancePlugin::1\"")]
        [Parameter("patternFile", "The complete path to an image.", "\"C:\\Images\\My Focus Pattern.png\"")]
        [Returns("true if successful, false if unsuccessful.")]
        public static bool ShowImage(string scannerName, string imageFileName)
        {
            // The file name is converted from UTF-8 before the Tracker scope opens, so the tracked
            // value and the load both use the converted name.
            imageFileName = imageFileName.FromUtf8();

            using (new Tracker(scannerName, imageFileName))
            {
                // Find scanner
                AdvanceScanner scanner = ScannerManager.GetScannerByName(scannerName) as AdvanceScanner;
                if (scanner == null)
                    return Error(Errors.ScannerNotFound, scannerName);

                // Load image
                Bitmap image = Utility.loadImage(imageFileName);
                // A null bitmap from loadImage becomes an Error carrying the file name.
                if (image == null)
                    return Error(string.Format(Errors.ImageLoadFail, imageFileName));

                // The command's result is the scanner's result for showing the bitmap on its
                // projector.
                return scanner.SetProjectorImage(image);
            }
        }

        #endregion
    } // End: Engine
} // End: namespace AdvanceEngine
