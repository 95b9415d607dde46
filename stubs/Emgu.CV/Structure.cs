// Stand-in for Emgu CV 2.x Emgu.CV.Structure (Emgu CV is not served): the colour types that
// 007_Imaging uses as pixel types, the rotated box and the line segment.
using System;
using System.Drawing;
using Cv = OpenCvSharp;

namespace Emgu.CV.Structure
{
    public interface IColor
    {
        /// <summary>Number of channels.</summary>
        int Dimension { get; }
    }

    internal interface IColorSpace
    {
        /// <summary>The colour space's name in OpenCV's conversion codes (BGR2HLS ...).</summary>
        string Space { get; }
        Cv.Scalar Scalar { get; }
    }

    internal static class Colors
    {
        internal static string Space(IColor color)
        {
            return ((IColorSpace)color).Space;
        }

        internal static Cv.Scalar Scalar(IColor color)
        {
            return ((IColorSpace)color).Scalar;
        }
    }

    public struct Bgr : IColor, IColorSpace
    {
        readonly Cv.Scalar scalar;

        public Bgr(double blue, double green, double red)
        {
            scalar = new Cv.Scalar(blue, green, red);
        }

        public int Dimension { get { return 3; } }
        string IColorSpace.Space { get { return "BGR"; } }
        Cv.Scalar IColorSpace.Scalar { get { return scalar; } }
    }

    public struct Gray : IColor, IColorSpace
    {
        readonly Cv.Scalar scalar;

        public Gray(double intensity)
        {
            scalar = new Cv.Scalar(intensity);
        }

        public int Dimension { get { return 1; } }
        string IColorSpace.Space { get { return "GRAY"; } }
        Cv.Scalar IColorSpace.Scalar { get { return scalar; } }
    }

    public struct Hls : IColor, IColorSpace
    {
        public int Dimension { get { return 3; } }
        string IColorSpace.Space { get { return "HLS"; } }
        /// <summary>
        /// Hls, Hsv and Lab carry no channel values in this stub and give an all-zero scalar,
        /// unlike Emgu CV's, which are built from their channel values and keep them.
        /// </summary>
        Cv.Scalar IColorSpace.Scalar { get { return default(Cv.Scalar); } }
    }

    public struct Hsv : IColor, IColorSpace
    {
        public int Dimension { get { return 3; } }
        string IColorSpace.Space { get { return "HSV"; } }
        Cv.Scalar IColorSpace.Scalar { get { return default(Cv.Scalar); } }
    }

    public struct Lab : IColor, IColorSpace
    {
        public int Dimension { get { return 3; } }
        string IColorSpace.Space { get { return "Lab"; } }
        Cv.Scalar IColorSpace.Scalar { get { return default(Cv.Scalar); } }
    }

    /// <summary>A box turned by angle degrees about its centre.</summary>
    public struct MCvBox2D
    {
        public PointF center;
        public SizeF size;
        public float angle;

        public MCvBox2D(PointF center, SizeF size, float angle)
        {
            this.center = center;
            this.size = size;
            this.angle = angle;
        }

        /// <summary>The upright rectangle that holds the box's four corners.</summary>
        public Rectangle MinAreaRect()
        {
            double radians = angle * Math.PI / 180.0;
            double halfWidth = (Math.Abs(size.Width * Math.Cos(radians)) + Math.Abs(size.Height * Math.Sin(radians))) / 2.0;
            double halfHeight = (Math.Abs(size.Width * Math.Sin(radians)) + Math.Abs(size.Height * Math.Cos(radians))) / 2.0;
            return new Rectangle((int)(center.X - halfWidth), (int)(center.Y - halfHeight), (int)(2.0 * halfWidth), (int)(2.0 * halfHeight));
        }
    }

    public struct LineSegment2D
    {
        public LineSegment2D(Point p1, Point p2)
        {
            P1 = p1;
            P2 = p2;
        }

        public Point P1 { get; set; }
        public Point P2 { get; set; }

        /// <summary>The turn, in degrees from -180 to 180, from this line's direction to otherLine's.</summary>
        public double GetExteriorAngleDegree(LineSegment2D otherLine)
        {
            double angle = (Math.Atan2(otherLine.P2.Y - otherLine.P1.Y, otherLine.P2.X - otherLine.P1.X) - Math.Atan2(P2.Y - P1.Y, P2.X - P1.X)) * 180.0 / Math.PI;
            if (angle > 180.0) angle -= 360.0;
            if (angle <= -180.0) angle += 360.0;
            return angle;
        }
    }
}
