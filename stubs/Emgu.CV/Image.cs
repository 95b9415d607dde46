// Stand-in for Emgu CV 2.x Image, Matrix and CvArray (Emgu CV is not served): the members that
// 007_Imaging calls, each handed on to OpenCvSharp. An image made over the caller's memory (a
// locked bitmap) works on that memory, so the in-place operations change it as Emgu CV does.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.Util;
using Cv = OpenCvSharp;

namespace Emgu.CV
{
    internal interface IArray
    {
        Cv.Mat Mat { get; }
    }

    public abstract class CvArray<TDepth> : UnmanagedObject, IArray where TDepth : new()
    {
        Cv.Mat buffer;
        Cv.Mat whole;
        Cv.Mat view;
        Rectangle roi;

        /// <summary>The array, or its region of interest when one is set.</summary>
        internal Cv.Mat Mat
        {
            get { return view ?? whole; }
        }

        Cv.Mat IArray.Mat
        {
            get { return Mat; }
        }

        internal static int Depth
        {
            get
            {
                if (typeof(TDepth) == typeof(byte)) return Cv.MatType.CV_8U;
                if (typeof(TDepth) == typeof(float)) return Cv.MatType.CV_32F;
                if (typeof(TDepth) == typeof(double)) return Cv.MatType.CV_64F;
                // Only byte, float and double depths exist here. Emgu CV's Image and Matrix also
                // take other depths, such as short, ushort and int, and those throw in this stub.
                throw new NotSupportedException("Depth " + typeof(TDepth).Name);
            }
        }

        /// <summary>Own memory, zeroed, each row starting on a 4-byte boundary as a Bitmap needs.</summary>
        internal void Allocate(int rows, int cols, int channels)
        {
            int stride = (cols * channels * Marshal.SizeOf(typeof(TDepth)) + 3) & ~3;
            buffer = new Cv.Mat(rows, stride, Cv.MatType.CV_8UC1, Cv.Scalar.All(0));
            Wrap(rows, cols, channels, stride, buffer.Data);
        }

        /// <summary>The caller's memory, used in place.</summary>
        internal void Wrap(int rows, int cols, int channels, int stride, IntPtr data)
        {
            whole = Cv.Mat.FromPixelData(rows, cols, Cv.MatType.MakeType(Depth, channels), data, stride);
        }

        internal Rectangle Roi
        {
            get { return null == view ? new Rectangle(0, 0, whole.Cols, whole.Rows) : roi; }
            set
            {
                if (null != view)
                {
                    view.Dispose();
                    view = null;
                }
                Rectangle all = new Rectangle(0, 0, whole.Cols, whole.Rows);
                value.Intersect(all);
                if (!value.IsEmpty && value != all)
                {
                    view = new Cv.Mat(whole, new Cv.Rect(value.X, value.Y, value.Width, value.Height));
                    roi = value;
                }
            }
        }

        protected override void DisposeObject()
        {
            if (null != view) view.Dispose();
            if (null != whole) whole.Dispose();
            if (null != buffer) buffer.Dispose();
        }
    }

    public class Matrix<TDepth> : CvArray<TDepth> where TDepth : new()
    {
        public Matrix(TDepth[,] data)
        {
            int rows = data.GetLength(0);
            int rowBytes = Buffer.ByteLength(data) / rows;
            // The array's values are copied into the matrix's own memory, so later changes to data
            // are not seen by the matrix. Emgu CV instead pins the array and works on it in place.
            byte[] bytes = new byte[Buffer.ByteLength(data)];
            Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
            Allocate(rows, data.GetLength(1), 1);
            for (int row = 0; row < rows; ++row)
            {
                Marshal.Copy(bytes, row * rowBytes, Mat.Ptr(row), rowBytes);
            }
        }
    }

    public class Image<TColor, TDepth> : CvArray<TDepth> where TColor : struct, IColor where TDepth : new()
    {
        static readonly int channels = new TColor().Dimension;

        public Image(int width, int height)
        {
            Allocate(height, width, channels);
        }

        public Image(int width, int height, int stride, IntPtr scan0)
        {
            Wrap(height, width, channels, stride, scan0);
        }

        public int Width
        {
            get { return Mat.Cols; }
        }

        public int Height
        {
            get { return Mat.Rows; }
        }

        /// <summary>Region of interest: later operations read and write only it. Rectangle.Empty clears it.</summary>
        public Rectangle ROI
        {
            get { return Roi; }
            set { Roi = value; }
        }

