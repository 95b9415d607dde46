/*
 * Writes captured frames to a .mov file through the native movie API. Open validates its
 * arguments, refuses an existing target and keeps the handle the API returns; AppendFrame and
 * Close work only on that handle, and Close or Dispose releases it and resets it to zero. A zero
 * handle therefore means no movie is open, so calls must run Open, then AppendFrame as often as
 * needed, then Close. The file-system and native API objects are created on first use unless the
 * second constructor supplies them.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using AddInViews;
using Common;

namespace QuickTime
{
    [QualificationData("Isolation", "Process")]
    [AddIn("QuickTime File Writer", Version = "1.0.0.0", Description = "QuickTime Movie (.mov) file writer")]
    public class AddIn : IFileWriterAddIn
    {
        private bool _disposed;
        protected IntPtr QuickTimeStream { get; set; }

        private ISystemIOFile _fileSystem;
        public ISystemIOFile FileSystem
        {
            // Created on first read when none was assigned, so an instance built with the
            // parameterless constructor still has one.
            get { return _fileSystem ?? (_fileSystem = new SystemIOFile()); }
            set { _fileSystem = value; }
        }

        private IUnsafeNativeMethods _quickTimeApi;
        public IUnsafeNativeMethods QuickTimeApi
        {
            get { return _quickTimeApi ?? (_quickTimeApi = new UnsafeNativeMethodsFacade()); }
            set { _quickTimeApi = value; }
        }

        public string FileTypeDescription
        {
            get { return @"QuickTime Movie (.mov)"; }
        }

        public string FileExtension
        {
            get { return "mov"; }
        }

        public string BitmapName { get; private set; }

        public AddIn()
        {
            // A new GUID string for each instance; it is passed to OpenQT as the bitmap name, so
            // each writer gets a name unlikely to clash with another's.
            BitmapName = Guid.NewGuid().ToString();
        }

        public AddIn(ISystemIOFile systemIOFile, IUnsafeNativeMethods unsafeNativeMethods, string bitmapName)
        {
            FileSystem = systemIOFile;
            QuickTimeApi = unsafeNativeMethods;
            BitmapName = bitmapName;
        }

        public void Initialize(IHost host)
        {
            QuickTimeStream = IntPtr.Zero;
        }

        public void Open(string fullPathWithoutExtension, int width, int height, int bitsPerPixel, float framesPerSecond)
        {
            if (string.IsNullOrWhiteSpace(fullPathWithoutExtension))
                throw new ArgumentException(@"Invalid argument", "fullPathWithoutExtension");
            if (width < 1)
                throw new ArgumentException(@"Invalid argument", "width");
            if (height < 1)
                throw new ArgumentException(@"Invalid argument", "height");
            if (bitsPerPixel < 1)
                throw new ArgumentException(@"Invalid argument", "bitsPerPixel");
            if (framesPerSecond < 1)
                throw new ArgumentException(@"Invalid argument", "framesPerSecond");

            // The extension is added before the check, so for C:\out\clip the path tested, and
            // later opened, is C:\out\clip.mov.
            if (FileSystem.Exists(fullPathWithoutExtension + "." + FileExtension))
                throw new InvalidOperationException(@"File exists");

            QuickTimeStream = QuickTimeApi.OpenQT(fullPathWithoutExtension + "." + FileExtension, BitmapName, width, height, bitsPerPixel, framesPerSecond);

            // A zero handle is the only failure signal checked from the native open call.
            if (IntPtr.Zero == QuickTimeStream)
                throw new InvalidOperationException(@"Could not create QuickTime stream");
        }

        public void AppendFrame(object tag)
        {
            if (IntPtr.Zero == QuickTimeStream)
                throw new InvalidOperationException(@"QuickTime stream is not open");

            var errorState = QuickTimeApi.AppendFrame(QuickTimeStream);

            // Any nonzero return counts as failure; the handle stays open, so Close is still
            // needed afterwards.
            if (0 != errorState)
                throw new InvalidOperationException(@"Frame could not be added");
        }

        public void Close()
        {
            if (IntPtr.Zero == QuickTimeStream)
                return;

            QuickTimeApi.CloseQT(QuickTimeStream);
            // Resetting to zero keeps a second Close or a later Dispose from passing the same
            // handle to the native code again.
            QuickTimeStream = IntPtr.Zero;
        }

        public void SetCompressionMode(int mode)
        {
            // Do nothing
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // Runs only on an explicit Dispose call; the _disposed flag makes repeat calls do
            // nothing.
            if (disposing && IntPtr.Zero != QuickTimeStream)
            {
                QuickTimeApi.CloseQT(QuickTimeStream);
                QuickTimeStream = IntPtr.Zero;
            }

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
