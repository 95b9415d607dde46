/*
 * A Camera that drives a machine-vision camera through FlyCapture2Managed. Its id "PTGrey:n" holds
 * its index on the bus. Connect restores saved settings from a memory channel and grabs one
 * free-running frame to measure the resolution. Video means trigger off and capture started. Scan
 * mode stops video, turns the trigger on and starts capture. For each image, PreCaptureScanImage
 * waits for the trigger register, CaptureScanImage fires it and PostCaptureScanImage reads the
 * frame. LeaveScanMode turns the trigger off again and restarts video if it was running. The data
 * flash is reached through registers as a length followed by bytes. PTGreyHelper reads and writes
 * shutter and packed white balance values, and can balance colour automatically from a video
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Common;
using Common.Resources;
using FlyCapture2Managed;

using AdvanceEngine.Properties;

namespace AdvanceEngine
{
    /// <summary>
    /// A machine-vision camera on the bus, run through its managed SDK: free-running video,
    /// software-triggered scan images, shutter time as exposure and a data flash.
    /// </summary>
    internal class CameraPTGrey : Camera
    {
        internal const string Make = "PTGrey";
        const uint SoftwareTrigger = 0x62C;
        const uint DataFlashCtrl = 0x1240;
        const uint DataFlashData = 0x1244;

        /// <summary>
        /// One ManagedCamera per object, created unconnected. Connect and Disconnect attach it to
        /// and detach it from the camera at index.
        /// </summary>
        internal ManagedCamera camera = new ManagedCamera();
        readonly uint index;
        /// <summary>
        /// Records whether video was running when scan mode began, so LeaveScanMode can restore it.
        /// </summary>
        bool videoBeforeScan;
        string modelName = Make;
        bool isColor;

        internal CameraPTGrey(string _cameraID) : base(_cameraID)
        {
            // "PTGrey:1" gives index 1u. An id whose tail is not an unsigned integer throws here.
            index = uint.Parse(_cameraID.Substring(Make.Length + 1));
        }

        internal static List<CameraInformation> GetCameraList()
        {
            var list = new List<CameraInformation>();
            using (var bus = new ManagedBusManager())
            {
                // The bus is asked for the camera count afresh, and ids are numbered in bus order.
                for (uint i = 0; i < bus.GetNumOfCameras(); i++)
                    list.Add(new CameraInformation { id = Make + ":" + i, type = Make, name = Make + " " + i });
            }
            return list;
        }

        internal override string makeName { get { return Make; } }
        internal override string model { get { return modelName; } }
        internal bool IsColor() { return isColor; }

        #region Connection

        internal override bool Connect()
        {
            if (IsConnected()) return true;
            try
            {
                // The bus manager is needed only to find the camera at this index, and it is
                // disposed once the connection is made.
                using (var bus = new ManagedBusManager())
                    camera.Connect(bus.GetCameraFromIndex(index));
                var info = camera.GetCameraInfo();
                modelName = info.modelName;
                isColor = info.isColorCamera;
                // Settings are restored before the frame below is taken, so the measured
                // resolution is that of the restored settings.
                camera.RestoreFromMemoryChannel((uint)Settings.Default.Cameras_PointGrey_SettingsChannel);

                // the resolution is that of the frames the camera delivers
                camera.SetTriggerMode(new TriggerMode { onOff = false });
                // Capture is started just long enough for one frame and then stopped. An
                // FC2Exception at any step is reported as a connection error.
                camera.StartCapture();
                using (var raw = new ManagedImage())
                {
                    camera.RetrieveBuffer(raw);
                    resolution = new Size((int)raw.cols, (int)raw.rows);
                }
                camera.StopCapture();
                return true;
            }
            catch (FC2Exception ex)
            {
                return Report.Error(Errors.Camera_ConnectionError + " " + ex.Message);
            }
        }

        internal override bool Disconnect()
        {
            try
            {
                // Video is stopped before the camera is disconnected. A camera that is not
                // connected is skipped, so repeated calls succeed.
                if (videoRunning) StopVideo();
                if (camera.IsConnected()) camera.Disconnect();
                return true;
            }
            catch (FC2Exception)
            {
                return false;
            }
        }

        internal override bool IsConnected()
        {
            return camera.IsConnected();
        }

        #endregion

        #region Images

        /// <summary>
        /// Retrieves the next frame as a 24-bit bitmap.
        /// </summary>
        Bitmap Retrieve()
        {
            using (var raw = new ManagedImage())
            using (var converted = new ManagedImage())
            {
                // The raw frame is converted to BGR and copied into a new Bitmap, so it survives
                // the disposal of both ManagedImages. FC2Exceptions are not caught here, and
                // callers decide how to handle them.
                camera.RetrieveBuffer(raw);
                raw.Convert(FlyCapture2Managed.PixelFormat.PixelFormatBgr, converted);
                return new Bitmap(converted.bitmap);
            }
        }

        internal override bool StartVideo()
        {
            // If video is already running, capture is not started a second time.
            if (videoRunning) return true;
            try
            {
                camera.SetTriggerMode(new TriggerMode { onOff = false });
                camera.StartCapture();
                videoRunning = true;
                return true;
            }
            catch (FC2Exception)
            {
                return false;
            }
        }

        internal override bool StopVideo()
        {
            if (!videoRunning) return true;
            // The flag is cleared before StopCapture, so video counts as stopped even if that call
            // throws.
            videoRunning = false;
            try
            {
                camera.StopCapture();
                return true;
            }
            catch (FC2Exception)
            {
                return false;
            }
        }

        internal override bool CaptureVideoImage(ref Bitmap bmp)
        {
            if (!videoRunning) return false;
            try
            {
                bmp = Retrieve();
                return true;
            }
            catch (FC2Exception)
            {
                return false;
            }
        }

        internal override bool EnterScanMode()
        {
            // The base clears any earlier images and checks the connection before the trigger is
            // set up.
            if (!base.EnterScanMode()) return false;
            try
            {
                videoBeforeScan = videoRunning;
                // Video is stopped before trigger mode is turned on. The capture restarted after
                // it then yields one frame per trigger that CaptureScanImage fires.
                StopVideo();
                camera.SetTriggerMode(new TriggerMode { onOff = true, mode = 0, source = 7 });
                camera.StartCapture();
                return true;
            }
            catch (FC2Exception ex)
            {
                return Report.Error(Errors.Capture_CaptureFail, alias + ": " + ex.Message);
            }
        }

        internal override void LeaveScanMode()
        {
            try
            {
                // Errors are swallowed so that video can still be restarted below.
                camera.StopCapture();
                camera.SetTriggerMode(new TriggerMode { onOff = false });
            }
            catch (FC2Exception)
            {
            }
            if (videoBeforeScan) StartVideo();
        }

        /// <summary>
        /// Waits until the camera is ready for a software trigger.
        /// </summary>
        internal override void PreCaptureScanImage()
        {
            var start = DateTime.Now;
            // The loop spins while bit 31 of the trigger register is set, and gives up once the
            // timeout from the settings (in milliseconds) has passed. After a timeout it returns
            // silently, and the trigger is fired anyway.
            while ((camera.ReadRegister(SoftwareTrigger) >> 31) != 0 &&
                (DateTime.Now - start).TotalMilliseconds < Settings.Default.Cameras_PointGrey_WaitImageTimeout)
            {
            }
        }

        internal override void CaptureScanImage()
        {
            // Writing bit 31 of the trigger register fires a single frame.
            camera.WriteRegister(SoftwareTrigger, 0x80000000);
        }

        internal override void PostCaptureScanImage()
        {
            // One frame is retrieved per trigger, and an FC2Exception from Retrieve reaches the
            // caller.
            images.Add(Retrieve());
        }

        #endregion

        #region Exposure

        internal override float exposureTime
        {
            get { return camera.GetProperty(PropertyType.Shutter).absValue; }
            set { PTGreyHelper.SetExposure(camera, value); }
        }

        internal override bool GetExposureInfo(ref double min, ref double current, ref double max)
        {
            if (!PTGreyHelper.GetExposureInfo(camera, out min, out max, out current)) return false;
            // The camera's own minimum is kept, and its maximum is capped by the general setting.
            max = Math.Min(max, Settings.Default.Cameras_General_MaxExposureTime);
            return true;
        }

        internal override void UpdateWhiteBalance(ref uint whiteBalance)
        {
            // A mono camera leaves the caller's value unchanged.
            if (!isColor) return;
            uint red, blue;
            whiteBalance = PTGreyHelper.GetWhiteBalance(this, out red, out blue);
        }

        internal override bool AreSettingsEqual(Camera other)
        {
            var o = other as CameraPTGrey;
            // Exposures must agree to within 0.01 (through the base class) and the packed white
            // balances must be equal. Any camera that is not a PTGrey is never equal.
            if (o == null || !base.AreSettingsEqual(other)) return false;
            uint r1, b1, r2, b2;
            return PTGreyHelper.GetWhiteBalance(this, out r1, out b1) == PTGreyHelper.GetWhiteBalance(o, out r2, out b2);
        }

        internal override void CopySettingsTo(Camera other)
        {
            // Exposure is copied to any camera, but white balance only to a colour PTGrey camera.
            base.CopySettingsTo(other);
            var o = other as CameraPTGrey;
            uint red, blue;
            if (o != null && o.isColor) PTGreyHelper.SetWhiteBalance(o, PTGreyHelper.GetWhiteBalance(this, out red, out blue));
        }

        /// <summary>
        /// Saves the camera's settings to its memory channel, from which Connect brings them back.
        /// </summary>
        internal override bool SaveSettings()
        {
            try
            {
                // This is the same channel that Connect restores from.
                camera.SaveToMemoryChannel((uint)Settings.Default.Cameras_PointGrey_SettingsChannel);
                return true;
            }
            catch (FC2Exception)
            {
                return false;
            }
        }

        #endregion

        #region Data flash

        internal override bool SupportsDataFlash()
        {
            // The connection is checked first, so the register is never read on a disconnected
            // camera. Bit 31 of the control register marks the flash as present.
            return IsConnected() && (camera.ReadRegister(DataFlashCtrl) >> 31) != 0;
        }

        /// <summary>
        /// Reads the stream kept in the data flash: its length, then its bytes.
        /// </summary>
        internal override bool DataFlashRead(Stream s)
        {
            if (!SupportsDataFlash()) return false;
            // The low 24 bits of the control register give the flash size in bytes, and the data
            // register gives the offset where the flash starts.
            var size = camera.ReadRegister(DataFlashCtrl) & 0x00FFFFFF;
            var offset = camera.ReadRegister(DataFlashData);
            var length = new uint[1];
            // The first quadlet at the offset holds the stored length in bytes.
            camera.ReadRegisterBlock(0xFFFF, offset, length);
            // An empty or oversized length is treated as nothing stored, and the stream is left
            // untouched. With a 1024-byte flash, any length above 1020 counts as oversized.
            if (length[0] == 0 || length[0] > size - 4) return true;
            // The length is rounded up to whole quadlets: 10 bytes need 3 quadlets (12 bytes), of
            // which only the first 10 are written out.
            var quadlets = new uint[(length[0] + 3) / 4];
            camera.ReadRegisterBlock(0xFFFF, offset + 4, quadlets);
            var bytes = new byte[quadlets.Length * 4];
            Buffer.BlockCopy(quadlets, 0, bytes, 0, bytes.Length);
            // The bytes are written at the stream's current position.
            s.Write(bytes, 0, (int)length[0]);
            return true;
        }

        internal override bool DataFlashWrite(Stream s)
        {
            if (!SupportsDataFlash()) return false;
            var size = camera.ReadRegister(DataFlashCtrl) & 0x00FFFFFF;
            var offset = camera.ReadRegister(DataFlashData);
            var bytes = new byte[s.Length];
            // The whole stream is read from its start, whatever its position was.
            s.Position = 0;
            s.Read(bytes, 0, bytes.Length);
            // Four bytes are needed for the length word. With a 1024-byte flash, 1020 bytes fit
            // and 1021 are refused.
            if (bytes.Length + 4 > size) return false;
            // One quadlet holds the length and the rest hold the data, rounded up: 10 bytes take 1
            // + 3 = 4 quadlets, with the padding left at zero.
            var quadlets = new uint[1 + (bytes.Length + 3) / 4];
            quadlets[0] = (uint)bytes.Length;
            // The data starts 4 bytes into the array, just after the length quadlet, which is the
            // layout DataFlashRead expects.
            Buffer.BlockCopy(bytes, 0, quadlets, 4, bytes.Length);
            camera.WriteRegisterBlock(0xFFFF, offset, quadlets);
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Exposure and white balance settings of the machine-vision cameras.
    /// </summary>
    internal static class PTGreyHelper
    {
        internal static bool GetExposureInfo(ManagedCamera camera, out double min, out double max, out double current)
        {
            // The outputs are zeroed first, so every failure returns zeros.
            min = max = current = 0;
            try
            {
                var info = camera.GetPropertyInfo(PropertyType.Shutter);
                // A camera without a shutter property reports no exposure range.
                if (!info.present) return false;
                min = info.absMin;
                max = info.absMax;
                current = camera.GetProperty(PropertyType.Shutter).absValue;
                return true;
            }
            catch (FC2Exception)
            {
                return false;
            }
        }

        internal static void SetExposure(ManagedCamera camera, double value)
        {
            // Absolute control is used, switched on and in manual mode, so the time is set in the
            // same absolute units the getter reads back.
            camera.SetProperty(new CameraProperty(PropertyType.Shutter)
            {
                absControl = true,
                onOff = true,
                autoManualMode = false,
                absValue = (float)value
            });
        }

        /// <summary>
        /// The white balance as one value (red in the high half, blue in the low half).
        /// </summary>
        internal static uint GetWhiteBalance(CameraPTGrey camera, out uint red, out uint blue)
        {
            var p = camera.camera.GetProperty(PropertyType.WhiteBalance);
            red = p.valueA;
            blue = p.valueB;
            // Red 500 and blue 800 pack to 500·65536 + 800 = 32768800. Each half holds 16 bits.
            return (red << 16) | blue;
        }

        internal static void SetWhiteBalance(CameraPTGrey camera, uint whiteBalance)
        {
            // The value is split back into its two halves, so 32768800 gives red 500 and blue 800.
            SetWhiteBalance(camera, whiteBalance >> 16, whiteBalance & 0xFFFF);
        }

        internal static void SetWhiteBalance(CameraPTGrey camera, uint red, uint blue)
        {
            camera.camera.SetProperty(new CameraProperty(PropertyType.WhiteBalance)
            {
                onOff = true,
                autoManualMode = false,
                valueA = Math.Min(red, 1023),
                valueB = Math.Min(blue, 1023)
            });
        }

        /// <summary>
        /// Balances red and blue against green on the camera's view of the (white) projected light.
        /// </summary>
        internal static void AutoCalculateWhiteBalance(CameraPTGrey camera)
        {
            var wasRunning = camera.IsVideoRunning();
            // Video is started only if it was not already running. If it cannot start, nothing is
            // changed.
            if (!wasRunning && !camera.StartVideo()) return;
            try
            {
                Bitmap bmp = null;
                // Without a frame the method returns, and the finally block still stops any video
                // it started.
                if (!camera.CaptureVideoImage(ref bmp)) return;
                using (bmp)
                {
                    double r = 0, g = 0, b = 0;
                    // Only every fourth pixel in each direction is read, which is one pixel in
                    // sixteen, to limit the slow GetPixel calls.
                    for (int y = 0; y < bmp.Height; y += 4)
                        for (int x = 0; x < bmp.Width; x += 4)
                        {
                            var c = bmp.GetPixel(x, y);
                            r += c.R;
                            g += c.G;
                            b += c.B;
                        }
                    // A zero sum in any channel, as in a black frame, would make a ratio
                    // undefined, so the balance is left unchanged.
                    if (r <= 0 || b <= 0 || g <= 0) return;
                    uint red, blue;
                    GetWhiteBalance(camera, out red, out blue);
                    // Each gain is scaled by green over that channel. With g = 120000 and r =
                    // 100000, a red gain of 500 becomes 600, and SetWhiteBalance then caps it at
                    // 1023.
                    SetWhiteBalance(camera, (uint)Math.Round(red * g / r), (uint)Math.Round(blue * g / b));
                }
            }
            finally
            {
                // Only video that this method started is stopped.
                if (!wasRunning) camera.StopVideo();
            }
        }
    }
}