        /// <summary>A Bitmap over this image's pixels (no copy): clone it to keep it past the image.</summary>
        public Bitmap Bitmap
        {
            get
            {
                // Only 8-bit images with one or three channels give a bitmap here, always sharing
                // the pixels. Emgu CV also shares Bgra bytes and returns a converted copy for
                // other types, where this stub throws.
                if (typeof(TDepth) != typeof(byte) || (3 != channels && 1 != channels))
                {
                    throw new NotSupportedException("Bitmap of " + typeof(TColor).Name + ", " + typeof(TDepth).Name);
                }
                Bitmap bitmap = new Bitmap(Width, Height, (int)Mat.Step(), 3 == channels ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed, Mat.Data);
                if (1 == channels)
                {
                    ColorPalette palette = bitmap.Palette;
                    for (int i = 0; i < 256; ++i)
                    {
                        palette.Entries[i] = Color.FromArgb(i, i, i);
                    }
                    bitmap.Palette = palette;
                }
                return bitmap;
            }
        }

        public Image<Gray, TDepth> this[int channel]
        {
            get
            {
                Image<Gray, TDepth> plane = new Image<Gray, TDepth>(Width, Height);
                Cv.Cv2.ExtractChannel(Mat, plane.Mat, channel);
                return plane;
            }
            set
            {
                Cv.Cv2.InsertChannel(value.Mat, Mat, channel);
            }
        }

        public Image<TColor, TDepth> Clone()
        {
            Image<TColor, TDepth> result = new Image<TColor, TDepth>(Width, Height);
            Mat.CopyTo(result.Mat);
            return result;
        }

        public void CopyTo(Image<TColor, TDepth> dest)
        {
            if (dest.Width != Width || dest.Height != Height)
            {
                throw new ArgumentException("Source and destination sizes differ", "dest");
            }
            Mat.CopyTo(dest.Mat);
        }

        public Image<TOtherColor, TOtherDepth> Convert<TOtherColor, TOtherDepth>() where TOtherColor : struct, IColor where TOtherDepth : new()
        {
            Image<TOtherColor, TOtherDepth> result = new Image<TOtherColor, TOtherDepth>(Width, Height);
            using (Cv.Mat source = new Cv.Mat())
            {
                Mat.ConvertTo(source, CvArray<TOtherDepth>.Depth);
                string from = Colors.Space(new TColor());
                string to = Colors.Space(new TOtherColor());
                if (from == to)
                {
                    source.CopyTo(result.Mat);
                }
                else
                {
                    Cv.Cv2.CvtColor(source, result.Mat, (Cv.ColorConversionCodes)Enum.Parse(typeof(Cv.ColorConversionCodes), from + "2" + to));
                }
            }
            return result;
        }

        /// <summary>Maps every channel value through converter (8-bit images).</summary>
        public Image<TColor, TOtherDepth> Convert<TOtherDepth>(Func<TDepth, TOtherDepth> converter) where TOtherDepth : new()
        {
            // Only a byte-to-byte converter is accepted, applied through a 256-entry lookup table.
            // Emgu CV applies the converter to each value for any depths, where this stub throws.
            Func<byte, byte> map = converter as Func<byte, byte>;
            if (null == map)
            {
                throw new NotSupportedException("Convert of " + typeof(TDepth).Name + " to " + typeof(TOtherDepth).Name);
            }
            byte[] table = new byte[256];
            for (int i = 0; i < 256; ++i)
            {
                table[i] = map((byte)i);
            }
            Image<TColor, TOtherDepth> result = new Image<TColor, TOtherDepth>(Width, Height);
            Cv.Cv2.LUT(Mat, table, result.Mat);
            return result;
        }

        public Image<Gray, TDepth> Canny(TColor thresh, TColor threshLinking)
        {
            Image<Gray, TDepth> result = new Image<Gray, TDepth>(Width, Height);
            Cv.Cv2.Canny(Mat, result.Mat, Colors.Scalar(thresh).Val0, Colors.Scalar(threshLinking).Val0);
            return result;
        }

        /// <summary>The outlines in this (edge) image as a list walked through HNext; null when there are none.</summary>
        public Contour<Point> FindContours()
        {
            Cv.Point[][] contours;
            Cv.HierarchyIndex[] hierarchy;
            Cv.Cv2.FindContours(Mat, out contours, out hierarchy, Cv.RetrievalModes.List, Cv.ContourApproximationModes.ApproxSimple);
            Contour<Point> first = null;
            for (int i = contours.Length - 1; i >= 0; --i)
            {
                first = new Contour<Point>(contours[i], first);
            }
            return first;
        }

