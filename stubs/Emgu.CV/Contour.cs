// Stand-in for Emgu CV 2.x Contour, MemStorage and PointCollection (Emgu CV is not served): the
// outline list that Image.FindContours returns, worked on through OpenCvSharp.
using System;
using System.Drawing;
using Emgu.CV.Structure;
using Cv = OpenCvSharp;

namespace Emgu.CV
{
    /// <summary>A closed outline; HNext is the next outline of the same list.</summary>
    public class Contour<T> where T : struct
    {
        readonly Cv.Point[] points;

        internal Contour(Cv.Point[] points, Contour<T> next)
        {
            this.points = points;
            HNext = next;
        }

        public Contour<T> HNext { get; private set; }

        public int Total
        {
            get { return points.Length; }
        }

        public double Perimeter
        {
            get { return Cv.Cv2.ArcLength(points, true); }
        }

        public Rectangle BoundingRectangle
        {
            get
            {
                Cv.Rect box = Cv.Cv2.BoundingRect(points);
                return new Rectangle(box.X, box.Y, box.Width, box.Height);
            }
        }

        /// <summary>The outline simplified so that no point is further than accuracy from it.</summary>
        public Contour<T> ApproxPoly(double accuracy, MemStorage storage)
        {
            return new Contour<T>(Cv.Cv2.ApproxPolyDP(points, accuracy, true), null);
        }

        public MCvBox2D GetMinAreaRect()
        {
            Cv.RotatedRect box = Cv.Cv2.MinAreaRect(points);
            return new MCvBox2D(new PointF(box.Center.X, box.Center.Y), new SizeF(box.Size.Width, box.Size.Height), box.Angle);
        }

        public T[] ToArray()
        {
            return (T[])(object)Array.ConvertAll(points, p => new Point(p.X, p.Y));
        }
    }

    /// <summary>Emgu CV keeps outlines in native storage; here they are managed, so this holds nothing.</summary>
    public class MemStorage : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public static class PointCollection
    {
        /// <summary>The segments joining the points in turn; closed adds the one from the last back to the first.</summary>
        public static LineSegment2D[] PolyLine(Point[] points, bool closed)
        {
            LineSegment2D[] edges = new LineSegment2D[closed ? points.Length : Math.Max(0, points.Length - 1)];
            for (int i = 0; i < edges.Length; ++i)
            {
                edges[i] = new LineSegment2D(points[i], points[(i + 1) % points.Length]);
            }
            return edges;
        }
    }
}
