namespace AdvanceUI.Properties
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class Resources
    {
        private static CultureInfo resourceCulture;
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static Bitmap _130x65_calibrate
        {
            get
            {
                object objectValue = ResourceManager.GetObject("_130x65_calibrate", resourceCulture);
                return (Bitmap) objectValue;
            }
        }

        public static Bitmap _130x65_calibrate_hover
        {
            get
            {
                object objectValue = ResourceManager.GetObject("_130x65_calibrate_hover", resourceCulture);
                return (Bitmap) objectValue;
            }
        }

        public static Bitmap _16x16_delete
        {
            get
            {
                object objectValue = ResourceManager.GetObject("_16x16_delete", resourceCulture);
                return (Bitmap) objectValue;
            }
        }

        public static Bitmap _16x16_reset_calibration
        {
            get
            {
                object objectValue = ResourceManager.GetObject("_16x16_reset_calibration", resourceCulture);
                return (Bitmap) objectValue;
            }
        }

        public static Bitmap _32x32_hdi_advance
        {
            get
            {
                object objectValue = ResourceManager.GetObject("_32x32_hdi_advance", resourceCulture);
                return (Bitmap) objectValue;
            }
        }

        public static Bitmap _32x32_hdi_advance_add
        {
            get
            {
                object objectValue = ResourceManager.GetObject("_32x32_hdi_advance_add", resourceCulture);
                return (Bitmap) objectValue;
            }
        }

        public static Bitmap _32x32_hdi_advance_disconnect
        {
            get
            {
                object objectValue = ResourceManager.GetObject("_32x32_hdi_advance_disconnect", resourceCulture);
                return (Bitmap) objectValue;
            }
        }

        public static Bitmap _32x32_hdi_advance_warning
        {
            get
            {
                object objectValue = ResourceManager.GetObject("_32x32_hdi_advance_warning", resourceCulture);
                return (Bitmap) objectValue;
            }
        }

        public static string Calibration
        {
            get
            {
                return ResourceManager.GetString("Calibration", resourceCulture);
            }
        }

        public static string Calibration_Text
        {
            get
            {
                return ResourceManager.GetString("Calibration_Text", resourceCulture);
            }
        }

        public static string Frame_Rate
        {
            get
            {
                return ResourceManager.GetString("Frame_Rate", resourceCulture);
            }
        }

        public static string Frame_Rate_Text
        {
            get
            {
                return ResourceManager.GetString("Frame_Rate_Text", resourceCulture);
            }
        }

        public static string Image_Resolution
        {
            get
            {
                return ResourceManager.GetString("Image_Resolution", resourceCulture);
            }
        }

        public static string Image_Resolution_Text
        {
            get
            {
                return ResourceManager.GetString("Image_Resolution_Text", resourceCulture);
            }
        }

        public static string Pixel_Format
        {
            get
            {
                return ResourceManager.GetString("Pixel_Format", resourceCulture);
            }
        }

        public static string Pixel_Format_Text
        {
            get
            {
                return ResourceManager.GetString("Pixel_Format_Text", resourceCulture);
            }
        }

        public static string ScannerCalibration_Msg_BadCalImages
        {
            get
            {
                return ResourceManager.GetString("ScannerCalibration_Msg_BadCalImages", resourceCulture);
            }
        }

        public static string ScannerCalibration_Msg_CleanCalibration
        {
            get
            {
                return ResourceManager.GetString("ScannerCalibration_Msg_CleanCalibration", resourceCulture);
            }
        }

        public static string ScannerCalibration_Msg_ModifyGrid
        {
            get
            {
                return ResourceManager.GetString("ScannerCalibration_Msg_ModifyGrid", resourceCulture);
            }
        }

        public static string ScannerCalibration_Msg_TakeCalImageFailed
        {
            get
            {
                return ResourceManager.GetString("ScannerCalibration_Msg_TakeCalImageFailed", resourceCulture);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("AdvanceUI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        public static string Z_Far_Filter
        {
            get
            {
                return ResourceManager.GetString("Z_Far_Filter", resourceCulture);
            }
        }

        public static string Z_Far_Filter_Text
        {
            get
            {
                return ResourceManager.GetString("Z_Far_Filter_Text", resourceCulture);
            }
        }

        public static string Z_Near_Filter
        {
            get
            {
                return ResourceManager.GetString("Z_Near_Filter", resourceCulture);
            }
        }

        public static string Z_Near_Filter_Text
        {
            get
            {
                return ResourceManager.GetString("Z_Near_Filter_Text", resourceCulture);
            }
        }
    }
}
