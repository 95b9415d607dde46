// Stand-in for the scanner host's plug-in SDK (PluggableScannerBase: Calibrator, Calibration, Meshing).
// The host's calibration solver is not rebuilt: Calibrator pairs the board corners found in each
// camera's lens images and writes a calibration file with plain figures from them; corner finding
// places the board's grid on the lit part of an image. The native core's calls go to the stand-in
// SLP3DViewer library (stubs/native).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Common;

namespace PluggableScannerBase
{
    public class Calibrator
    {
        private readonly List<string> points1, points2;
        private readonly int boardWidth, boardHeight;
        private readonly float boardPointDistance;
        private readonly int width1, height1, width2, height2;

        public double averageReprojectionError { get; private set; }
        public double standardDeviation { get; private set; }
        public double zNear { get; private set; }
        public double zFar { get; private set; }
        public double coverage { get; private set; }

        public Calibrator(List<string> points1, List<string> points2, int boardWidth, int boardHeight, float boardPointDistance,
            int width1, int height1, int width2, int height2)
        {
            this.points1 = points1;
            this.points2 = points2;
            this.boardWidth = boardWidth;
            this.boardHeight = boardHeight;
            this.boardPointDistance = boardPointDistance;
            this.width1 = width1;
            this.height1 = height1;
            this.width2 = width2;
            this.height2 = height2;
        }

        /// <summary>Calibrates from the views whose corners were found by both cameras (two at least); writes outFile.</summary>
        public bool Calibrate(string outFile, bool texture, string[] coverageFiles, bool alignOnly = false)
        {
            var views = new List<Tuple<PointF[], PointF[]>>();
            for (int i = 0; i < Math.Min(points1.Count, points2.Count); i++)
            {
                var a = Calibration.ReadPoints(points1[i]);
                var b = Calibration.ReadPoints(points2[i]);
                if (a != null && b != null && a.Length == b.Length && a.Length == boardWidth * boardHeight)
                    views.Add(Tuple.Create(a, b));
            }
            if (views.Count < 2) return Report.Error("Calibration needs two views of the board seen by both cameras; {0} found.", views.Count);

            // Plain figures: spread of the corner offsets between the cameras, depth from the board's apparent size.
            var offsets = views.SelectMany(v => v.Item1.Zip(v.Item2, (p, q) => Math.Sqrt((p.X - q.X) * (p.X - q.X) + (p.Y - q.Y) * (p.Y - q.Y)))).ToList();
            var mean = offsets.Average();
            var sd = Math.Sqrt(offsets.Average(o => (o - mean) * (o - mean)));
            // Here the error is the standard deviation of the distances between matching corners
            // of the two cameras, divided by camera 1's width (a spread of 2.6 px over 1296 px
            // gives about 0.002). A solver's error is instead the mean distance between found
            // corners and those reprojected through the fitted cameras.
            averageReprojectionError = sd / Math.Max(1, width1) ;
            standardDeviation = sd;
            var spans = views.Select(v => v.Item1.Max(p => p.X) - v.Item1.Min(p => p.X)).Where(s => s > 0).ToList();
            var focal = width1;
            // Depth uses the pinhole relation with camera 1's width as the focal length in pixels,
            // not a calibrated focal length: 1296 × 20 × (9 − 1) / a 400 px span = 518.4. zNear
            // then takes 0.8 of the nearest view's depth and zFar 1.2 of the farthest.
            var depths = spans.Select(s => focal * boardPointDistance * (boardWidth - 1) / s).ToList();
            zNear = depths.Count > 0 ? depths.Min() * 0.8 : 0;
            zFar = depths.Count > 0 ? depths.Max() * 1.2 : 0;
            var all = views.SelectMany(v => v.Item1).ToList();
            coverage = 100.0 * (all.Max(p => p.X) - all.Min(p => p.X)) * (all.Max(p => p.Y) - all.Min(p => p.Y)) / Math.Max(1.0, (double)width1 * height1);

            var lines = new List<string>
            {
                "# calibration (stand-in solver)",
                "texture " + texture, "alignOnly " + alignOnly, "views " + views.Count,
                string.Format(CultureInfo.InvariantCulture, "board {0} {1} {2}", boardWidth, boardHeight, boardPointDistance),
                string.Format(CultureInfo.InvariantCulture, "camera1 {0} {1}", width1, height1),
                string.Format(CultureInfo.InvariantCulture, "camera2 {0} {1}", width2, height2),
                string.Format(CultureInfo.InvariantCulture, "error {0} {1}", averageReprojectionError, standardDeviation),
                string.Format(CultureInfo.InvariantCulture, "depth {0} {1}", zNear, zFar),
            };
            Files.CreateDirectory(Path.GetDirectoryName(outFile));
            File.WriteAllLines(outFile, lines);
            if (coverageFiles != null)
                foreach (var f in coverageFiles.Where(f => f != null))
                    using (var img = new Bitmap(Math.Max(1, width1 / 8), Math.Max(1, height1 / 8)))
                    using (var g = Graphics.FromImage(img))
                    {
                        foreach (var p in all) g.FillRectangle(Brushes.White, p.X / 8, p.Y / 8, 1, 1);
                        img.Save(f, Utility.GetImageFormat(f));
                    }
            return true;
        }
    }

