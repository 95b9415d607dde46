/*
 * Runs the project-and-capture loop of a pattern scan. EnterScanMode pre-caches the patterns on
 * the projector and puts every camera into scan mode. Scan then projects each pattern in turn and
 * collects one image per camera, and LeaveScanMode releases the cameras. The waits between steps
 * come from the projector refresh rate, the scanner's delays and the longest camera exposure.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;

using PluggableScannerBase;

using AdvanceEngine.Properties;

namespace AdvanceEngine
{
    /// <summary>
    /// Projects a series of patterns and has each camera take one image of each.
    /// </summary>
    internal class CaptureWorker
    {
        readonly AdvanceScanner scanner;
        readonly Image[] patterns;
        readonly Camera[] cameras;

        internal CaptureWorker(AdvanceScanner _scanner, Image[] _patterns, Camera[] _cameras)
        {
            scanner = _scanner;
            patterns = _patterns ?? new Image[0];
            // Nulls and duplicates are dropped so no camera is triggered twice per pattern.
            cameras = _cameras.Where(c => c != null).Distinct().ToArray();
        }

        internal bool EnterScanMode()
        {
            scanner.proj.preCache(patterns);
            foreach (var camera in cameras)
            {
                if (!camera.EnterScanMode())
                {
                    // LeaveScanMode runs on every camera, including those not yet reached.
                    LeaveScanMode();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For each pattern: project it, wait for the projector, trigger the cameras, wait out the exposure and collect the images.
        /// </summary>
        internal void Scan()
        {
            // Waits one projector frame, rounded up: at 60 Hz, 1000 / 60 = 16.67, which gives 17
            // ms.
            int patternWait = (int)Math.Ceiling(1000f / Settings.Default.Projectors_RefreshRate);
            // Longest exposure among the cameras in milliseconds, rounded up; with no cameras it
            // is 0.
            int exposureWait = (int)Math.Ceiling(cameras.Select(c => c.exposureTime).DefaultIfEmpty(0).Max());
            foreach (var pattern in patterns)
            {
                // Abort is checked only between patterns, so the current pattern always completes.
                if (UIHook.abort) break;
                scanner.proj.setImage(pattern);
                Thread.Sleep(patternWait + scanner.postPatternDelay);
                // Every camera is prepared before any is triggered, so their exposures overlap.
                foreach (var camera in cameras) camera.PreCaptureScanImage();
                foreach (var camera in cameras) camera.CaptureScanImage();
                Thread.Sleep(Math.Max(0, exposureWait));
                // Images are collected only after the longest exposure has had time to finish.
                foreach (var camera in cameras) camera.PostCaptureScanImage();
                Thread.Sleep(scanner.postCaptureDelay);
            }
        }

        internal void LeaveScanMode()
        {
            foreach (var camera in cameras) camera.LeaveScanMode();
        }
    }
}
