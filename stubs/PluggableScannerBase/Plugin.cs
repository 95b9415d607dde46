// Stand-in for the scanner host's plug-in SDK (PluggableScannerBase): the plug-in base the host loads,
// the host's scanner list, its licence check and its abort flag.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using Common;

namespace PluggableScannerBase
{
    public abstract class Plugin
    {
        public abstract string friendlyID { get; }
        public abstract bool canCreateNew { get; }
        public abstract List<string> scannerIDs { get; }
        public abstract ApplicationSettingsBase settings { get; }

        public virtual void Exit() { }

        public abstract bool CanImportScanner(Stream s);
        public abstract Scanner CreateScanner(string scannerID, string scannerDir);
        public abstract Scan CreateScan(string scanDir);
        public abstract MethodInfo[] GetMethods();
        public abstract bool HDRCombine(Scan sampleScan, List<string> imageNames, int numScans, List<string> imageNamesOut);
        public abstract bool ReprojectUVTexture(string[] a_refIFSNames, int nRef, string[] a_refTransGroups, string[] a_refTransClients, string a_tarIFSName, string a_tarTransGroup, string a_tarTransClient, string[] a_Textures, string[] a_scanDir, float scaleFX, float scaleFY, float scaleFZ, int txtHeight, int txtWidth, string a_txtName);
        public abstract Scan UpconvertScan(string scanDir);
        public abstract IntPtr GetCalibration(string dir);
    }

    [Flags]
    public enum Caps
    {
        None = 0,
        OptionsScanning = 1,
        SaveWhenScanning = 2,
        Texture = 4,
        RotaryTable = 8,
        MarkerExposure = 16,
        HighSensitivity = 32,
    }

    /// <summary>The host's scanners.</summary>
    public static class ScannerManager
    {
        public static readonly List<Scanner> scannerList = new List<Scanner>();

        public static Scanner GetScannerByName(string name)
        {
            return scannerList.FirstOrDefault(s => s.ScannerName == name);
        }
    }

    /// <summary>The host's licence: no licence is held here, so every plug-in feature is refused.</summary>
    public static class Licensing
    {
        public static bool AllowAdvance { get { return false; } }
    }

    /// <summary>Set by the host's UI when the user aborts a running job.</summary>
    public static class UIHook
    {
        public static volatile bool abort;
    }
}
