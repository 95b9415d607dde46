/*
 * Shows and edits the live capture settings of one FlyCapture2 camera that belongs to an
 * AdvanceScanner: shutter time, resolution, pixel format, frame rate and white balance, plus a
 * read-only sensor temperature. Static tables group video modes by resolution and map frame rates
 * and Format7 pixel formats to display strings. The populate methods query the camera against
 * these tables to fill the three combo boxes. Each edit goes to the camera at once, and UpdateUI
 * snapshots the prior state so Cancel can restore it while Apply only persists it. The shared
 * ignoreEvents flag is raised whenever code rewrites controls, so their change handlers do not
 * push values back to the camera.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Forms;

using CommonUI;

using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using Common;
using AdvanceEngine;
using FlyCapture2Managed;

namespace AdvanceUI
{
    /// <summary>
    /// One instance is built per camera through the internal constructor. The private parameterless
    /// constructor serves the designer and is also chained first by the internal one.
    /// </summary>
    public class PTGreySettings : IconnedForm
    {
        #region Static Members

        /// <summary>
        /// Multipler used to convert track bar values into View's shutter time value.
        /// </summary>
        protected const double ExposureMultiplier = 1000;

        /// <summary>
        /// Table of video modes.
        /// </summary>
        protected static readonly List<List<VideoModeProperties>> videoProperties = new List<List<VideoModeProperties>>()
        {
            new List<VideoModeProperties>()
            {
                // Each inner list is one resolution group, and all its entries share the same
                // resolution string. Code uses pgm[0].resolution as the group's key, and
                // comboResolution shows one item per group. A group with a single entry, like this
                // one, offers only one pixel format.
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode160x120Yuv444,
                    resolution = "160x120",
                    pixelFormat = "YUV444"
                }
            },

            new List<VideoModeProperties>()
            {
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode320x240Yuv422,
                    resolution = "320x240",
                    pixelFormat = "YUV422"
                }
            },

            new List<VideoModeProperties>()
            {
                new VideoModeProperties()
                {
                    // In this group, choosing a pixel format picks one of five distinct VideoMode
                    // values. comboPixelFormat lists only those the camera reports as supported at
                    // some frame rate.
                    mode = VideoMode.VideoMode640x480Yuv411,
                    resolution = "640x480",
                    pixelFormat = "YUV411"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode640x480Yuv422,
                    resolution = "640x480",
                    pixelFormat = "YUV422"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode640x480Rgb,
                    resolution = "640x480",
                    pixelFormat = "RGB"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode640x480Y8,
                    resolution = "640x480",
                    pixelFormat = "Y8"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode640x480Y16,
                    resolution = "640x480",
                    pixelFormat = "Y16"
                }
            },

            new List<VideoModeProperties>()
            {
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode800x600Yuv422,
                    resolution = "800x600",
                    pixelFormat = "YUV422"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode800x600Rgb,
                    resolution = "800x600",
                    pixelFormat = "RGB"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode800x600Y8,
                    resolution = "800x600",
                    pixelFormat = "Y8"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode800x600Y16,
                    resolution = "800x600",
                    pixelFormat = "Y16"
                }
            },

            new List<VideoModeProperties>()
            {
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1024x768Yuv422,
                    resolution = "1024x768",
                    pixelFormat = "YUV422"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1024x768Rgb,
                    resolution = "1024x768",
                    pixelFormat = "RGB"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1024x768Y8,
                    resolution = "1024x768",
                    pixelFormat = "Y8"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1024x768Y16,
                    resolution = "1024x768",
                    pixelFormat = "Y16"
                }
            },

            new List<VideoModeProperties>()
            {
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1280x960Yuv422,
                    resolution = "1280x960",
                    pixelFormat = "YUV422"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1280x960Rgb,
                    resolution = "1280x960",
                    pixelFormat = "RGB"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1280x960Y8,
                    resolution = "1280x960",
                    pixelFormat = "Y8"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1280x960Y16,
                    resolution = "1280x960",
                    pixelFormat = "Y16"
                }
            },

            new List<VideoModeProperties>()
            {
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1600x1200Yuv422,
                    resolution = "1600x1200",
                    pixelFormat = "YUV422"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1600x1200Rgb,
                    resolution = "1600x1200",
                    pixelFormat = "RGB"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1600x1200Y8,
                    resolution = "1600x1200",
                    pixelFormat = "Y8"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoMode1600x1200Y16,
                    resolution = "1600x1200",
                    pixelFormat = "Y16"
                }
            },

            new List<VideoModeProperties>()
            {
                new VideoModeProperties()
                {
                    // The same VideoModeFormat7 value appears in all four entries, so mode cannot
                    // tell these entries apart. Their pixelFormat string is looked up in
                    // format7PixelFormatTuples instead. findProperty on VideoModeFormat7 returns
                    // the first entry here, Mono 8.
                    mode = VideoMode.VideoModeFormat7,
                    resolution = "Format7",
                    pixelFormat = "Mono 8"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoModeFormat7,
                    resolution = "Format7",
                    pixelFormat = "Mono 16"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoModeFormat7,
                    resolution = "Format7",
                    pixelFormat = "RAW 8"
                },
                new VideoModeProperties()
                {
                    mode = VideoMode.VideoModeFormat7,
                    resolution = "Format7",
                    pixelFormat = "RAW 16"
                }
            }
        };

        /// <summary>
        /// Table containing video mode properties.
        /// </summary>
        [Localizable(false)]
        protected struct VideoModeProperties
        {
            /// <summary>
            /// Mode passed to SetVideoModeAndFrameRate. findProperty and findPropertyList search
            /// the table by this value and take the first match.
            /// </summary>
            internal VideoMode mode;
            /// <summary>
            /// Display text for comboResolution and the group key. For fixed modes it has the WxH
            /// shape that populateVideoModeAndFrameRates compares with the scanner's calibrated
            /// size.
            /// </summary>
            internal string resolution;
            /// <summary>
            /// Display text for comboPixelFormat, matched against the selected item. For Format7
            /// entries it must also be a key of format7PixelFormatTuples, because the dictionary
            /// indexer throws KeyNotFoundException for a missing key.
            /// </summary>
            internal string pixelFormat;
        }

        /// <summary>
        /// Table of frame rates.
        /// </summary>
        [Localizable(false)]
        protected static readonly Dictionary<FrameRate, string> frameRateTuples = new Dictionary<FrameRate, string>()
        {
            {FrameRate.FrameRate240, "240 Hz"},
            {FrameRate.FrameRate120, "120 Hz"},
            {FrameRate.FrameRate60, "60 Hz"},
            {FrameRate.FrameRate30, "30 Hz"},
            {FrameRate.FrameRate15, "15 Hz"},
            {FrameRate.FrameRate7_5, "7.5 Hz"},
            {FrameRate.FrameRate3_75, "3.75 Hz"},
            {FrameRate.FrameRate1_875, "1.87 Hz"}
        };

        /// <summary>
        /// Table of format7 pixel formats.
        /// </summary>
        [Localizable(false)]
        protected static readonly Dictionary<string, PixelFormat> format7PixelFormatTuples = new Dictionary<string, PixelFormat>()
        {
            { "Mono 8",    PixelFormat.PixelFormatMono8 },
            { "Mono 16",   PixelFormat.PixelFormatMono16 },
            { "RAW 8",     PixelFormat.PixelFormatRaw8 },
            { "RAW 16",    PixelFormat.PixelFormatRaw16 },
            { "RGB",       PixelFormat.PixelFormatRgb8 },
            { "BGR",       PixelFormat.PixelFormatBgr },
            { "RGB 8",     PixelFormat.PixelFormatRgb8 },
            { "YUV8 (444)",PixelFormat.PixelFormat444Yuv8 },
            { "YUV8 (422)",PixelFormat.PixelFormat422Yuv8 },
            { "YUV8 (411)",PixelFormat.PixelFormat411Yuv8 },
            { "RGBU",      PixelFormat.PixelFormatRgbu },
            { "BGRU",      PixelFormat.PixelFormatBgru }
        };

        #endregion Static Members

        #region Constructors

        /// <summary>
        /// Constructor for designer purposes only.
        /// </summary>
        private PTGreySettings()
        {
            // Creates all designer controls. The internal constructor runs this first, so every
            // control exists before event hooks and tips are attached.
            InitializeComponent();
        }

        /// <summary>
        /// Constructs a new PTGreySettings for the given camera.
        /// </summary>
        /// <param name="_scanner">Parent scanner.</param>
        /// <param name="_camera">Camera for this form.</param>
        internal PTGreySettings(AdvanceScanner _scanner, CameraPTGrey _camera)
            : this()
        {
            // Both references are set before any handler can run, since UpdateUI and every handler
            // read them.
            scanner = _scanner;
            camera = _camera;

            // Closing only hides the form, so each time it is shown again the controls are
            // refreshed and a new snapshot is taken for Cancel.
            VisibleChanged += delegate
            {
                if (Visible)
                {
                    UpdateUI();
                }
            };
            // The scanner's events keep references to this form's handlers until
            // PTGreySettings_Disposed removes them.
            Disposed += PTGreySettings_Disposed;

            scanner.CameraExposureChanged += scanner_CameraExposureChanged;
            scanner.CameraChanged += scanner_CameraChanged;

            // Attaches title and body tips from the resource strings to the three video-mode combo
            // boxes.
            UIUtility.SetSuperTip(comboFrameRate, Properties.Resources.Frame_Rate, Properties.Resources.Frame_Rate_Text);
            UIUtility.SetSuperTip(comboPixelFormat, Properties.Resources.Pixel_Format, Properties.Resources.Pixel_Format_Text);
            UIUtility.SetSuperTip(comboResolution, Properties.Resources.Image_Resolution, Properties.Resources.Image_Resolution_Text);
        }

        /// <summary>
        /// Removes the two scanner subscriptions made in the constructor, so a disposed form no
        /// longer receives camera notifications.
        /// </summary>
        void PTGreySettings_Disposed(object sender, EventArgs e)
        {
            scanner.CameraChanged -= scanner_CameraChanged;
            scanner.CameraExposureChanged -= scanner_CameraExposureChanged;
        }

        #endregion Constructors

        #region Camera/Scanner Event Handlers

        /// <summary>
        /// The scanner raises this for any camera, so only the one whose cameraID matches this
        /// form's camera is refreshed. ignoreEvents is held while the controls are rewritten, so
        /// the spin edit and track bar handlers do not send the same value back to the camera.
        /// </summary>
        void scanner_CameraExposureChanged(string camID)
        {
            if (camera == null || camera.cameraID != camID)
                return;

            ignoreEvents = true;
            UpdateShutterTimeDisplay();
            ignoreEvents = false;
        }

        /// <summary>
        /// A hidden form skips the refresh because the VisibleChanged handler runs UpdateUI on the
        /// next show anyway. Notifications from other scanners are ignored. camID is not checked,
        /// so any camera change on this scanner refreshes the whole form.
        /// </summary>
        void scanner_CameraChanged(string scannerID, int camID)
        {
            if (!Visible)
                return;

            if (scannerID != scanner.scannerID)
                return;

            EngineHandler.InvokeIfRequired(UpdateUI);
        }

        /// <summary>
        /// A user close becomes Hide, so the form, its controls and its scanner subscriptions stay
        /// alive for the next show. Closes for any other reason proceed normally.
        /// </summary>
        private void PTGreySettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        #endregion Camera/Scanner Event Handlers

        #region Camera Setting UI

        /// <summary>
        /// Rebuilds every control from the camera's live state and records the values Cancel
        /// restores. The whole refresh runs under ignoreEvents, so filling combo boxes and spin
        /// edits does not trigger handlers that reconfigure the camera. The finally block clears
        /// the flag even if a FlyCapture2 call throws.
        /// </summary>
        protected virtual void UpdateUI()
        {
            if (camera == null || camera.camera == null)
                return;

            ignoreEvents = true;

            try
            {
                Text = camera.alias;
                UpdateTemperatureUI();
                UpdateShutterTimeDisplay();

                // Read after UpdateShutterTimeDisplay, so the snapshot is the camera's exposure in
                // milliseconds, already clamped into the hardware range.
                m_OldShutterTime = (double)spinEditShutterTime.Value;

                // The mode and rate are always saved. Format7 image settings, packet size and
                // speed are read only when the camera is in Format7, the one case where
                // RestoreOldSettings uses them.
                camera.camera.GetVideoModeAndFrameRate(ref m_OldVideoMode, ref m_OldFrameRate);
                if (m_OldVideoMode == VideoMode.VideoModeFormat7)
                {
                    camera.camera.GetFormat7Configuration(m_OldFormat7ImageSettings, ref m_OldPacketSize, ref m_OldPercentSpeed);
                }

                populateVideoModeAndFrameRates();
                // White balance is shown and snapshotted only for colour cameras. On a mono
                // camera, m_OldWhiteBalance is not updated here.
                groupWhiteBalance.Enabled = camera.IsColor();
                if (groupWhiteBalance.Enabled)
                {
                    m_OldWhiteBalance = UpdateWhiteBalance();
                }
            }
            finally
            {
                ignoreEvents = false;
            }
        }

        /// <summary>
        /// Locates the given mode in the video properties table.
        /// </summary>
        /// <param name="currentMode">Supplies the video mode to search for.</param>
        /// <returns>Returns the properties for the mode, or default if not found.</returns>
        static VideoModeProperties findProperty(VideoMode currentMode)
        {
            // Linear scan of every group in table order, where the first entry whose mode equals
            // currentMode wins.
            foreach (var pgm in videoProperties)
            {
                foreach (var prop in pgm)
                {
                    if (prop.mode == currentMode)
                        return prop;
                }
            }

            // An unknown mode yields the default struct with null strings. Comparisons against it
            // simply mismatch, so for example the resolution warning is shown.
            return default(VideoModeProperties);
        }

        /// <summary>
        /// Locates the desired PGM mode and returns its list of props.
        /// </summary>
        /// <param name="currentMode">Supplies the desired mode to look up.</param>
        static List<VideoModeProperties> findPropertyList(VideoMode currentMode)
        {
            // Returns the whole resolution group holding currentMode, so callers can offer its
            // sibling pixel formats.
            foreach (var pgm in videoProperties)
            {
                foreach (var p in pgm)
                {
                    if (p.mode == currentMode)
                    {
                        return pgm;
                    }
                }
            }

            // Null when the mode is in no group. comboPixelFormat_SelectedIndexChanged checks for
            // this before iterating.
            return null;
        }

        /// <summary>
        /// Returns the FlyCapture2 bit field of pixel formats accepted by Format7 Mode0, which
        /// callers test against PixelFormat values cast to uint. A null camera or any exception
        /// from the query yields 0, so no bit test passes and no Format7 format is offered. The
        /// message of any exception goes to Report.Info.
        /// </summary>
        static uint getSupportedFormat7PixelFormats(CameraPTGrey camera)
        {
            if (camera == null)
                return 0;

            try
            {
                bool isSupported = false;
                Format7Info format7lInfo = camera.camera.GetFormat7Info(Mode.Mode0, ref isSupported);
                return format7lInfo.pixelFormatBitField;
            }
            catch (Exception e)
            {
                Report.Info(e.Message);
                return 0;
            }
        }

        /// <summary>
        /// Fills comboPixelFormat with the formats of the group holding currentMode and selects the
        /// one in use. The Format7 path keeps formats whose bit the camera sets and matches the
        /// live Format7 configuration. The fixed-mode path lists a sibling mode if the camera
        /// supports it at any rate in frameRateTuples.
        /// </summary>
        void populatePixelFormats(VideoMode currentMode)
        {
            comboPixelFormat.Properties.Items.Clear();

            var pgmProps = findPropertyList(currentMode);

            if (currentMode == VideoMode.VideoModeFormat7)
            {
                try
                {
                    // dump current configuration
                    var bf = getSupportedFormat7PixelFormats(camera);
                    Format7ImageSettings m_Format7ImageSettings = new Format7ImageSettings();
                    uint m_PacketSize = 0;
                    float m_PercentSpeed = 0;

                    // The configuration is read only to learn the active pixel format, so its list
                    // item can be selected; packet size and speed are discarded.
                    camera.camera.GetFormat7Configuration(m_Format7ImageSettings, ref m_PacketSize, ref m_PercentSpeed);

                    foreach (var p in pgmProps)
                    {
                        // Bitwise test against the supported mask. For example, if only the Mono 8
                        // and RAW 8 bits are set, just those two entries are added, and whichever
                        // equals the live pixelFormat becomes the selection.
                        if ((bf & (uint)format7PixelFormatTuples[p.pixelFormat]) != 0)
                        {
                            comboPixelFormat.Properties.Items.Add(p.pixelFormat);
                            if (format7PixelFormatTuples[p.pixelFormat] == m_Format7ImageSettings.pixelFormat)
                            {
                                comboPixelFormat.SelectedIndex = comboPixelFormat.Properties.Items.Count - 1;

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed query is only reported, and the combo keeps whatever entries were
                    // added before the exception.
                    Report.Info(ex.Message);
                }
            }
            else
            {
                // Probes the frame rates for each sibling mode until one is supported. The break
                // after adding keeps each format to at most one item, and the current mode's item
                // is selected as it is added.
                foreach (var p in pgmProps)
                {
                    foreach (var f in frameRateTuples)
                    {
                        bool supported = camera.camera.GetVideoModeAndFrameRateInfo(p.mode, f.Key);
                        if (supported)
                        {
                            comboPixelFormat.Properties.Items.Add(p.pixelFormat);
                            if (p.mode != currentMode)
                            {
                                break;
                            }
                            else
                            {
                                comboPixelFormat.SelectedIndex = comboPixelFormat.Properties.Items.Count - 1;
                                break;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// A Format7 rate produces a single disabled Format7 item, because there is no rate to
        /// choose. Otherwise every rate in frameRateTuples the camera supports for currentMode is
        /// listed and the active one is selected. Enabled is reset to true because an earlier
        /// Format7 refresh may have disabled the box.
        /// </summary>
        void populateFrameRates(VideoMode currentMode, FrameRate currentFrameRate)
        {
            comboFrameRate.Properties.Items.Clear();

            if (currentFrameRate == FrameRate.FrameRateFormat7)
            {
                comboFrameRate.Properties.Items.Add("Format7");
                comboFrameRate.SelectedIndex = comboFrameRate.Properties.Items.Count - 1;
                comboFrameRate.Enabled = false;
            }
            else
            {
                comboFrameRate.Enabled = true;
                foreach (var t in frameRateTuples)
                {
                    bool supported = camera.camera.GetVideoModeAndFrameRateInfo(currentMode, t.Key);
                    if (supported)
                    {
                        comboFrameRate.Properties.Items.Add(t.Value);
                        if (t.Key == currentFrameRate)
                        {
                            comboFrameRate.SelectedIndex = comboFrameRate.Properties.Items.Count - 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the resolution list, then the pixel-format and frame-rate lists for the live
        /// mode, and finally decides whether the resolution differs from the scanner's calibration.
        /// With no camera, all three boxes show the unknown-value text instead.
        /// </summary>
        void populateVideoModeAndFrameRates()
        {
            comboResolution.Properties.Items.Clear();

            if (camera == null)
            {
                comboResolution.Text = Common.Resources.Messages.UI_Unknown;
                comboPixelFormat.Text = Common.Resources.Messages.UI_Unknown;
                comboFrameRate.Text = Common.Resources.Messages.UI_Unknown;
            }
            else
            {
                // Placeholder values, overwritten through the ref parameters of
                // GetVideoModeAndFrameRate.
                VideoMode currentMode = VideoMode.NumberOfVideoModes;
                FrameRate currentFrameRate = FrameRate.NumberOfFrameRates;

                camera.camera.GetVideoModeAndFrameRate(ref currentMode, ref currentFrameRate);

                foreach (var pgm in videoProperties)
                {
                    // Marks whether this group's resolution has been added, so a group with
                    // several supported pixel formats still contributes one item.
                    bool first = false;
                    foreach (var p in pgm)
                    {
                        bool supported = false;

                        if (p.mode == VideoMode.VideoModeFormat7)
                        {
                            // For Format7 entries, support comes from the ref flag of
                            // GetFormat7Info for Mode0; the returned info is not used.
                            Format7Info format7Info = camera.camera.GetFormat7Info(Mode.Mode0, ref supported);
                        }
                        else
                        {
                            // A fixed mode counts as supported if any rate in frameRateTuples is,
                            // and the probe stops at the first hit.
                            foreach (var f in frameRateTuples)
                            {
                                supported = camera.camera.GetVideoModeAndFrameRateInfo(p.mode, f.Key);

                                if (supported)
                                    break;
                            }
                        }

                        if (supported)
                        {
                            if (!first)
                            {
                                comboResolution.Properties.Items.Add(p.resolution);
                                first = true;
                            }

                            // Index Count - 1 is this group's item, which was just added above.
                            // Breaking skips probing the rest of the group, since its one item is
                            // already present.
                            if (p.mode == currentMode)
                            {
                                comboResolution.SelectedIndex = comboResolution.Properties.Items.Count - 1;
                                break;
                            }
                        }
                    }
                }

                // Both lists use currentMode read above rather than requerying the camera; pixel
                // formats are filled before frame rates.
                populatePixelFormats(currentMode);
                populateFrameRates(currentMode, currentFrameRate);

                // Format7 has no fixed WxH to compare against, so the warning is hidden.
                if (currentMode == VideoMode.VideoModeFormat7)
                {
                    labelResolutionWarning.Visible = false;
                }
                else
                {
                    string calibRes = string.Empty;

                    // Finds this camera's slot in scanner.cameras by reference and builds the
                    // calibrated size, for example 1280 and 960 give 1280x960. If the camera is
                    // not found, calibRes stays empty and the warning shows for any table
                    // resolution.
                    for (int i = 0; i < scanner.cameras.Length; ++i)
                    {
                        if (camera == scanner.cameras[i])
                        {
                            calibRes = string.Format("{0}x{1}", scanner.cameraWidth[i], scanner.cameraHeight[i]);
                            break;
                        }
                    }

                    VideoModeProperties videoModeProperties = findProperty(currentMode);
                    // A camera running VideoMode1024x768Y8 with a 1280x960 calibration shows the
                    // warning, while a matching 1280x960 mode hides it.
                    labelResolutionWarning.Visible = (videoModeProperties.resolution != calibRes);
                }
            }
        }

        /// <summary>
        /// Reads the exposure limits and current exposure, in milliseconds as the labels show, into
        /// the labels, spin edit and track bar. Callers raise ignoreEvents around it, because
        /// assigning Value fires the controls' change handlers. If PTGreyHelper.GetExposureInfo
        /// reports failure, the controls keep their previous ranges and values.
        /// </summary>
        void UpdateShutterTimeDisplay()
        {
            if (camera == null || camera.camera == null)
                return;

            // Logical limits of shutter time
            double cameraHardwareMin, cameraHardwareMax, cameraCurrentExposure;
            if (!PTGreyHelper.GetExposureInfo(camera.camera, out cameraHardwareMin, out cameraHardwareMax, out cameraCurrentExposure))
                return;

            labelShutterMin.Text = cameraHardwareMin.ToString("0.000") + Common.Resources.Messages.Unit_Millisecond;
            labelShutterMax.Text = cameraHardwareMax.ToString("0.000") + Common.Resources.Messages.Unit_Millisecond;

            // allow max exposure of at least one frame
            if (cameraHardwareMin > cameraHardwareMax)
            {
                // Moving the minimum onto the maximum keeps every range below non-inverted, while
                // the labels above still show the raw limits.
                cameraHardwareMin = cameraHardwareMax;
            }

            // update exposure controls
            Utility.Clamp(cameraHardwareMin, ref cameraCurrentExposure, cameraHardwareMax);
            // Utility.Clamp has already moved the current exposure into [min, max], so the value
            // assigned below fits the new bounds.
            spinEditShutterTime.Properties.MinValue = (decimal)cameraHardwareMin;
            spinEditShutterTime.Properties.MaxValue = (decimal)cameraHardwareMax;
            // The spin step is a tenth of the range but never below 1. For 0.05–33.3 ms it is
            // 3.325, and for 0.1–5 ms it becomes 1.
            spinEditShutterTime.Properties.Increment = (decimal)Math.Max(1, (cameraHardwareMax - cameraHardwareMin) / 10);
            spinEditShutterTime.Value = (decimal)cameraCurrentExposure;

            // update track bar controls
            double tbMin = cameraHardwareMin * ExposureMultiplier;
            // The track bar works in integers, so limits are multiplied by ExposureMultiplier and
            // truncated: 0.05 and 33.3 ms become 50 and 33300.
            trackBarShutterTime.Properties.Minimum = (int)tbMin;
            double tbMax = cameraHardwareMax * ExposureMultiplier;
            trackBarShutterTime.Properties.Maximum = (int)tbMax;
            double tbLargeChange = (tbMax - tbMin) / 5;
            // Large steps are a fifth and small steps a hundredth of the integer range, each at
            // least 1. For 50–33300 that gives 6650 and 332, and ticks are drawn at every small
            // step.
            trackBarShutterTime.Properties.LargeChange = Math.Max(1, (int)tbLargeChange);
            double tbSmallChange = (tbMax - tbMin) / 100;
            trackBarShutterTime.Properties.SmallChange = Math.Max(1, (int)tbSmallChange);
            trackBarShutterTime.Properties.TickFrequency = trackBarShutterTime.Properties.SmallChange;
            double vvalue = cameraCurrentExposure * ExposureMultiplier;
            // The position is truncated the same way, so 12.3456 ms becomes 12345.
            trackBarShutterTime.Value = (int)vvalue;
        }

        #endregion Camera Setting UI

        #region Camera Setting Event Handlers

        /// <summary>
        /// Settings are persisted first, then Close goes through PTGreySettings_FormClosing.
        /// </summary>
        void buttonApply_Click(object sender, EventArgs e)
        {
            Apply();
            Close();
        }

        /// <summary>
        /// Apply changes.
        /// </summary>
        protected virtual void Apply()
        {
            // Edits already reached the camera as the user made them, so Apply only asks the
            // camera object to save its settings. A null camera makes it a no-op.
            if (camera != null)
            {
                camera.SaveSettings();
            }
        }

        void buttonCancel_Click(object sender, EventArgs e)
        {
            // The snapshot is restored before the form closes.
            Cancel();
            Close();
        }

        /// <summary>
        /// Cancel changes.
        /// </summary>
        protected virtual void Cancel()
        {
            // Restores the snapshot taken by UpdateUI. Shutter time is set first, then the video
            // mode or Format7 settings and the white balance, with capture stopped. The finally
            // block restarts video only if it was running, even when the restore throws, so a
            // failed revert does not leave capture stopped.
            if (camera != null && camera.camera != null)
            {
                setShutterTime(m_OldShutterTime);

                bool cameraRunning = camera.IsVideoRunning();

                try
                {
                    if (cameraRunning)
                    {
                        camera.StopVideo();
                    }

                    RestoreOldSettings(camera);
                }
                finally
                {
                    if (cameraRunning)
                    {
                        camera.StartVideo();
                    }
                }
            }
        }

        /// <summary>
        /// Restores old settings.
        /// </summary>
        /// <param name="c"></param>
        internal void RestoreOldSettings(CameraPTGrey c)
        {
            // Replays this form's snapshot on the camera passed in, and a null camera is ignored.
            // Cancel stops capture around this call.
            if (c == null)
                return;

            // Only one configuration is replayed: the Format7 settings and speed if the old mode
            // was Format7, otherwise the fixed mode and frame rate.
            if (m_OldVideoMode == VideoMode.VideoModeFormat7)
            {
                c.camera.SetFormat7Configuration(m_OldFormat7ImageSettings, m_OldPercentSpeed);
            }
            else
            {
                c.camera.SetVideoModeAndFrameRate(m_OldVideoMode, m_OldFrameRate);
            }

            // Zero means no white-balance value was snapshotted, which is what UpdateWhiteBalance
            // returns for a non-colour camera. The camera's balance is then left alone.
            if (m_OldWhiteBalance != 0)
            {
                PTGreyHelper.SetWhiteBalance(c, m_OldWhiteBalance);
            }
        }

        /// <summary>
        /// Sets camera's exposure
        /// </summary>
        /// <param name="value"></param>
        protected virtual void setShutterTime(double value)
        {
            // A missing camera or FlyCapture2 handle makes this a no-op. value is in the
            // milliseconds that spinEditShutterTime shows.
            if (camera == null || camera.camera == null)
                return;

            PTGreyHelper.SetExposure(camera.camera, value);
        }

        /// <summary>
        /// Sets camera's format7 configuration.
        /// </summary>
        /// <param name="imageSettings"></param>
        /// <param name="speed"></param>
        /// <return>true when successful</return>
        protected virtual bool setFormat7Configuration(Format7ImageSettings imageSettings, float speed)
        {
            // Returns false when there is no camera or when SetFormat7Configuration throws, and
            // the exception is swallowed without a report. Capture is restarted in finally only if
            // it was running, on success and failure alike.
            if (camera == null)
                return false;

            bool isCaptureRunning = camera.IsVideoRunning();

            try
            {
                // we must stop video during this call
                if (isCaptureRunning) { camera.StopVideo(); }
                camera.camera.SetFormat7Configuration(imageSettings, speed);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (isCaptureRunning) { camera.StartVideo(); }
            }
        }

        /// <summary>
        /// Instance wrapper that applies the mode to this form's camera through the shared static
        /// helper.
        /// </summary>
        protected virtual bool setVideoModeAndFrameRate(VideoMode mode, FrameRate rate)
        {
            if (camera == null)
                return false;

            return setCameraVideoModeAndFrameRate(camera, mode, rate);
        }

        /// <summary>
        /// Tries the requested mode and rate if the camera reports that pair as supported. If it is
        /// unsupported or throws, it falls back to the first rate in frameRateTuples the camera
        /// supports for the mode, so a resolution or format change can still succeed at another
        /// rate. For example, 1600x1200 RGB at 60 Hz on a camera offering that mode only at 15 Hz
        /// and below ends at 15 Hz. Returns false when no listed rate is supported.
        /// </summary>
        internal static bool setCameraVideoModeAndFrameRate(CameraPTGrey c, VideoMode mode, FrameRate rate)
        {
            if (c == null || c.camera == null)
                return false;

            bool cameraRunning = c.IsVideoRunning();

            try
            {
                // Capture is stopped even if it was not running; only the restart in finally
                // depends on cameraRunning.
                c.StopVideo();

                if (c.camera.GetVideoModeAndFrameRateInfo(mode, rate))
                {
                    try
                    {
                        c.camera.SetVideoModeAndFrameRate(mode, rate);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Report.Info(ex.Message);
                    }
                }

                // we couldn't set to our rate for some reason, let the camera adjust
                foreach (var f in frameRateTuples)
                {
                    if (c.camera.GetVideoModeAndFrameRateInfo(mode, f.Key))
                    {
                        c.camera.SetVideoModeAndFrameRate(mode, f.Key);
                        return true;
                    }
                }
            }
            finally
            {
                if (cameraRunning) { c.StartVideo(); }
            }

            return false;
        }

        /// <summary>
        /// Called when the track bar's value changes.
        /// </summary>
        void trackBarShutterTime_EditValueChanged(object sender, EventArgs e)
        {
            // Skips changes made by code, including those UpdateShutterTimeDisplay makes while
            // refreshing.
            if (ignoreEvents)
                return;

            try
            {
                ignoreEvents = true;

                // Track bar units are thousandths of a millisecond, so position 12500 sets 12.5
                // ms. The display is then reread from the camera, so both controls show the
                // exposure it accepted.
                setShutterTime(trackBarShutterTime.Value / ExposureMultiplier);
                UpdateShutterTimeDisplay();
            }
            finally
            {
                ignoreEvents = false;
            }
        }

        /// <summary>
        /// Called when the spin box's value changes.
        /// </summary>
        void spinEditShutterTime_EditValueChanged(object sender, EventArgs e)
        {
            // Same flow as the track bar handler, but the spin value is already in milliseconds.
            // Holding ignoreEvents keeps the refresh from bouncing back through
            // trackBarShutterTime_EditValueChanged.
            if (ignoreEvents)
                return;

            try
            {
                ignoreEvents = true;

                setShutterTime((double)spinEditShutterTime.Value);
                UpdateShutterTimeDisplay();
            }
            finally
            {
                ignoreEvents = false;
            }
        }

        /// <summary>
        /// Sets or clears one bit in a single camera register with a read-modify-write, so every
        /// other bit keeps its current value. Which register and mask are used depends on the IIDC
        /// version from GetCameraInfo.
        /// </summary>
        internal static void setRawBayerOutput(CameraPTGrey camera, bool enabled)
        {
            if (camera == null || camera.camera == null)
                return;

            uint CAMERA_FEATURE_RAW_OUTPUT = 0x1048;
            uint CAMERA_FEATURE_RAW_OUTPUT_ENABLE = 0x80; // 0x200 if update mode is not on.  Use 0x80 when on.

            CameraInfo camInfo = camera.camera.GetCameraInfo();
            // Cameras reporting an IIDC version at or above this threshold use a different
            // register address and mask.
            if (camInfo.iidcVersion >= 0x84)
            {
                CAMERA_FEATURE_RAW_OUTPUT = 0x1050; // Flea3, Grasshopper3, Chameleon3
                CAMERA_FEATURE_RAW_OUTPUT_ENABLE = 0x1;
            }

            uint regVal = camera.camera.ReadRegister(CAMERA_FEATURE_RAW_OUTPUT);

            if (enabled)
            {
                // Enable Raw Output Mode
                regVal = regVal | CAMERA_FEATURE_RAW_OUTPUT_ENABLE;
            }
            else
            {
                // Disable Raw Output Mode
                regVal = regVal & ~CAMERA_FEATURE_RAW_OUTPUT_ENABLE;
            }

            // The whole register is written back. Setting a bit that is already set, or clearing
            // one already clear, rewrites the same value.
            camera.camera.WriteRegister(CAMERA_FEATURE_RAW_OUTPUT, regVal);
        }

        /// <summary>
        /// Runs before the combo accepts a new resolution, and the combo's own change is always
        /// cancelled at the end. The camera is reconfigured here and the list rebuilt from its live
        /// mode, so the box shows what actually runs. If the scanner is calibrated, the user must
        /// first agree to delete the calibration, and declining leaves the camera untouched.
        /// </summary>
        void comboResolution_EditValueChanging(object sender, ChangingEventArgs e)
        {
            if (ignoreEvents || camera == null || camera.camera == null)
                return;

            if (scanner.IsCalibrated())
            {
                DialogResult dlgResult = SLPMsg.ShowYesNo(Common.Resources.Messages.CalibrationDeletePrompt);
                if (dlgResult != DialogResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    // The calibration is deleted and CalibrationDeleted broadcast before the
                    // camera changes, even if no new mode ends up applied.
                    scanner.DeleteCalibration();
                    EngineHandler.CallCalibrationUpdate(EngineHandler.CalibrationEventState.CalibrationDeleted, scanner.scannerID);
                }
            }

            VideoMode currentMode = VideoMode.NumberOfVideoModes;
            FrameRate currentRate = FrameRate.NumberOfFrameRates;
            camera.camera.GetVideoModeAndFrameRate(ref currentMode, ref currentRate);

            // The live mode's table entry picks the branch below: entering Format7, leaving it, or
            // moving between fixed modes.
            var currentProperties = findProperty(currentMode);

            if ((string)e.NewValue == "Format7")
            {
                bool supported = false;
                Format7Info format7lInfo = camera.camera.GetFormat7Info(Mode.Mode0, ref supported);
                // Without Format7 Mode0 support the change is cancelled and the lists are not
                // rebuilt.
                if (!supported)
                {
                    e.Cancel = true;
                    return;
                }

                // attempt to set whole field of view with valid pix format
                Format7ImageSettings m_Format7ImageSettings = new Format7ImageSettings()
                {
                    mode = format7lInfo.mode,
                    height = format7lInfo.maxHeight,
                    width = format7lInfo.maxWidth,
                    offsetX = 0,
                    offsetY = 0,
                    pixelFormat = PixelFormat.PixelFormatMono8
                };

                // Applies the first pixel format whose bit is set in the camera's mask, at full
                // sensor size, zero offset and 100 percent speed. If no bit matches, nothing is
                // written.
                foreach (var kp in format7PixelFormatTuples)
                {
                    if ((format7lInfo.pixelFormatBitField & (uint)kp.Value) > 0)
                    {
                        m_Format7ImageSettings.pixelFormat = kp.Value;
                        setFormat7Configuration(m_Format7ImageSettings, 100);
                        break;
                    }
                }
            }
            else if (currentProperties.mode == VideoMode.VideoModeFormat7 && (string)e.NewValue != "Format7")
            {
                // When leaving Format7, the group whose resolution equals the chosen text applies
                // its first sibling mode supported at any rate, at the first such rate. The outer
                // break stops after that one group.
                foreach (var pgm in videoProperties)
                {
                    if (pgm[0].resolution != (string)e.NewValue)
                        continue;

                    bool supported = false;

                    foreach (var p in pgm)
                    {
                        foreach (var f in frameRateTuples)
                        {
                            supported = camera.camera.GetVideoModeAndFrameRateInfo(p.mode, f.Key);
                            if (supported)
                            {
                                setVideoModeAndFrameRate(p.mode, f.Key);
                                break;
                            }
                        }
                        if (supported)
                            break;
                    }
                    break;
                }
            }
            else
            {
                // Between fixed modes the pixel format carries over. From 640x480 Y8, choosing
                // 1024x768 applies VideoMode1024x768Y8 at the current rate, which
                // setCameraVideoModeAndFrameRate replaces with a supported rate if needed. If the
                // new group lacks the current format, nothing is applied.
                foreach (var pgm in videoProperties)
                {
                    if (pgm[0].resolution != (string)e.NewValue)
                        continue;

                    foreach (var p in pgm)
                    {
                        if (currentProperties.pixelFormat == p.pixelFormat)
                        {
                            setVideoModeAndFrameRate(p.mode, currentRate);
                            break;
                        }
                    }
                }
            }

            try
            {
                ignoreEvents = true;
                // Rebuilt under ignoreEvents, so setting selections does not fire the pixel-format
                // and frame-rate handlers.
                populateVideoModeAndFrameRates();
            }
            finally
            {
                ignoreEvents = false;
            }

            e.Cancel = true;
        }

        /// <summary>
        /// Applies the chosen pixel format within the current resolution group. For a fixed mode it
        /// switches to the sibling VideoMode at the current rate, rereads the camera since a
        /// fallback rate may have been chosen, and refreshes the rate list. For Format7 it keeps
        /// the live geometry and speed and changes only the pixel format.
        /// </summary>
        void comboPixelFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreEvents || camera == null || camera.camera == null)
                return;

            VideoMode currentMode = VideoMode.NumberOfVideoModes;
            FrameRate currentFR = FrameRate.NumberOfFrameRates;
            camera.camera.GetVideoModeAndFrameRate(ref currentMode, ref currentFR);

            var PGMlist = findPropertyList(currentMode);

            if (PGMlist != null)
            {
                foreach (var p in PGMlist)
                {
                    if (p.pixelFormat == (string)comboPixelFormat.SelectedItem)
                    {
                        if (currentMode != VideoMode.VideoModeFormat7)
                        {
                            // On failure the loop ends and the pixel-format list is rebuilt below.
                            bool succeeded = setVideoModeAndFrameRate(p.mode, currentFR);
                            if (!succeeded)
                                break;

                            camera.camera.GetVideoModeAndFrameRate(ref currentMode, ref currentFR);
                            populateFrameRates(currentMode, currentFR);
                        }
                        else
                        {
                            Format7ImageSettings m_Format7ImageSettings = new Format7ImageSettings();
                            uint m_PacketSize = 0;
                            float m_PercentSpeed = 0;

                            camera.camera.GetFormat7Configuration(m_Format7ImageSettings, ref m_PacketSize, ref m_PercentSpeed);

                            // Converted through format7PixelFormatTuples because every Format7
                            // entry shares one VideoMode value.
                            m_Format7ImageSettings.pixelFormat = format7PixelFormatTuples[(string)comboPixelFormat.SelectedItem];

                            bool succeeded = setFormat7Configuration(m_Format7ImageSettings, m_PercentSpeed);
                            if (!succeeded)
                                break;
                        }
                        // Success returns here, so only a failure or a selection missing from the
                        // group reaches the rebuild below.
                        return;
                    }
                }

                // should only reach this point if we tried to set fmt7 pix fmt but failed
                try
                {
                    ignoreEvents = true;
                    // Rebuilt from the camera's actual state, so the selection returns to the
                    // format in use. ignoreEvents keeps this from re-entering the handler.
                    populatePixelFormats(currentMode);
                }
                finally
                {
                    ignoreEvents = false;
                }
            }
        }

        /// <summary>
        /// Maps the selected display string back to its FrameRate by searching the values of
        /// frameRateTuples, then applies it with the current mode. The Format7 item matches no
        /// value, so selecting it applies nothing.
        /// </summary>
        void comboFrameRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreEvents || camera == null || camera.camera == null)
                return;

            VideoMode currentMode = VideoMode.NumberOfVideoModes;
            FrameRate currentFR = FrameRate.NumberOfFrameRates;
            camera.camera.GetVideoModeAndFrameRate(ref currentMode, ref currentFR);

            foreach (var f in frameRateTuples)
            {
                if (f.Value == (string)comboFrameRate.SelectedItem)
                {
                    setVideoModeAndFrameRate(currentMode, f.Key);
                    break;
                }
            }
        }

        #endregion Camera Setting Event Handlers

        #region Temperature

        /// <summary>
        /// The label is visible only when the camera has a present temperature property that reads
        /// without error. A null camera, an absent property or any exception leaves it hidden,
        /// because the finally block applies the visibility in every case.
        /// </summary>
        void UpdateTemperatureUI()
        {
            bool visible = false;
            try
            {
                if (camera == null)
                    return;

                var tempProp = camera.camera.GetProperty(PropertyType.Temperature);
                if (tempProp != null && tempProp.present)
                {
                    visible = true;

                    // temperature is in Fahrenheit
                    double Fahrenheit;

                    // temperature in Kelvin
                    double kelvin = tempProp.valueA / 10.0;

                    // convert kelvin to celsius
                    double celsius = kelvin - 273.15;

                    // convert celsius to f
                    Fahrenheit = (celsius * 9) / 5 + 32;
                    // valueA is in tenths of a kelvin: 3000 gives 300.0 K, 26.85 °C and 80.33 °F,
                    // and both converted values go to the format string.
                    labelTemperature.Text = string.Format(Common.Resources.Messages.Cameras_TemperatureDisplay, celsius, Fahrenheit);

                }
            }
            catch
            {
                // don't let exceptions thrown during temperature update affect the rest of this class
                visible = false;
            }
            finally
            {
                labelTemperature.Visible = visible;
            }
        }
        #endregion Temperature

        #region WhiteBalance

        /// <summary>
        /// Writes red and blue into the spin edits and returns the single value
        /// PTGreyHelper.GetWhiteBalance gives, which UpdateUI keeps as m_OldWhiteBalance. A
        /// non-colour camera returns 0 and leaves the spins alone. The spins are set under
        /// ignoreEvents, so spinWB_EditValueChanged does not send them straight back.
        /// </summary>
        uint UpdateWhiteBalance()
        {
            if (!camera.IsColor())
                return 0;

            uint red;
            uint blue;

            uint oldSel = PTGreyHelper.GetWhiteBalance(camera, out red, out blue);

            ignoreEvents = true;
            spinRed.EditValue = red;
            spinBlue.EditValue = blue;
            ignoreEvents = false;

            return oldSel;
        }

        /// <summary>
        /// Only colour cameras take part. After a successful scanner calculation, the spin refresh
        /// is queued with BeginInvoke to run later on the form's thread.
        /// </summary>
        void buttonCalculateWB_Click(object sender, EventArgs e)
        {
            if (camera == null || !camera.IsColor())
                return;

            if (scanner.CalculateWhiteBalance())
            {
                BeginInvoke(new Action(() =>
                {
                    UpdateWhiteBalance();
                }));
            }
        }

        /// <summary>
        /// Shared by spinRed and spinBlue, so either change sends both current values; the designer
        /// limits each to 0–1023.
        /// </summary>
        void spinWB_EditValueChanged(object sender, EventArgs e)
        {
            if (ignoreEvents)
                return;

            uint red = (uint)spinRed.Value;
            uint blue = (uint)spinBlue.Value;

            setWhiteBalance(red, blue);
        }

        /// <summary>
        /// Virtual so a derived form can route white-balance writes differently. The base sends red
        /// and blue to this form's camera.
        /// </summary>
        protected virtual void setWhiteBalance(uint red, uint blue)
        {
            PTGreyHelper.SetWhiteBalance(camera, red, blue);
        }

        /// <summary>
        /// White-balance snapshot used by RestoreOldSettings, where 0 means none was taken.
        /// </summary>
        protected uint m_OldWhiteBalance;

        #endregion WhiteBalance

        #region Protected Members

        /// <summary>
        /// Initial shutter time value.
        /// </summary>
        protected double m_OldShutterTime;

        /// <summary>
        /// Initial video mode.
        /// </summary>
        protected VideoMode m_OldVideoMode;

        /// <summary>
        /// Initial frame rate.
        /// </summary>
        protected FrameRate m_OldFrameRate;

        /// <summary>
        /// Initial packet size, for Format7 cameras.
        /// </summary>
        protected uint m_OldPacketSize;

        /// <summary>
        /// Initial speed, for Format7 cameras.
        /// </summary>
        protected float m_OldPercentSpeed;

        /// <summary>
        /// Initial Format7 image settings.
        /// </summary>
        protected readonly Format7ImageSettings m_OldFormat7ImageSettings = new Format7ImageSettings();

        /// <summary>
        /// Used to ignore control state changed events when programhandler is modifying a control's value.
        /// </summary>
        protected bool ignoreEvents;

        #endregion Protected Members

        #region Member & Property Declarations

        /// <summary>
        /// Reference to parent View.
        /// </summary>
        protected readonly AdvanceScanner scanner;

        /// <summary>
        /// Camera whose settings are being manipulated.
        /// </summary>
        internal CameraPTGrey camera;

        #endregion Member & Property Declarations

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposes the designer container, which owns toolTipController1, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PTGreySettings));
            this.buttonApply = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.groupControlShutterTime = new DevExpress.XtraEditors.GroupControl();
            this.labelShutterMax = new DevExpress.XtraEditors.LabelControl();
            this.labelShutterMin = new DevExpress.XtraEditors.LabelControl();
            this.spinEditShutterTime = new DevExpress.XtraEditors.SpinEdit();
            this.trackBarShutterTime = new DevExpress.XtraEditors.TrackBarControl();
            this.groupControlVideoModes = new DevExpress.XtraEditors.GroupControl();
            this.comboFrameRate = new DevExpress.XtraEditors.ComboBoxEdit();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.comboPixelFormat = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboResolution = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelFrameRate = new DevExpress.XtraEditors.LabelControl();
            this.labelPixelFormat = new DevExpress.XtraEditors.LabelControl();
            this.labelResolution = new DevExpress.XtraEditors.LabelControl();
            this.labelResolutionWarning = new DevExpress.XtraEditors.LabelControl();
            this.labelTemperature = new DevExpress.XtraEditors.LabelControl();
            this.groupWhiteBalance = new DevExpress.XtraEditors.GroupControl();
            this.buttonCalculateWB = new DevExpress.XtraEditors.SimpleButton();
            this.labelAutoWB = new DevExpress.XtraEditors.LabelControl();
            this.labelBlue = new DevExpress.XtraEditors.LabelControl();
            this.labelRed = new DevExpress.XtraEditors.LabelControl();
            this.spinBlue = new DevExpress.XtraEditors.SpinEdit();
            this.spinRed = new DevExpress.XtraEditors.SpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlShutterTime)).BeginInit();
            this.groupControlShutterTime.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditShutterTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarShutterTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarShutterTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlVideoModes)).BeginInit();
            this.groupControlVideoModes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboFrameRate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboPixelFormat.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboResolution.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupWhiteBalance)).BeginInit();
            this.groupWhiteBalance.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinBlue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinRed.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonApply
            // 
            resources.ApplyResources(this.buttonApply, "buttonApply");
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupControlShutterTime
            // 
            this.groupControlShutterTime.Controls.Add(this.labelShutterMax);
            this.groupControlShutterTime.Controls.Add(this.labelShutterMin);
            this.groupControlShutterTime.Controls.Add(this.spinEditShutterTime);
            this.groupControlShutterTime.Controls.Add(this.trackBarShutterTime);
            resources.ApplyResources(this.groupControlShutterTime, "groupControlShutterTime");
            this.groupControlShutterTime.Name = "groupControlShutterTime";
            // 
            // labelShutterMax
            // 
            resources.ApplyResources(this.labelShutterMax, "labelShutterMax");
            this.labelShutterMax.Name = "labelShutterMax";
            // 
            // labelShutterMin
            // 
            resources.ApplyResources(this.labelShutterMin, "labelShutterMin");
            this.labelShutterMin.Name = "labelShutterMin";
            // 
            // spinEditShutterTime
            // 
            resources.ApplyResources(this.spinEditShutterTime, "spinEditShutterTime");
            this.spinEditShutterTime.Name = "spinEditShutterTime";
            this.spinEditShutterTime.Properties.AllowFocused = false;
            this.spinEditShutterTime.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.spinEditShutterTime.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditShutterTime.Properties.DisplayFormat.FormatString = "n2";
            this.spinEditShutterTime.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.spinEditShutterTime.Properties.EditFormat.FormatString = "n2";
            this.spinEditShutterTime.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.spinEditShutterTime.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Default;
            this.spinEditShutterTime.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("spinEditShutterTime.Properties.Mask.MaskType")));
            this.spinEditShutterTime.Properties.MaxLength = 6;
            this.spinEditShutterTime.Properties.MaxValue = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.spinEditShutterTime.EditValueChanged += new System.EventHandler(this.spinEditShutterTime_EditValueChanged);
            // 
            // trackBarShutterTime
            // 
            resources.ApplyResources(this.trackBarShutterTime, "trackBarShutterTime");
            this.trackBarShutterTime.Name = "trackBarShutterTime";
            this.trackBarShutterTime.Properties.LargeChange = 166667;
            this.trackBarShutterTime.Properties.Maximum = 500000;
            this.trackBarShutterTime.Properties.SmallChange = 16667;
            this.trackBarShutterTime.Properties.TickFrequency = 16667;
            this.trackBarShutterTime.EditValueChanged += new System.EventHandler(this.trackBarShutterTime_EditValueChanged);
            // 
            // groupControlVideoModes
            // 
            this.groupControlVideoModes.Controls.Add(this.comboFrameRate);
            this.groupControlVideoModes.Controls.Add(this.comboPixelFormat);
            this.groupControlVideoModes.Controls.Add(this.comboResolution);
            this.groupControlVideoModes.Controls.Add(this.labelFrameRate);
            this.groupControlVideoModes.Controls.Add(this.labelPixelFormat);
            this.groupControlVideoModes.Controls.Add(this.labelResolution);
            resources.ApplyResources(this.groupControlVideoModes, "groupControlVideoModes");
            this.groupControlVideoModes.Name = "groupControlVideoModes";
            // 
            // comboFrameRate
            // 
            resources.ApplyResources(this.comboFrameRate, "comboFrameRate");
            this.comboFrameRate.Name = "comboFrameRate";
            this.comboFrameRate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboFrameRate.Properties.Buttons"))))});
            this.comboFrameRate.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboFrameRate.ToolTipController = this.toolTipController1;
            this.comboFrameRate.SelectedIndexChanged += new System.EventHandler(this.comboFrameRate_SelectedIndexChanged);
            // 
            // toolTipController1
            // 
            this.toolTipController1.AutoPopDelay = 99999;
            this.toolTipController1.InitialDelay = 100;
            // 
            // comboPixelFormat
            // 
            resources.ApplyResources(this.comboPixelFormat, "comboPixelFormat");
            this.comboPixelFormat.Name = "comboPixelFormat";
            this.comboPixelFormat.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboPixelFormat.Properties.Buttons"))))});
            this.comboPixelFormat.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboPixelFormat.ToolTipController = this.toolTipController1;
            this.comboPixelFormat.SelectedIndexChanged += new System.EventHandler(this.comboPixelFormat_SelectedIndexChanged);
            // 
            // comboResolution
            // 
            resources.ApplyResources(this.comboResolution, "comboResolution");
            this.comboResolution.Name = "comboResolution";
            this.comboResolution.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboResolution.Properties.Buttons"))))});
            this.comboResolution.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboResolution.ToolTipController = this.toolTipController1;
            this.comboResolution.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.comboResolution_EditValueChanging);
            // 
            // labelFrameRate
            // 
            resources.ApplyResources(this.labelFrameRate, "labelFrameRate");
            this.labelFrameRate.Name = "labelFrameRate";
            // 
            // labelPixelFormat
            // 
            resources.ApplyResources(this.labelPixelFormat, "labelPixelFormat");
            this.labelPixelFormat.Name = "labelPixelFormat";
            // 
            // labelResolution
            // 
            resources.ApplyResources(this.labelResolution, "labelResolution");
            this.labelResolution.Name = "labelResolution";
            // 
            // labelResolutionWarning
            // 
            this.labelResolutionWarning.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("labelResolutionWarning.Appearance.ForeColor")));
            resources.ApplyResources(this.labelResolutionWarning, "labelResolutionWarning");
            this.labelResolutionWarning.Name = "labelResolutionWarning";
            // 
            // labelTemperature
            // 
            resources.ApplyResources(this.labelTemperature, "labelTemperature");
            this.labelTemperature.Name = "labelTemperature";
            // 
            // groupWhiteBalance
            // 
            this.groupWhiteBalance.Controls.Add(this.buttonCalculateWB);
            this.groupWhiteBalance.Controls.Add(this.labelAutoWB);
            this.groupWhiteBalance.Controls.Add(this.labelBlue);
            this.groupWhiteBalance.Controls.Add(this.labelRed);
            this.groupWhiteBalance.Controls.Add(this.spinBlue);
            this.groupWhiteBalance.Controls.Add(this.spinRed);
            resources.ApplyResources(this.groupWhiteBalance, "groupWhiteBalance");
            this.groupWhiteBalance.Name = "groupWhiteBalance";
            // 
            // buttonCalculateWB
            // 
            resources.ApplyResources(this.buttonCalculateWB, "buttonCalculateWB");
            this.buttonCalculateWB.Name = "buttonCalculateWB";
            this.buttonCalculateWB.Click += new System.EventHandler(this.buttonCalculateWB_Click);
            // 
            // labelAutoWB
            // 
            resources.ApplyResources(this.labelAutoWB, "labelAutoWB");
            this.labelAutoWB.Name = "labelAutoWB";
            // 
            // labelBlue
            // 
            resources.ApplyResources(this.labelBlue, "labelBlue");
            this.labelBlue.Name = "labelBlue";
            // 
            // labelRed
            // 
            resources.ApplyResources(this.labelRed, "labelRed");
            this.labelRed.Name = "labelRed";
            // 
            // spinBlue
            // 
            resources.ApplyResources(this.spinBlue, "spinBlue");
            this.spinBlue.Name = "spinBlue";
            this.spinBlue.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.spinBlue.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinBlue.Properties.IsFloatValue = false;
            this.spinBlue.Properties.Mask.EditMask = resources.GetString("spinBlue.Properties.Mask.EditMask");
            this.spinBlue.Properties.MaxLength = 4;
            this.spinBlue.Properties.MaxValue = new decimal(new int[] {
            1023,
            0,
            0,
            0});
            this.spinBlue.EditValueChanged += new System.EventHandler(this.spinWB_EditValueChanged);
            // 
            // spinRed
            // 
            resources.ApplyResources(this.spinRed, "spinRed");
            this.spinRed.Name = "spinRed";
            this.spinRed.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.spinRed.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinRed.Properties.IsFloatValue = false;
            this.spinRed.Properties.Mask.EditMask = resources.GetString("spinRed.Properties.Mask.EditMask");
            this.spinRed.Properties.MaxLength = 4;
            this.spinRed.Properties.MaxValue = new decimal(new int[] {
            1023,
            0,
            0,
            0});
            this.spinRed.EditValueChanged += new System.EventHandler(this.spinWB_EditValueChanged);
            // 
            // PTGreySettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupWhiteBalance);
            this.Controls.Add(this.labelTemperature);
            this.Controls.Add(this.labelResolutionWarning);
            this.Controls.Add(this.groupControlVideoModes);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.groupControlShutterTime);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PTGreySettings";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PTGreySettings_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.groupControlShutterTime)).EndInit();
            this.groupControlShutterTime.ResumeLayout(false);
            this.groupControlShutterTime.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditShutterTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarShutterTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarShutterTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlVideoModes)).EndInit();
            this.groupControlVideoModes.ResumeLayout(false);
            this.groupControlVideoModes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboFrameRate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboPixelFormat.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboResolution.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupWhiteBalance)).EndInit();
            this.groupWhiteBalance.ResumeLayout(false);
            this.groupWhiteBalance.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinBlue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinRed.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #region Control Declarations

        private SimpleButton buttonApply;
        private SimpleButton buttonCancel;
        private GroupControl groupControlShutterTime;
        private LabelControl labelShutterMax;
        private LabelControl labelShutterMin;
        /// <summary>
        /// Shutter time in milliseconds. UpdateShutterTimeDisplay resets its range and step on each
        /// refresh.
        /// </summary>
        private SpinEdit spinEditShutterTime;
        /// <summary>
        /// The same shutter time multiplied by ExposureMultiplier into integers.
        /// </summary>
        private TrackBarControl trackBarShutterTime;
        private GroupControl groupControlVideoModes;
        private LabelControl labelFrameRate;
        private LabelControl labelPixelFormat;
        private LabelControl labelResolution;
        /// <summary>
        /// Holds one resolution string per supported group of videoProperties. User changes are
        /// intercepted in EditValueChanging.
        /// </summary>
        private ComboBoxEdit comboResolution;
        private ComboBoxEdit comboPixelFormat;
        private ComboBoxEdit comboFrameRate;
        private ToolTipController toolTipController1;
        /// <summary>
        /// Shown when the live fixed-mode resolution differs from the scanner's calibrated size.
        /// </summary>
        private LabelControl labelResolutionWarning;
        private LabelControl labelTemperature;
        /// <summary>
        /// Enabled by UpdateUI only for colour cameras.
        /// </summary>
        private GroupControl groupWhiteBalance;
        private LabelControl labelBlue;
        private LabelControl labelRed;
        private SpinEdit spinBlue;
        private SpinEdit spinRed;
        private SimpleButton buttonCalculateWB;
        private LabelControl labelAutoWB;
        #endregion Control Declarations
    }
}
