// Stand-in for the Windows Image Acquisition (WIA) still-camera wrapper (namespace IWIA); the camera is
// a device. The one camera is the folder named by the environment variable WIA_FRAMES: each picture taken
// is its next image, in name order and over again. Aperture (f-number x 100) and exposure time (units of
// 1/10000 s) take the values the camera lists.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace IWIA
{
    public class WiaDeviceInfo
    {
        public string DeviceID { get; internal set; }
        public string Name { get; internal set; }
        internal string folder;

        public WiaDevice Connect()
        {
            if (!Directory.Exists(folder)) throw new WiaException("The device is not connected: " + DeviceID);
            return new WiaDevice(folder);
        }
    }

    public static class WiaDeviceManager
    {
        public static List<WiaDeviceInfo> DeviceInfos
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("WIA_FRAMES");
                var list = new List<WiaDeviceInfo>();
                if (WiaDevice.Frames(folder).Length > 0)
                    list.Add(new WiaDeviceInfo { DeviceID = "WIA:" + Path.GetFileName(folder.TrimEnd('/', '\\')), Name = "WIA still camera", folder = folder });
                return list;
            }
        }
    }

    public class WiaException : Exception
    {
        public WiaException(string message) : base(message) { }
    }

    public class WiaDevice
    {
        private readonly string folder;
        private int next;
        private uint aperture = 400, exposureTime = 167;

        internal WiaDevice(string folder) { this.folder = folder; }

        internal static string[] Frames(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return new string[0];
            var ext = new[] { ".jpg", ".jpeg", ".png", ".bmp" };
            return Directory.GetFiles(folder).Where(f => ext.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray();
        }

        public uint[] ApertureValues { get { return new uint[] { 280, 400, 560, 800, 1100 }; } }
        public uint[] ExposureTimeValues { get { return new uint[] { 40, 83, 167, 333, 667, 1250 }; } }

        public uint Aperture
        {
            get { return aperture; }
            set
            {
                if (!ApertureValues.Contains(value)) throw new WiaException("Aperture not supported: " + value);
                aperture = value;
            }
        }

        public uint ExposureTime
        {
            get { return exposureTime; }
            set
            {
                if (!ExposureTimeValues.Contains(value)) throw new WiaException("Exposure time not supported: " + value);
                exposureTime = value;
            }
        }

        /// <summary>Takes a picture: the folder's next image.</summary>
        public Image TakePicture()
        {
            var frames = Frames(folder);
            if (frames.Length == 0) throw new WiaException("The device is not connected");
            using (var img = Image.FromFile(frames[next++ % frames.Length])) return new Bitmap(img);
        }
    }
}
