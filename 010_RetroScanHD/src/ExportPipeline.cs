using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using HostViews;
using Imaging;
using Common;
using RetroScanHD.Properties;

namespace RetroScanHD
{
    public class ExportPipeline : IDisposable
    {
        #region Object Methods
        /// <summary>The standard IDisposable.Dispose method.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Final method to dispose of an unmanaged object.</summary>
        ~ExportPipeline()
        {
            Dispose(false);
        }

        /// <summary>Overriddable IDisposable.Dispose method.</summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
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

                if (Stage1 != null && Stage1.IsCompleted)
                {
                    Stage1.Dispose();
                    Stage1 = null;
                }

                if (Stage2 != null && Stage2.IsCompleted)
                {
                    Stage2.Dispose();
                    Stage2 = null;
                }

                if (Stage3 != null && Stage3.IsCompleted)
                {
                    Stage3.Dispose();
                    Stage3 = null;
                }
                if (Cancellation != null)
                {
                    Cancellation.Dispose();
                    Cancellation = null;
                }
                if (PipelineTask != null && PipelineTask.IsCompleted)
                {
                    PipelineTask.Dispose();
                    PipelineTask = null;
                }
            }
            Stage1 = null;
            Stage2 = null;
            Stage3 = null;
            if (PipelineTask != null && PipelineTask.IsCompleted)
            {
                PipelineTask = null;
            }
            disposed = true;
        }
        #endregion

        #region Static Objects
        private static Task<string> PipelineTask;
        private static ExportWorkItem work;
        private static TaskScheduler Scheduler;
        private static IFileWriterAddIn Writer;
        #endregion

        #region Private Properties
        /// <summary>Get and sets the unmanaged queue for BGRA images.</summary>
        private BlockingCollection<Bitmap> Buffer1 { get; set; }

        /// <summary>Get and sets the unmanaged queue for ARGB 1080p or 720p format images.</summary>
        private BlockingCollection<Bitmap> Buffer2 { get; set; }

        /// <summary>Gets and sets the formatting task.</summary>
        private Task Stage1 { get; set; }

        /// <summary>Gets and sets the saving task.</summary>
        private Task Stage2 { get; set; }

        /// <summary>Gets and sets the stage 3 task.</summary>
        private Task Stage3 { get; set; }

        /// <summary>Gets and sets a CancellationToken for stopping the Task queue <see cref="Stage1"/>.</summary>
        private CancellationTokenSource Cancellation { get; set; }
        #endregion

        #region Public Properties
        /// <summary>Gets and sets a commmand after work completion.</summary>
        public static Action<Task> DoneAction { get; set; }

        /// <summary>Gets and sets a command after progress change.</summary>
        public static Action<string> ProgressAction { get; set; }

        /// <summary>Gets and sets the still image frame format. Either "JPEG" or "PNG".</summary>
        private static string StillImageFormat { get; set; }
        #endregion

        #region Constructors
        /// <summary>Initializes a new ExportPipeline instance.</summary>
        public ExportPipeline()
        {
            Buffer1 = new BlockingCollection<Bitmap>(BufferSize);
            Buffer2 = new BlockingCollection<Bitmap>(BufferSize);
            Cancellation = null;
            DoneAction = ant => { };
            ProgressAction = (file) => { };
            StillImageFormat = "JPEG";
            disposed = false;
        }
        #endregion

        #region API
        /// <summary>Starts the export pipeline.</summary>
        /// <param name="workItem">The object detailing relevant information about the work pipeline.</param>
        /// <param name="scheduler">The work scheduler object.</param>
        /// <param name="writer">The input image writer.</param>
        /// <param name="cancellationSource">The cancellation source; possibly linked to a user form.</param>
        /// <param name="stillImageFormat">The format for input images: either "JPEG" or "PNG."</param>
        public void PipelineStart(ExportWorkItem workItem, TaskScheduler scheduler, IFileWriterAddIn writer,
            CancellationTokenSource cancellationSource, string stillImageFormat)
        {
            Cancellation = cancellationSource;
            StillImageFormat = stillImageFormat;
            Writer = writer;
            Scheduler = scheduler;
            work = workItem;
            if (Buffer1 != null)
            {
                Buffer1.Dispose();
                Buffer1 = new BlockingCollection<Bitmap>(BufferSize); // Get ready for new input.
            }

            if (Buffer2 != null)
            {
                Buffer2.Dispose();
                Buffer2 = new BlockingCollection<Bitmap>(BufferSize); // Get ready for new input.
            }

            if (PipelineTask != null && PipelineTask.IsCompleted)
            {
                PipelineTask.Dispose();
                PipelineTask = null;
            }

            // Start and terminate the pipeline task.
            PipelineTask = Task.Factory.StartNew<string>(RunCapturePipeline);
            PipelineTask.ContinueWith(DoneAction, Scheduler);
        }

        /// <summary>Cancels the (possibly executing) export pipeline.</summary>
        public void PipelineCancel()
        {
            if (!Cancellation.IsCancellationRequested)
            {
                Cancellation.Cancel();
            }
        }

        /// <summary>Waits for the pipeline to completely clear.</summary>
        /// <returns>The aggregate errors or result exceptions.</returns>
        public static string WaitOnPipeline()
        {
            if (PipelineTask == null)
            {
                return string.Empty; // No pipeline, so just exit.
            }
            try
            {
                while (PipelineTask != null && !PipelineTask.Wait(10))
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (AggregateException exception)
            {
                const string s = "";
                return exception.Flatten().InnerExceptions.Aggregate(s,
                    (current, exception1) => string.IsNullOrWhiteSpace(current)
                        ? exception1.Message
                        : current + "; " + exception1.Message);
            }
            return PipelineTask != null ? PipelineTask.Result : string.Empty;
        }
        #endregion

        #region Process Pipeline Methods
        /// <summary>Handles the consumer/producer pipeline execution chain.</summary>
        private string RunCapturePipeline()
        {
            try
            {
                using (var localSource = 
                    CancellationTokenSource.CreateLinkedTokenSource(Cancellation.Token))
                {
                    var factory = new TaskFactory(TaskCreationOptions.LongRunning,
                        TaskContinuationOptions.None);
                    Stage1 = factory.StartNew(() => RetrieveColorBitmap(work, Buffer1, localSource));
                    Stage2 = factory.StartNew(() => ResizeImage(work, Buffer1, Buffer2, localSource));
                    Stage3 = factory.StartNew(() => SaveToOutputs(work, Buffer2, localSource));
                    try
                    {
                        Task.WaitAll(Stage1, Stage2, Stage3);
                    }
                    catch (AggregateException e)
                    {
                        const string s = "";
                        return e.Flatten().InnerExceptions.Aggregate(s,
                            (current, exception1) => string.IsNullOrWhiteSpace(current)
                                ? exception1.Message
                                : current + "; " + exception1.Message);
                    }
                }
            }
            finally
            {
                CleanQueue(Buffer1);
                CleanQueue(Buffer2);
            }
            return string.Empty;
        }

        /// <summary>Clears the supplied buffer in the event of a pipeline error.</summary>
        /// <typeparam name="TDisposable">IDisposable.</typeparam>
        /// <param name="queue">The prepared queue.</param>
        private static void CleanQueue<TDisposable>(BlockingCollection<TDisposable> queue)
            where TDisposable : IDisposable
        {
            if (queue == null)
            {
                return;
            }
            queue.CompleteAdding();
            foreach (var bitmap in queue)
            {
                bitmap.Dispose();
            }
        }

        /// <summary>Gets the leading film title (i.e. not a time code).</summary>
        /// <param name="filmFile">The source filename.</param>
        /// <returns>Just the film title.</returns>
        private static string GetFilmTitle(string filmFile)
        {
            var name = Path.GetFileNameWithoutExtension(filmFile);
            if (name == null || string.IsNullOrWhiteSpace(name))
            {
                return string.Empty;
            }
            var splits = name.Split('.');
            return splits.Length >= 1 ? splits[0] : string.Empty;
        }

        /// <summary>Prepares the image directory for a given capture.</summary>
        /// <param name="path">The predicted path.</param>
        /// <param name="isMovie">Whether the expected output is a movie file.</param>
        private static void ManageExportDirectory(string path, bool isMovie)
        {
            if (Directory.Exists(path) && !isMovie)
            {
                // Clean out old work.
                var files = Directory.GetFiles(path);
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
            // Make sure there's a directory into which captures will be placed.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>Retrieves the color bitmap (BGRA).</summary>
        /// <param name="item">The relevant export work item.</param>
        /// <param name="output">Pipeline queue buffer.</param>
        /// <param name="tokenSource">The relevant cancellation token source.</param>
        private static void RetrieveColorBitmap(ExportWorkItem item, BlockingCollection<Bitmap> output, 
            CancellationTokenSource tokenSource)
        {
            Bitmap bitmap = null;
            try
            {
                var token = tokenSource.Token;
                // When the object is first populated, it only contains one filename in the collection.
                var filmFilename = string.Empty;
                foreach (var frame in item.InputFiles)
                {
                    filmFilename = frame;
                }
                // Open the .film file and iterate over its stream objects, which are the images.
                using (var reader = FilmFile.Read(filmFilename))
                {
                    long count = reader.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }
                        // The frame's stream stays open, as GDI+ reads from it for the bitmap's whole lifetime.
                        bitmap = (Bitmap)Image.FromStream(reader[i]); // Create the bitmap.   
                        output.Add(bitmap, token); // Place the bitmap in the queue.
                        bitmap = null;
                    }
                }
            }
            catch (Exception e)
            {
                tokenSource.Cancel();
                if (e is OperationCanceledException)
                {
                    return;
                }
                throw;
            }
            finally
            {
                if (bitmap != null)
                {
                    bitmap.Dispose(); // A last chance to dispose.
                }
                output.CompleteAdding(); // Notice to any downstream consumer there is no more data.
            }
        }

        /// <summary>Resizes the bitmap.</summary>
        /// <param name="item">The active ExportWorkItem instance.</param>
        /// <param name="input">Pipeline queue containing full-size bitmaps.</param>
        /// <param name="output">Pipeline queue containing reformatted bitmaps.</param>
        /// <param name="tokenSource">The relevant cancellation token source.</param>
        private static void ResizeImage(ExportWorkItem item, BlockingCollection<Bitmap> input, 
            BlockingCollection<Bitmap> output, CancellationTokenSource tokenSource)
        {
            try
            {
                var token = tokenSource.Token;
                foreach (var bitmap in input.GetConsumingEnumerable(token))
                {
                    if (token.IsCancellationRequested)
                    {
                        bitmap.Dispose();
                        break;
                    }
                                                
                    Bitmap tempBitmap;
                    if (item.CropWidth != 0 || item.CropHeight != 0)
                    {
                        // The user is cropping the frame first.
                        if (720 == item.Size.Width)
                        {
                            tempBitmap = bitmap.ResizeBitmapAlternateNoBordersCrop(item.Size.Width, item.Size.Height,
                            item.AspectRatio, item.CropWidth, item.CropHeight);
                        }
                        else
                        {
                            // The user has cropped the frame but is NOT going for high resolution.
                            tempBitmap = bitmap.CropAndResize(item.Size.Width, item.Size.Height,
                            item.AspectRatio, item.CropWidth, item.CropHeight);
                        }
                    }
                    else if (720 == item.Size.Width)
                    {
                        tempBitmap = bitmap.ResizeBitmapAlternateNoBorders
                            (item.Size.Width, item.Size.Height, item.AspectRatio);
                    }
                    else
                    {
                        // Sometimes 1080 width requires square pixels.
                        tempBitmap = bitmap.ResizeBitmapAlternate(item.Size.Width, item.Size.Height, item.AspectRatio);
                    }
                    try
                    {
                        output.Add(tempBitmap, token);
                    }
                    catch
                    {
                        tempBitmap.Dispose();
                        throw;
                    }
                    finally
                    {
                        bitmap.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                tokenSource.Cancel();
                if (e is OperationCanceledException)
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

        /// <summary>Saves image data either to a frame sequence directory or .film directory.</summary>
        /// <param name="item">The export work item.</param>
        /// <param name="input">Input frames not yet saved -- before writing.</param>
        /// <param name="tokenSource">The relevant cancellation token source.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static void SaveToOutputs(ExportWorkItem item, BlockingCollection<Bitmap> input,
            CancellationTokenSource tokenSource)
        {
            try
            {
                var token = tokenSource.Token;
                // Get the film name, but only get it the once.
                var folderName = string.Empty;
                var title = string.Empty;
                foreach (var frame in work.InputFiles)
                {
                    title = GetFilmTitle(frame);
                    folderName = item.IsMovie
                        ? Path.Combine(RetroScanConfiguration.ExportDrive,
                            Resources.RetroScan_ExportFolder, item.AlbumTitle)
                        : Path.Combine(RetroScanConfiguration.ExportDrive,
                            Resources.RetroScan_ExportFolder, item.AlbumTitle, title);
                }
                if (!item.IsMovie)
                {
                    // This is not a movie so a folder for each project may be required.
                    if (360 == item.Size.Height || 720 == item.Size.Height || 1080 == item.Size.Height)
                    {
                        folderName += "." + item.Size.Height + "p";
                    }
                }
                
                // Make sure there's a directory into which frames will be placed -- OR Delete existing ones.
                ManageExportDirectory(folderName, item.IsMovie);

                var fileName = folderName;
                // Set up the output.
                if (item.IsMovie)
                {
                    fileName = 1080 == item.Size.Height || 720 == item.Size.Height || 360 == item.Size.Height
                        ? Path.Combine(folderName, title + "." + item.Size.Height + "p")
                        : Path.Combine(folderName, title);
                    // Remove any existing file of the same name.
                    if (File.Exists(fileName + "." + Writer.FileExtension))
                    {
                        File.Delete(fileName + "." + Writer.FileExtension);
                    }
                }
                if (fileName == null || string.IsNullOrWhiteSpace(fileName))
                {
                    throw new InvalidOperationException("No output file provided.");
                }

                // Prepare to Export frames.
                var isOpen = false;
                using (var archiveWriter = new ArchiveFileWriter(StillImageFormat))
                {
                    var writer = item.IsMovie ? Writer : archiveWriter;
                    foreach (var bitmap in input.GetConsumingEnumerable(token))
                    {
                        if (token.IsCancellationRequested)
                        {
                            bitmap.Dispose();
                            break;
                        }
                        if (!isOpen)
                        {
                            writer.Open(fileName, bitmap.Width, bitmap.Height, 24, (float)item.FrameRate);
                            isOpen = true;
                        }                    
                        writer.AppendFrame(bitmap);
                        var reportProgress = Task<string>.Factory.StartNew(() => title);
                        reportProgress.ContinueWith(ant => ProgressAction.Invoke(ant.Result), Scheduler);
                        reportProgress.Wait();
                        bitmap.Dispose(); // Prepare to accept images again.
                    }
                }
                
            }
            catch (Exception e)
            {
                tokenSource.Cancel();
                if (e is OperationCanceledException)
                {
                    return;
                }
                throw;
            }
        }
        #endregion

        #region Private Variables
        /// <summary>The amount of room in an individual queue.</summary>
        private const int BufferSize = 12;

        /// <summary>Whether this class was disposed of.</summary>
        private bool disposed;
        #endregion
    }
}
