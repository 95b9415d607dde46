/*
 * Reads a .film file as a sequence of encoded images and returns them one at a time as Bitmaps
 * through the host's file-reader add-in interface. Open checks the 4-byte header, which gives the
 * fixed size of every frame record, then keeps a buffered stream positioned at the first record.
 * Each ReadFrame call consumes one record, whose first 4 bytes give the length of the image data
 * that follows. Open must succeed before ReadFrame is called, and Close or Dispose releases the
 * streams.
 */
namespace RetroScanHD
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using HostViews;
    public class FilmFileReader : HostViews.IFileReaderAddIn
    {
        /// <summary>
        /// Set once Dispose(bool) has run, so repeated Dispose calls do nothing.
        /// </summary>
        private bool disposed;
        private FileStream fileStream;
        private BufferedStream bufferedStream;
        /// <summary>
        /// Holds one frame record; Open allocates it at bufferSize bytes and every ReadFrame call
        /// refills it.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// Fixed length of every frame record, taken from the file header.
        /// </summary>
        private int bufferSize;
        public FilmFileReader()
        {
            this.disposed = false;
            this.fileStream = null;
            this.bufferedStream = null;
            this.buffer = null;
        }
        public void Initialize(IHost host)
        {
        }
        public string FileTypeDescription
        {
            get
            {
                return "Film file (.film)";
            }
        }
        public string FileExtension
        {
            get
            {
                return "film";
            }
        }
        /// <summary>
        /// Validates the header, then opens the streams that ReadFrame reads from.
        /// </summary>
        public void Open(
            string source,
            int leftOffset,
            int sprocketTopDistance,
            int sprocketHorizontalCenter,
            int sprocketVerticalTop,
            int width,
            int height,
            Color threshold,
            bool stabilization,
            bool autoExposure)
        {
            if (source == null || string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentNullException("source");
            }
            if (File.Exists(source) == false)
            {
                throw new InvalidOperationException("File does not exist.");
            }
            byte[] bytes = new byte[4];
            using (FileStream inStream = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // A file shorter than 4 bytes cannot hold the record-size header.
                int headerRead = inStream.Read(bytes, 0, 4);
                if (headerRead < 4)
                {
                    throw new InvalidDataException("File header is incomplete.");
                }
                // BitConverter reads the value in the machine's byte order.
                this.bufferSize = BitConverter.ToInt32(bytes, 0);
                // The record size must hold at least the 4-byte length field and cannot exceed the
                // data after the header; for example, a 10,004-byte file accepts 1,000 but rejects
                // 20,000.
                if (this.bufferSize < 4 || this.bufferSize > inStream.Length - 4)
                {
                    throw new InvalidDataException("Frame buffer size in file header is invalid.");
                }
            }
            this.buffer = new byte[this.bufferSize];
            this.fileStream = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read, this.bufferSize);
            // Buffers up to eight records per underlying read; the product is computed as a long
            // and capped at int.MaxValue, so a 300,000,000-byte record size gives int.MaxValue
            // instead of overflowing.
            this.bufferedStream = new BufferedStream(this.fileStream, (int)Math.Min(8L * this.bufferSize, int.MaxValue));
            // Consumes the header so the next read starts at the first frame record.
            this.bufferedStream.Read(bytes, 0, 4);
        }
        public void PauseCapture(bool pause)
        {
        }
        public void AdjustSprocketTopDistance(int adjustment)
        {
        }
        public void AdjustSprocketHorizontalCenter(int adjustment)
        {
        }
        public void SetGammaInformation(
            double cameraGamma,
            double shadowGamma,
            double finalGamma,
            int shadowRangeEnd)
        {
        }
        public void SetExposureLevel(double level)
        {
        }
        public void SetGainLevel(double gain)
        {
        }
        /// <summary>
        /// Returns the next frame as a new Bitmap that the caller owns and must dispose; throws
        /// EndOfStreamException once fewer than 4 bytes remain, including at end of file.
        /// </summary>
        public Bitmap ReadFrame(CancellationTokenSource tokenSource)
        {
            if (this.bufferedStream == null)
            {
                throw new InvalidOperationException("Reader is not open.");
            }
            Bitmap bitmap = null;
            Bitmap result;
            try
            {
                int num = this.bufferedStream.Read(this.buffer, 0, this.bufferSize);
                // Read may return fewer bytes than asked, so reading continues until the record is
                // full or the stream ends; a short final record is kept if its image data fits in
                // what was read.
                while (num > 0 && num < this.bufferSize)
                {
                    int more = this.bufferedStream.Read(this.buffer, num, this.bufferSize - num);
                    if (more == 0)
                    {
                        break;
                    }
                    num += more;
                }
                if (num < 4)
                {
                    throw new EndOfStreamException();
                }
                int size = BitConverter.ToInt32(this.buffer, 0);
                // The image length must fit both a record and the bytes actually read; with
                // bufferSize 1,000 and 1,000 bytes read, size 600 copies bytes 4 to 603, while 997
                // is rejected.
                if (size < 0 || size > this.bufferSize - 4 || size > num - 4)
                {
                    throw new InvalidDataException("Frame size is invalid.");
                }
                // This local shadows the field and holds only the encoded image, so the next call
                // can refill the shared record buffer without touching it.
                byte[] buffer = new byte[size];
                Buffer.BlockCopy(this.buffer, 4, buffer, 0, size);
                // The stream stays open, as GDI+ reads from it for the bitmap's whole lifetime.
                bitmap = (Bitmap)Image.FromStream(new MemoryStream(buffer));
                result = bitmap;
                // Clearing the local hands ownership to the caller, so the finally block disposes
                // the bitmap only if it is still held when an exception leaves the try.
                bitmap = null;
            }
            finally
            {
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
            }
            return result;
        }
        /// <summary>
        /// Disposing the BufferedStream also closes the FileStream it wraps, so the second Dispose
        /// has no further effect; the disposed flag is not set, so Open can be called again.
        /// </summary>
        public void Close()
        {
            if (this.bufferedStream != null)
            {
                this.bufferedStream.Flush();
                this.bufferedStream.Dispose();
                this.bufferedStream = null;
            }
            if (this.fileStream != null)
            {
                this.fileStream.Dispose();
                this.fileStream = null;
            }
        }
        /// <summary>
        /// Streams are released only when called from Dispose(); from the finalizer they are left
        /// alone, as they may already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed == false)
            {
                if (disposing)
                {
                    if (this.bufferedStream != null)
                    {
                        this.bufferedStream.Dispose();
                        this.bufferedStream = null;
                    }
                    if (this.fileStream != null)
                    {
                        // CanRead is false once the stream is closed, as it is after the wrapping
                        // BufferedStream above was disposed, so Flush runs only on a still-open
                        // stream.
                        if (this.fileStream.CanRead)
                        {
                            this.fileStream.Flush();
                        }
                        this.fileStream.Dispose();
                        this.fileStream = null;
                    }
                }
                this.disposed = true;
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            // The finalizer has nothing left to do once Dispose has run.
            GC.SuppressFinalize(this);
        }
        ~FilmFileReader()
        {
            this.Dispose(false);
        }
    }
}
