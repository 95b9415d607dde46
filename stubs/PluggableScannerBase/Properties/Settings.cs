// Stand-in for the scanner host's plug-in SDK settings (PluggableScannerBase.Properties.Settings).
namespace PluggableScannerBase.Properties
{
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());
        public static Settings Default { get { return defaultInstance; } }

        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("False")]
        public bool Calibrating_Scanner_EnableVideoOnConnect { get { return (bool)this["Calibrating_Scanner_EnableVideoOnConnect"]; } set { this["Calibrating_Scanner_EnableVideoOnConnect"] = value; } }

        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("False")]
        public bool Cameras_Override_ModelCheck { get { return (bool)this["Cameras_Override_ModelCheck"]; } set { this["Cameras_Override_ModelCheck"] = value; } }

        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("1")]
        public double Scanning_AutoExposure_MaxOverexposed { get { return (double)this["Scanning_AutoExposure_MaxOverexposed"]; } set { this["Scanning_AutoExposure_MaxOverexposed"] = value; } }

        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("50")]
        public int Scanning_AutoExposure_ViewPercentX { get { return (int)this["Scanning_AutoExposure_ViewPercentX"]; } set { this["Scanning_AutoExposure_ViewPercentX"] = value; } }

        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("50")]
        public int Scanning_AutoExposure_ViewPercentY { get { return (int)this["Scanning_AutoExposure_ViewPercentY"]; } set { this["Scanning_AutoExposure_ViewPercentY"] = value; } }

        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("False")]
        public bool Scanning_HDR_Enabled { get { return (bool)this["Scanning_HDR_Enabled"]; } set { this["Scanning_HDR_Enabled"] = value; } }

        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("False")]
        public bool Scanning_Texture_EnableTextureCapture { get { return (bool)this["Scanning_Texture_EnableTextureCapture"]; } set { this["Scanning_Texture_EnableTextureCapture"] = value; } }

        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("-1")]
        public int Scanning_Texture_ProjectedColour { get { return (int)this["Scanning_Texture_ProjectedColour"]; } set { this["Scanning_Texture_ProjectedColour"] = value; } }

        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("4")]
        public int Scanning_WidePhase_NumBinaryImages { get { return (int)this["Scanning_WidePhase_NumBinaryImages"]; } set { this["Scanning_WidePhase_NumBinaryImages"] = value; } }
    }
}
