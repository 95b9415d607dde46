/*
 * Builds the image sequences a projector shows for a structured-light scan, a lens scan and
 * focusing. Binary and phase patterns come from native functions in SLP3DViewer.dll and are cached
 * as files in a folder whose name encodes the resolution and three brightness levels. A folder is
 * emptied and regenerated only when its file count differs from the count requested, and is then
 * loaded from disk. Black, white, phase-stripe and focus images are drawn in memory with
 * System.Drawing. The convenience overload of GetScanPatterns takes its brightness levels from the
 * application settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Common;
using System.Runtime.InteropServices;
using PluggableScannerBase;

namespace AdvanceEngine
{
    public static class ScanImages
    {
        /// <summary>
        /// Receives one output file path per phase image as a UTF-8 string array through a custom
        /// marshaler; a false result makes the caller return null instead of loading the folder.
        /// </summary>
        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool CC_GeneratePhaseImages(int height, int width, int nBinImages, int nPhaseImages, float low, float high, bool vertical, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] imgsOut);

        [DllImport("SLP3DViewer.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool CC_GenerateBinaryImages(int height, int width, int nImages, float high, bool vertical, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8ArrayMarshaler))] string[] imgsOut);

        /// <summary>
        /// Generates the binary and phase patterns used for scanning, if not already generated.
        /// </summary>
        private static Image[] getPhasePatterns(Size size, int numBinaryImages, int numPhaseImages, float binaryHigh, float phaseLow, float phaseHigh, bool vertical, bool widePhase)
        {
            // For vertical patterns the widePhase flag selects a separate folder, so wide and
            // normal phase sets are cached side by side.
            string dir = phaseImagesPath(size, binaryHigh, phaseLow, phaseHigh, vertical, widePhase);

            // Because && binds tighter than ||, a phase count mismatch always forces regeneration,
            // while a binary count mismatch (counted in the binary folder) only does so for the
            // non-wide set.
            if (nCurrentBinaryPatterns(size, binaryHigh, phaseLow, phaseHigh, vertical) != numBinaryImages && !widePhase
                || nCurrentPhasePatterns(size, binaryHigh, phaseLow, phaseHigh, vertical, widePhase) != numPhaseImages)
            {
                // data is inconsistant.  Regenerate all patterns
                Files.EmptyDirectory(dir);
                // Only numPhaseImages paths are built, so the array passed to the native call has
                // exactly that length even though it is also given numBinaryImages.
                List<string> names = imageNames(dir, numPhaseImages);
                if (!CC_GeneratePhaseImages(size.Height,size.Width,numBinaryImages,numPhaseImages,phaseLow,phaseHigh,vertical,names.ToArray()))
                {
                    return null;
                }
            }

            // Loads whatever supported images the folder now holds, or null when the folder does
            // not exist.
            return loadImages(dir);
        }

        /// <summary>
        /// Generates the binary patterns, if not already available.
        /// </summary>
        private static Image[] getBinaryPatterns(Size size, int numBinaryImages, float binaryHigh, float phaseLow, float phaseHigh, bool vertical)
        {
            string dir = binaryImagesPath(size, binaryHigh, phaseLow, phaseHigh, vertical);

            // Only the file count is compared, so a folder with the right number of files is
            // reused without regeneration.
            if (nCurrentBinaryPatterns(size, binaryHigh, phaseLow, phaseHigh, vertical) != numBinaryImages)
            {
                // data is inconsistant.  Regenerate all patterns
                Files.EmptyDirectory(dir);
                List<string> names = imageNames(dir, numBinaryImages);
                if (!CC_GenerateBinaryImages(size.Height, size.Width, numBinaryImages, binaryHigh, vertical, names.ToArray()))
                {
                    return null;
                }
            }
            return loadImages(dir);
        }

        /// <summary>
        /// Gets patterns (including black and white images) used for scanning.
        /// </summary>
        public static Image[] GetScanPatterns(Size size, int nBinaryImages, int nPhaseImages, bool verticalOnly, bool appendWidePhase)
        {
            // With the settings defaults this passes binaryHigh 0.7, phaseLow 0.1 and phaseHigh
            // 0.9.
            return GetScanPatterns(size, nBinaryImages, nPhaseImages, Properties.Settings.Default._Scanning_BinaryImagesHigh, Properties.Settings.Default._Scanning_PhaseImagesLow, Properties.Settings.Default._Scanning_PhaseImagesHigh, verticalOnly, appendWidePhase);
        }

        /// <summary>
        /// Gets patterns (including black and white images) used for scanning.  File resolution depends on the input resolution.
        /// </summary>
        public static Image[] GetScanPatterns(Size size, int numBinaryImages, int numPhaseImages, float binaryHigh, float phaseLow, float phaseHigh, bool verticalOnly, bool appendWidePhase)
        {
            List<Image> images = new List<Image>();

            // Size is a struct, so overwriting it here does not affect the caller; only
            // vertical-only scans use the requested resolution.
            if (!verticalOnly)
            {
                // force original resolution
                size.Width = 1024;
                size.Height = 768;
            }

            Image ib = generateBlackImage(size);
            Image iw = generateWhiteImage(size, binaryHigh);

            // The vertical phase set is fetched first but appended after the binary set, giving
            // the order black, white, vertical binary, vertical phase, then either horizontal
            // binary and phase or the wide phase set.
            Image[] iv = getPhasePatterns(size, numBinaryImages, numPhaseImages, binaryHigh, phaseLow, phaseHigh, true, false);
            Image[] bv = getBinaryPatterns(size, numBinaryImages, binaryHigh, phaseLow, phaseHigh, true);

            images.Add(ib);
            images.Add(iw);
            images.AddRange(bv);
            images.AddRange(iv);

            if (!verticalOnly)
            {
                // horizontal patterns if requested
                Image[] bh = getBinaryPatterns(size, numBinaryImages, binaryHigh, phaseLow, phaseHigh, false);
                Image[] ih = getPhasePatterns(size, numBinaryImages, numPhaseImages, binaryHigh, phaseLow, phaseHigh, false, false);

                images.AddRange(bh);
                images.AddRange(ih);
            }
            else if (appendWidePhase)
            {
                // add wide phase patterns if requested, purely for optimization purposes they come last
                numBinaryImages = Math.Min(numBinaryImages, PluggableScannerBase.Properties.Settings.Default.Scanning_WidePhase_NumBinaryImages);
                // Passing widePhase true skips the binary count check and uses the Phase_Images_W
                // folder.
                Image[] iw2 = getPhasePatterns(size, numBinaryImages, numPhaseImages, binaryHigh, phaseLow, phaseHigh, true, appendWidePhase);
                images.AddRange(iw2);
            }

            return images.ToArray();
        }

        /// <summary>
        /// Returns images used to perform lens scan.
        /// </summary>
        public static Image[] GetLensPatterns()
        {
            // Lens images are read from the executable's folder rather than generated, so the
            // result is null if that folder is missing.
            string dir = lensScanImagesPath();

            Image[] images = loadImages(dir);

            return images;
        }

        private static string rootPath(Size size, float binaryHigh, float phaseLow, float phaseHigh)
        {
            // Truncation to int, e.g. 0.7, 0.9 and 0.1 give 178, 229 and 25, so a 1024x768 set is
            // cached under "1024x768 (178-229-25)"; any brightness change therefore uses a new
            // folder.
            int iBinImgH = (int)(binaryHigh * 255f);
            int iPhImgH = (int)(phaseHigh * 255f);
            int iPhImgL = (int)(phaseLow * 255f);

            return Path.Combine(Paths.ApplicationDataPath(), "Images", size.Width.ToString() + "x" + size.Height.ToString() + " (" + iBinImgH.ToString() + "-" + iPhImgH.ToString() + "-" + iPhImgL.ToString() + ")");
        }

        private static string phaseImagesPath(Size size, float binaryHigh, float phaseLow, float phaseHigh, bool vertical, bool widePhase)
        {
            // Vertical patterns use Phase_Images or Phase_Images_W; horizontal ones always use
            // Phase_Images_H, whatever widePhase says.
            if (vertical)
            {
                if (widePhase)
                {
                    return Path.Combine(rootPath(size, binaryHigh, phaseLow, phaseHigh), "Phase_Images_W");
                }
                else
                {
                    return Path.Combine(rootPath(size, binaryHigh, phaseLow, phaseHigh), "Phase_Images");
                }
            }
            else
            {
                return Path.Combine(rootPath(size, binaryHigh, phaseLow, phaseHigh), "Phase_Images_H");
            }
        }

        private static string binaryImagesPath(Size size, float binaryHigh, float phaseLow, float phaseHigh, bool vertical)
        {
            if (vertical)
            {
                return Path.Combine(rootPath(size, binaryHigh, phaseLow, phaseHigh), "Binary_Images");
            }
            else
            {
                return Path.Combine(rootPath(size, binaryHigh, phaseLow, phaseHigh), "Binary_Images_H");
            }
        }

        private static string lensScanImagesPath()
        {
            return Path.Combine(Paths.ExecutablePath(), "Images", "Lensscan");
        }

        /// <summary>
        /// Returns a sorted list of images in a directory. 
        /// </summary>
        /// <param name="dir">Directory containing supported images.</param>
        internal static Image[] loadImages(string dir)
        {
            if (!Directory.Exists(dir))
                return null;

            List<string> files = Files.GetSupportedImages(dir);

            int numImages = files.Count;
            Image[] ims = new Bitmap[numImages];
            for (int i = 0; i < numImages; i++)
            {
                // Image.FromFile keeps the file open for as long as the image lives.
                ims[i] = Image.FromFile(files[i]);
                // The tag joins the path and the last-write time as FILETIME ticks, so a
                // regenerated file at the same path gets a different tag.
                ims[i].Tag = files[i] + File.GetLastWriteTime(files[i]).ToFileTime().ToString();
            }

            return ims;
        }

        internal static List<string> imageNames(string dir, int nImages)
        {
            List<string> names = new List<string>();

            for (int i = 0; i < nImages; i++)
            {
                // Four-digit zero padding keeps names ordered by index, e.g. index 12 becomes
                // U0012.bmp.
                string name = Path.Combine(dir, "U" + i.ToString("0000") + ".bmp");
                names.Add(name);
            }

            return names;
        }

        internal static int nCurrentPhasePatterns(Size size, float binaryHigh, float phaseLow, float phaseHigh, bool vertical, bool widePhase)
        {
            List<string> files = Files.GetSupportedImages(phaseImagesPath(size, binaryHigh, phaseLow, phaseHigh, vertical, widePhase), "*");
            return files.Count;
        }

        internal static int nCurrentBinaryPatterns(Size size, float binaryHigh, float phaseLow, float phaseHigh, bool vertical)
        {
            List<string> files = Files.GetSupportedImages(binaryImagesPath(size, binaryHigh, phaseLow, phaseHigh, vertical), "*");
            return files.Count;
        }

        /// <summary>
        /// Generates an image filled with the specified color.
        /// </summary>
        internal static Image generateColorImage(int color, Size size)
        {
            // The int is packed ARGB; with a zero alpha byte the fill is fully transparent and the
            // 24-bit image stays black.
            SolidBrush b = new SolidBrush(Color.FromArgb(color));
            Image im = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(im);
            g.FillRectangle(b, 0, 0, size.Width, size.Height);
            g.Dispose();
            b.Dispose();

            return im;
        }

        internal static Image generateBlackImage(Size size)
        {
            // Relies on a new bitmap's pixel data starting at zero, which renders black.
            return new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
        }

        /// <summary>
        /// The image color to use for white images.  Lower values may reduce the effect of input lag in cases where 100% is too luminescent.
        /// </summary>
        private static Color getWhiteColor(float binaryHigh)
        {
            // e.g. 0.7 gives 178 on each channel; values above 1.0 exceed 255 and Color.FromArgb
            // throws ArgumentException.
            int rgb = (int)(255F * binaryHigh);
            Color c = Color.FromArgb(rgb, rgb, rgb);

            return c;
        }

        internal static Image generateWhiteImage(Size size, float binaryHigh)
        {
            SolidBrush b = new SolidBrush(getWhiteColor(binaryHigh));
            Image im = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(im))
            {
                g.FillRectangle(b, 0, 0, size.Width, size.Height);
            }
            b.Dispose();
            return im;
        }

        internal static Image generatePhasePattern(Size size, float binaryHigh)
        {
            Image im = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);

            using (Graphics g = Graphics.FromImage(im))
            {
                Color[] c = new Color[8];
                Pen[] p = new Pen[8];
                for (int i = 0; i < 8; i++)
                {
                    // |cos(pi*i/7)| is 1 at i = 0 and i = 7 and about 0.22 at i = 3 and 4, so each
                    // 8-level cycle runs bright, dark, bright; scaled by binaryHigh 0.7, level 0
                    // is 178.
                    double crv = Math.Abs(Math.Cos(Math.PI * (i / 7.0)));
                    int v = (int)(255.0 * crv * binaryHigh);
                    c[i] = Color.FromArgb(255, v, v, v);
                    p[i] = new Pen(c[i]);
                }

                for (int x = 0, n = im.Width; x < n; x++)
                {
                    // Column x takes level x % 8, giving vertical stripes with an 8-pixel period.
                    int i8 = x % 8;

                    g.DrawLine(p[i8], x, 0, x, im.Height);
                }

                foreach (Pen pen in p)
                    pen.Dispose();
            }

            return im;
        }

        public static Image generateFocusPattern(Size size, float binaryHigh)
        {
            Image im = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);

            using (Graphics g = Graphics.FromImage(im))
            {
                // The byte cast truncates, e.g. 0.7 gives 178.
                byte c = (byte)(255.0f * binaryHigh);

                SolidBrush whiteBrush = new SolidBrush(Color.FromArgb((int)c, (int)c, (int)c));
                g.FillRectangle(whiteBrush, 0, 0, im.Width, im.Height);
                whiteBrush.Dispose();
                // The 6-pixel offsets and the 25-pixel pitch put a grid point at (midx, midy),
                // since lastx and lasty are congruent to midx and midy modulo 25; for 1024x768,
                // midx 506, midy 378, lastx -19, lasty -22 and right_edge 793 - 15 = 778.
                int midx = im.Width / 2 - 6;
                int midy = im.Height / 2 - 6;
                int lastx = (midx % 25) - 25;
                int lasty = (midy % 25) - 25;
                int right_edge = im.Height + 25 - ((im.Height - midy) % 25);
                int bottom_edge = im.Width;

                // Starting one step before the top edge lets the grid cover partial cells; in the
                // 1024x768 example rows sit at -22, 3, 28 and so on.
                for (int yi = lasty, ymax = im.Height; yi < ymax; yi += 25)
                {
                    // Blue horizontal lines run through each square's centre row, so one passes
                    // through height / 2 (384 in the example).
                    g.DrawLine(Pens.Blue, 0, yi + 6, bottom_edge - 1, yi + 6);

                    for (int xi = lastx, xmax = im.Width; xi < xmax; xi += 25)
                    {
                        // Red vertical lines are drawn only during the first row pass, once per
                        // column, through each square's centre column.
                        if (yi == lasty)
                        {
                            g.DrawLine(Pens.Red, xi + 6, 0, xi + 6, ymax - 1);
                        }

                        // A 12x12 outline with a one-pixel pen covers 13x13 pixels, matching the
                        // 13x13 fills below.
                        g.DrawRectangle(Pens.Black, xi, yi, 12, 12);
                    }
                }

                // Marks the centre square and its four neighbours 25 pixels away.
                List<Point> polesList = new List<Point>();
                int[] polex = { 0, -1, 0, 1, 0 };
                int[] poley = { 0, 0, -1, 0, 1 };
                for (int i = 0; i < polex.Length; i++)
                {
                    int x = midx + (polex[i] * 25);
                    int y = midy + (poley[i] * 25);
                    polesList.Add(new Point(x, y));
                }

                int[] polex1 = { 5, 6, 5 };
                int[] poley1 = { 5, 5, 6 };
                for (int i = 0; i < polex1.Length; i++)
                {
                    int x = lastx + (polex1[i] * 25);
                    int y = lasty + (poley1[i] * 25);
                    polesList.Add(new Point(x, y));
                    // Mirroring as 2*midx - x stays on the grid because x is congruent to midx
                    // modulo 25; e.g. 106 maps to 906.
                    polesList.Add(new Point(2 * midx - x, y));
                }

                int[] polex2 = { 5, 6, 5 };
                int[] poley2 = { 6, 6, 7 };
                for (int i = 0; i < polex2.Length; i++)
                {
                    int x = lastx + (polex2[i] * 25);
                    // These rows are measured up from right_edge, e.g. 778 - 6*25 = 628, which
                    // also lies on the grid in the example.
                    int y = right_edge - (poley2[i] * 25);
                    polesList.Add(new Point(x, y));
                    polesList.Add(new Point(2 * midx - x, y));
                }

                foreach (Point p in polesList)
                {
                    // Filling each marked grid square solid black makes those squares stand out
                    // from the outlined ones.
                    g.FillRectangle(Brushes.Black, p.X, p.Y, 13, 13);
                }
            }
            return im;
        }
    }
}
