// Stand-in for the camera SDK's (FlyCapture2Managed) bus manager and camera; the camera is a
// device. A camera is a folder named by the environment variable FLYCAPTURE_FRAMES (several folders,
// separated by the path separator, are several cameras): its images, in name order and over again from the first, are the camera's frames, each 1296x964
// 24-bit BGR. With no variable, no folder or no image in it there is no camera; a folder that
// goes away while connected is a lost camera. A frame is served per software trigger (register
// 0x62C) to RetrieveBuffer, or, after StartCapture(callback), one per image event. The camera's data
// flash is the file .dataflash in its folder. A camera comes up connected with its default settings
// (properties); those saved to a memory channel are kept in the file .channelN of its folder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace FlyCapture2Managed
{
    public class ManagedBusManager : IDisposable
    {
        private static readonly string[] Extensions = {".png", ".bmp", ".jpg", ".jpeg", ".tif", ".tiff", ".gif"};

        /// <summary>FLYCAPTURE_FRAMES may name several folders, separated by the path separator: one camera each.</summary>
        private static string[] Folders()
        {
            var value = Environment.GetEnvironmentVariable("FLYCAPTURE_FRAMES") ?? string.Empty;
            return value.Split(Path.PathSeparator).Where(f => FrameFiles(f).Length > 0).ToArray();
        }

        public uint GetNumOfCameras()
        {
            return (uint) Folders().Length;
        }

        public ManagedPGRGuid GetCameraFromIndex(uint index)
        {
            var folders = Folders();
            if (index >= folders.Length)
            {
                throw new FC2Exception(ErrorType.NotFound, "No camera at index " + index);
            }
            return new ManagedPGRGuid {Folder = folders[index]};
        }

        internal static string[] FrameFiles(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return new string[0];
            }
            return Directory.GetFiles(folder)
                .Where(f => Extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray();
        }

        public void Dispose()
        {
        }
    }

    public partial class ManagedCamera : IDisposable
    {
        private const int Width = 1296;
        private const int Height = 964;
        private const uint SoftwareTriggerRegister = 0x62C;
        /// <summary>Data flash: register 0x1240 reads bit 31 (present) and its size in bytes; 0x1244 reads its offset.</summary>
        private const uint DataFlashCtrl = 0x1240, DataFlashData = 0x1244, DataFlashBase = 0x100000, DataFlashSize = 0x40000;
        /// <summary>Time between image events, as a projector gate triggering the camera.</summary>
        private const int EventIntervalMs = 100;

        private readonly Dictionary<uint, uint> _registers = new Dictionary<uint, uint>();
        private readonly Dictionary<PropertyType, CameraProperty> _properties = new Dictionary<PropertyType, CameraProperty>();
        private readonly object _lock = new object();
        private string _folder;
        private string[] _files;
        private int _next;
        private uint _frameCounter;
        private int _triggers;
        private TriggerMode _triggerMode = new TriggerMode();
        private EmbeddedImageInfo _embedded = new EmbeddedImageInfo();
        private Thread _events;
        private volatile bool _capturing;

        public void Connect(ManagedPGRGuid guid)
        {
            _files = ManagedBusManager.FrameFiles(guid.Folder);
            if (_files.Length == 0)
            {
                throw new FC2Exception(ErrorType.NotFound, "Camera not found");
            }
            _folder = guid.Folder;
            _next = 0;
            _properties.Clear();
        }

        public void Disconnect()
        {
            StopCapture();
            _folder = null;
        }

        public bool IsConnected()
        {
            return _folder != null && Directory.Exists(_folder);
        }

        public TriggerMode GetTriggerMode()
        {
            return new TriggerMode {onOff = _triggerMode.onOff, mode = _triggerMode.mode, parameter = _triggerMode.parameter, source = _triggerMode.source};
        }

        public void SetTriggerMode(TriggerMode mode)
        {
            _triggerMode = mode;
        }

        public Format7PacketInfo ValidateFormat7Settings(Format7ImageSettings settings, ref bool valid)
        {
            valid = settings.offsetX + settings.width <= Width && settings.offsetY + settings.height <= Height;
            return new Format7PacketInfo {recommendedBytesPerPacket = Width*3};
        }

        public void SetFormat7Configuration(Format7ImageSettings settings, uint packetSize)
        {
            SetFormat7Configuration(settings, 100f);
        }

        public void SetProperty(CameraProperty property)
        {
            _properties[property.type] = property;
        }

        /// <summary>The property as last set; unset, the camera's default (shutter 16.66 ms, white balance 550/810).</summary>
        public CameraProperty GetProperty(PropertyType type)
        {
            CameraProperty p;
            if (_properties.TryGetValue(type, out p))
            {
                return p;
            }
            return new CameraProperty(type) {present = type != PropertyType.Temperature, absControl = true, onOff = true, absValue = type == PropertyType.Shutter ? 16.66f : 0,
                valueA = type == PropertyType.WhiteBalance ? 550u : 0, valueB = type == PropertyType.WhiteBalance ? 810u : 0};
        }

        public CameraPropertyInfo GetPropertyInfo(PropertyType type)
        {
            return new CameraPropertyInfo(type) {present = true, absValSupported = true, absMin = type == PropertyType.Shutter ? 0.05f : 0,
                absMax = type == PropertyType.Shutter ? 200f : 1023, min = 0, max = 1023};
        }

        /// <summary>A colour camera; its serial number is taken from its folder's name.</summary>
        public CameraInfo GetCameraInfo()
        {
            ThrowIfLost();
            return new CameraInfo {serialNumber = (uint) (Path.GetFileName(_folder.TrimEnd('/')).GetHashCode() & 0x7FFFFFFF),
                modelName = "Stand-in camera", vendorName = "Stand-in", isColorCamera = true};
        }

        /// <summary>Register blocks; those in the data flash (from DataFlashBase) are kept in the file .dataflash of the camera's folder.</summary>
        public void ReadRegisterBlock(ushort addressHigh, uint addressLow, uint[] buffer)
        {
            ThrowIfLost();
            var flash = File.Exists(FlashFile) ? File.ReadAllBytes(FlashFile) : new byte[0];
            for (var i = 0; i < buffer.Length; i++)
            {
                var at = (long) (addressLow - DataFlashBase) + 4*i;
                buffer[i] = at >= 0 && at + 4 <= flash.Length ? BitConverter.ToUInt32(flash, (int) at) : ReadRegister(addressLow + (uint) (4*i));
            }
        }

        public void WriteRegisterBlock(ushort addressHigh, uint addressLow, uint[] buffer)
        {
            ThrowIfLost();
            if (addressLow < DataFlashBase)
            {
                for (var i = 0; i < buffer.Length; i++) WriteRegister(addressLow + (uint) (4*i), buffer[i]);
                return;
            }
            var flash = File.Exists(FlashFile) ? File.ReadAllBytes(FlashFile) : new byte[0];
            var end = (int) (addressLow - DataFlashBase) + 4*buffer.Length;
            if (end > DataFlashSize) throw new FC2Exception(ErrorType.Failed, "Past the end of the data flash");
            if (flash.Length < end) Array.Resize(ref flash, end);
            for (var i = 0; i < buffer.Length; i++) BitConverter.GetBytes(buffer[i]).CopyTo(flash, (int) (addressLow - DataFlashBase) + 4*i);
            File.WriteAllBytes(FlashFile, flash);
        }

        private string FlashFile
        {
            get { return Path.Combine(_folder, ".dataflash"); }
        }

        /// <summary>Saves the camera's properties to a memory channel, a line each in the file .channelN of its folder.</summary>
        public void SaveToMemoryChannel(uint channel)
        {
            ThrowIfLost();
            File.WriteAllLines(Path.Combine(_folder, ".channel" + channel), _properties.Values.Select(p => string.Join(" ", p.type, p.present, p.absControl,
                p.onOff, p.autoManualMode, p.absValue.ToString("R", CultureInfo.InvariantCulture), p.valueA, p.valueB)));
        }

        /// <summary>Sets the properties saved to a memory channel; a channel never saved changes nothing.</summary>
        public void RestoreFromMemoryChannel(uint channel)
        {
            ThrowIfLost();
            var file = Path.Combine(_folder, ".channel" + channel);
            if (!File.Exists(file))
            {
                return;
            }
            foreach (var w in File.ReadAllLines(file).Select(l => l.Split(' ')))
            {
                SetProperty(new CameraProperty((PropertyType) Enum.Parse(typeof(PropertyType), w[0])) {present = bool.Parse(w[1]), absControl = bool.Parse(w[2]),
                    onOff = bool.Parse(w[3]), autoManualMode = bool.Parse(w[4]), absValue = float.Parse(w[5], CultureInfo.InvariantCulture),
                    valueA = uint.Parse(w[6]), valueB = uint.Parse(w[7])});
            }
        }

        public EmbeddedImageInfo GetEmbeddedImageInfo()
        {
            return _embedded;
        }

        public void SetEmbeddedImageInfo(EmbeddedImageInfo info)
        {
            _embedded = info;
        }

        public uint ReadRegister(uint address)
        {
            ThrowIfLost();
            uint value;
            lock (_lock)
            {
                if (address == DataFlashCtrl) return 0x80000000 | DataFlashSize;
                if (address == DataFlashData) return DataFlashBase;
                return _registers.TryGetValue(address, out value) ? value : 0;
            }
        }

        /// <summary>Bit 31 written to 0x62C fires a software trigger; the bit reads back clear (ready).</summary>
        public void WriteRegister(uint address, uint value)
        {
            ThrowIfLost();
            lock (_lock)
            {
                if (address == SoftwareTriggerRegister && (value >> 31) != 0)
                {
                    _triggers++;
                    value &= 0x7FFFFFFF;
                }
                _registers[address] = value;
            }
        }

        public void StartCapture()
        {
            ThrowIfLost();
            _capturing = true;
        }

        public void StartCapture(ImageEventDelegate callback)
        {
            StartCapture();
            _events = new Thread(() =>
            {
                using (var image = new ManagedImage())
                {
                    while (_capturing && IsConnected())
                    {
                        Thread.Sleep(EventIntervalMs);
                        if (!_capturing)
                        {
                            break;
                        }
                        try
                        {
                            NextFrame(image);
                        }
                        catch (FC2Exception)
                        {
                            break;
                        }
                        callback(image);
                    }
                }
            }) {IsBackground = true};
            _events.Start();
        }

        public void StopCapture()
        {
            _capturing = false;
            var events = _events;
            _events = null;
            if (events != null && events != Thread.CurrentThread)
            {
                events.Join();
            }
        }

        /// <summary>In software trigger mode (source 7) a frame needs a trigger fired first.</summary>
        public void RetrieveBuffer(ManagedImage image)
        {
            ThrowIfLost();
            if (!_capturing)
            {
                throw new FC2Exception(ErrorType.Failed, "Capture not started");
            }
            lock (_lock)
            {
                if (_triggerMode.onOff && _triggerMode.source == 7)
                {
                    if (_triggers == 0)
                    {
                        throw new FC2Exception(ErrorType.Timeout, "No trigger");
                    }
                    _triggers--;
                }
            }
            NextFrame(image);
        }

        /// <summary>Puts the next file of the folder into the image as 1296x964 24-bit BGR.</summary>
        private unsafe void NextFrame(ManagedImage image)
        {
            var file = _files[_next];
            _next = (_next + 1)%_files.Length;
            using (var frame = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                try
                {
                    using (var source = new Bitmap(file))
                    using (var graphics = Graphics.FromImage(frame))
                    {
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                        graphics.DrawImage(source, new Rectangle(0, 0, Width, Height));
                    }
                }
                catch (Exception e) when (!(e is FC2Exception))
                {
                    ThrowIfLost();
                    throw new FC2Exception(ErrorType.ImageConsistencyError, "Frame could not be read: " + file);
                }
                var bits = frame.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                try
                {
                    image.SetPixels(Width, Height, (uint) bits.Stride, PixelFormat.PixelFormatRaw8, (byte*) bits.Scan0);
                }
                finally
                {
                    frame.UnlockBits(bits);
                }
            }
            image.imageMetadata = new ImageMetadata {embeddedFrameCounter = _embedded.frameCounter.onOff ? _frameCounter : 0};
            _frameCounter++;
        }

        private void ThrowIfLost()
        {
            if (_folder == null)
            {
                throw new FC2Exception(ErrorType.NotConnected, "Camera not connected");
            }
            if (!Directory.Exists(_folder))
            {
                throw new FC2Exception(ErrorType.DisconnectedCamera, "Camera was disconnected");
            }
        }

        public void Dispose()
        {
            StopCapture();
        }
    }
}
