/*
 * Writes a film file. Open checks that the target does not exist, sizes a fixed record buffer from
 * the frame size and the compression mode, and writes that record size as a 4-byte header. Each
 * AppendFrame reads one 24-bit frame from the memory-mapped file named by BitmapName, encodes it
 * as a JPEG or a BMP, and writes it as one record of that fixed size, holding a 4-byte length
 * followed by the image bytes. SetCompressionMode must be called before Open, because Open reads
 * the mode to choose the record size. Close or Dispose releases the file.
 */
namespace FilmWriter
{
    using System;
    using System.AddIn;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.IO.MemoryMappedFiles;
    using System.Linq;
    using System.Security.AccessControl;
    using AddInViews;
    using Common;

    /// <summary>
    /// This class defines an add-in.
    /// </summary>
    [AddIn("Film File Writer", Version = "1.0.0.0", Description = "Film (.film) file writer")]
    public class AddIn : IFileWriterAddIn, IAddIn, IDisposable
    {
        /// <summary>
        /// Starting JPEG quality; GetBoundedJpeg lowers it in steps of 2 until the encoded frame
        /// fits in a record.
        /// </summary>
        private const long JpegQuality = 86;
        /// <summary>
        /// Size of both the file header and each record's length prefix, which is the byte count of
        /// an Int32 from BitConverter.
        /// </summary>
        private const int byteCountSize = 4;
        private bool _disposed;
        private ISystemIOFile _fileSystem;
        private IUnsafeNativeMethods _unsafeNativeMethods;
        private FileStream _fileStream;
        /// <summary>
        /// Record buffer reused for every frame; its first 4 bytes get the image length and the
        /// image bytes follow.
        /// </summary>
        private byte[] _buffer;
        private System.Drawing.Size _size;
        private bool _uncompressed;
        /// <summary>
        /// Length of every record and the value written in the file header; it is 204800 for JPEG
        /// records.
        /// </summary>
        private int _bufferSize;
        /// <summary>
        /// Frame size computed by Open from the padded stride; it only sets the size of
        /// uncompressed records.
        /// </summary>
        private long _imageSize;

        public ISystemIOFile FileSystem
        {
            get
            {
                // Created on first use when none was injected; Open uses it only to test whether
                // the target file exists.
                return _fileSystem ?? (_fileSystem = new SystemIOFile());
            }

            set
            {
                _fileSystem = value;
            }
        }

        /// <summary>
        /// Gets the description of the file that this addin can write (for example "PNG file (.png)").
        /// </summary>
        public string FileTypeDescription
        {
            get
            {
                return "Film file (.film)";
            }
        }

        /// <summary>
        /// Gets the file extension that this add-in can write (for example "png").
        /// </summary>
        public string FileExtension
        {
            get
            {
                return "film";
            }
        }

        /// <summary>
        /// Gets the name of the memory mapped file that the bitmap is in.
        /// </summary>
        public string BitmapName { get; private set; }

        public IUnsafeNativeMethods UnsafeNativeMethods
        {
            get 
            {
                // Created on first use when none was injected; AppendFrame uses it to copy the
                // mapped pixels into the bitmap.
                return _unsafeNativeMethods ?? (_unsafeNativeMethods = new UnsafeNativeMethodsFacade());
            }

            set 
            { 
                _unsafeNativeMethods = value; 
            }
        }

        private ImageCodecInfo FileEncoder { get; set; }

        private EncoderParameters FileEncoderParameters { get; set; }

        public AddIn()
        {
            // A fresh GUID string for each instance; the producer must create a memory-mapped file
            // with this name for AppendFrame to open.
            BitmapName = Guid.NewGuid().ToString();
            FileEncoder = GetEncoder(ImageFormat.Jpeg);
            FileEncoderParameters = new EncoderParameters(1);
            var encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, JpegQuality);
            FileEncoderParameters.Param[0] = encoderParameter;

            _buffer = new byte[204800];
            _bufferSize = 204800;
        }

        /// <summary>
        /// Takes the file check, the copy helper and the mapping name from the caller so each can
        /// be replaced; otherwise it sets up the encoder and buffer as the default constructor
        /// does.
        /// </summary>
        public AddIn(ISystemIOFile systemIOFile, IUnsafeNativeMethods unsafeNativeMethods, string bitmapName)
        {
            FileSystem = systemIOFile;
            BitmapName = bitmapName;
            UnsafeNativeMethods = unsafeNativeMethods;
            FileEncoder = GetEncoder(ImageFormat.Jpeg);
            FileEncoderParameters = new EncoderParameters(1);
            var encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, JpegQuality);
            FileEncoderParameters.Param[0] = encoderParameter;

