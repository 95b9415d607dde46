/*
 * Holds values shared across the application as static read-only properties: two fixed brand
 * colors, the special folder used for installation, and the folder where add-ins are looked up.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// These values are set before the application starts.
    /// </summary>
    public static class GlobalValues
    {
        private static readonly Color _retroScanDarkBlue = Color.FromArgb(44, 38, 110);

        private static readonly Color _retroScanLightBlue = Color.FromArgb(88, 76, 220);

        public static Color RetroScanDarkBlue
        {
            get { return _retroScanDarkBlue; }
        }

        public static Color RetroScanLightBlue
        {
            get { return _retroScanLightBlue; }
        }

        public static Environment.SpecialFolder SpecialInstallFolder
        {
            get { return Environment.SpecialFolder.LocalApplicationData; }
        }

        public static string AddInsFolder
        {
            get
            {
                // GetExecutingAssembly gives the assembly that contains this code, so this is the
                // directory of the Common assembly, recomputed on each access.
                string executingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                return executingDirectory;
            }
        }
    }
}
