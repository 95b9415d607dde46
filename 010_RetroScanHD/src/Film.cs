/*
 * Shared film-handling types: an immutable colour adjustment, the film type and playback direction
 * choices, and a callback that receives a bitmap to show.
 */
namespace RetroScanHD
{
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;

    /// <summary>
    /// Holds colour settings that cannot change after construction, since every setter is private
    /// and only the constructor assigns them.
    /// </summary>
    public class ColorAdjustment
    {
        public int Red { get; private set; }
        public int Green { get; private set; }
        public int Blue { get; private set; }
        public int Gamma { get; private set; }
        public bool Negate { get; private set; }
        public ColorAdjustment(int red, int green, int blue, int gamma, bool negate)
        {
            this.Red = red;
            this.Green = green;
            this.Blue = blue;
            this.Gamma = gamma;
            this.Negate = negate;
        }
    }

    public enum FilmType
    {
        Regular8,
        Super8,
        Sixteen,
        Super,
        Nine
    }

    public enum PlaybackDirection
    {
        Forward,
        Backward
    }

    public delegate void UpdateDisplay(Bitmap bitmap);

}
