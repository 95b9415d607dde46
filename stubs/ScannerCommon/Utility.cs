// Stand-in for the scanner host's Common library (Utility, Files, Paths, GenericJob, Xml):
// the helpers its plug-ins call, doing the work plainly.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Common
{
    public static class Utility
    {
        public static void Clamp<T>(T min, ref T value, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0) value = min;
            if (value.CompareTo(max) > 0) value = max;
        }

        /// <summary>The number that ends a name ("Image_012" gives 12); -1 if it ends in no digit.</summary>
        public static int ParseNumberAtEnd(string name)
        {
            int start = name.Length;
            while (start > 0 && char.IsDigit(name[start - 1])) start--;
            int n;
            return start < name.Length && int.TryParse(name.Substring(start), out n) ? n : -1;
        }

        /// <summary>The exposures (ms) from min to max that are whole frames of the projector's refresh rate.</summary>
        public static List<double> GetExposureSteps(double min, double max, double refreshRate)
        {
            var steps = new List<double>();
            double frame = 1000.0 / refreshRate;
            for (int n = 1; n * frame <= max + 0.01; n++)
                if (n * frame >= min - 0.01) steps.Add(Math.Round(n * frame, 2));
            return steps;
        }

        public static ImageFormat GetImageFormat(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png": return ImageFormat.Png;
                case ".jpg": case ".jpeg": return ImageFormat.Jpeg;
                case ".tif": case ".tiff": return ImageFormat.Tiff;
                default: return ImageFormat.Bmp;
            }
        }

        /// <summary>The brightest channel of each pixel.</summary>
        private static byte[] Brightest(Bitmap bmp)
        {
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            var row = new byte[bmp.Width * 3];
            var ret = new byte[bmp.Width * bmp.Height];
            for (int y = 0; y < bmp.Height; y++)
            {
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                for (int x = 0; x < bmp.Width; x++)
                    ret[y * bmp.Width + x] = Math.Max(row[3 * x], Math.Max(row[3 * x + 1], row[3 * x + 2]));
            }
            bmp.UnlockBits(data);
            return ret;
        }

        /// <summary>Percentage (0-100) of the pixels that are saturated.</summary>
        public static double GetOverexposedPercentage(Bitmap bmp)
        {
            if (bmp == null || bmp.Width == 0 || bmp.Height == 0) return 0;
            var v = Brightest(bmp);
            return 100.0 * v.Count(b => b >= 250) / v.Length;
        }

        /// <summary>True when a lit image holds both saturated and near-black parts, more than one exposure can hold.</summary>
        public static bool CheckHDR(Bitmap bmp)
        {
            if (bmp == null || bmp.Width == 0 || bmp.Height == 0) return false;
            var v = Brightest(bmp);
            return v.Count(b => b >= 250) * 100L > v.Length && v.Count(b => b <= 10) * 10L > v.Length;
        }

        public static Image GetRGBImage(Size size, Color color)
        {
            var bmp = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bmp)) g.Clear(color);
            return bmp;
        }

        /// <summary>Loads an image without keeping its file open; null if it can't be read.</summary>
        public static Bitmap loadImage(string fileName)
        {
            try
            {
                using (var img = Image.FromFile(fileName)) return new Bitmap(img);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Reads a string whose chars hold UTF-8 bytes (as a script hands them) back to text.</summary>
        public static string FromUtf8(this string s)
        {
            if (s == null || s.Any(c => c > 0xFF)) return s;
            return Encoding.UTF8.GetString(s.Select(c => (byte)c).ToArray());
        }

        /// <summary>Runs jobs; the host shows a progress window, this stand-in runs them in place.</summary>
        public static class ProcessingProgress
        {
            public static bool pauseUI = true;

            public static void perform(GenericJob job, string title, string text)
            {
                Report.Info(title + ": " + text);
                job.Run();
            }

            /// <summary>As perform; steps is how many steps the host's progress bar would show.</summary>
            public static void perform(GenericJob job, string title, string text, int steps)
            {
                perform(job, title, text);
            }
        }
    }

    public class GenericJob
    {
        private readonly Action action;
        public GenericJob(Action action) { this.action = action; }
        protected GenericJob() { }
        public virtual void Run() { action(); }
    }

    public class GenericJob<T> : GenericJob
    {
        private readonly Func<T> func;
        public T result;
        public GenericJob(Func<T> func) { this.func = func; }
        public override void Run() { result = func(); }
    }

    public static class Files
    {
        private static readonly string[] ImageExtensions = { ".bmp", ".png", ".jpg", ".jpeg", ".tif", ".tiff" };

        public static bool CopyFile(string source, string dest)
        {
            CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(source, dest, true);
            return true;
        }

        public static bool CreateDirectory(string dir)
        {
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            return true;
        }

        public static bool DeleteDirectory(string dir)
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return true;
        }

        public static bool DeleteFile(string file)
        {
            if (File.Exists(file)) File.Delete(file);
            return true;
        }

        /// <summary>Leaves the directory existing and empty.</summary>
        public static bool EmptyDirectory(string dir)
        {
            DeleteDirectory(dir);
            return CreateDirectory(dir);
        }

        public static List<string> GetFilesPattern(string dir, string pattern, bool recursive)
        {
            if (!Directory.Exists(dir)) return new List<string>();
            return Directory.GetFiles(dir, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .OrderBy(f => f, StringComparer.Ordinal).ToList();
        }

        /// <summary>The images of a directory, in name order.</summary>
        public static List<string> GetSupportedImages(string dir, string pattern = "*")
        {
            return GetFilesPattern(dir, pattern, false)
                .Where(f => ImageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())).ToList();
        }
    }

    public static class Paths
    {
        /// <summary>The host's data folder; SCANNER_HOST_DATA overrides it.</summary>
        public static string ApplicationDataPath()
        {
            var dir = Environment.GetEnvironmentVariable("SCANNER_HOST_DATA");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ScannerHost");
            return dir;
        }

        public static string ExecutablePath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static string TempPath()
        {
            return Path.Combine(Path.GetTempPath(), "ScannerHost-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        }
    }

    /// <summary>Builds XML elements for settings files.</summary>
    public class Xml
    {
        public readonly XmlDocument document;

        public Xml(XmlDocument document) { this.document = document; }

        public XmlNode AddElement(XmlNode parent, string name, string value)
        {
            var element = document.CreateElement(name);
            element.InnerText = value ?? string.Empty;
            parent.AppendChild(element);
            return element;
        }
    }
}
