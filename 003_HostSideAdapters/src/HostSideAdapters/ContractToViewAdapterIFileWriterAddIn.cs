/*
 * Wraps a writer add-in contract as the host's IFileWriterAddIn view. Open records the frame
 * geometry and forwards it to the add-in. AppendFrame then copies each bitmap's pixels into a
 * memory-mapped file named by the add-in and sends only the frame's Tag across the contract, so
 * the add-in reads the pixels from shared memory. Open must run before AppendFrame, because the
 * mapping's capacity comes from the size that Open stores. Dispose releases the contract handle
 * that keeps the add-in alive.
 */
using System;
using System.AddIn.Pipeline;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.MemoryMappedFiles;

using Common;
using Contracts;
using HostViews;

namespace HostSideAdapters
{
    [HostAdapter]
    public sealed class ContractToViewAdapterIFileWriterAddIn : Pipeline.IContractToViewAdapter<IFileWriterContract>, IFileWriterAddIn
    {
        private readonly IFileWriterContract _contract;

        // Need to use "local" (to the add-in) Win32 API call MemoryCopy to copy bitmap data into the MemoryMapped file.
        private IUnsafeNativeMethods _unsafeNativeMethods;

        /// <summary>
        /// Capacity in bytes of the shared mapping, set by Open and read by AppendFrame; it stays
        /// zero until Open runs.
        /// </summary>
        private long _bytes;

        /// <summary>
        /// Holds the lifetime token for the add-in contract; disposing it lets the add-in be
        /// released.
        /// </summary>
        private readonly ContractHandle _handle;

        /// <summary>
        /// Provides direct access to underlying add-in.
        /// </summary>
        public IFileWriterContract SourceContract { get { return _contract; } }

        /// <summary>
        /// When nothing was injected, a UnsafeNativeMethodsFacade is created on first read and
        /// reused afterwards.
        /// </summary>
        public IUnsafeNativeMethods UnsafeNativeMethods
        {
            get { return this._unsafeNativeMethods ?? (this._unsafeNativeMethods = new UnsafeNativeMethodsFacade()); }
            set { this._unsafeNativeMethods = value; }
        }

        public ContractToViewAdapterIFileWriterAddIn(IFileWriterContract contract)
        {
            this._contract = contract;
            this._handle = new ContractHandle(this._contract);
        }

        public ContractToViewAdapterIFileWriterAddIn(IFileWriterContract contract, IUnsafeNativeMethods unsafeNativeMethods)
        {
            this._contract = contract;
            this._handle = new ContractHandle(this._contract);
            this._unsafeNativeMethods = unsafeNativeMethods;
        }

        public string FileTypeDescription { get { return SourceContract.FileTypeDescription; } }
        public string FileExtension { get { return SourceContract.FileExtension; } }

        public void Initialize(IHost host)
        {
            SourceContract.Initialize(Pipeline.Adapt.ToContract<IHost, IHostContract>(host, typeof(ViewToContractAdapterIHost)));
        }

        public void Open(string fullPathWithoutExtension, int width, int height, int bitsPerPixel, float framesPerSecond)
        {
            // Set the number of bytes to allocate for the MemoryMapped file big enough
            // to hold the image and a 40-byte header.
            this._bytes = (width * bitsPerPixel + 31) / 32 * 4 * height + 40;

            // Pass the command to the add-in.
            SourceContract.Open(fullPathWithoutExtension, width, height, bitsPerPixel, framesPerSecond);            
        }

        public void AppendFrame(Bitmap frame)
        {
            if (frame == null)
            {
                return;
            }

            // Open existing MMF.
            using (MemoryMappedFile mmf = MemoryMappedFile.CreateOrOpen(SourceContract.BitmapName, this._bytes, MemoryMappedFileAccess.ReadWrite))
            {
                // Create the accessor to the whole file, starting from 0.
                using (MemoryMappedViewAccessor mmViewAccessor = mmf.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Write))
                {
                    unsafe
                    {
                        byte* pointer = null;

                        // The raw pointer stays acquired until ReleasePointer below, which keeps
                        // the view handle from closing while the copy runs.
                        mmViewAccessor.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);

                        var info = frame.LockBits(new Rectangle(0, 0, frame.Width, frame.Height), ImageLockMode.ReadOnly, frame.PixelFormat);

                        // The byte count uses the absolute stride, so a bottom-up bitmap with a
                        // negative stride still gives a positive size; the bitmap stays locked
                        // until UnlockBits.
                        var size = info.Height * Math.Abs(info.Stride);

                        // Copy the bits of the frame to the MemoryMapped file
                        // Note that the bits begin after the 40-byte header.
                        this.UnsafeNativeMethods.MemoryCopy(new IntPtr(pointer + 40), info.Scan0, size);

                        frame.UnlockBits(info);

                        mmViewAccessor.SafeMemoryMappedViewHandle.ReleasePointer();

                        // Only the Tag crosses the add-in boundary; the pixels are already in the
                        // mapping, so this call must come after the copy.
                        SourceContract.AppendFrame(frame.Tag);
                    }
                }
            }
        }

        public void Close()
        {
            SourceContract.Close();
        }

        public void SetCompressionMode(Int32 mode)
        {
            SourceContract.SetCompressionMode(mode);
        }

        /// <summary>
        /// The flag turns repeat calls into no-ops; the handle is touched only on the explicit
        /// Dispose path, not from the finalizer, where it may already have been finalized.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this._disposed)
                return;
            
            if (disposing)
            {
                if (this._handle != null)
                {
                    this._handle.Dispose();
                }
            }
            
            this._disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup is done, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        ~ContractToViewAdapterIFileWriterAddIn()
        {
            Dispose(false);
        }

        private bool _disposed;        
    }
}
