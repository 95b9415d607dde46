using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using Common;

namespace AdvanceEngine
{
    /// <summary>
    /// Describes a camera found by the camera factory.
    /// </summary>
    public class CameraInformation
    {
        public string id;
        public string type;
        public string name;
    }

    /// <summary>
    /// A camera of a scanner: connection, live video, triggered scan capture, exposure and data flash.
    /// </summary>
    internal abstract class Camera
    {
        protected List<Image> images = new List<Image>();
        private string m_Alias;

        protected Camera(string _cameraID)
        {
            cameraID = _cameraID;
        }

        internal string cameraID { get; private set; }
        internal string alias
        {
            get { return string.IsNullOrEmpty(m_Alias) ? model + " (" + cameraID + ")" : m_Alias; }
            set { m_Alias = value; }
        }
        internal abstract string makeName { get; }
        internal abstract string model { get; }
        internal Size resolution { get; set; }

        #region Connection

        internal abstract bool Connect();
        internal abstract bool Disconnect();
        internal abstract bool IsConnected();

        #endregion

        #region Video

        internal virtual bool SupportsVideo() { return true; }
        protected bool videoRunning;
        internal abstract bool StartVideo();
        internal virtual bool StopVideo()
        {
            videoRunning = false;
            return true;
        }
        internal bool IsVideoRunning() { return videoRunning; }
        internal abstract bool CaptureVideoImage(ref Bitmap bmp);

        #endregion

        #region Scan capture

        /// <summary>
        /// Prepares the camera to take one image per projected pattern.
        /// </summary>
        internal virtual bool EnterScanMode()
        {
            ClearImages();
            return IsConnected();
        }
        internal virtual void LeaveScanMode() { }
        internal virtual void PreCaptureScanImage() { }
        internal abstract void CaptureScanImage();
        internal abstract void PostCaptureScanImage();

        /// <summary>
        /// Hands over the images taken since scan mode was entered.
        /// </summary>
        internal List<Image> GetImages()
        {
            var ret = images;
            images = new List<Image>();
            return ret;
        }

        protected void ClearImages()
        {
            foreach (var img in images) img.Dispose();
            images.Clear();
        }

        #endregion

        #region Exposure

        /// <summary>The exposure time in milliseconds.</summary>
        internal abstract float exposureTime { get; set; }
        internal abstract bool GetExposureInfo(ref double min, ref double current, ref double max);

        /// <summary>The exposure settings as text, as kept for the texture capture.</summary>
        internal virtual string GetExposure()
        {
            return exposureTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        internal virtual void SetExposure(string exposure)
        {
            float value;
            if (float.TryParse(exposure, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                exposureTime = value;
        }

        /// <summary>
        /// The exposures offered for the texture capture, as GetExposure gives them: evenly spread over the camera's range.
        /// </summary>
        internal virtual List<string> GetValidTextureExposures()
        {
            double min = 0, current = 0, max = 0;
            if (!GetExposureInfo(ref min, ref current, ref max)) return null;
            int steps = Math.Max(2, Properties.Settings.Default.Cameras_PointGrey_TextureExposureSteps);
            return Enumerable.Range(0, steps).Select(i => ((float)(min + (max - min) * i / (steps - 1)))
                .ToString(System.Globalization.CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>
        /// Stores the camera's white balance (for a PT Grey camera, the one Connect brought back from its memory channel) as the scanner's value.
        /// </summary>
        internal virtual void UpdateWhiteBalance(ref uint whiteBalance) { }

        internal virtual bool AreSettingsEqual(Camera other)
        {
            return other != null && Math.Abs(other.exposureTime - exposureTime) < 0.01;
        }
        internal virtual void CopySettingsTo(Camera other)
        {
            other.exposureTime = exposureTime;
        }
        internal virtual bool SaveSettings() { return true; }

        #endregion

        #region Data flash

        internal virtual bool SupportsDataFlash() { return false; }
        internal virtual bool DataFlashRead(Stream s) { return false; }
        internal virtual bool DataFlashWrite(Stream s) { return false; }

        #endregion
    }

    /// <summary>
    /// Finds the cameras of each type and hands out one Camera object for each.
    /// </summary>
    internal static class CameraFactory
    {
        static readonly Dictionary<string, Camera> cameras = new Dictionary<string, Camera>();

        internal static List<string> camerasTypes
        {
            get { return new List<string> { CameraPTGrey.Make, CameraCanon.Make, CameraWIA.Make }; }
        }

        internal static List<CameraInformation> GetCameraList(string cameraType)
        {
            switch (cameraType)
            {
                case CameraPTGrey.Make: return CameraPTGrey.GetCameraList();
                case CameraCanon.Make: return CameraCanon.GetCameraList();
                case CameraWIA.Make: return CameraWIA.GetCameraList();
                default: return new List<CameraInformation>();
            }
        }

        /// <summary>
        /// The camera with this id, or null if there is none.
        /// </summary>
        internal static Camera Get(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return null;
            lock (cameras)
            {
                Camera camera;
                if (cameras.TryGetValue(id, out camera)) return camera;
                var type = id.Split(':')[0];
                if (!GetCameraList(type).Any(c => c.id == id)) return null;
                switch (type)
                {
                    case CameraPTGrey.Make: camera = new CameraPTGrey(id); break;
                    case CameraCanon.Make: camera = new CameraCanon(id); break;
                    case CameraWIA.Make: camera = new CameraWIA(id); break;
                }
                if (camera != null) cameras[id] = camera;
                return camera;
            }
        }

        /// <summary>
        /// A camera is busy while it is connected for a scanner.
        /// </summary>
        internal static bool IsCameraBusy(string id)
        {
            lock (cameras)
            {
                Camera camera;
                return cameras.TryGetValue(id, out camera) && camera.IsConnected();
            }
        }

        internal static void Exit()
        {
            lock (cameras)
            {
                foreach (var camera in cameras.Values) camera.Disconnect();
                cameras.Clear();
            }
        }
    }
}
