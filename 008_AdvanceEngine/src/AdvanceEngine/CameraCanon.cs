/*
 * A Camera that drives a Canon still camera through the Canon SDK. The SDK is set up once in a
 * static flag shared by every instance. A camera's id "Canon:n" holds its position n in the SDK's
 * camera list. Connect opens a session on that camera, reads its name and properties, and sends
 * the live view to the PC. It then downloads one frame to learn the resolution. Both video and
 * scan images come from DownloadFrame, which decodes the current live-view image. Exposure is
 * handled as the camera's own shutter-speed strings held in CanonProperties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using Common;
using Common.Resources;
using EDSDKLib;
using EDSDK = EDSDKLib.EDSDK;

using AdvanceEngine.Properties;

namespace AdvanceEngine
{
    /// <summary>
    /// A still camera run through the Canon SDK; its images come from the live view (EVF) stream.
    /// </summary>
    internal class CameraCanon : Camera
    {
        internal const string Make = "Canon";
        /// <summary>
        /// The flag is set only when initialisation succeeds, so a failed start is tried again on
        /// the next call.
        /// </summary>
        static bool sdkInitialized;

        /// <summary>
        /// IntPtr.Zero means no session is open, and IsConnected and Disconnect depend on it.
        /// </summary>
        internal IntPtr camera = IntPtr.Zero;
        internal CanonProperties properties = new CanonProperties();
        readonly int index;
        string modelName = Make;

        internal CameraCanon(string _cameraID) : base(_cameraID)
        {
            // The number after "Canon:" is parsed, so "Canon:2" gives 2. An id whose tail is not
            // an integer throws here.
            index = int.Parse(_cameraID.Substring(Make.Length + 1));
        }

        static bool InitializeSDK()
        {
            if (!sdkInitialized) sdkInitialized = EDSDK.EdsInitializeSDK() == EDSDK.EDS_ERR_OK;
            return sdkInitialized;
        }

        internal static List<CameraInformation> GetCameraList()
        {
            var list = new List<CameraInformation>();
            IntPtr cameraList;
            int count;
            // If the SDK or the list fails, the result is an empty list rather than an error.
            if (!InitializeSDK() || EDSDK.EdsGetCameraList(out cameraList) != EDSDK.EDS_ERR_OK) return list;
            // Ids are built from each camera's position in the list at this moment, and Connect
            // looks the camera up again by that same position.
            if (EDSDK.EdsGetChildCount(cameraList, out count) == EDSDK.EDS_ERR_OK)
                for (int i = 0; i < count; i++)
                    list.Add(new CameraInformation { id = Make + ":" + i, type = Make, name = Make + " " + i });
            // The list handle is released whether or not the count succeeded.
            EDSDK.EdsRelease(cameraList);
            return list;
        }

        internal override string makeName { get { return Make; } }
        internal override string model { get { return modelName; } }

        #region Connection

        internal override bool Connect()
        {
            if (IsConnected()) return true;
            IntPtr cameraList, cam;
            if (!InitializeSDK() || EDSDK.EdsGetCameraList(out cameraList) != EDSDK.EDS_ERR_OK)
                return Report.Error(Errors.Camera_ConnectionError);
            // The list is released as soon as the child has been taken. The child handle is
            // released on its own, either when the session fails or in Disconnect.
            var err = EDSDK.EdsGetChildAtIndex(cameraList, index, out cam);
            EDSDK.EdsRelease(cameraList);
            if (err != EDSDK.EDS_ERR_OK) return Report.Error(Errors.Camera_ConnectionError);
            if (EDSDK.EdsOpenSession(cam) != EDSDK.EDS_ERR_OK)
            {
                EDSDK.EdsRelease(cam);
                return Report.Error(Errors.Camera_ConnectionError);
            }
            camera = cam;
            string name;
            // If the name cannot be read, the previous name is kept (Make at first).
            if (EDSDK.EdsGetPropertyData(camera, EDSDK.PropID_ProductName, 0, out name) == EDSDK.EDS_ERR_OK) modelName = name;
            properties.FillCameraProperties(camera);

            // images are taken from the live view
            EDSDK.EdsSetPropertyData(camera, EDSDK.PropID_Evf_OutputDevice, 0, 4, EDSDK.EvfOutputDevice_PC);
            // The test frame proves the live view delivers images and gives the resolution. If it
            // fails, the session is closed again and the handle reset before the error is
            // reported.
            using (var frame = DownloadFrame())
            {
                if (frame == null)
                {
                    Disconnect();
                    return Report.Error(Errors.Camera_ConnectionError);
                }
                resolution = frame.Size;
            }
            return true;
        }

        internal override bool Disconnect()
        {
            // Calling this again after a disconnect does nothing and still returns true.
            if (camera == IntPtr.Zero) return true;
            videoRunning = false;
            EDSDK.EdsCloseSession(camera);
            EDSDK.EdsRelease(camera);
            camera = IntPtr.Zero;
            return true;
        }

        internal override bool IsConnected()
        {
            return camera != IntPtr.Zero;
        }

        #endregion

        #region Images

        /// <summary>
        /// Downloads the live view's current image; null if there is none.
        /// </summary>
        Bitmap DownloadFrame()
        {
            IntPtr stream, evfImage, pointer;
            uint length;
            // Each step returns null on failure, and the finally blocks release the image ref and
            // then the stream in reverse order of creation.
            if (EDSDK.EdsCreateMemoryStream(0, out stream) != EDSDK.EDS_ERR_OK) return null;
            try
            {
                if (EDSDK.EdsCreateEvfImageRef(stream, out evfImage) != EDSDK.EDS_ERR_OK) return null;
                try
                {
                    if (EDSDK.EdsDownloadEvfImage(camera, evfImage) != EDSDK.EDS_ERR_OK) return null;
                    if (EDSDK.EdsGetPointer(stream, out pointer) != EDSDK.EDS_ERR_OK || pointer == IntPtr.Zero) return null;
                    if (EDSDK.EdsGetLength(stream, out length) != EDSDK.EDS_ERR_OK) return null;
                    var bytes = new byte[length];
                    // The frame's encoded bytes are copied into managed memory, so they outlive
                    // the SDK stream released below.
                    Marshal.Copy(pointer, bytes, 0, (int)length);
                    using (var ms = new MemoryStream(bytes))
                    using (var img = Image.FromStream(ms))
                        return new Bitmap(img);
                }
                finally
                {
                    EDSDK.EdsRelease(evfImage);
                }
            }
            finally
            {
                EDSDK.EdsRelease(stream);
            }
        }

        internal override bool StartVideo()
        {
            // Video runs only when the setting allows live view. No SDK call is made here, and
            // frames are fetched on demand by CaptureVideoImage.
            videoRunning = IsConnected() && Settings.Default.Cameras_Canon_EnableLiveView;
            return videoRunning;
        }

        internal override bool CaptureVideoImage(ref Bitmap bmp)
        {
            if (!videoRunning) return false;
            var frame = DownloadFrame();
            // On failure, bmp is left as the caller passed it.
            if (frame == null) return false;
            bmp = frame;
            return true;
        }

        internal override void CaptureScanImage()
        {
            // The command's result is not checked. The scan image itself is taken from the live
            // view in PostCaptureScanImage.
            EDSDK.EdsSendCommand(camera, EDSDK.CameraCommand_TakePicture, 0);
        }

        internal override void PostCaptureScanImage()
        {
            var frame = DownloadFrame();
            // A failed download adds no image, so GetImages can return fewer images than captures
            // were made.
            if (frame != null) images.Add(frame);
        }

        #endregion

        #region Exposure

        internal override float exposureTime
        {
            get { return properties.shutterSpeedTime; }
            set { properties.SetExposureTime(camera, value); }
        }

        /// <summary>
        /// Milliseconds of a shutter speed as the camera names it: 1/60, 0'5 (0.5 s) or 2' (2 s).
        /// </summary>
        static double ShutterSpeedTime(string tv)
        {
            double n, d;
            var parts = tv.Split('/');
            if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out n) &&
                double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d > 0)
                return 1000 * n / d;
            // "1/60" gives 1000·1/60 ≈ 16.7 ms. "0'5" becomes "0.5", which gives 500 ms. "2'"
            // becomes "2." and then "2", which gives 2000 ms. Anything else gives -1.
            if (double.TryParse(tv.Replace('\'', '.').TrimEnd('.'), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                return 1000 * n;
            return -1;
        }

        internal override bool GetExposureInfo(ref double min, ref double current, ref double max)
        {
            // Names that give no positive time (the -1 results) are dropped before min and max are
            // taken.
            var times = properties.m_UsableTVList.Select(ShutterSpeedTime).Where(t => t > 0).ToList();
            if (times.Count == 0) return false;
            min = times.Min();
            // The longest exposure offered is capped by the general setting, while the shortest is
            // the camera's own.
            max = Math.Min(times.Max(), Settings.Default.Cameras_General_MaxExposureTime);
            current = properties.shutterSpeedTime;
            return true;
        }

        /// <summary>
        /// Unlike the base class, exposures are the camera's shutter-speed strings. The strings
        /// from GetValidTextureExposures can therefore be passed straight back to SetExposure.
        /// </summary>
        internal override string GetExposure()
        {
            return properties.shutterSpeed;
        }

        internal override List<string> GetValidTextureExposures()
        {
            return new List<string>(properties.m_UsableTVList);
        }

        internal override void SetExposure(string exposure)
        {
            properties.SetShutterSpeed(camera, exposure);
        }

        internal override bool AreSettingsEqual(Camera other)
        {
            var o = other as CameraCanon;
            // Shutter speed, aperture, ISO and white balance must all match, and any camera that
            // is not a Canon is never equal.
            return o != null && o.properties.shutterSpeed == properties.shutterSpeed && o.properties.aperture == properties.aperture &&
                o.properties.ISO == properties.ISO && o.properties.whiteBalance == properties.whiteBalance;
        }

        internal override void CopySettingsTo(Camera other)
        {
            var o = other as CameraCanon;
            if (o == null) return;
            // Each setting is written through the target's own handle. A target that is not a
            // Canon is left unchanged.
            o.properties.SetShutterSpeed(o.camera, properties.shutterSpeed);
            o.properties.SetAperture(o.camera, properties.aperture);
            o.properties.SetISO(o.camera, properties.ISO);
            o.properties.SetWhiteBalance(o.camera, properties.whiteBalance);
        }

        #endregion
    }
}
