// Stand-in for the Canon camera SDK wrapper (EDSDKLib.EDSDK: constants, structures, callbacks and
// calls). The camera is a device: the one camera is the folder named by the environment variable
// CANON_FRAMES, whose images, in name order and over again, are its live-view frames (as JPEG).
// Properties hold what is set; calls the stand-in camera can't do answer EDS_ERR_NOT_SUPPORTED.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace EDSDKLib
{
    public class EDSDK
    {
        public const uint EDS_ERR_OK = 0x00000000;
        public const uint EDS_ERR_INTERNAL_ERROR = 0x00000002;
        public const uint EDS_ERR_NOT_SUPPORTED = 0x00000007;
        public const uint EDS_ERR_INVALID_HANDLE = 0x00000061;
        public const uint EDS_ERR_INVALID_PARAMETER = 0x00000060;
        public const uint EDS_ERR_DEVICE_NOT_FOUND = 0x00000080;
        public const uint EDS_ERR_SESSION_NOT_OPEN = 0x00002003;
        public const uint EDS_ERR_PROPERTIES_UNAVAILABLE = 0x00000050;
        public const uint EDS_ERR_OBJECT_NOTREADY = 0x0000A102;

        public const uint PropID_ProductName = 0x00000002;
        public const uint PropID_BodyIDEx = 0x00000015;
        public const uint PropID_ImageQuality = 0x00000100;
        public const uint PropID_WhiteBalance = 0x00000106;
        public const uint PropID_AEMode = 0x00000400;
        public const uint PropID_ISOSpeed = 0x00000402;
        public const uint PropID_Av = 0x00000405;
        public const uint PropID_Tv = 0x00000406;
        public const uint PropID_Evf_OutputDevice = 0x00000500;
        public const uint EvfOutputDevice_PC = 2;
        public const uint CameraCommand_TakePicture = 0x00000000;

        public enum EdsDataType : uint { Unknown = 0, String = 2, UInt32 = 9, Time = 19 }
        public enum EdsFileAttribute : uint { Normal = 0, ReadOnly = 1, Hidden = 2, System = 4, Archive = 0x20 }
        public enum EdsFileCreateDisposition : uint { CreateNew = 0, CreateAlways, OpenExisting, OpenAlways, TruncateExsisting }
        public enum EdsAccess : uint { Read = 0, Write, ReadWrite, Error = 0xFFFFFFFF }
        public enum EdsSeekOrigin : uint { Cur = 0, Begin, End }
        public enum EdsImageSource : uint { FullView = 0, Thumbnail, Preview }
        public enum EdsTargetImageType : uint { Unknown = 0, Jpeg = 1, TIFF = 7, TIFF16 = 8, RGB = 9, RGB16 = 10 }
        public enum EdsProgressOption : uint { NoReport = 0, Done, Periodically }

        [StructLayout(LayoutKind.Sequential)]
        public struct EdsPropertyDesc
        {
            public int Form;
            public uint Access;
            public int NumElements;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public int[] PropDesc;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EdsDeviceInfo
        {
            public string szPortName;
            public string szDeviceDescription;
            public uint DeviceSubType;
            public uint reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EdsTime { public int Year, Month, Day, Hour, Minute, Second, Milliseconds; }
        public struct EdsCapacity { public int NumberOfFreeClusters, BytesPerSector, Reset; }
        public struct EdsVolumeInfo { public uint StorageType, Access; public ulong MaxCapacity, FreeSpaceInBytes; public string szVolumeLabel; }
        public struct EdsDirectoryItemInfo { public ulong Size; public int isFolder; public uint GroupID, Option; public string szFileName; public uint format, dateTime; }
        public struct EdsPoint { public int x, y; }
        public struct EdsSize { public int width, height; }
        public struct EdsRect { public int x, y, width, height; }
        public struct EdsImageInfo { public uint Width, Height, NumOfComponents, ComponentDepth; public EdsRect EffectiveRect; public uint reserved1, reserved2; }
        public struct EdsSaveImageSetting { public uint JPEGQuality; public IntPtr iccProfileStream; public uint reserved; }

        public delegate uint EdsProgressCallback(uint inPercent, IntPtr inContext, ref bool outCancel);
        public delegate uint EdsCameraAddedHandler(IntPtr inContext);
        public delegate uint EdsPropertyEventHandler(uint inEvent, uint inPropertyID, uint inParam, IntPtr inContext);
        public delegate uint EdsObjectEventHandler(uint inEvent, IntPtr inRef, IntPtr inContext);
        public delegate uint EdsStateEventHandler(uint inEvent, uint inParameter, IntPtr inContext);

        // The objects handed out as references.
        private class CameraList { }
        private class CameraObject
        {
            public string folder;
            public bool open;
            public int next;
            /// <summary>
            /// These starting settings are fixed, unlike a real camera, which reports its own.
            /// </summary>
            public readonly Dictionary<uint, uint> properties = new Dictionary<uint, uint>
            {
                { PropID_AEMode, 3 }, { PropID_Av, 0x28 }, { PropID_Tv, 0x68 }, { PropID_ISOSpeed, 0x48 },
                { PropID_ImageQuality, 0x0010ff0f }, { PropID_WhiteBalance, 0 }, { PropID_Evf_OutputDevice, 0 }
            };
        }
        private class StreamObject
        {
            public MemoryStream data = new MemoryStream();
            public IntPtr pointer;
        }
        private class EvfImage { public StreamObject stream; }

        // What the stand-in camera offers for each property.
        private static readonly Dictionary<uint, int[]> Offered = new Dictionary<uint, int[]>
        {
            { PropID_Av, new[] { 0x20, 0x28, 0x30, 0x38, 0x40 } },
            { PropID_Tv, new[] { 0x48, 0x50, 0x58, 0x60, 0x68, 0x70, 0x78 } },
            { PropID_ISOSpeed, new[] { 0x48, 0x50, 0x58, 0x60 } },
            { PropID_ImageQuality, new[] { 0x0010ff0f } },
            { PropID_WhiteBalance, new[] { 0, 1, 2, 3, 4 } },
        };

        private static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
        private static readonly Dictionary<IntPtr, int> references = new Dictionary<IntPtr, int>();
        private static int lastHandle;
        private static bool initialized;
        private static CameraObject theCamera;

        private static IntPtr Add(object o)
        {
            lock (objects)
            {
                var h = new IntPtr(++lastHandle);
                objects[h] = o;
                references[h] = 1;
                return h;
            }
        }

        private static T Get<T>(IntPtr h) where T : class
        {
            lock (objects)
            {
                object o;
                return objects.TryGetValue(h, out o) ? o as T : null;
            }
        }

        private static string[] Frames(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return new string[0];
            var ext = new[] { ".jpg", ".jpeg", ".png", ".bmp" };
            return Directory.GetFiles(folder).Where(f => ext.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Initializing only sets a flag, and terminating neither releases handed-out references
        /// nor closes sessions, unlike the SDK.
        /// </summary>
        public static uint EdsInitializeSDK() { initialized = true; return EDS_ERR_OK; }
        public static uint EdsTerminateSDK() { initialized = false; return EDS_ERR_OK; }

        public static uint EdsRetain(IntPtr inRef)
        {
            lock (objects)
            {
                if (!objects.ContainsKey(inRef)) return EDS_ERR_INVALID_HANDLE;
                references[inRef]++;
                return EDS_ERR_OK;
            }
        }

        public static uint EdsRelease(IntPtr inRef)
        {
            lock (objects)
            {
                if (!objects.ContainsKey(inRef)) return EDS_ERR_INVALID_HANDLE;
                if (--references[inRef] > 0) return EDS_ERR_OK;
                var stream = objects[inRef] as StreamObject;
                if (stream != null && stream.pointer != IntPtr.Zero) Marshal.FreeHGlobal(stream.pointer);
                objects.Remove(inRef);
                references.Remove(inRef);
                return EDS_ERR_OK;
            }
        }

        public static uint EdsGetCameraList(out IntPtr outCameraListRef)
        {
            outCameraListRef = initialized ? Add(new CameraList()) : IntPtr.Zero;
            return initialized ? EDS_ERR_OK : EDS_ERR_INTERNAL_ERROR;
        }

        public static uint EdsGetChildCount(IntPtr inRef, out int outCount)
        {
            outCount = 0;
            if (Get<CameraList>(inRef) == null) return EDS_ERR_INVALID_HANDLE;
            // A camera counts as present only while the folder holds at least one image with one
            // of the listed extensions; the SDK counts connected cameras instead.
            outCount = Frames(Environment.GetEnvironmentVariable("CANON_FRAMES")).Length > 0 ? 1 : 0;
            return EDS_ERR_OK;
        }

        public static uint EdsGetChildAtIndex(IntPtr inRef, int inIndex, out IntPtr outRef)
        {
            outRef = IntPtr.Zero;
            int count;
            var err = EdsGetChildCount(inRef, out count);
            if (err != EDS_ERR_OK) return err;
            if (inIndex < 0 || inIndex >= count) return EDS_ERR_DEVICE_NOT_FOUND;
            var folder = Environment.GetEnvironmentVariable("CANON_FRAMES");
            if (theCamera == null || theCamera.folder != folder) theCamera = new CameraObject { folder = folder };
            outRef = Add(theCamera);
            return EDS_ERR_OK;
        }

        public static uint EdsGetDeviceInfo(IntPtr inCameraRef, out EdsDeviceInfo outDeviceInfo)
        {
            outDeviceInfo = new EdsDeviceInfo();
            var camera = Get<CameraObject>(inCameraRef);
            if (camera == null) return EDS_ERR_INVALID_HANDLE;
            outDeviceInfo.szPortName = "usb:" + Path.GetFileName(camera.folder.TrimEnd('/', '\\'));
            outDeviceInfo.szDeviceDescription = "Canon EOS stand-in";
            return EDS_ERR_OK;
        }

        public static uint EdsOpenSession(IntPtr inCameraRef)
        {
            var camera = Get<CameraObject>(inCameraRef);
            if (camera == null) return EDS_ERR_INVALID_HANDLE;
            if (!Directory.Exists(camera.folder)) return EDS_ERR_DEVICE_NOT_FOUND;
            camera.open = true;
            return EDS_ERR_OK;
        }

        public static uint EdsCloseSession(IntPtr inCameraRef)
        {
            var camera = Get<CameraObject>(inCameraRef);
            if (camera == null) return EDS_ERR_INVALID_HANDLE;
            camera.open = false;
            return EDS_ERR_OK;
        }

        private static CameraObject OpenCamera(IntPtr inRef, out uint err)
        {
            var camera = Get<CameraObject>(inRef);
            err = camera == null ? EDS_ERR_INVALID_HANDLE : !camera.open ? EDS_ERR_SESSION_NOT_OPEN : EDS_ERR_OK;
            return err == EDS_ERR_OK ? camera : null;
        }

        public static uint EdsGetPropertySize(IntPtr inRef, uint inPropertyID, int inParam, out EdsDataType outDataType, out int outSize)
        {
            outDataType = EdsDataType.UInt32;
            outSize = 4;
            uint err;
            var camera = OpenCamera(inRef, out err);
            if (camera == null) return err;
            if (inPropertyID == PropID_ProductName || inPropertyID == PropID_BodyIDEx)
            {
                outDataType = EdsDataType.String;
                // String properties report a fixed size of 32 rather than the length of their
                // value.
                outSize = 32;
                return EDS_ERR_OK;
            }
            return camera.properties.ContainsKey(inPropertyID) ? EDS_ERR_OK : EDS_ERR_PROPERTIES_UNAVAILABLE;
        }

        public static uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, out uint outPropertyData)
        {
            outPropertyData = 0;
            uint err;
            var camera = OpenCamera(inRef, out err);
            if (camera == null) return err;
            return camera.properties.TryGetValue(inPropertyID, out outPropertyData) ? EDS_ERR_OK : EDS_ERR_PROPERTIES_UNAVAILABLE;
        }

        /// <summary>
        /// Any property ID gives the computer's current local time with Milliseconds left 0, unlike
        /// the SDK, which answers with the camera's own clock.
        /// </summary>
        public static uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, out EdsTime outPropertyData)
        {
            var now = DateTime.Now;
            outPropertyData = new EdsTime { Year = now.Year, Month = now.Month, Day = now.Day, Hour = now.Hour, Minute = now.Minute, Second = now.Second };
            uint err;
            return OpenCamera(inRef, out err) == null ? err : EDS_ERR_OK;
        }

        public static uint EdsGetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, out string outPropertyData)
        {
            outPropertyData = null;
            uint err;
            var camera = OpenCamera(inRef, out err);
            if (camera == null) return err;
            if (inPropertyID == PropID_ProductName) outPropertyData = "Canon EOS stand-in";
            else if (inPropertyID == PropID_BodyIDEx) outPropertyData = Path.GetFileName(camera.folder.TrimEnd('/', '\\'));
            else return EDS_ERR_PROPERTIES_UNAVAILABLE;
            return EDS_ERR_OK;
        }

        /// <summary>
        /// The size and inParam are ignored and the value is read as a uint; a property with no
        /// offered list takes any value.
        /// </summary>
        public static uint EdsSetPropertyData(IntPtr inRef, uint inPropertyID, int inParam, int inPropertySize, object inPropertyData)
        {
            uint err;
            var camera = OpenCamera(inRef, out err);
            if (camera == null) return err;
            if (!camera.properties.ContainsKey(inPropertyID)) return EDS_ERR_PROPERTIES_UNAVAILABLE;
            var value = Convert.ToUInt32(inPropertyData);
            int[] offered;
            if (Offered.TryGetValue(inPropertyID, out offered) && !offered.Contains((int)value)) return EDS_ERR_INVALID_PARAMETER;
            camera.properties[inPropertyID] = value;
            return EDS_ERR_OK;
        }

        public static uint EdsGetPropertyDesc(IntPtr inRef, uint inPropertyID, ref EdsPropertyDesc outPropertyDesc)
        {
            outPropertyDesc = new EdsPropertyDesc { PropDesc = new int[128] };
            uint err;
            var camera = OpenCamera(inRef, out err);
            if (camera == null) return err;
            int[] offered;
            if (Offered.TryGetValue(inPropertyID, out offered))
            {
                outPropertyDesc.NumElements = offered.Length;
                Array.Copy(offered, outPropertyDesc.PropDesc, offered.Length);
            }
            return EDS_ERR_OK;
        }

        /// <summary>Take picture: the next frame is ready for the next live-view download.</summary>
        public static uint EdsSendCommand(IntPtr inCameraRef, uint inCommand, int inParam)
        {
            uint err;
            var camera = OpenCamera(inCameraRef, out err);
            if (camera == null) return err;
            return inCommand == CameraCommand_TakePicture ? EDS_ERR_OK : EDS_ERR_NOT_SUPPORTED;
        }

        public static uint EdsCreateMemoryStream(uint inBufferSize, out IntPtr outStream)
        {
            outStream = Add(new StreamObject());
            return EDS_ERR_OK;
        }

        public static uint EdsCreateEvfImageRef(IntPtr inStreamRef, out IntPtr outEvfImageRef)
        {
            outEvfImageRef = IntPtr.Zero;
            var stream = Get<StreamObject>(inStreamRef);
            if (stream == null) return EDS_ERR_INVALID_HANDLE;
            outEvfImageRef = Add(new EvfImage { stream = stream });
            return EDS_ERR_OK;
        }

        /// <summary>Writes the camera's next frame, as JPEG, into the image's stream.</summary>
        public static uint EdsDownloadEvfImage(IntPtr inCameraRef, IntPtr outEvfImageRef)
        {
            uint err;
            var camera = OpenCamera(inCameraRef, out err);
            if (camera == null) return err;
            var evf = Get<EvfImage>(outEvfImageRef);
            if (evf == null) return EDS_ERR_INVALID_HANDLE;
            if (camera.properties[PropID_Evf_OutputDevice] != EvfOutputDevice_PC) return EDS_ERR_OBJECT_NOTREADY;
            var frames = Frames(camera.folder);
            if (frames.Length == 0) return EDS_ERR_DEVICE_NOT_FOUND;
            var file = frames[camera.next++ % frames.Length];
            try
            {
                using (var image = Image.FromFile(file))
                {
                    evf.stream.data.SetLength(0);
                    image.Save(evf.stream.data, ImageFormat.Jpeg);
                }
            }
            catch
            {
                return EDS_ERR_INTERNAL_ERROR;
            }
            return EDS_ERR_OK;
        }

        /// <summary>
        /// The SDK gives a pointer into the stream's own buffer, but this stub copies the current
        /// bytes into a fresh unmanaged block and frees the block from the previous call. A pointer
        /// from an earlier call therefore becomes invalid, and a later download is not seen until
        /// EdsGetPointer is called again.
        /// </summary>
        public static uint EdsGetPointer(IntPtr inStreamRef, out IntPtr outPointer)
        {
            outPointer = IntPtr.Zero;
            var stream = Get<StreamObject>(inStreamRef);
            if (stream == null) return EDS_ERR_INVALID_HANDLE;
            if (stream.pointer != IntPtr.Zero) Marshal.FreeHGlobal(stream.pointer);
            var bytes = stream.data.ToArray();
            stream.pointer = Marshal.AllocHGlobal(Math.Max(1, bytes.Length));
            Marshal.Copy(bytes, 0, stream.pointer, bytes.Length);
            outPointer = stream.pointer;
            return EDS_ERR_OK;
        }

        public static uint EdsGetLength(IntPtr inStreamRef, out uint outLength)
        {
            outLength = 0;
            var stream = Get<StreamObject>(inStreamRef);
            if (stream == null) return EDS_ERR_INVALID_HANDLE;
            outLength = (uint)stream.data.Length;
            return EDS_ERR_OK;
        }
    }
}
