/*
 * Declares a public film-gauge enum and an internal, explicitly numbered screen-mode enum.
 */
namespace CameraReader
{
    public enum FilmType
    {
        Regular8,
        Super8,
        Sixteen,
        Super,
        Nine,
        /// <summary>
        /// An unset FilmType defaults to Regular8, not Unknown.
        /// </summary>
        Unknown
    }

    internal enum DisplayMode
    {
        /// <summary>
        /// Fixed numbers keep each mode's value stable if reordered.
        /// </summary>
        Capture = 0,
        SprocketView = 1,
        Diagnostic = 2,
        Calibration = 3,
        Analysis = 4,
        Zoom = 5
    }

}
