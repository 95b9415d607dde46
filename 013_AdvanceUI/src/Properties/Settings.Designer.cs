namespace AdvanceUI.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings) Synchronized(new Settings()));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [UserScopedSetting, SettingsDescription("The current camera type."), DebuggerNonUserCode, DefaultSettingValue("")]
        public string Cameras_General_Type
        {
            get
            {
                return (string) this["Cameras_General_Type"];
            }
            set
            {
                this["Cameras_General_Type"] = value;
            }
        }

        [DebuggerNonUserCode, SettingsDescription("Allow a camera to be used multiple times in a scanner setup."), DefaultSettingValue("False"), UserScopedSetting]
        public bool Calibrating_AllowSameCamera
        {
            get
            {
                return (bool) this["Calibrating_AllowSameCamera"];
            }
            set
            {
                this["Calibrating_AllowSameCamera"] = value;
            }
        }

        [DebuggerNonUserCode, UserScopedSetting, DefaultSettingValue("3")]
        public int Calibrating_Continuous_Interval
        {
            get
            {
                return (int) this["Calibrating_Continuous_Interval"];
            }
            set
            {
                this["Calibrating_Continuous_Interval"] = value;
            }
        }

        [DebuggerNonUserCode, UserScopedSetting, DefaultSettingValue("25")]
        public float Calibrating_Continuous_CountdownScale
        {
            get
            {
                return (float) this["Calibrating_Continuous_CountdownScale"];
            }
            set
            {
                this["Calibrating_Continuous_CountdownScale"] = value;
            }
        }
    }
}