        /// <summary>Turns the image clockwise by angle degrees about its centre; without crop the canvas grows to hold it all.</summary>
        public Image<TColor, TDepth> Rotate(double angle, TColor background, bool crop)
        {
            double radians = angle * Math.PI / 180.0;
            double cos = Math.Abs(Math.Cos(radians));
            double sin = Math.Abs(Math.Sin(radians));
            int width = crop ? Width : (int)Math.Round(Width * cos + Height * sin);
            int height = crop ? Height : (int)Math.Round(Width * sin + Height * cos);
            Image<TColor, TDepth> result = new Image<TColor, TDepth>(width, height);
            using (Cv.Mat turn = Cv.Cv2.GetRotationMatrix2D(new Cv.Point2f(Width / 2f, Height / 2f), -angle, 1.0))
            {
                turn.Set<double>(0, 2, turn.Get<double>(0, 2) + (width - Width) / 2.0);
                turn.Set<double>(1, 2, turn.Get<double>(1, 2) + (height - Height) / 2.0);
                Cv.Cv2.WarpAffine(Mat, result.Mat, turn, new Cv.Size(width, height), Cv.InterpolationFlags.Cubic, Cv.BorderTypes.Constant, Colors.Scalar(background));
            }
            return result;
        }

        public Image<TColor, TDepth> Resize(int width, int height, INTER interpolationType)
        {
            Image<TColor, TDepth> result = new Image<TColor, TDepth>(width, height);
            Cv.Cv2.Resize(Mat, result.Mat, new Cv.Size(width, height), 0, 0, (Cv.InterpolationFlags)(int)interpolationType);
            return result;
        }

        public void Draw(Rectangle rect, TColor color, int thickness)
        {
            Cv.Cv2.Rectangle(Mat, new Cv.Point(rect.Left, rect.Top), new Cv.Point(rect.Right, rect.Bottom), Colors.Scalar(color), thickness);
        }

        public void _Not()
        {
            Cv.Cv2.BitwiseNot(Mat, Mat);
        }

        /// <summary>Adds val to every pixel, saturating at 0 and 255.</summary>
        public Image<TColor, TDepth> Add(TColor val)
        {
            Image<TColor, TDepth> result = new Image<TColor, TDepth>(Width, Height);
            Cv.Cv2.Add(Mat, Cv.InputArray.Create(Colors.Scalar(val)), result.Mat);
            return result;
        }

        public void _Flip(FLIP flipType)
        {
            // Anything but HORIZONTAL flips about the horizontal axis here, NONE and HORIZONTAL |
            // VERTICAL included. Emgu CV leaves the image unchanged for NONE and flips both ways
            // for the combined value.
            Cv.Cv2.Flip(Mat, Mat, FLIP.HORIZONTAL == flipType ? Cv.FlipMode.Y : Cv.FlipMode.X);
        }

        /// <summary>Equalizes the histogram of each channel in place.</summary>
        public void _EqualizeHist()
        {
            if (1 == channels)
            {
                Cv.Cv2.EqualizeHist(Mat, Mat);
                return;
            }
            for (int channel = 0; channel < channels; ++channel)
            {
                using (Image<Gray, TDepth> plane = this[channel])
                {
                    plane._EqualizeHist();
                    this[channel] = plane;
                }
            }
        }

        /// <summary>Each value v becomes 255 * (v / 255) ^ gamma, in place.</summary>
        public void _GammaCorrect(double gamma)
        {
            byte[] table = new byte[256];
            for (int i = 0; i < 256; ++i)
            {
                table[i] = (byte)Math.Round(Math.Pow(i / 255.0, gamma) * 255.0);
            }
            Cv.Cv2.LUT(Mat, table, Mat);
        }

        public Image<TColor, TDepth> SmoothGaussian(int kernelSize)
        {
            return SmoothGaussian(kernelSize, kernelSize, 0, 0);
        }

        public Image<TColor, TDepth> SmoothGaussian(int kernelWidth, int kernelHeight, double sigma1, double sigma2)
        {
            Image<TColor, TDepth> result = new Image<TColor, TDepth>(Width, Height);
            Cv.Cv2.GaussianBlur(Mat, result.Mat, new Cv.Size(kernelWidth, kernelHeight), sigma1, sigma2);
            return result;
        }

        /// <summary>Rebuilds the pixels that are non-zero in mask from their surroundings.</summary>
        public Image<TColor, TDepth> InPaint(Image<Gray, byte> mask, double radius)
        {
            Image<TColor, TDepth> result = new Image<TColor, TDepth>(Width, Height);
            Cv.Cv2.Inpaint(Mat, mask.Mat, result.Mat, radius, Cv.InpaintTypes.Telea);
            return result;
        }
    }
}
