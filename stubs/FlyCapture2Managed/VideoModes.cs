// Stand-in for the camera SDK's (FlyCapture2Managed) video modes: the stand-in camera has no
// standard (IIDC) video mode, only Format7 mode 0 over its whole 1296x964 frame, which keeps the
// image settings it is given (pixel format, area, speed).
using System;

namespace FlyCapture2Managed
{
    public enum VideoMode
    {
        VideoMode160x120Yuv444, VideoMode320x240Yuv422, VideoMode640x480Yuv411, VideoMode640x480Yuv422, VideoMode640x480Rgb,
        VideoMode640x480Y8, VideoMode640x480Y16, VideoMode800x600Yuv422, VideoMode800x600Rgb, VideoMode800x600Y8, VideoMode800x600Y16,
        VideoMode1024x768Yuv422, VideoMode1024x768Rgb, VideoMode1024x768Y8, VideoMode1024x768Y16, VideoMode1280x960Yuv422,
        VideoMode1280x960Rgb, VideoMode1280x960Y8, VideoMode1280x960Y16, VideoMode1600x1200Yuv422, VideoMode1600x1200Rgb,
        VideoMode1600x1200Y8, VideoMode1600x1200Y16, VideoModeFormat7, NumberOfVideoModes
    }

    public enum FrameRate
    {
        FrameRate1_875, FrameRate3_75, FrameRate7_5, FrameRate15, FrameRate30, FrameRate60, FrameRate120, FrameRate240,
        FrameRateFormat7, NumberOfFrameRates
    }

    public class Format7Info
    {
        public Mode mode;
        public uint maxWidth;
        public uint maxHeight;
        public uint pixelFormatBitField;
    }

    public partial class ManagedCamera
    {
        private const PixelFormat Format7PixelFormats = PixelFormat.PixelFormatRaw8 | PixelFormat.PixelFormatMono8 | PixelFormat.PixelFormatBgr;
        private readonly Format7ImageSettings _format7 = new Format7ImageSettings {mode = Mode.Mode0, width = Width, height = Height, pixelFormat = PixelFormat.PixelFormatRaw8};
        private float _format7Speed = 100f;

        public void GetVideoModeAndFrameRate(ref VideoMode mode, ref FrameRate rate)
        {
            ThrowIfLost();
            mode = VideoMode.VideoModeFormat7;
            rate = FrameRate.FrameRateFormat7;
        }

        /// <summary>Whether the camera can run a standard mode at a rate: never, here.</summary>
        public bool GetVideoModeAndFrameRateInfo(VideoMode mode, FrameRate rate)
        {
            ThrowIfLost();
            return false;
        }

        /// <summary>
        /// Every mode is refused here with FC2Exception once the connection check passes, so only
        /// Format7 settings can change the image; the SDK's call switches the camera to a mode it
        /// supports.
        /// </summary>
        public void SetVideoModeAndFrameRate(VideoMode mode, FrameRate rate)
        {
            ThrowIfLost();
            throw new FC2Exception(ErrorType.Failed, "Video mode not supported");
        }

        public Format7Info GetFormat7Info(Mode mode, ref bool supported)
        {
            ThrowIfLost();
            supported = mode == Mode.Mode0;
            return new Format7Info {mode = mode, maxWidth = Width, maxHeight = Height, pixelFormatBitField = supported ? (uint) Format7PixelFormats : 0};
        }

        public void GetFormat7Configuration(Format7ImageSettings settings, ref uint packetSize, ref float percentSpeed)
        {
            ThrowIfLost();
            settings.mode = _format7.mode;
            settings.offsetX = _format7.offsetX;
            settings.offsetY = _format7.offsetY;
            settings.width = _format7.width;
            settings.height = _format7.height;
            settings.pixelFormat = _format7.pixelFormat;
            // SetFormat7Configuration drops any packet size it is given, so this always reads back
            // 1296 × 3 = 3888 bytes; the SDK reports the packet size in use.
            packetSize = Width*3;
            percentSpeed = _format7Speed;
        }

        public void SetFormat7Configuration(Format7ImageSettings settings, float percentSpeed)
        {
            ThrowIfLost();
            bool valid = false;
            ValidateFormat7Settings(settings, ref valid);
            if (!valid || settings.mode != Mode.Mode0 || (settings.pixelFormat & Format7PixelFormats) != settings.pixelFormat)
                throw new FC2Exception(ErrorType.Failed, "Invalid Format7 settings");
            _format7.mode = settings.mode;
            _format7.offsetX = settings.offsetX;
            _format7.offsetY = settings.offsetY;
            _format7.width = settings.width;
            _format7.height = settings.height;
            _format7.pixelFormat = settings.pixelFormat;
            _format7Speed = percentSpeed;
        }
    }
}
