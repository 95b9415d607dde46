/*
 * Drives a camera capture run on background tasks. PipelineStart copies its arguments into static
 * settings and starts RunCapturePipeline. RunCapturePipeline takes a reader and a writer add-in
 * from a Host and starts seven long-running stages linked by six bounded queues. Each stage takes
 * a bitmap, changes it in place or replaces it, and adds it to the next queue; ownership moves
 * with each Add, and the final stage disposes every frame it receives. A failing stage cancels a
 * shared token so the others stop, and CompleteAdding carries end-of-input down the chain. While a
 * reader is live, the static Adjust methods forward live changes to it; the final stage tallies
 * frames per film type from each bitmap's Tag.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using HostViews;
using Imaging;

namespace RetroScanHD
{
    /// <summary>
    /// Ingests raw image data from a camera and performs basic image processing on it in
    /// order to generate a single three-channel Bitmap image. This takes place in a seven stage
    /// pipeline which runs as a set of seven parallel tasks. This has two primary constraints:
    /// 1. All data is expected to be BGR24 bitmaps.
    /// 2. The reader will block until some other process attempts to dequeue inputs.
    /// </summary>
    public class ImagePipeline : IDisposable
    {
        /// <summary>
        /// Buffer N links stage N to stage N+1. With a capacity of 8, a stage whose downstream
        /// queue is full blocks on Add, which throttles faster stages to the pace of slower ones.
        /// </summary>
        private BlockingCollection<System.Drawing.Bitmap> Buffer1 { get; set; }
        private BlockingCollection<System.Drawing.Bitmap> Buffer2 { get; set; }
        private BlockingCollection<System.Drawing.Bitmap> Buffer3 { get; set; }
        private BlockingCollection<System.Drawing.Bitmap> Buffer4 { get; set; }
        private BlockingCollection<System.Drawing.Bitmap> Buffer5 { get; set; }
        private BlockingCollection<System.Drawing.Bitmap> Buffer6 { get; set; }
        private Task Stage1 { get; set; }
        private Task Stage2 { get; set; }
        private Task Stage3 { get; set; }
        private Task Stage4 { get; set; }
        private Task Stage5 { get; set; }
        private Task Stage6 { get; set; }
        private Task Stage7 { get; set; }
        /// <summary>
        /// Created once per instance and never replaced. Each run links its own token source to it,
        /// so PipelineCancel reaches every stage.
        /// </summary>
        private CancellationTokenSource Cancellation { get; set; }

        /// <summary>
        /// Static, so it is shared by all instances, and WaitOnPipeline can wait on it without an
        /// instance.
        /// </summary>
        private static Task<string> PipelineTask;
        private static String Source { get; set; }
        private static float FrameRate { get; set; }
        /// <summary>
        /// Flag which informs the pipeline where to send its outputs
        /// when running the capture pipeline. When false, writes to the provided file.
        /// When true, only passes bitmaps to the display.
        /// </summary>
        private static bool viewOnly;
        /// <summary>
        /// Flag which informs the pipeline to capture full frames
        /// when running the capture pipeline. When true the pipeline
        /// is expected to yield images without any cropping.
        /// </summary>
        private static bool captureFullFrame;
        /// <summary>
        /// Flag which informs the pipeline to emit cropped frames
        /// when running the capture pipeline. When true the pipeline
        /// is expected to yield images with the sprocket hole cropped
        /// </summary>
        private static bool captureSprocketHole;
        /// <summary>
        /// These static settings are written by PipelineStart or the Adjust methods on the caller's
        /// thread. Stage threads read them for each frame, so a change made during a run applies
        /// from the next frame on.
        /// </summary>
        private static bool calibrateMode;
        private static bool analysisMode;
        private static bool zoomMode;
        /// <summary>
        /// Stored even when no reader exists yet, so RunCapturePipeline can apply the value to the
        /// reader it creates.
        /// </summary>
        private static int frameAdjustment;
        private static int sprocketCenterAdjustment;
        private static double sharpening;
        private static double rotation;
        private static int filmType;
        private static ColorAdjustment colorOffset;
        private static bool Enhance { get; set; }
        private static int ShutterSpeed { get; set; }
        private static int LastFrame { get; set; }

        public Action<Task> DoneAction { get; set; }
        /// <summary>
        /// Starts as a no-op and is replaced by PipelineStart. The final stage calls it for every
        /// frame, in view-only mode as well.
        /// </summary>
        private static Action<System.Drawing.Bitmap> DisplayWriter = (System.Drawing.Bitmap img) => { return; };

        /// <summary>
        /// Reset by stage 1 before the first frame and incremented by the final stage, one counter
        /// per recognised film-type tag.
        /// </summary>
        public static int Super8Frames { get; set; }
        public static int Regular8Frames { get; set; }
        public static int SixteenFrames { get; set; }
        public static int SuperFrames { get; set; }
        public static int NineFrames { get; set; }

        /// <summary>
        /// Follows the tag of the most recent frame whose ident was recognised; unrecognised tags
        /// leave it unchanged.
        /// </summary>
        public static FilmType CurrentFilmType { get; private set; }

        /// <summary>
        /// Set once a run has created its reader and cleared by PipelineStart and PipelineCancel.
        /// While it is null the static Adjust methods only store their values or do nothing.
        /// </summary>
        private static HostViews.IFileReaderAddIn Reader { get; set; }

        public static double Sharpening
        {
            get
            {
                return sharpening;
            }

            set
            {
                // Interlocked.Exchange swaps the value atomically, because the UI thread writes
                // while stage threads read.
                Interlocked.Exchange(ref sharpening, value);
            }
        }
        public static double Rotation
        {
            get
            {
                return rotation;
            }

            set
            {
                Interlocked.Exchange(ref rotation, value);
            }
        }
        public static ColorAdjustment ColorOffset
        {
            get
            {
                return colorOffset;
            }

            set
            {
                Interlocked.Exchange(ref colorOffset, value);
            }
        }

        private bool disposed = false;

        /// <summary>
        /// The settings are static, so creating an instance resets them for all instances. Each
        /// queue holds at most 8 bitmaps.
        /// </summary>
        public ImagePipeline()
        {
            Source = string.Empty;
            const int TotalQueuedFrames = 8;
            Buffer1 = new BlockingCollection<System.Drawing.Bitmap>(TotalQueuedFrames);
            Buffer2 = new BlockingCollection<System.Drawing.Bitmap>(TotalQueuedFrames);
            Buffer3 = new BlockingCollection<System.Drawing.Bitmap>(TotalQueuedFrames);
            Buffer4 = new BlockingCollection<System.Drawing.Bitmap>(TotalQueuedFrames);
            Buffer5 = new BlockingCollection<System.Drawing.Bitmap>(TotalQueuedFrames);
            Buffer6 = new BlockingCollection<System.Drawing.Bitmap>(TotalQueuedFrames);
            Cancellation = new CancellationTokenSource();

            DoneAction = (ant) => { return; };
            CurrentFilmType = FilmType.Super8;

            captureFullFrame = false;
            captureSprocketHole = false;
            calibrateMode = false;
            analysisMode = false;
            zoomMode = false;
            ShutterSpeed = 2481;
            Reader = null;
            disposed = false;
            TriggerMode = false;
            DoFlip = false;
        }
        /// <summary>
        /// Must be called on a thread with a synchronization context, such as the UI thread:
        /// TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException
        /// otherwise. DoneAction is read when the continuation is attached, so setting it later has
        /// no effect on this run.
        /// </summary>
        public void PipelineStart(int type, string source, string outputFile, float frameRate,
                                  bool displayOnly,
                                  bool fullFrame, bool sprocket, bool calibrate, bool analysis, bool zoom, bool enhance, int shutterSpeed,
                                  bool triggerMode, bool doFlip, bool stabilization, bool autoExposure, double exposureLevel,
                                  Action<Bitmap> displayWriter)
        {
            // Store capture settings
            captureFullFrame = fullFrame;
            captureSprocketHole = sprocket;
            calibrateMode = calibrate;
            analysisMode = analysis;
            zoomMode = zoom;
            Enhance = enhance;
            filmType = type;
            ShutterSpeed = shutterSpeed;
            TriggerMode = triggerMode;
            DoFlip = doFlip;
            Stabilization = stabilization;
            AutoExposure = autoExposure;
            ExposureLevel = exposureLevel;
            // Calibrate mode takes priority: the sprocket-hole capture flag is cleared so stage 1
            // never opens the reader in that mode during calibration.
            if (calibrateMode)
            {
                captureSprocketHole = false;
            }
            DisplayWriter = displayWriter;
            viewOnly = displayOnly;
            Source = source;
            FrameRate = frameRate;

            // Validation runs after the settings are stored, so a rejected call still leaves them
            // changed. Whitespace-only sources are also rejected.
            if (String.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentNullException("source");
            }
            // Cleared so the static Adjust methods stop using a previous run's reader until
            // RunCapturePipeline assigns the new one.
            Reader = null;

            // Setup Task to Run Image Pipeline
            PipelineTask = Task.Factory.StartNew<string>(RunCapturePipeline, outputFile);
            PipelineTask.ContinueWith(DoneAction, TaskScheduler.FromCurrentSynchronizationContext());
        }
        /// <summary>
        /// Repeated calls return early. Clearing Reader at once makes later Adjust calls no-ops
        /// while stage 1 is still closing the reader.
        /// </summary>
        public void PipelineCancel()
        {
            if (Cancellation.IsCancellationRequested)
            {
                return;
            }
            Cancellation.Cancel();
            Reader = null;
        }

        /// <summary>
        /// Returns an empty string on success or when no run exists; otherwise it returns the run's
        /// joined error messages. Between 10 ms waits it pumps the Windows message queue, so the
        /// calling UI thread keeps handling messages while it blocks.
        /// </summary>
        public static string WaitOnPipeline()
        {
            if (PipelineTask == null)
            {
                return string.Empty;
            }

            try
            {
                while(true)
                {
                    // PipelineTask is static and can be set to null by Dispose while this loop
                    // runs, so each pass checks it again.
                    if (PipelineTask == null)
                    {
                        break; // do not lockup background processing
                    }
                    if (PipelineTask.Wait(10))
                    {
                        break; // do not lockup background processing
                    }
                    Application.DoEvents();
                }
            }
            catch (AggregateException exceptions)
            {
                string errors = string.Empty;
                // The empty seed makes the first message stand alone and prefixes each later one
                // with a separator: failures with messages A and B give "A; B".
                return exceptions.Flatten().InnerExceptions.Aggregate(errors, (current, exception) => String.IsNullOrWhiteSpace(current) ? exception.Message : current + "; " + exception.Message);
            }

            if (PipelineTask != null)
            {
                // Stage failures are caught inside RunCapturePipeline and returned as this result,
                // so it can hold error text even though Wait did not throw.
                return PipelineTask.Result;
            }

            return string.Empty;
        }

        /// <summary>
        /// The amount is negated before it is stored and sent, so 5 is applied as a top distance of
        /// -5.
        /// </summary>
        public static void AdjustFraming(int amount)
        {
            frameAdjustment = -amount;
            if (Reader == null)
            {
                return;
            }
            Reader.AdjustSprocketTopDistance(frameAdjustment);
        }

        /// <summary>
        /// Unlike framing, the value is passed through unchanged. It is stored first so a reader
        /// created later still receives it.
        /// </summary>
        public static void AdjustSprocketCenter(int amount)
        {
            sprocketCenterAdjustment = amount;
            if (Reader == null)
            {
                return;
            }
            Reader.AdjustSprocketHorizontalCenter(sprocketCenterAdjustment);
        }

        /// <summary>
        /// Read per frame by the colour and gamma stages, so toggling during a run changes later
        /// frames.
        /// </summary>
        public static void AdjustEnhance(bool enhance)
        {
            Enhance = enhance;
        }

        public static void PauseCapture(bool pause)
        {
            if (Reader == null)
            {
                return;
            }
            Reader.PauseCapture(pause);
        }
        /// <summary>
        /// Stored so stage 1 can apply it right after opening a reader that does not exist yet.
        /// </summary>
        public static void AdjustExposureLevel(double level)
        {
            ExposureLevel = level;
            if(Reader == null)
            {
                return;
            }
            Reader.SetExposureLevel(level);
        }
        /// <summary>
        /// Not stored: a call made before the reader exists is lost, and stage 1 sets the gain from
        /// configuration when it starts.
        /// </summary>
        public static void AdjustGainLevel(double level)
        {
            if (Reader == null)
            {
                return;
            }
            Reader.SetGainLevel(level);
        }
        /// <summary>
        /// Re-sends the current configuration values. Stage 1 sends the same values once before it
        /// opens the reader.
        /// </summary>
        public static void AdjustGamma()
        {
            if (Reader == null)
            {
                return;
            }
            Reader.SetGammaInformation(
                RetroScanConfiguration.CameraGamma, 
                RetroScanConfiguration.ShadowGamma, 
                RetroScanConfiguration.FinalGamma, 
                RetroScanConfiguration.ShadowRangeEnd);
        }

        #region Handling Image Processing Pipeline

        /// <summary>
        /// Queues are disposed unconditionally. Tasks are disposed only once completed, because
        /// Task.Dispose throws InvalidOperationException on a task that is still running.
        /// </summary>
        private void Cleanup()
        {
            if (Buffer1 != null)
            {
                Buffer1.Dispose();
                Buffer1 = null;
            }

            if (Buffer2 != null)
            {
                Buffer2.Dispose();
                Buffer2 = null;
            }

            if (Buffer3 != null)
            {
                Buffer3.Dispose();
                Buffer3 = null;
            }

            if (Buffer4 != null)
            {
                Buffer4.Dispose();
                Buffer4 = null;
            }

            if (Buffer5 != null)
            {
                Buffer5.Dispose();
                Buffer5 = null;
            }

            if (Buffer6 != null)
            {
                Buffer6.Dispose();
                Buffer6 = null;
            }

            if (Stage1 != null)
            {
                if (Stage1.IsCompleted)
                {
                    Stage1.Dispose();
                    Stage1 = null;
                }
            }

            if (Stage2 != null)
            {
                if (Stage2.IsCompleted)
                {
                    Stage2.Dispose();
                    Stage2 = null;
                }
            }

            if (Stage3 != null)
            {
                if (Stage3.IsCompleted)
                {
                    Stage3.Dispose();
                    Stage3 = null;
                }
            }

            if (Stage4 != null)
            {
                if (Stage4.IsCompleted)
                {
                    Stage4.Dispose();
                    Stage4 = null;
                }
            }

            if (Stage5 != null)
            {
                if (Stage5.IsCompleted)
                {
                    Stage5.Dispose();
                    Stage5 = null;
                }
            }

            if (Stage6 != null)
            {
                if (Stage6.IsCompleted)
                {
                    Stage6.Dispose();
                    Stage6 = null;
                }
            }

            if (Stage7 != null)
            {
                if (Stage7.IsCompleted)
                {
                    Stage7.Dispose();
                    Stage7 = null;
                }
            }

            if (Cancellation != null)
            {
                Cancellation.Dispose();
                Cancellation = null;
            }

            // PipelineTask is static, so disposing it here also affects WaitOnPipeline for any
            // other instance.
            if (PipelineTask != null)
            {
                if (PipelineTask.IsCompleted)
                {
                    PipelineTask.Dispose();
                    PipelineTask = null;
                }
            }
        }

        /// <summary>
        /// The finalizer path (disposing false) releases nothing; it only drops task references.
        /// The static PipelineTask is cleared only if it has completed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            
            if (disposing)
            {
                this.Cleanup();
            }

            this.Stage1 = null;
            this.Stage2 = null;
            this.Stage3 = null;
            this.Stage4 = null;
            this.Stage5 = null;
            this.Stage6 = null;
            this.Stage7 = null;
            if (PipelineTask != null && PipelineTask.IsCompleted)
            {
                PipelineTask = null;
            }
            disposed = true;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ImagePipeline()
        {
            Dispose(false);
        }

        /// <summary>
        /// Copied from PipelineStart arguments and read by stage threads. Stages take DoFlip,
        /// Stabilization and TriggerMode as they stand when a frame or the run reaches them.
        /// </summary>
        static bool TriggerMode { get; set; }
        static bool DoFlip { get; set; }
        static bool Stabilization { get; set; }
        static bool AutoExposure { get; set; }
        static double ExposureLevel { get; set; }
        /// <summary>
        /// Runs on the background task started by PipelineStart, and state carries the output file
        /// path. An empty return means success; otherwise it returns the stage error messages. The
        /// Host is disposed only after the finally block has closed the writer and drained every
        /// queue.
        /// </summary>
        private string RunCapturePipeline(object state)
        {
            string output = (string)state;
            using (var host = new Host())
            {
                HostViews.IFileWriterAddIn writer = null;
                try
                {
                    // Stages cancel this linked source rather than Cancellation, so a stage
                    // failure stops only this run, while PipelineCancel still reaches it through
                    // the link.
                    using (var linked = CancellationTokenSource.CreateLinkedTokenSource(Cancellation.Token))
                    {
                        CancellationTokenSource tokenSource = linked;

                        // The add-in name decides whether frames come from the triggered or the
                        // free-running camera reader.
                        HostViews.IFileReaderAddIn reader = TriggerMode ?
                                (HostViews.IFileReaderAddIn)host.GetAddIn("Triggered Camera Frame Reader") :
                                (HostViews.IFileReaderAddIn)host.GetAddIn("Camera Frame Reader");

                        writer = (HostViews.IFileWriterAddIn)host.GetAddIn("Film File Writer");

                        // The reader is published for the static Adjust methods, then given the
                        // framing and sprocket values stored before it existed.
                        Reader = reader;
                        Reader.AdjustSprocketTopDistance(frameAdjustment);
                        Reader.AdjustSprocketHorizontalCenter(sprocketCenterAdjustment);

                        // LongRunning gives each stage its own thread, which suits stages that
                        // block on queue Add and Take for the whole run.
                        TaskFactory tasker = new TaskFactory(TaskCreationOptions.LongRunning, TaskContinuationOptions.None);
                        Stage1 = tasker.StartNew(() => RetrieveColorBitmap(Buffer1, tokenSource, reader));
                        Stage2 = tasker.StartNew(() => ColorAdjustImage(Buffer1, Buffer2, tokenSource));
                        Stage3 = tasker.StartNew(() => FlipImage(Buffer2, Buffer3, tokenSource));
                        Stage4 = tasker.StartNew(() => GammaAdjustImage(Buffer3, Buffer4, tokenSource));
                        Stage5 = tasker.StartNew(() => Sharpen(Buffer4, Buffer5, tokenSource));
                        Stage6 = tasker.StartNew(() => Resize(Buffer5, Buffer6, tokenSource));
                        Stage7 = tasker.StartNew(() => SaveToOutputs(Buffer6, tokenSource, output, writer));

                        try
                        {
                            // Stages that stop because of cancellation return normally, so only
                            // real errors fault a task. WaitAll throws only after all seven tasks
                            // have ended, and the joined messages become the return value.
                            Task.WaitAll(Stage1, Stage2, Stage3, Stage4, Stage5, Stage6, Stage7);
                        }
                        catch (AggregateException exceptions)
                        {
                            string errors = string.Empty;
                            return exceptions.Flatten().InnerExceptions.Aggregate(errors, (current, exception) => String.IsNullOrWhiteSpace(current) ? exception.Message : current + "; " + exception.Message);
                        }
                    }
                }
                finally
                {
                    // Runs on success, failure and cancellation alike. It closes the writer and
                    // disposes bitmaps still sitting in the queues.
                    if (writer != null)
                    {
                        writer.Close();
                    }
                    CleanQueue<System.Drawing.Bitmap>(Buffer1);
                    CleanQueue<System.Drawing.Bitmap>(Buffer2);
                    CleanQueue<System.Drawing.Bitmap>(Buffer3);
                    CleanQueue<System.Drawing.Bitmap>(Buffer4);
                    CleanQueue<System.Drawing.Bitmap>(Buffer5);
                    CleanQueue<System.Drawing.Bitmap>(Buffer6);
                }
            }

            return string.Empty;
        }


        /// <summary>
        /// CompleteAdding may be called again on a queue a stage already completed. A foreach over
        /// a BlockingCollection walks a snapshot without removing items, so each leftover bitmap is
        /// disposed but remains in the queue until Cleanup disposes the queue.
        /// </summary>
        private static void CleanQueue<TDisposable>(BlockingCollection<TDisposable> queue) where TDisposable : IDisposable
        {
            if (queue == null)
            {
                return;
            }
            queue.CompleteAdding();
            foreach (TDisposable element in queue)
            {
                element.Dispose();
            }
        }

        #endregion

        #region Image Processing Pipeline

        // COLOR STAGE
        private static void RetrieveColorBitmap(BlockingCollection<System.Drawing.Bitmap> output, CancellationTokenSource tokenSource, HostViews.IFileReaderAddIn reader)
        {
            System.Drawing.Bitmap bitmap = null;
            try
            {
                CancellationToken token = tokenSource.Token;
                // Read once per run, so changing the negate setting mid-run does not reopen the
                // reader.
                int negativeColor = ColorOffset.Negate ? 1 : 0;

                reader.SetGammaInformation(
                    RetroScanConfiguration.CameraGamma,
                    RetroScanConfiguration.ShadowGamma,
                    RetroScanConfiguration.FinalGamma,
                    RetroScanConfiguration.ShadowRangeEnd);

                if (RetroScanConfiguration.GainBoostOn)
                {
                    reader.SetGainLevel(RetroScanConfiguration.GainBoost);
                }
                else
                {
                    reader.SetGainLevel(0.0);
                }

                // Modes are checked in priority order: zoom, analysis, calibrate, sprocket hole,
                // full frame, then normal. Zoom and calibrate open the stored Source; the other
                // modes open the configured capture drive and may ask the reader to save rejected
                // frames.
                if (zoomMode)
                {
                    reader.Open(
                        Source,
                        negativeColor,
                        filmType,
                        (int)FrameAnalysis.None, 
                        ShutterSpeed,
                        -5, -5, // -5 zoom mode
                        Color.FromArgb(255, 255, 255),  // Full RGB 255 White
                        Stabilization,
                        AutoExposure
                    );
                }
                else if (analysisMode)
                {
                    reader.Open(
                        RetroScanConfiguration.CaptureDrive,
                        negativeColor,
                        filmType,
                        RetroScanConfiguration.SaveRejectedFrames ? (int)FrameAnalysis.SaveRejectedToDisk : (int)FrameAnalysis.None, 
                        ShutterSpeed,
                        -4, -4, // -4 means analysis mode
                        Color.FromArgb(255, 255, 255),  // Full RGB 255 White
                        Stabilization,
                        AutoExposure
                    );
                }
                else if (calibrateMode)
                {
                    reader.Open(
                        Source,
                        negativeColor,
                        filmType,
                        (int)FrameAnalysis.None, 
                        ShutterSpeed,
                        -3, -3, // -3 means calibrate mode
                        Color.FromArgb(255, 255, 255),  // Full RGB 255 White
                        Stabilization,
                        AutoExposure
                    );
                }
                else if (captureSprocketHole)  // -2 means sprocket hole capture
                {
                    reader.Open(
                        RetroScanConfiguration.CaptureDrive,
                        negativeColor,
                        filmType,
                        RetroScanConfiguration.SaveRejectedFrames ? (int)FrameAnalysis.SaveRejectedToDisk : (int)FrameAnalysis.None, 
                        ShutterSpeed,
                        -2, -2, // -2 mode means sprocket hole capture. No scaling.
                        Color.FromArgb(255, 255, 255),  // Full RGB 255 White
                        Stabilization,
                        AutoExposure
                    );
                }
                else if (captureFullFrame)
                {
                    reader.Open(
                        RetroScanConfiguration.CaptureDrive,
                        negativeColor,
                        filmType,
                        RetroScanConfiguration.SaveRejectedFrames ? (int)FrameAnalysis.SaveRejectedToDisk : (int)FrameAnalysis.None, 
                        ShutterSpeed,
                        -1, -1, // -1 mode means full frame capture. No scaling.
                        Color.FromArgb(255, 255, 255),  // Full RGB 255 White
                        Stabilization,
                        AutoExposure
                    );
                }
                else
                {
                    reader.Open(
                        RetroScanConfiguration.CaptureDrive,
                        negativeColor,
                        filmType,
                        RetroScanConfiguration.SaveRejectedFrames ? (int)FrameAnalysis.SaveRejectedToDisk : (int)FrameAnalysis.None, 
                        ShutterSpeed,
                        0, 0, // No offset, No scaling
                        Color.FromArgb(255, 255, 255),  // Full RGB 255 White
                        Stabilization,
                        AutoExposure
                    );
                }
                reader.SetExposureLevel(ExposureLevel);

                Regular8Frames = 0;
                Super8Frames = 0;
                SixteenFrames = 0;
                SuperFrames = 0;
                NineFrames = 0;

                // Bitmap is tracked between the read and the hand-off so the catch blocks can
                // dispose a frame that never reached Buffer1. Add blocks while Buffer1 is full and
                // throws OperationCanceledException if cancellation arrives while it waits.
                while (true)
                {
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                    bitmap = reader.ReadFrame(tokenSource);
                    output.Add(bitmap, token);
                    bitmap = null; // the next stage owns it now
                }
                output.CompleteAdding();
                reader.Close();
            }
            catch (EndOfStreamException)
            {
                output.CompleteAdding();
                reader.Close();
                return;
            }
            catch (OperationCanceledException)
            {
                if (bitmap != null) { bitmap.Dispose(); }
                output.CompleteAdding();
                reader.Close();
                return;
            }
            catch (Exception)
            {
                tokenSource.Cancel();
                if (bitmap != null) { bitmap.Dispose(); }
                output.CompleteAdding();
                reader.Close();
                throw;
            }
        }

        /// <summary>
        /// Stage 2 reads ColorOffset for every frame. In negate mode red is raised by 20 and blue
        /// lowered by 10, each clamped to -40..40, with grayscale on: red 30 becomes 50, then 40.
        /// In enhance mode red, green and blue are lowered by 8, 5 and 8 and clamped, so green -38
        /// becomes -40. Otherwise the offsets pass through unclamped. Calibrate mode forwards
        /// frames untouched.
        /// </summary>
        private static void ColorAdjustImage(BlockingCollection<System.Drawing.Bitmap> input,
                                             BlockingCollection<System.Drawing.Bitmap> output,
                                             CancellationTokenSource tokenSource)
        {
            try
            {
                CancellationToken token = tokenSource.Token;
                // The enumeration ends once stage 1 has completed the queue and it is empty. It
                // throws OperationCanceledException if the token is cancelled while waiting.
                foreach (System.Drawing.Bitmap unprocessed in input.GetConsumingEnumerable(token))
                {
                    // A frame already taken off the queue is disposed here, because it will not be
                    // passed on.
                    if (token.IsCancellationRequested)
                    {
                        unprocessed.Dispose();
                        break;
                    }
                    if (calibrateMode)
                    {
                        output.Add(unprocessed, token);
                    }
                    else
                    {
                        int red;
                        int green;
                        int blue;
                        bool useGrayScale;
                        if (ColorOffset.Negate)
                        {
                            red = Math.Max(-40, Math.Min(40, ColorOffset.Red + 20));
                            green = ColorOffset.Green;
                            blue = Math.Max(-40, Math.Min(40, ColorOffset.Blue - 10));
                            useGrayScale = true;
                        }
                        else if (Enhance)
                        {
                            red = Math.Max(-40, Math.Min(40, ColorOffset.Red - 8));
                            green = Math.Max(-40, Math.Min(40, ColorOffset.Green - 5));
                            blue = Math.Max(-40, Math.Min(40, ColorOffset.Blue - 8));
                            useGrayScale = false;
                        }
                        else
                        {
                            red = ColorOffset.Red;
                            green = ColorOffset.Green;
                            blue = ColorOffset.Blue;
                            useGrayScale = false;
                        }

                        unprocessed.ColorAdjust(red, green, blue, useGrayScale);
                        output.Add(unprocessed, token);
                    }
                }
            }
            catch (Exception exception)
            {
                tokenSource.Cancel();
                if (exception is OperationCanceledException)
                {
                    return;
                }
                throw;
            }
            finally
            {
                // Completing the output in finally makes the next stage's loop end on every exit
                // path, including errors.
                output.CompleteAdding();
            }
        }

        /// <summary>
        /// Stage 3 mirrors each frame in place when DoFlip is set, forwarding the same bitmap
        /// object; it follows the same cancel and complete rules as stage 2.
        /// </summary>
        private static void FlipImage(BlockingCollection<System.Drawing.Bitmap> input,
                                             BlockingCollection<System.Drawing.Bitmap> output,
                                             CancellationTokenSource tokenSource)
        {
            try
            {
                CancellationToken token = tokenSource.Token;
                foreach (System.Drawing.Bitmap unprocessed in input.GetConsumingEnumerable(token))
                {
                    if (token.IsCancellationRequested)
                    {
                        unprocessed.Dispose();
                        break;
                    }

                    if (DoFlip)
                    {
                        unprocessed.HorizontalFlip();
                    }
                    output.Add(unprocessed, token);
                }
            }
            catch (Exception exception)
            {
                tokenSource.Cancel();
                if (exception is OperationCanceledException)
                {
                    return;
                }
                throw;
            }
            finally
            {
                output.CompleteAdding();
            }
        }



        /// <summary>
        /// Stage 4 forwards frames unchanged in calibrate mode or when stabilization is off.
        /// Otherwise it maps the Gamma offset to a multiplier: enhance subtracts 14 in negate mode
        /// and adds 12 otherwise. The sign is then flipped, 40 is added, the sum is scaled by 2.5,
        /// truncated and divided by 100.
        /// </summary>
        private static void GammaAdjustImage(BlockingCollection<System.Drawing.Bitmap> input,
                                             BlockingCollection<System.Drawing.Bitmap> output,
                                             CancellationTokenSource tokenSource)
        {
            try
            {
                CancellationToken token = tokenSource.Token;
                foreach (System.Drawing.Bitmap unprocessed in input.GetConsumingEnumerable(token))
                {
                    if (token.IsCancellationRequested)
                    {
                        unprocessed.Dispose();
                        break;
                    }

                    if (calibrateMode || Stabilization == false)
                    {
                        output.Add(unprocessed, token); // bypass if in Calibrate Mode
                    }
                    else
                    {
                        int gamma;
                        if (ColorOffset.Negate)
                        {
                            gamma = Enhance ? ColorOffset.Gamma - 14 : ColorOffset.Gamma;
                        }
                        else
                        {
                            gamma = Enhance ? ColorOffset.Gamma + 12 : ColorOffset.Gamma;
                        }
                        // Worked values: Gamma 0 gives 40 * 2.5 = 100, or 1.0. Gamma -1 gives
                        // 102.5, truncated to 102, or 1.02. Gamma 40 gives 0, which the floor
                        // below raises to 0.0001. With enhance and no negate, Gamma 0 becomes 12,
                        // then 28 * 2.5 = 70, or 0.7.
                        gamma = -gamma;
                        gamma = (int)(((double)gamma + 40) * 2.5);

                        double gammaValue = Math.Max(0.0001, ((double)gamma / 100));

                        unprocessed.GammaAdjust(gammaValue);
                        output.Add(unprocessed, token);
                    }
                }
            }
            catch (Exception exception)
            {
                tokenSource.Cancel();
                if (exception is OperationCanceledException)
                {
                    return;
                }
                throw;
            }
            finally
            {
                output.CompleteAdding();
            }
        }

        /// <summary>
        /// Stage 5 sharpens in place by the current Sharpening value read for each frame, and
        /// forwards frames unsharpened in zoom mode.
        /// </summary>
        private static void Sharpen(BlockingCollection<System.Drawing.Bitmap> input,
                                    BlockingCollection<System.Drawing.Bitmap> output,
                                    CancellationTokenSource tokenSource)
        {
            try
            {
                CancellationToken token = tokenSource.Token;
                foreach (System.Drawing.Bitmap unprocessed in input.GetConsumingEnumerable(token))
                {
                    if (token.IsCancellationRequested)
                    {
                        unprocessed.Dispose();
                        break;
                    }

                    if (zoomMode == false)
                        unprocessed.Sharpen(Sharpening);
                    output.Add(unprocessed, token);
                }
            }
            catch (Exception exception)
            {
                tokenSource.Cancel();
                if (exception is OperationCanceledException)
                {
                    return;
                }
                throw;
            }
            finally
            {
                output.CompleteAdding();
            }
        }

        /// <summary>
        /// Stage 6 replaces each frame with a new bitmap from ResizeBitmapAlternate(1002, 720, 1)
        /// and disposes the input frame.
        /// </summary>
        private static void Resize(BlockingCollection<System.Drawing.Bitmap> input,
                                   BlockingCollection<System.Drawing.Bitmap> output,
                                   CancellationTokenSource tokenSource)
        {
            try
            {
                CancellationToken token = tokenSource.Token;
                foreach (System.Drawing.Bitmap unprocessed in input.GetConsumingEnumerable(token))
                {
                    if (token.IsCancellationRequested)
                    {
                        unprocessed.Dispose();
                        break;
                    }

                    System.Drawing.Bitmap resized = null;
                    Bitmap flipped;
                    try
                    {
                        resized = unprocessed.ResizeBitmapAlternate(1002, 720, 1);

                        // The Tag must be copied because the final stage parses it. Resized is set
                        // to null after the hand-over so the finally below disposes it only if an
                        // earlier step threw.
                        resized.Tag = unprocessed.Tag;
                        flipped = resized;
                        unprocessed.Dispose();
                        resized = null;
                    }
                    finally
                    {
                        if (resized != null) { resized.Dispose(); }
                    }
                    try
                    {
                        output.Add(flipped, token);
                    }
                    catch
                    {
                        flipped.Dispose();
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                tokenSource.Cancel();
                if (exception is OperationCanceledException)
                {
                    return;
                }
                throw;
            }
            finally
            {
                output.CompleteAdding();
            }
        }

        /// <summary>
        /// The final stage has no output queue, so it never calls CompleteAdding. Unless view-only
        /// is set, the writer opens on the first frame so the file takes that bitmap's width and
        /// height, and any existing file with the writer's extension is deleted first. The using
        /// block disposes every frame after the writer and DisplayWriter return, so a display
        /// callback that keeps the image must copy it.
        /// </summary>
        private static void SaveToOutputs(BlockingCollection<System.Drawing.Bitmap> input,
                                          CancellationTokenSource tokenSource,
                                          string file,
                                          HostViews.IFileWriterAddIn writer)
        {
            bool created = false;
            try
            {
                CancellationToken token = tokenSource.Token;
                foreach (System.Drawing.Bitmap bitmap in input.GetConsumingEnumerable(token))
                {
                    using (bitmap)
                    {
                        if (!created && !viewOnly)
                        {
                            if (File.Exists(file + "." + writer.FileExtension))
                            {
                                File.Delete(file + "." + writer.FileExtension);
                            }
                            writer.SetCompressionMode(RetroScanConfiguration.CaptureUncompressed ? (int)CompressionMode.Uncompressed :
                                                                                                   (int)CompressionMode.LZW);
                            writer.Open(file, bitmap.Width, bitmap.Height, 24, FrameRate);
                            created = true;
                        }
                        // A frame taken after cancellation is still disposed by the using block
                        // but is neither written nor shown.
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        // The Tag must contain a comma, or tag[1] throws and the run is cancelled.
                        // "S8,123" sets LastFrame to 123, "S8,abc" sets it to 0, and "S8," leaves
                        // it unchanged.
                        string[] tag = bitmap.Tag.ToString().Split(new char[] { ',' });
                        string ident = tag[0];
                        string frame = tag[1];
                        if (!string.IsNullOrWhiteSpace(frame))
                        {
                            int value;
                            if (!int.TryParse(frame, out value))
                            {
                                value = 0;
                            }
                            LastFrame = value;
                        }

                        // Idents are matched exactly. An ident other than these five is counted
                        // nowhere and leaves CurrentFilmType unchanged.
                        if (ident == "S8")
                        {
                            Super8Frames++;
                            CurrentFilmType = FilmType.Super8;
                        }
                        if (ident == "R8")
                        {
                            Regular8Frames++;
                            CurrentFilmType = FilmType.Regular8;
                        }
                        if (ident == "16")
                        {
                            SixteenFrames++;
                            CurrentFilmType = FilmType.Sixteen;
                        }
                        if (ident == "S16")
                        {
                            SuperFrames++;
                            CurrentFilmType = FilmType.Super;
                        }
                        if (ident == "9M")
                        {
                            NineFrames++;
                            CurrentFilmType = FilmType.Nine;
                        }

                        if (!viewOnly)
                        {
                            writer.AppendFrame(bitmap);
                        }
                        DisplayWriter(bitmap);
                    }
                }
            }
            catch (Exception exception)
            {
                tokenSource.Cancel();
                if (exception is OperationCanceledException)
                {
                    return;
                }

                throw;
            }
        }

        #endregion
    }
}