            _buffer = new byte[204800];
            _bufferSize = 204800;
        }

        public void Initialize(IHost host)
        {
            // NO OP
        }

        public void Open(string fullPathWithoutExtension, int width, int height, int bitsPerPixel, float framesPerSecond)
        {
            if (fullPathWithoutExtension == null || string.IsNullOrWhiteSpace(fullPathWithoutExtension))
            {
                throw new ArgumentNullException("fullPathWithoutExtension");
            }

            // Checks the full name with the .film extension; FileMode.CreateNew below also throws
            // an IOException if the file appears in between.
            if (FileSystem.Exists(fullPathWithoutExtension + "." + FileExtension))
            {
                throw new InvalidOperationException("File exists");
            }

            // Windows bitmaps stride to multiples of 4 bytes.
            var calculatedStride = ((width * 24L) + 31) / 32 * 4;
            // Example: width 10 gives (240 + 31) / 32 * 4 = 32 bytes per row instead of 30, and
            // with height 2 the size is 32 * 2 + 40 + 1024 = 1128.
            _imageSize = calculatedStride * height + 40 + 1024;
            // Uncompressed records hold a whole bitmap, so they grow with the frame; JPEG records
            // stay at 204800 bytes and the encoder is made to fit them.
            if (_uncompressed)
            {
                _bufferSize = (int)_imageSize;
                _buffer = new byte[_bufferSize];
            }
            else
            {
                _bufferSize = 204800;
                _buffer = new byte[204800];
            }

            _size = new System.Drawing.Size(width, height);

            // The record size also serves as the stream's internal buffer size.
            _fileStream = new FileStream(fullPathWithoutExtension + "." + FileExtension, FileMode.CreateNew, FileSystemRights.Write, FileShare.None, _bufferSize, FileOptions.None);

            // Write the byte count to the file.
            var bytes = BitConverter.GetBytes(_bufferSize);
            // The header is the record size in machine byte order, so a reader can step through
            // records of equal length.
            _fileStream.Write(bytes, 0, byteCountSize);
        }

        public void AppendFrame(object tag)
        {
            // Open must have run, and Close must not have run since then.
            if (_fileStream == null)
            {
                throw new InvalidOperationException("Film output stream is not open");
            }

            #pragma warning disable 1591
            // The mapping is opened read-only, afresh for every frame, and it must already exist
            // under BitmapName.
            using (var memoryMappedFile = MemoryMappedFile.OpenExisting(BitmapName, MemoryMappedFileRights.Read))
            {
                using (var accessor = memoryMappedFile.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read))
                {
                    // A new 24-bit bitmap of the size given to Open receives the frame.
                    using (var bitmap = new Bitmap(_size.Width, _size.Height, PixelFormat.Format24bppRgb))
                    {
                        System.Drawing.Imaging.BitmapData bitmapData = null;
                        unsafe
                        {
                          // Stays null until AcquirePointer succeeds, so the finally block can
                          // tell whether the view still has to be released.
                          var pointer = (byte*)0;
                          try
                          {
                            bitmapData =
                                bitmap.LockBits(
                                    new Rectangle(0, 0, _size.Width, _size.Height),
                                    ImageLockMode.WriteOnly,
                                    PixelFormat.Format24bppRgb);

                            // Get the mapped bitmap.
                            accessor.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);

                            // Copies whole padded rows: for width 10 and height 2 that is 2 * 32 =
                            // 64 bytes.
                            var bitmapSize = bitmapData.Height * Math.Abs(bitmapData.Stride);
                            // The frame's pixel bytes start 40 bytes into the view and are copied
                            // directly into the bitmap's locked memory.
                            UnsafeNativeMethods.MemoryCopy(bitmapData.Scan0, new IntPtr(pointer + 40), bitmapSize);
                            
                            // Releasing and clearing here, and unlocking and clearing below, keeps
                            // the finally block from doing either a second time and leaves the
                            // bitmap free to encode.
                            accessor.SafeMemoryMappedViewHandle.ReleasePointer();
                            pointer = null;

                            bitmap.UnlockBits(bitmapData);
                            bitmapData = null;

                            // The limit leaves room for the 4-byte length prefix inside the
                            // record.
                            using (Stream imageStream = GetImageAsStream(bitmap, _bufferSize - byteCountSize, JpegQuality))
                            {
                              // The image goes after the prefix slot, and its actual length then
                              // fills the first 4 bytes so a reader knows where the image ends
                              // within the record.
                              imageStream.Read(_buffer, byteCountSize, (int)imageStream.Length);
                              var bytes = BitConverter.GetBytes((int)imageStream.Length);
                              Buffer.BlockCopy(bytes, 0, _buffer, 0, byteCountSize);
                            }

                            // A full record is always written, so frame n starts at 4 + n *
                            // _bufferSize; flushing sends each record to the file as soon as it is
                            // written.
                            _fileStream.Write(_buffer, 0, _bufferSize);
                            _fileStream.Flush();
                          }
                          finally
                          {
                            if (new IntPtr(pointer) != IntPtr.Zero)
                            {
                              // Always release the pointer
                              accessor.SafeMemoryMappedViewHandle.ReleasePointer();
                            }
                            if (bitmapData != null)
                            {
                              bitmap.UnlockBits(bitmapData);
                            }
                          }
                        }
                    }
                }
            }
            #pragma warning restore 1591
        }

        /// <summary>
        /// Returns without action when no file is open, so it may be called repeatedly.
        /// </summary>
        public void Close()
        {
            if (_fileStream == null)
            {
                return;
            }

            _fileStream.Dispose();
            _fileStream = null;
        }

        public void SetCompressionMode(int mode)
        {
            // Mode 1 selects uncompressed bitmaps and any other value selects JPEG; the buffer
            // size only changes at the next Open.
            _uncompressed = 1 == mode;
        }

        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            var codecs = ImageCodecInfo.GetImageDecoders();
            // Returns the codec whose format GUID matches, or null when none does.
            return codecs.FirstOrDefault(codec => codec.FormatID == format.Guid);
        }

        private Stream GetImageAsStream(Image image, int maxSize, long quality)
        {
            return _uncompressed ? GetWindowsBitmap(image) : GetBoundedJpeg(image, maxSize, quality);
        }

        /// <summary>
        /// Encodes the whole image as a BMP in memory with no size limit and returns the stream
        /// rewound to its start.
        /// </summary>
        private static Stream GetWindowsBitmap(Image image)
        {
            if (image == null)
            {
                throw new InvalidOperationException("No image supplied to Windows Bitmap conversion method.");
            }

            Stream imageStream = null;
            try
            {
                imageStream = new MemoryStream();

                image.Save(imageStream, ImageFormat.Bmp);
                imageStream.Seek(0, SeekOrigin.Begin);

                // Return the stream to the caller, and prevent it from being disposed.
                var data = imageStream;
                // Ownership passes to the caller; clearing the local keeps the finally block from
                // disposing the returned stream, while an exception still disposes it.
                imageStream = null;

                return data;
            }
            finally
            {
                if (imageStream != null)
                {
                    imageStream.Dispose();
                }
            }
        }

        private Stream GetBoundedJpeg(Image image, int maxSize, long quality)
        {
            if (image == null)
            {
                throw new InvalidOperationException("No image supplied to jpeg conversion method.");
            }

            // Frames of exactly this size start at quality 70 instead of the value passed in.
            if (image.Width == 1296 && image.Height == 964)
            {
                quality = 70;
            }

            Stream imageStream = null;
            try
            {
                // Each pass encodes again from scratch and disposes the previous attempt; with
                // quality 86 and a 204796-byte limit it tries 86, 84, 82 and so on until the
                // stream fits.
                do
                {
                    using (var encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality))
                    {
                        if (imageStream != null)
                        {
                            imageStream.Dispose();
                            imageStream = null;
                        }
                        
                        imageStream = new MemoryStream();

                        // The shared parameter set is updated in place with this pass's quality.
                        FileEncoderParameters.Param[0] = encoderParameter;
                        image.Save(imageStream, FileEncoder, FileEncoderParameters);
                        imageStream.Seek(0, SeekOrigin.Begin);

                        quality -= 2;
                    }
                }
                while (imageStream.Length > maxSize);

                // Return the stream to the caller, and prevent it from being disposed.
                var data = imageStream;
                // Clearing the local hands the stream to the caller instead of letting the finally
                // block dispose it.
                imageStream = null;

                return data;
            }
            finally
            {
                if (imageStream != null)
                {
                    imageStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Releases the file stream and the buffer only when called from Dispose, and only once;
        /// later calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                if (_fileStream != null)
                {
                    _fileStream.Dispose();
                    _fileStream = null;
                }

                _buffer = null;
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
