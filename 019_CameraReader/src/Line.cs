/*
 * Represents a measured segment between two points, with its width, left extent and brightness,
 * and computes its straight-line length each time it is read.
 */
using System;
using System.Drawing;

namespace CameraReader
{
    class Line
    {
        public System.Drawing.Point Point1 { get; set; }
        public System.Drawing.Point Point2 { get; set; }
        public int TotalWidth { get; set; }
        public int AverageLeftExtent { get; set; }
        public int Brightness { get; set; }

        public double Length
        {
            get
            {
                // This is the Euclidean distance: for points (0,0) and (3,4) it gives 9 + 16 = 25,
                // so Length is 5.
                double x = System.Math.Pow(System.Math.Abs(this.Point1.X - this.Point2.X), 2);
                double y = System.Math.Pow(System.Math.Abs(this.Point1.Y - this.Point2.Y), 2);
                double z = System.Math.Sqrt(x + y);
                return z;
            }

        }
    }
}
