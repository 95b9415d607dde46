/*
 * Drives a still camera through Windows Image Acquisition behind the scanner's Camera interface.
 * Connect finds the device by ID, builds text-label lookups for its aperture and exposure values,
 * and takes one picture to learn the resolution. During a scan, CaptureScanImage takes a picture
 * and PostCaptureScanImage files it. The "video" frames are also pictures taken on demand.
 * Exposure is set either by a label from the lookups or by the nearest value the device offers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

using Common;
using Common.Resources;
using IWIA;

namespace AdvanceEngine
{
    /// <summary>
    /// A still camera reached through Windows Image Acquisition: each image is a picture taken.
    /// </summary>
    internal class CameraWIA : Camera
    {
        /// <summary>
        /// Reported as the camera type, and as the model until a device is connected.
        /// </summary>
        internal const string Make = "WIA";

        WiaDevice device;
        /// <summary>
        /// Replaced by the device's name on a successful Connect.
        /// </summary>
        string modelName = Make;
        /// <summary>
        /// Maps aperture labels to the device's raw values; it stays empty until Connect fills it.
        /// </summary>
        internal Dictionary<string, uint> m_UsableApertureLookup = new Dictionary<string, uint>();
        /// <summary>
        /// Maps shutter-speed labels to the device's raw exposure values; it stays empty until
        /// Connect fills it.
        /// </summary>
        internal Dictionary<string, uint> m_UsableShutterSpeedLookup = new Dictionary<string, uint>();

        internal CameraWIA(string _cameraID) : base(_cameraID)
        {
        }

        internal static List<CameraInformation> GetCameraList()
        {
            // Each WIA device is listed under its DeviceID, which Connect later matches against
            // cameraID.
            return WiaDeviceManager.DeviceInfos.Select(d => new CameraInformation { id = d.DeviceID, type = Make, name = d.Name }).ToList();
        }

        internal override string makeName { get { return Make; } }
        internal override string model { get { return modelName; } }

        internal override bool Connect()
        {
            // An existing connection is kept as it is; the lookups and resolution are not read
            // again.
            if (IsConnected()) return true;
            var info = WiaDeviceManager.DeviceInfos.FirstOrDefault(d => d.DeviceID == cameraID);
            if (info == null) return Report.Error(Errors.Camera_ConnectionError);
            try
            {
                device = info.Connect();
                modelName = info.Name;
                // Raw apertures are in hundredths, and "0.#" drops a zero decimal: 560 becomes
                // "f/5.6", 800 becomes "f/8".
                m_UsableApertureLookup = device.ApertureValues.ToDictionary(v => "f/" + (v / 100.0).ToString("0.#", CultureInfo.InvariantCulture), v => v);
                // Raw exposure is in ten-thousandths of a second, so 80 gives 10000 / 80 = 125,
                // labelled "1/125".
                m_UsableShutterSpeedLookup = device.ExposureTimeValues.ToDictionary(v => "1/" + Math.Round(10000.0 / v).ToString(CultureInfo.InvariantCulture), v => v);
                // The picture is taken only to learn the image size and is disposed at once.
                using (var img = device.TakePicture())
                    resolution = img.Size;
                return true;
            }
            catch (WiaException ex)
            {
                // Clearing the device keeps IsConnected false after a failed attempt.
                device = null;
                return Report.Error(Errors.Camera_ConnectionError + " " + ex.Message);
            }
        }

        internal override bool Disconnect()
        {
            device = null;
            // With the flag cleared, CaptureVideoImage returns false until StartVideo is called
            // again.
            videoRunning = false;
            return true;
        }

        internal override bool IsConnected()
        {
            return device != null;
        }

        #region Images

        internal override bool SupportsVideo() { return false; }

        internal override bool StartVideo()
        {
            // There is no live stream; the flag only allows CaptureVideoImage to take pictures.
            videoRunning = IsConnected();
            return videoRunning;
        }

        internal override bool CaptureVideoImage(ref Bitmap bmp)
        {
            if (!videoRunning) return false;
            bmp = (Bitmap)device.TakePicture();
            return true;
        }

        /// <summary>
        /// Holds the picture from CaptureScanImage until PostCaptureScanImage adds it to images.
        /// </summary>
        Image picture;

        internal override void CaptureScanImage()
        {
            picture = device.TakePicture();
        }

        internal override void PostCaptureScanImage()
        {
            if (picture != null) images.Add(picture);
            // Clearing it means each picture is added once and a skipped capture adds nothing.
            picture = null;
        }

        #endregion

        #region Exposure

        internal string GetAperture()
        {
            // If no label matches the current value, FirstOrDefault yields a default pair and the
            // result is null.
            return m_UsableApertureLookup.FirstOrDefault(a => a.Value == device.Aperture).Key;
        }

        internal void SetAperture(string aperture)
        {
            uint value;
            // A null or unknown label is ignored and leaves the aperture unchanged.
            if (aperture != null && m_UsableApertureLookup.TryGetValue(aperture, out value)) device.Aperture = value;
        }

        internal string GetShutterSpeed()
        {
            return m_UsableShutterSpeedLookup.FirstOrDefault(a => a.Value == device.ExposureTime).Key;
        }

        internal void SetShutterSpeed(string shutterSpeed)
        {
            uint value;
            if (shutterSpeed != null && m_UsableShutterSpeedLookup.TryGetValue(shutterSpeed, out value)) device.ExposureTime = value;
        }

        /// <summary>Milliseconds; set, the nearest exposure time the camera offers.</summary>
        internal override float exposureTime
        {
            // Raw units are tenths of a millisecond, so 80 reads as 8 ms; it reads 0 while
            // disconnected.
            get { return device == null ? 0 : device.ExposureTime / 10f; }
            set
            {
                if (device == null) return;
                // The nearest value wins; ties go to the earlier value in device order. Asking for
                // 7 ms with 80 and 40 offered picks 80, since 8 ms is 1 away and 4 ms is 3.
                device.ExposureTime = device.ExposureTimeValues.OrderBy(v => Math.Abs(v / 10f - value)).First();
            }
        }

        internal override bool GetExposureInfo(ref double min, ref double current, ref double max)
        {
            if (device == null) return false;
            // Converted to milliseconds the same way as the exposureTime getter.
            min = device.ExposureTimeValues.Min() / 10.0;
            max = device.ExposureTimeValues.Max() / 10.0;
            current = exposureTime;
            return true;
        }

        internal override string GetExposure()
        {
            return GetShutterSpeed();
        }

        internal override List<string> GetValidTextureExposures()
        {
            // These are the same labels SetExposure accepts.
            return m_UsableShutterSpeedLookup.Keys.ToList();
        }

        internal override void SetExposure(string exposure)
        {
            SetShutterSpeed(exposure);
        }

        #endregion
    }
}
