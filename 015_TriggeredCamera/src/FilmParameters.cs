/*
 * Holds one film's frame geometry as whole-number offsets, sizes and positions, a fractional frame
 * adjustment, and three points. The parameterless constructor starts every value at zero, and the
 * copy constructor builds a working set from an existing one.
 */
using System.Xml.Serialization;
using System.Drawing;

namespace TriggeredCamera
{
	public class FilmParameters
	{
		public int LeftOffset { get; set; }
		public int SprocketTopDistance { get; set; }
		public int SprocketHorizontalCenter { get; set; }
		public int SprocketVerticalTop { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public double FrameAdjustment { get; set; }
		public Point ScanTop { get; set; }
		public Point ScanBottom { get; set; }
		public Point SprocketCorner { get; set; }

		public FilmParameters()
		{
			LeftOffset = 0;
			SprocketTopDistance = 0;
			SprocketHorizontalCenter = 0;
			SprocketVerticalTop = 0;
			Width = 0;
			Height = 0;
			ScanTop = Point.Empty;
			ScanBottom = Point.Empty;
			SprocketCorner = Point.Empty;
		}


		public FilmParameters(FilmParameters source)
		{
			// A null source leaves every member at its zero default, the same state the
			// parameterless constructor produces.
			if (source == null)
			{
				return;
			}

			LeftOffset = source.LeftOffset;
			SprocketTopDistance = source.SprocketTopDistance;
			SprocketHorizontalCenter = source.SprocketHorizontalCenter;
			SprocketVerticalTop = source.SprocketVerticalTop;
			Width = source.Width;
			Height = source.Height;
			FrameAdjustment = source.FrameAdjustment;
			ScanTop = new Point(source.ScanTop.X, source.ScanTop.Y);
			ScanBottom = new Point(source.ScanBottom.X, source.ScanBottom.Y);
			SprocketCorner = source.SprocketCorner;
		}

	}

}
