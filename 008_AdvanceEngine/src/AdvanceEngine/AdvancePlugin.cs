using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using Common;
using Common.Resources;

using PluggableScannerBase;

namespace AdvanceEngine
{
    /// <summary>
    /// This is the primary AdvancePlugin class.
    /// </summary>
    /// <remarks>
    /// This is required because it is the core to most applications.
    /// </remarks>
    public class AdvancePlugin : Plugin
    {
        /// <summary>
        /// Get the calibration from a directory through the Core DLL.
        /// </summary>
        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr CC_GetCalibration([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string dir);

        #region Termination

        /// <summary>
        /// Terminate the initialized Core.
        /// </summary>
        public override void Exit()
        {
            CameraFactory.Exit();
            ProjectorFactory.Exit();

            base.Exit();
        }

        #endregion // Termination

        #region Metadata

        /// <summary>
        /// The friendly name of the plugin.
        /// </summary>
        public override string friendlyID
        {
            get { return "QUADALIO Advance"; }
        }

        /// <summary>
        /// Allow for plugin creation by current licensing status.
        /// </summary>
        public override bool canCreateNew
        {
            get
            {
                return Licensing.AllowAdvance;
            }
        }

        /// <summary>
        /// List the availible scanner IDs in the plugin
        /// </summary>
        public override List<string> scannerIDs
        {
            get
            {
                List<string> scannerIDs = new List<string>();
                if (!Licensing.AllowAdvance) return null;

                foreach (var scanner in ScannerManager.scannerList)
                {
                    var advanceScanner = scanner as AdvanceScanner;
                    if (advanceScanner != null)
                    {
                        scannerIDs.Add(advanceScanner.scannerID);
                    }
                }

                // Add from cameras
                var cameraList = CameraFactory.GetCameraList("PTGrey");
                foreach (var camera in cameraList)
                {
                    if (CameraFactory.IsCameraBusy(camera.id)) continue;

                    var physical = CameraFactory.Get(camera.id);
                    try
                    {
                        if (!physical.Connect()) continue;

                        if (!physical.SupportsDataFlash()) continue;

                        // Check for calibration in the flash
                        using (var dataFlash = new MemoryStream())
                        {
                            physical.DataFlashRead(dataFlash);

                            // Check if valid archive
                            if (dataFlash == null || dataFlash.Length == 0) continue;

                            using (var zip = new SevenZip.SevenZipExtractor(dataFlash))
                            {
                                // Open to check for valid archive
                                if (!zip.Check()) continue;

                                // See if scanner info file is in it
                                using (var scannerInfo = new MemoryStream())
                                {
                                    try
                                    {
                                        zip.ExtractFile("scannerInfo.xml", scannerInfo);
                                    }
                                    catch
                                    {
                                        Report.Warning(string.Format(Warnings.CameraDataReadSkipped, physical.alias));
                                    
                                        // scannerInfo.xml was missing (key is 7z but has an incorrect format)
                                        continue;
                                    }
                                    scannerInfo.Position = 0;

                                    using (new Report.Quiet())
                                    {
                                        var tmpScanner = new AdvanceScanner();
                                        if (!tmpScanner.Load(scannerInfo))
                                            continue;

                                        if (!scannerIDs.Contains(tmpScanner.scannerID))
                                            scannerIDs.Add(tmpScanner.scannerID);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        physical.Disconnect();
                    }
                }

                return scannerIDs;
            }
        }

        /// <summary>
        /// The settings for this plugin.
        /// </summary>
        public override System.Configuration.ApplicationSettingsBase settings
        {
            get
            {
                return Properties.Settings.Default;
            }
        }
        #endregion // Metadata

        #region Import/Export

        /// <summary>
        /// Force the plugin to determine whether the imported scanner is internally 
        /// compatible.
        /// </summary>
        /// <param name="s">The MemoryStream of the imported scanner.</param>
        /// <returns></returns>
        public override bool CanImportScanner(Stream s)
        {
            AdvanceScanner scanner = new AdvanceScanner();

            s.Position = 0;
            if (!scanner.Load(s))
                return false;

            foreach (string cameraName in scanner.GetCameraNames())
            {
                if (string.IsNullOrWhiteSpace(cameraName)) continue;

                if (CameraFactory.IsCameraBusy(cameraName))
                    return Report.Error(string.Format(Errors.CameraBusy, cameraName));
            }

            return true;
        }

        #endregion // Import/Export

        #region Constructors

        /// <summary>
        /// Creates a scanner object based on the specific scanner's ID.
        /// </summary>
        /// <param name="scannerID">The unique ID for the scanner.</param>
        /// <returns></returns>
        public override Scanner CreateScanner(string scannerID, string scannerDir)
        {
            if (!Licensing.AllowAdvance) return null;
            return new AdvanceScanner(scannerID, scannerDir);
        }

        /// <summary>
        /// Allocates a scan based on the current scanner and scan directory.
        /// </summary>
        /// <param name="scanDir">The scan directory that the scan resides in on the hard drive.</param>
        /// <returns></returns>
        public override Scan CreateScan(string scanDir)
        {
            return new AdvanceScan(scanDir);
        }

        #endregion // Constructors

        #region Camera Interface

        public static List<string> cameraTypes
        {
            get { return CameraFactory.camerasTypes; }
        }

        /// <summary>
        /// Gets a list of all numbered camera types.
        /// </summary>
        public static List<CameraInformation> GetCameraList(string cameraType)
        {
            return CameraFactory.GetCameraList(cameraType);
        }
        #endregion // Camera Interface

        #region Projector Interface

        /// <summary>
        /// Gets a list of all available projectors.
        /// </summary>
        public static List<string> GetProjectorIDs()
        {
            return ProjectorFactory.GetProjectorIDs();
        }

        #endregion // Projector Interface

        #region Interface

        #region Python

        /// <summary>
        /// Get the commands availible in this plugin for the Python interface.
        /// </summary>
        /// <returns></returns>
        public override MethodInfo[] GetMethods()
        {
            return typeof(Engine).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly);
        }

        #endregion // Python

        #region Scan

        /// <summary>
        /// The method for combining HDR images that this plugin uses.
        /// </summary>
        /// <param name="sampleScan">The scan whose images are being combined.</param>
        /// <param name="imageNames">The names of the individual images that will be combined.</param>
        /// <param name="numScans">The number of scans taken.</param>
        /// <param name="imageNamesOut">The names of the images that are created from the combination.</param>
        /// <returns></returns>
        public override bool HDRCombine(Scan sampleScan, List<string> imageNames, int numScans, List<string> imageNamesOut)
        {
            AdvanceScan scan = sampleScan as AdvanceScan;
            if (scan == null) return false;

            int numWidePhaseImages = 0;
            if (scan.numWidePhaseBinaryImages > 0)
                numWidePhaseImages = scan.numPhaseImages;

            return Meshing.CC_HDRCombine(imageNames.ToArray(), imageNames.Count, numScans, scan.numBinaryImages, scan.numPhaseImages, numWidePhaseImages, imageNamesOut.ToArray(), imageNamesOut.Count);
        }

        #endregion // Scan

        #region Texture

        public override bool ReprojectUVTexture(string[] a_refIFSNames, int nRef, string[] a_refTransGroups, string[] a_refTransClients, string a_tarIFSName, string a_tarTransGroup, string a_tarTransClient, string[] a_Textures, string[] a_scanDir, float scaleFX, float scaleFY, float scaleFZ, int txtHeight, int txtWidth, string a_txtName)
        {
            List<string> cal = new List<string>();
            List<string> txt = new List<string>();

            foreach (var scanDir in a_scanDir)
            {
                var scan = new AdvanceScan(scanDir);
                if (scan.Load())
                {
                    cal.Add(scan.calibrationFileFullName);
                    txt.Add(scan.calibrationTextureFullName);
                }
                else
                {
                    return false;
                }
            }

            return AdvanceCore.CC_UVTrace(a_refIFSNames, nRef, a_refTransGroups, a_refTransClients, a_tarIFSName, a_tarTransGroup, a_tarTransClient, a_Textures, cal.ToArray(), txt.ToArray(), scaleFX, scaleFY, scaleFZ, txtHeight, txtWidth, a_txtName);
        }

        #endregion // Texture

        #region Upconverting Legacy Data


        /// <summary>
        /// Upconverts the scan from its original scan version to the latest version.
        /// </summary>
        /// <param name="scanDir">The scanDir of the scan.</param>
        /// <returns>The new scan, otherwise null.</returns>
        public override Scan UpconvertScan(string scanDir)
        {
            var scan = new AdvanceScan(scanDir);
            if (!scan.UpconvertLegacy_v4()) return null;

            return scan;
        }

        #endregion // Upconverting Legacy Data

        #region Other


        public override IntPtr GetCalibration(string dir)
        {
            return CC_GetCalibration(dir);
        }

        #endregion // Other
        #endregion // Interface

    } // End: class AdvancePlugin

} // End: namespace AdvanceEngine
