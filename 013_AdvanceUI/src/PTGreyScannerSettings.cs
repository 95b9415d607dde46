/*
 * Extends the single-camera PTGrey settings window so each change reaches both cameras of a
 * scanner. Every setter casts camera1 and camera2 to CameraPTGrey and skips any that is not one,
 * so a scanner with only one PTGrey camera still works. Steps that reconfigure image format or
 * video mode, or roll settings back, first stop live video and restart it in a finally block. This
 * way video resumes even when a camera call throws. Exposure changes are also written into the
 * scanner's own exposure fields and announced through EngineHandler.
 */
namespace AdvanceUI
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class PTGreyScannerSettings : PTGreySettings
    {
        /// <summary>
        /// The camera the window reads its displayed values from: camera1 if it is a PTGrey camera,
        /// otherwise camera2, or null when there is no scanner or neither camera qualifies.
        /// </summary>
        private AdvanceEngine.CameraPTGrey anyCamera
        {
            get
            {
                if (this.scanner == null)
                {
                    return null;
                }
                return (this.scanner.camera1 as AdvanceEngine.CameraPTGrey) ?? (this.scanner.camera2 as AdvanceEngine.CameraPTGrey);
            }
        }

        /// <summary>
        /// The same camera1-then-camera2 choice is made inline because instance members cannot be
        /// used in a base constructor call.
        /// </summary>
        internal PTGreyScannerSettings(AdvanceEngine.AdvanceScanner _scanner) : base(_scanner, (_scanner.camera1 as AdvanceEngine.CameraPTGrey) ?? (_scanner.camera2 as AdvanceEngine.CameraPTGrey))
        {
        }

        protected override void UpdateUI()
        {
            // Re-pick the camera before the base refresh, so the shown values come from whichever
            // PTGrey camera the scanner holds now.
            this.camera = this.anyCamera;
            base.UpdateUI();
        }

        /// <summary>
        /// Only persists; the setters below have already pushed each change to the cameras live.
        /// </summary>
        protected override void Apply()
        {
            AdvanceEngine.CameraPTGrey camera = this.scanner.camera1 as AdvanceEngine.CameraPTGrey;
            if (camera != null)
            {
                camera.SaveSettings();
            }
            camera = this.scanner.camera2 as AdvanceEngine.CameraPTGrey;
            if (camera != null)
            {
                camera.SaveSettings();
            }
        }

        protected override void Cancel()
        {
            // Recorded first so the finally block restarts video only if it was running on entry.
            bool running = base.scanner.IsVideoRunning();
            try
            {
                if (running)
                {
                    base.scanner.StopVideo();
                }
                this.RestoreOldSettings(this.scanner.camera1 as AdvanceEngine.CameraPTGrey);
                this.RestoreOldSettings(this.scanner.camera2 as AdvanceEngine.CameraPTGrey);
                // The old shutter time goes through setShutterTime so the scanner's exposure
                // fields and listeners follow the rollback too.
                this.setShutterTime(base.m_OldShutterTime);
            }
            finally
            {
                if (running)
                {
                    base.scanner.StartVideo();
                }
            }
        }

        protected override void setShutterTime(double value)
        {
            AdvanceEngine.CameraPTGrey camera = this.scanner.camera1 as AdvanceEngine.CameraPTGrey;
            if (camera != null)
            {
                AdvanceEngine.PTGreyHelper.SetExposure(camera.camera, value);
            }
            camera = this.scanner.camera2 as AdvanceEngine.CameraPTGrey;
            if (camera != null)
            {
                AdvanceEngine.PTGreyHelper.SetExposure(camera.camera, value);
            }
            this.scanner.scanExposure = value;
            // Keeps the old HDR span as an offset above the new base and validates the top value.
            // Example: new value 12, old span 5, so GetValidExposure(17) is asked; if it returns
            // 17, the span stays 5.
            this.scanner.hdrExposureSize = this.scanner.GetValidExposure(this.scanner.scanExposure + this.scanner.hdrExposureSize) - this.scanner.scanExposure;
            // Raised only after both scanner fields are updated, so listeners read consistent
            // values.
            Common.EngineHandler.CallScannerSettingChanged(base.scanner.scannerID);
        }

        protected override bool setFormat7Configuration(FlyCapture2Managed.Format7ImageSettings imageSettings, float speed)
        {
            bool running = base.scanner.IsVideoRunning();
            try
            {
                AdvanceEngine.CameraPTGrey camera;
                if (running)
                {
                    base.scanner.StopVideo();
                }
                camera = this.scanner.camera1 as AdvanceEngine.CameraPTGrey;
                if (camera != null)
                {
                    camera.camera.SetFormat7Configuration(imageSettings, speed);
                }
                camera = this.scanner.camera2 as AdvanceEngine.CameraPTGrey;
                if (camera != null)
                {
                    camera.camera.SetFormat7Configuration(imageSettings, speed);
                }
                // Reached only when neither camera threw; any exception returns false, and a
                // change already made on camera1 stays in place.
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (running)
                {
                    base.scanner.StartVideo();
                }
            }
        }

        protected override bool setVideoModeAndFrameRate(FlyCapture2Managed.VideoMode mode, FlyCapture2Managed.FrameRate rate)
        {
            bool running = base.scanner.IsVideoRunning();
            try
            {
                if (running)
                {
                    base.scanner.StopVideo();
                }
                // Starts true and is ANDed per camera, so the result is true only if every PTGrey
                // camera succeeds, and stays true when there are none.
                bool flag = true;
                AdvanceEngine.CameraPTGrey camera = this.scanner.camera1 as AdvanceEngine.CameraPTGrey;
                if (camera != null)
                {
                    flag &= PTGreySettings.setCameraVideoModeAndFrameRate(camera, mode, rate);
                }
                camera = this.scanner.camera2 as AdvanceEngine.CameraPTGrey;
                if (camera != null)
                {
                    flag &= PTGreySettings.setCameraVideoModeAndFrameRate(camera, mode, rate);
                }
                return flag;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (running)
                {
                    base.scanner.StartVideo();
                }
            }
        }

        protected override void setWhiteBalance(uint red, uint blue)
        {
            AdvanceEngine.CameraPTGrey camera = this.scanner.camera1 as AdvanceEngine.CameraPTGrey;
            // White balance is sent only to color cameras; others are skipped silently.
            if ((camera != null) && camera.IsColor())
            {
                AdvanceEngine.PTGreyHelper.SetWhiteBalance(camera, red, blue);
            }
            camera = this.scanner.camera2 as AdvanceEngine.CameraPTGrey;
            if ((camera != null) && camera.IsColor())
            {
                AdvanceEngine.PTGreyHelper.SetWhiteBalance(camera, red, blue);
            }
        }
    }
}
