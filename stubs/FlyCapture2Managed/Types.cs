// Stand-in for the camera SDK's (FlyCapture2Managed) settings, property and error types: only the
// members the readers call, holding what they are given.
using System;

namespace FlyCapture2Managed
{
    public enum Mode { Mode0, Mode1, Mode2 }

    /// <summary>Raw8 images from this stand-in already hold 24-bit BGR pixels. One bit each, as a camera lists those it supports in one bit field.</summary>
    [Flags]
    public enum PixelFormat : uint
    {
        PixelFormatRaw8 = 1, PixelFormatBgr = 2, PixelFormatMono8 = 4, PixelFormatMono16 = 8, PixelFormatRaw16 = 16, PixelFormatRgb8 = 32,
        PixelFormat444Yuv8 = 64, PixelFormat422Yuv8 = 128, PixelFormat411Yuv8 = 256, PixelFormatRgbu = 512, PixelFormatBgru = 1024
    }

    public enum ColorProcessingAlgorithm { Default, NearestNeighbor, IPP }

    public enum PropertyType { Brightness, AutoExposure, Sharpness, WhiteBalance, Gamma, Shutter, Gain, FrameRate, Temperature }

    public enum ErrorType { Failed, NotConnected, NotFound, Timeout, DisconnectedCamera, ImageConsistencyError }

    public class FC2Exception : Exception
    {
        public FC2Exception(ErrorType type, string message) : base(message)
        {
            Type = type;
        }

        public ErrorType Type { get; private set; }
    }

    /// <summary>Names a camera on the bus: here, the folder its frames come from.</summary>
    public class ManagedPGRGuid
    {
        internal string Folder;
    }

    public class TriggerMode
    {
        public bool onOff;
        public uint mode;
        public uint parameter;
        public uint source;
    }

    public class Format7ImageSettings
    {
        public Mode mode;
        public uint offsetX;
        public uint offsetY;
        public uint width;
        public uint height;
        public PixelFormat pixelFormat;
    }

    public class Format7PacketInfo
    {
        public uint recommendedBytesPerPacket;
    }

    public class CameraProperty
    {
        public CameraProperty(PropertyType type)
        {
            this.type = type;
        }

        public PropertyType type;
        public bool present;
        public bool absControl;
        public bool onOff;
        public bool autoManualMode;
        public float absValue;
        public uint valueA;
        public uint valueB;
    }

    public class CameraPropertyInfo
    {
        public CameraPropertyInfo(PropertyType type)
        {
            this.type = type;
        }

        public PropertyType type;
        public bool present;
        public bool absValSupported;
        public float absMin;
        public float absMax;
        public uint min;
        public uint max;
    }

    public class CameraInfo
    {
        public uint serialNumber;
        public string modelName;
        public string vendorName;
        public bool isColorCamera;
        /// <summary>
        /// GetCameraInfo never sets this, so it stays 0 in this stub, while the SDK fills in the
        /// version the camera reports.
        /// </summary>
        public uint iidcVersion;
    }

    public class EmbeddedImageInfoProperty
    {
        /// <summary>
        /// Every embedded item reads as available in this stub, whereas with the SDK it depends on
        /// what the camera offers.
        /// </summary>
        public bool available = true;
        public bool onOff;
    }

    public class EmbeddedImageInfo
    {
        public EmbeddedImageInfoProperty frameCounter = new EmbeddedImageInfoProperty();
    }

    public struct ImageMetadata
    {
        public uint embeddedFrameCounter;
    }

    public delegate void ImageEventDelegate(ManagedImage image);
}
