// Stand-in for the scanner host's Common.Resources.Messages strings (English only).
namespace Common.Resources
{
    public static class Messages
    {
        public static string Calculating { get { return "Calculating..."; } }
        public static string CalibratingGeometry { get { return "Calibrating the geometry..."; } }
        public static string CalibratingTexture { get { return "Calibrating the texture..."; } }
        public static string CalibrationDeleteImagePrompt { get { return "Delete the selected calibration image?"; } }
        public static string CalibrationDeleteImagesPrompt { get { return "Delete the selected calibration images?"; } }
        public static string CalibrationDeletePrompt { get { return "This change deletes the scanner's calibration. Continue?"; } }
        public static string CalibrationResetPrompt { get { return "Delete all calibration images and the calibration of this scanner?"; } }
        public static string CalibrationSuccess { get { return "Calibration succeeded."; } }
        public static string CalibrationTextureSuccess { get { return "Texture calibration succeeded."; } }
        public static string Calibration_AverageReprojectionError { get { return "Average reprojection error: {0} {1}"; } }
        public static string Calibration_SpaceCoverage { get { return "Space coverage: {0}%"; } }
        public static string Calibration_StandardDeviation { get { return "Standard deviation: {0} {1}"; } }
        public static string Calibration_ZFar { get { return "Far depth: {0} {1}"; } }
        public static string Calibration_ZNear { get { return "Near depth: {0} {1}"; } }
        public static string Cameras_TemperatureDisplay { get { return "Temperature: {0:0.0} \u00b0C ({1:0.0} \u00b0F)"; } }
        public static string CaptureTiming { get { return "Captured in {0} s."; } }
        public static string CopySettingsFromCamera { get { return "Settings copied from camera {0}."; } }
        public static string TakingScreenshot { get { return "Taking a screenshot..."; } }
        public static string UI_Auto { get { return "Auto"; } }
        public static string UI_Black { get { return "Black"; } }
        public static string UI_Calibration { get { return "Calibration"; } }
        public static string UI_CapturingCalibrationImage { get { return "Capturing a calibration image on {0}..."; } }
        public static string UI_Cloudy { get { return "Cloudy"; } }
        public static string UI_Daylight { get { return "Daylight"; } }
        public static string UI_Flash { get { return "Flash"; } }
        public static string UI_Fluorescent { get { return "Fluorescent"; } }
        public static string UI_Focus { get { return "Focus"; } }
        public static string UI_NoCamera { get { return "No camera"; } }
        public static string UI_None { get { return "None"; } }
        public static string UI_Phase { get { return "Phase"; } }
        public static string UI_Projector { get { return "Projector"; } }
        public static string UI_Screenshot { get { return "Screenshot"; } }
        public static string UI_Shade { get { return "Shade"; } }
        public static string UI_Tungsten { get { return "Tungsten"; } }
        public static string UI_Unknown { get { return "Unknown"; } }
        public static string UI_White { get { return "White"; } }
        public static string UI_WhitePaper { get { return "White paper"; } }
        public static string Unit_Micrometer { get { return "um"; } }
        public static string Unit_Millisecond { get { return "ms"; } }
        public static string Unit_Millimeter { get { return "mm"; } }
        public static string White_Balance { get { return "White balance"; } }
    }
}
