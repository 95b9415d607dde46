// Stand-in for the scanner host's Common.Resources.Warnings strings (English only).
namespace Common.Resources
{
    public static class Warnings
    {
        public static string CameraDataReadSkipped { get { return "The data of camera {0} was skipped: it is not a scanner archive."; } }
        public static string CornerFail { get { return "The calibration board's corners were not found."; } }
    }
}
