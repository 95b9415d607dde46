// Stand-in for Emgu CV 2.x CvInvoke and Emgu.CV.CvEnum (Emgu CV is not served): the OpenCV C
// calls that 007_Imaging makes on images and matrices by their Ptr, handed on to OpenCvSharp.
// Results are written into the destination's own memory, as the C calls do.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.Util;
using Cv = OpenCvSharp;

namespace Emgu.CV.CvEnum
{
    public enum FLIP
    {
        NONE = 0,
        HORIZONTAL = 1,
        VERTICAL = 2
    }

    /// <summary>Values as OpenCV's interpolation flags.</summary>
    public enum INTER
    {
        CV_INTER_LANCZOS4 = 4
    }

    /// <summary>Values as OpenCV's colour conversion codes.</summary>
    public enum COLOR_CONVERSION
    {
        CV_BayerGR2BGR = 48
    }
}

namespace Emgu.CV
{
    public static class CvInvoke
    {
        static Cv.Mat Arr(IntPtr arr)
        {
            return UnmanagedObject.FromPtr<IArray>(arr).Mat;
        }

        /// <summary>Runs op on dst's array and fails if op had to give it new memory (size or type differed).</summary>
        static void Into(IntPtr dst, Action<Cv.Mat> op)
        {
            Cv.Mat mat = Arr(dst);
            IntPtr data = mat.Data;
            op(mat);
            if (mat.Data != data)
            {
                throw new ArgumentException("Destination size or type does not fit", "dst");
            }
        }

        /// <summary>Copies each channel of src into the single-channel array given for it (IntPtr.Zero: not wanted).</summary>
        public static void cvCvtPixToPlane(IntPtr src, IntPtr dst0, IntPtr dst1, IntPtr dst2, IntPtr dst3)
        {
            IntPtr[] planes = { dst0, dst1, dst2, dst3 };
            for (int i = 0; i < planes.Length; ++i)
            {
                int channel = i;
                if (IntPtr.Zero != planes[i])
                {
                    Into(planes[i], d => Cv.Cv2.ExtractChannel(Arr(src), d, channel));
                }
            }
        }

        public static void cvCvtColor(IntPtr src, IntPtr dst, COLOR_CONVERSION code)
        {
            Into(dst, d => Cv.Cv2.CvtColor(Arr(src), d, (Cv.ColorConversionCodes)(int)code));
        }

        /// <summary>dst = src1 * alpha + src2 * beta + gamma, saturating.</summary>
        public static void cvAddWeighted(IntPtr src1, double alpha, IntPtr src2, double beta, double gamma, IntPtr dst)
        {
            Into(dst, d => Cv.Cv2.AddWeighted(Arr(src1), alpha, Arr(src2), beta, gamma, d));
        }

        public static void cvFilter2D(IntPtr src, IntPtr dst, IntPtr kernel, Point anchor)
        {
            Into(dst, d => Cv.Cv2.Filter2D(Arr(src), d, -1, Arr(kernel), new Cv.Point(anchor.X, anchor.Y)));
        }

        public static void cvSub(IntPtr src1, IntPtr src2, IntPtr dst, IntPtr mask)
        {
            Into(dst, d =>
            {
                if (IntPtr.Zero == mask) Cv.Cv2.Subtract(Arr(src1), Arr(src2), d);
                else Cv.Cv2.Subtract(Arr(src1), Arr(src2), d, Arr(mask));
            });
        }

        public static void cvAdd(IntPtr src1, IntPtr src2, IntPtr dst, IntPtr mask)
        {
            Into(dst, d =>
            {
                if (IntPtr.Zero == mask) Cv.Cv2.Add(Arr(src1), Arr(src2), d);
                else Cv.Cv2.Add(Arr(src1), Arr(src2), d, Arr(mask));
            });
        }

        public static void cvCopy(IntPtr src, IntPtr dst, IntPtr mask)
        {
            Into(dst, d =>
            {
                if (IntPtr.Zero == mask) Arr(src).CopyTo(d);
                else Arr(src).CopyTo(d, Arr(mask));
            });
        }
    }
}
