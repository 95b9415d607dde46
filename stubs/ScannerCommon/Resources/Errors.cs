// Stand-in for the scanner host's Common.Resources.Errors strings (English only).
namespace Common.Resources
{
    public static class Errors
    {
        public static string AbnormalScanImageCount { get { return "Camera {0} returned a wrong number of scan images."; } }
        public static string AbnormalTextureResolution { get { return "The texture camera's resolution could not be found."; } }
        public static string CalibrationInconsistentNumberOfImages { get { return "The number of calibration images is inconsistent."; } }
        public static string CalibrationLensCaptureFail { get { return "Capturing the calibration image failed: {0}"; } }
        public static string Camera1NotDefined { get { return "Camera 1 is not defined."; } }
        public static string CameraBusy { get { return "Camera {0} is in use by another scanner."; } }
        public static string CameraModelMismatch { get { return "The cameras are of different models."; } }
        public static string CameraTypeMismatch { get { return "The cameras are of different makes."; } }
        public static string Camera_ConnectionError { get { return "The camera could not be connected."; } }
        public static string Cameras_Canon_ProxyThreadingError { get { return "The camera library was called from another thread."; } }
        public static string Cameras_PTGrey_ImageSaveFail { get { return "Camera {0}: the image could not be saved to {1}: {2}"; } }
        public static string Capture_CaptureFail { get { return "Capturing from {0} failed."; } }
        public static string Exception { get { return "Exception: {0}"; } }
        public static string Global_Unknown { get { return "Unknown"; } }
        public static string ImageLoadFail { get { return "The image {0} could not be loaded."; } }
        public static string OutOfMemory { get { return "Out of memory."; } }
        public static string ProjectorNotFound { get { return "The projector was not found."; } }
        public static string ScannerNotFound { get { return "Scanner {0} was not found."; } }
        public static string UI_CalibrationTextureCameraFail { get { return "The texture camera could not be calibrated."; } }
    }
}
