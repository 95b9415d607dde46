/*
 * Pairs two endpoints with measured width, left-extent and brightness values, and works out the
 * straight-line distance between the endpoints.
 */
using System;
using System.Drawing;

namespace TriggeredCamera
{
	class Line
	{
		public Point Point1 { get; set; }
		public Point Point2 { get; set; }
		public int TotalWidth { get; set; }
		public int AverageLeftExtent { get; set; }
		public int Brightness { get; set; }

		public double Length
		{
			get
			{
				double xDifference, yDifference, distance;
				xDifference = Math.Pow((Point1.X - Point2.X), 2);
				yDifference = Math.Pow((Point1.Y - Point2.Y), 2);
				// Euclidean distance; for example, (0,0) to (3,4) gives sqrt(9 + 16) = 5, and
				// swapping the endpoints gives the same result because each difference is squared.
				distance = Math.Sqrt(xDifference + yDifference);
				return distance;
			}
		}
	}
}
