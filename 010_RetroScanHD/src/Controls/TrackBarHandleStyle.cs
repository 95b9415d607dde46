/*
 * Choices for how a track bar's handle is drawn.
 */
namespace RetroScanHD.Controls
{
    public enum TrackBarHandleStyle
    {
        Gradient,
        TwoTone
    }
}
