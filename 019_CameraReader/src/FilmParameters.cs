/*
 * Holds one set of film frame and sprocket-hole measurements as integer settings plus a fractional
 * frame adjustment; callers can create a zeroed instance or copy an existing one property by
 * property.
 */
namespace CameraReader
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

        public FilmParameters()
        {
            // Sets the integer settings to zero explicitly, while FrameAdjustment keeps its
            // default of zero.
            this.LeftOffset = 0;
            this.SprocketTopDistance = 0;
            this.SprocketHorizontalCenter = 0;
            this.SprocketVerticalTop = 0;
            this.Width = 0;
            this.Height = 0;
        }

        public FilmParameters(FilmParameters source)
        {
            // A null source leaves every property at zero, giving the same result as the
            // parameterless constructor.
            if (source == null)
            {
                return;
            }

            this.LeftOffset = source.LeftOffset;
            this.SprocketTopDistance = source.SprocketTopDistance;
            this.SprocketHorizontalCenter = source.SprocketHorizontalCenter;
            this.SprocketVerticalTop = source.SprocketVerticalTop;
            this.Width = source.Width;
            this.Height = source.Height;
            this.FrameAdjustment = source.FrameAdjustment;
        }
    }

}
