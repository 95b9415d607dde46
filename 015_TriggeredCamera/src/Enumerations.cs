/*
 * Names the screen's display modes and the film gauges.
 */
namespace TriggeredCamera
{
	enum DisplayMode
	{
		Capture,
		SprocketView,
		Diagnostic,
		Calibration,
		Analysis,
		Zoom
	}

	public enum FilmType
	{
		Regular8,
		Super8,
		Sixteen,
		Super,
		Nine,
		Unknown
	}
}