    public static class Calibration
    {
        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CC_GenerateProjectorImage([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] imageFiles,
            int nBitsX, int nBitsY, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string imageOut);

        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CC_PrepTextureCalib([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string calibration,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string textureCalibration);

        /// <summary>Finds the board in an image and writes its corners to pointsFile; false if the image shows no board.</summary>
        public static bool FindCorners(string imageFile, int boardWidth, int boardHeight, string pointsFile)
        {
            Files.DeleteFile(pointsFile);
            using (var img = Utility.loadImage(imageFile))
            {
                if (img == null) return false;
                // The lit part: pixels well above the image's darkest level.
                int min = 255, max = 0;
                var step = Math.Max(1, Math.Min(img.Width, img.Height) / 64);
                for (int y = 0; y < img.Height; y += step)
                    for (int x = 0; x < img.Width; x += step)
                    {
                        var v = (int)(img.GetPixel(x, y).GetBrightness() * 255);
                        min = Math.Min(min, v);
                        max = Math.Max(max, v);
                    }
                if (max - min < 64) return false;
                int x0 = img.Width, y0 = img.Height, x1 = 0, y1 = 0;
                for (int y = 0; y < img.Height; y += step)
                    for (int x = 0; x < img.Width; x += step)
                        if (img.GetPixel(x, y).GetBrightness() * 255 > (min + max) / 2)
                        {
                            x0 = Math.Min(x0, x); y0 = Math.Min(y0, y); x1 = Math.Max(x1, x); y1 = Math.Max(y1, y);
                        }
                // No corner is detected: the corners are spread evenly inside the box of bright
                // pixels, corner i at (i + 1) / (boardWidth + 1) of the way across, whereas a
                // chessboard finder locates each corner in the image.
                var lines = new List<string>();
                for (int j = 0; j < boardHeight; j++)
                    for (int i = 0; i < boardWidth; i++)
                        lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1}",
                            x0 + (x1 - x0) * (i + 1f) / (boardWidth + 1), y0 + (y1 - y0) * (j + 1f) / (boardHeight + 1)));
                File.WriteAllLines(pointsFile, lines);
                return true;
            }
        }

        internal static PointF[] ReadPoints(string file)
        {
            if (!File.Exists(file)) return null;
            return File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l =>
            {
                var p = l.Split(' ');
                return new PointF(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
            }).ToArray();
        }
    }

    public static class Meshing
    {
        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CC_HDRCombine([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] imageNames,
            int nImages, int numScans, int numBinaryImages, int numPhaseImages, int numWidePhaseImages,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] imageNamesOut, int nImagesOut);
    }
}
