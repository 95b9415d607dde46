using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace AdvanceEngine {
    /// <summary>
    /// Changes display settings using the Win32 API.
    /// </summary>
    internal class DisplayResolution {
        #region Enumerations

        /// <summary>
        /// One or more device states.
        /// </summary>
        [Flags]
        public enum DisplayDeviceStateFlags: uint {
            /// <summary>
            /// The device is part of the desktop.
            /// </summary>
            AttachedToDesktop = 0x1,
            MultiDriver = 0x2,

            /// <summary>
            /// The device is the primary desktop device.
            /// </summary>
            PrimaryDevice = 0x4,
            MirroringDriver = 0x8,

            /// <summary>
            /// The device is VGA compatible.
            /// </summary>
            VGACompatible = 0x10,

            /// <summary>
            /// The device is removable; it cannot be the primary display.
            /// </summary>
            Removable = 0x20,

            /// <summary>
            /// The device has more display modes than its output devices support.
            /// </summary>
            ModesPruned = 0x8000000,
            Remote = 0x4000000,
            Disconnect = 0x2000000,
        }
        #endregion

        #region Marshalling
        /// <summary>
        /// Contains information about a display device.
        /// </summary>
        internal struct DISPLAYDEVICE {
            /// <summary>
            /// Specifies the size, in bytes, of the DISPLAY_DEVICE structure. 
            /// This member must be initialized prior to calling the EnumDisplayDevices function.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            internal int cb;

            /// <summary>
            /// An array of characters that contains the device name of the adapter.
            /// The EnumDisplayDevices function returns this name.
            /// Call EnumDisplayDevices again passing this name in the lpDevice parameter
            /// to get information about the display monitor.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            internal string DeviceName;

            /// <summary>
            /// An array of characters that contains the device context string.
            /// This is either a description of the display adapter or of the display monitor.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            internal string DeviceString;

            /// <summary>
            /// One or more device states.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            internal DisplayDeviceStateFlags StateFlags;

            /// <summary>
            /// An array of characters that contains the plug and play identifier of the monitor
            /// associated with the device. This member is for informational purposes only.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            internal string DeviceID;

            /// <summary>
            /// An array of characters that contains the registry key path for
            /// document the display device settings.
            /// The string is of the form
            /// REGISTRY_MACHINE \ System \ CurrentControlSet \ Control \ Video \ *{GUID}* \ Video,
            /// where *{GUID}* is a display device GUID.
            /// This member is valid upon return only if the application has administrator privileges.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            internal string DeviceKey;
        };

        /// <summary>
        /// Describes a device context (DC).
        /// </summary>
        internal struct DEVMODE {
            /// <summary>
            /// The name of the device.
            /// This is a null-terminated string.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            internal string dmDeviceName;

            /// <summary>
            /// The version number of the initialization data specification under
            /// which the structure
            /// was written. The current version is defined by the value of
            /// DM_SPECVERSION.
            /// </summary>
            internal short dmSpecVersion;

            /// <summary>
            /// The device driver version.
            /// </summary>
            internal short dmDriverVersion;

            /// <summary>
            /// The size of the structure without its driver specific information.
            /// </summary>
            internal short dmSize;

            /// <summary>
            /// The size * in bytes * of the driver-specific information.
            /// </summary>
            internal short dmDriverExtra;

            /// <summary>
            /// The fields that are specified in this structure.
            /// </summary>
            internal int dmFields;

            /// <summary>
            /// De x-position of the top-left corner of the rectangle in which
            /// the bitmap is or will be placed in terms of logical pixels.
            /// </summary>
            internal int dmPositionX;

            /// <summary>
            /// De y-position of the rectangle described by dmPositionX.
            /// </summary>
            internal int dmPositionY;

            /// <summary>
            /// The orientation of a display when rotated.
            /// </summary>
            internal int dmDisplayOrientation;

            /// <summary>
            /// Specifies whether a bitmap will be stretched or centered when
            /// a display mode is used that is larger than the source bitmap.
            /// </summary>
            internal int dmDisplayFixedOutput;

            /// <summary>
            /// Specifies whether a color printer should use color or monochrome.
            /// </summary>
            internal short dmColor;

            /// <summary>
            /// Specifies the duplex (double-sided) print settings.
            /// </summary>
            internal short dmDuplex;

            /// <summary>
            /// The vertical resolution in terms of dots per inch.
            /// </summary>
            internal short dmYResolution;

            /// <summary>
            /// Specifies the TrueType font setting for a print driver.
            /// </summary>
            internal short dmTTOption;

            /// <summary>
            /// Specifies whether multiple-copy print jobs should be collated
            /// at the printer.
            /// </summary>
            internal short dmCollate;

            /// <summary>
            /// The name of the form to use for printing.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            internal string dmFormName;

            /// <summary>
            /// The number of pixels per logical inch.
            /// </summary>
            internal short dmLogPixels;

            /// <summary>
            /// The screen depth setting.
            /// </summary>
            internal short dmBitsPerPel;

            /// <summary>
            /// The screen width setting.
            /// </summary>
            internal int dmPelsWidth;

            /// <summary>
            /// The screen height setting.
            /// </summary>
            internal int dmPelsHeight;

            /// <summary>
            /// Specifies the device's display mode.
            /// </summary>
            internal int dmDisplayFlags;

            /// <summary>
            /// The display frequency setting.
            /// </summary>
            internal int dmDisplayFrequency;
            internal int dmICMMethod;
            internal int dmICMIntent;
            internal int dmMediaType;
            internal int dmDitherType;
            internal int dmReserved1;
            internal int dmReserved2;
            internal int dmPanningWidth;
            internal int dmPanningHeight;
        };


        [Localizable(false)]
        internal class User32 {
            internal const int ENUM_CURRENT_SETTINGS = -1;
            internal const int CDS_UPDATEREGISTRY = 1;
            internal const int CDS_TEST = 2;
            internal const int DISP_CHANGE_SUCCESSFUL = 0;
            internal const int DISP_CHANGE_RESTART = 1;
            internal const int DISP_CHANGE_FAILED = -1;
            internal const int EDD_GET_DEVICE_INTERFACE_NAME = 1;

            internal const int DISPLAY_DEVICE_PRIMARY_DEVICE = 0x00000004;
            internal const int DISPLAY_DEVICE_MIRRORING_DRIVER = 0x00000008;

            [DllImport("user32.dll")]
            internal static extern bool EnumDisplayDevices(
                string deviceName, uint monitor,
                ref DISPLAYDEVICE display, uint flags);

            [DllImport("user32.dll")]
            internal static extern int EnumDisplaySettings(
                string deviceName, int modeNum, ref DEVMODE devMode);

            [DllImport("user32.dll")]
            internal static extern int ChangeDisplaySettings(
                ref DEVMODE devMode, int flags);

            [DllImport("user32.dll")]
            internal static extern int ChangeDisplaySettingsEx(
                string deviceName, ref DEVMODE devMode, IntPtr hHWND, int flags, IntPtr lParam);
        }
        #endregion

        internal static int devFrequency(string a_DeviceName) {
            DEVMODE vDevMode = CreateDevMode();
            if (User32.EnumDisplaySettings(a_DeviceName, User32.ENUM_CURRENT_SETTINGS, ref vDevMode) == 0)
                return -1;
            else
                return vDevMode.dmDisplayFrequency;
        }

        private static DISPLAYDEVICE CreateDisplayDevice() {
            DISPLAYDEVICE vDisplayDevice = new DISPLAYDEVICE();
            vDisplayDevice.cb = Marshal.SizeOf(vDisplayDevice);
            return vDisplayDevice;
        }

        private static DEVMODE CreateDevMode() {
            DEVMODE vDevMode = new DEVMODE();
            vDevMode.dmSize = (short)Marshal.SizeOf(vDevMode);
            return vDevMode;
        }

        internal static string GetDisplayName(string devID) {
            DISPLAYDEVICE dd = CreateDisplayDevice();
            if (User32.EnumDisplayDevices(devID, 0, ref dd, 0) == false) {
                return String.Empty;
            }
            return dd.DeviceString;
        }

        internal static string GetDisplayManufacturerID(string devID) {
            DISPLAYDEVICE dd = CreateDisplayDevice();
            string manufactID = String.Empty;

            if (User32.EnumDisplayDevices(devID, 0, ref dd, 0) == false) {
                return String.Empty;
            }

            // From microsoft.com:
            // An array of characters that contains the plug and play identifier of the monitor
            // associated with the device. This member is for informational purposes only.
            // Note this is a 7 character string in the form of:
            // MONITOR\<manufacturerID><userdefinedID>\<active state>

            string[] seg = dd.DeviceID.Split(new string[] { "\\" }, StringSplitOptions.None);

            if (seg.Length >= 2 && seg[1].Length >= 3) {
                manufactID = seg[1].Substring(0, 3);
            }
            return manufactID;
        }
    }
}
