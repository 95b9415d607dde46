using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace RetroScanHD
{
    /// <summary>Infinite playback master clock for driving films.</summary>
    public class BackgroundPlayer : BackgroundWorker
    {
        /// <summary>Initializes a new BackgroundPlayer instance</summary>
        public BackgroundPlayer()
        {
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            DoWork += WorkRoutine;
            done = new ManualResetEvent(false);
            stop = new AutoResetEvent(false);
            disposed = false;
        }

        /// <summary>Gets and sets playback frame rate.</summary>
        public double FrameRate { get; set; }

        /// <summary>Gets and sets starting frame.</summary>
        public int StartFrame { get; set; }

        /// <summary>Gets and sets playback direction.</summary>
        public PlaybackDirection Direction { get; set; }

        /// <summary>Starts infinite playback or "play."</summary>
        public void Play()
        {
            Stop();
            if (IsBusy)
            {
                RunWorkerCompleted -= RestartAfterStop;
                RunWorkerCompleted += RestartAfterStop;
                return;
            }
            stop.Reset();
            done.Reset();
            RunWorkerAsync();
        }

        /// <summary>Starts playback again once the previous run has completed.</summary>
        /// <param name="sender">BackgroundPlayer object raising the event.</param>
        /// <param name="e">Completion arguments.</param>
        private void RestartAfterStop(object sender, RunWorkerCompletedEventArgs e)
        {
            RunWorkerCompleted -= RestartAfterStop;
            if (!IsBusy) // Another completion handler may have started it already.
            {
                Play();
            }
        }

        /// <summary>Stops current playback or "pause."</summary>
        public void Stop()
        {
            if (!IsBusy)
            {
                return;
            }
            stop.Set();
            done.WaitOne();
        }

        /// <summary>Handles threaded playback.</summary>
        /// <param name="sender">BackgroundPlayer object invoking method on thread.</param>
        /// <param name="e">Playback arguments including cancel flag.</param>
        private static void WorkRoutine(object sender, DoWorkEventArgs e)
        {
            var backgroundPlayer = (BackgroundPlayer)sender;
            Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
            var playTimer = new Stopwatch();
            playTimer.Start();
            while (!backgroundPlayer.CancellationPending && !backgroundPlayer.stop.WaitOne(0))
            {
                Thread.Sleep(2);
                var currentFrame = 
                    (int)((double)playTimer.ElapsedMilliseconds / 1000 * backgroundPlayer.FrameRate);
                backgroundPlayer.ReportProgress(currentFrame);
            }
            if (backgroundPlayer.CancellationPending)
            {
                e.Cancel = true;
            }
            backgroundPlayer.done.Set();
        }

        /// <summary>Properly disposed of the BackgroundPlayer class' dependents.</summary>
        /// <param name="disposing">Whether or not to destroy BackgroundWorker.</param>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (done != null)
                    {
                        done.Dispose();
                        done = null;
                    }

                    if (stop != null)
                    {
                        stop.Dispose();
                        stop = null;
                    }
                }
            }

            disposed = true;

            base.Dispose(disposing);
        }

        /// <summary>Set when the work thread has left, until the next run starts.</summary>
        private ManualResetEvent done;

        /// <summary>AutoResetEvent to permanently stop a work thread.</summary>
        private AutoResetEvent stop;

        /// <summary>Flag checking whether object and its children are disposed of.</summary>
        private bool disposed;
    }
}
