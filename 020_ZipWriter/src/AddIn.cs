/*
 * Receives film frames from a host one at a time and stores each one as a JPEG entry in an
 * uncompressed zip archive. The host calls Open with a base path and the frame size. It then calls
 * AppendFrame once per frame, after writing that frame's pixels into the memory mapped file named
 * by BitmapName, and finally calls Close. AppendFrame copies the pixels into a 24bpp bitmap,
 * encodes it at quality 90 and writes it as the next numbered entry, tallying the frame under its
 * tag. Close stores the tallies as the archive comment and releases the stream, while Dispose
 * releases it without writing the comment.
 */
namespace ZipWriter
{
    using System;
    using System.AddIn;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.IO.MemoryMappedFiles;
    using System.Linq;

    using AddInViews;

    using Common;

    using Ionic.Zip;

    /// <summary>
    /// Represents an AddIn that writes film frames as JPEG images into a zip archive.
    /// </summary>
    [AddIn(
        "Zip File Writer",
        Version = "1.0.0.0",
        Description = "Zip (.zip) file writer")]
    public class AddIn : IFileWriterAddIn
    {
        #region Constants and Fields

        /// <summary>
        /// Declared long so that the EncoderParameter constructor binds to its long overload.
        /// </summary>
        private const long JpegQuality = 90;

        private bool _disposed;

        private ISystemIOFile _fileSystem;

        private ZipOutputStream _zipOutput;

        /// <summary>
        /// Numbers the zip entries and is incremented before each frame, so the first entry is 1.
        /// </summary>
        private int _count;

        /// <summary>
        /// Set by Open and used by AppendFrame to size both the bitmap and the copy, so Open must
        /// be called first.
        /// </summary>
        private Size _size;

        private IUnsafeNativeMethods _unsafeNativeMethods;

        /// <summary>
        /// These per-tag tallies are reset by Open and written into the archive comment by Close.
        /// </summary>
        private int _regular8Frames;

        private int _super8Frames;

        private int _sixteenFrames;

        private int _superFrames;

        private int _nineFrames;

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets or sets the file system.
        /// </summary>
        /// <value>The file system.</value>
        public ISystemIOFile FileSystem
        {
            get
            {
                // Creates the default implementation on first read, unless a replacement was
                // assigned earlier through the setter or the constructor.
                return this._fileSystem ?? (this._fileSystem = new SystemIOFile());
            }

            set
            {
                this._fileSystem = value;
            }
        }

        /// <summary>
        /// Gets extension description without wildcard.
        /// </summary>
        public string FileTypeDescription
        {
            get
            {
                return "Film File (.zip)";
            }
        }

        /// <summary>
        /// Gets extension without dot or wildcard
        /// </summary>
        public string FileExtension
        {
            get
            {
                return "zip";
            }
        }

        /// <summary>
        /// Gets the name of the memory mapped file the host creates to pass bitmaps.
        /// </summary>
        /// <value>The name of the bitmap.</value>
        public string BitmapName { get; private set; }

        /// <summary>
        /// Gets or sets the P/Invoke facade.
        /// </summary>
        /// <value>The native methods.</value>
        public IUnsafeNativeMethods UnsafeNativeMethods
        {
            get
            {
                return this._unsafeNativeMethods ?? (this._unsafeNativeMethods = new UnsafeNativeMethodsFacade());
            }

            set
            {
                this._unsafeNativeMethods = value;
            }
        }

        #endregion
        #region Properties

        private ImageCodecInfo FileEncoder { get; set; }

        private EncoderParameters FileEncoderParameters { get; set; }

        #endregion
        #region Public Methods and Operators

        public AddIn()
        {
            // A fresh GUID per instance gives each instance its own mapping name, which the host
            // must create before calling AppendFrame.
            this.BitmapName = Guid.NewGuid().ToString();
            // The JPEG encoder and its single quality parameter are built once here and reused for
            // every frame.
            this.FileEncoder = GetEncoder(ImageFormat.Jpeg);
            this.FileEncoderParameters = new EncoderParameters(1);
            var quality = new EncoderParameter(Encoder.Quality, JpegQuality);
            this.FileEncoderParameters.Param[0] = quality;
        }

        /// <summary>
        /// Lets a caller supply the file system, the native-methods facade and the mapping name
        /// instead of the defaults.
        /// </summary>
        public AddIn(ISystemIOFile systemIOFile, IUnsafeNativeMethods unsafeNativeMethods, string bitmapName)
        {
            this.FileSystem = systemIOFile;
            this.BitmapName = bitmapName;
            this.UnsafeNativeMethods = unsafeNativeMethods;
            this.FileEncoder = GetEncoder(ImageFormat.Jpeg);
            this.FileEncoderParameters = new EncoderParameters(1);
            var quality = new EncoderParameter(Encoder.Quality, JpegQuality);
            this.FileEncoderParameters.Param[0] = quality;
        }

        /// <summary>
        /// Initializes the AddIn with the host.
        /// </summary>
        /// <param name="host">The host.</param>
        public void Initialize(IHost host)
        {
        }

        /// <summary>
        /// Opens the specified full path without extension.
        /// </summary>
        /// <param name="fullPathWithoutExtension">full path, but without the extension, e.g. <c>@"c:\foo\bar"</c>.</param>
        /// <param name="width">The width of the frame.</param>
        /// <param name="height">The height of the frame.</param>
        /// <param name="bitsPerPixel">The number of bits per pixel.</param>
        /// <param name="framesPerSecond">The frames-per-second for the film.</param>
        public void Open(string fullPathWithoutExtension, int width, int height, int bitsPerPixel, float framesPerSecond)
        {
            // Empty and whitespace-only paths are rejected too, also with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(fullPathWithoutExtension))
            {
                throw new ArgumentNullException("fullPathWithoutExtension");
            }

            // Don't overwrite. Host checks before calling.
            if (this.FileSystem.Exists(fullPathWithoutExtension + "." + FileExtension))
            {
                throw new InvalidOperationException("File exists");
            }

            // The archive path is the base path plus ".zip", so "c:\foo\bar" becomes
            // "c:\foo\bar.zip".
            this._zipOutput = new ZipOutputStream(fullPathWithoutExtension + "." + FileExtension);
            this._zipOutput.CodecBufferSize = 200 * 1024;
            // With no compression the JPEG bytes are stored as they are.
            this._zipOutput.CompressionMethod = CompressionMethod.None;

            // Resetting the tallies and the frame number here lets one instance write another
            // archive after Close.
            this._regular8Frames = 0;
            this._super8Frames = 0;
            this._sixteenFrames = 0;
            this._superFrames = 0;
            this._nineFrames = 0;

            // bitsPerPixel and framesPerSecond are not kept, and frames are always built as 24bpp.
            this._size = new Size(width, height);
            this._count = 0;
        }

        /// <summary>
        /// Appends the frame.
        /// If tag is null then no change; else, if the tag's gauge (before its ',', as in "R8,120") is "R8", "S8", "16", "9M" or "S16" then the appropriate counter is incremented.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <exception cref="System.InvalidOperationException">Film output stream is not open</exception>
        public unsafe void AppendFrame(object tag)
        {
            // Rejects calls made before Open or after Close, since Close sets the stream to null.
            if (this._zipOutput == null)
            {
                throw new InvalidOperationException("Film output stream is not open");
            }

            // The number is taken before the mapping is opened, so a frame that fails later still
            // uses up its number.
            this._count++;

            // The mapping is opened read-only for every frame, and OpenExisting throws if no
            // mapping with that name exists.
            using (var mappedFile = MemoryMappedFile.OpenExisting(this.BitmapName, MemoryMappedFileRights.Read))
            using (var viewAccessor = mappedFile.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read))
            using (var bitmap = new Bitmap(this._size.Width, this._size.Height, PixelFormat.Format24bppRgb))
            using (MemoryStream imageStream = new MemoryStream())
            {
                BitmapData bitmapData = null;
                byte* pointer = null;

                try
                {
                    // Get a pointer to the pixels in the destination bitmap.
                    bitmapData = bitmap.LockBits(
                        new Rectangle(0, 0, this._size.Width, this._size.Height),
                        ImageLockMode.WriteOnly,
                        PixelFormat.Format24bppRgb);

                    // Get a pointer into the memory mapped file for the bitmap we are going to save.
                    viewAccessor.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);

                    // Skip header data and copy the bitmap over.
                    // The + is 40 is skip over the header.
                    var length = bitmapData.Height * Math.Abs(bitmapData.Stride);
                    // The host must lay rows out with the same stride. For example, width 1001
                    // gives 3003 bytes per row, padded to a stride of 3004, so height 750 copies
                    // 2,253,000 bytes starting 40 bytes into the mapping.
                    this.UnsafeNativeMethods.MemoryCopy(bitmapData.Scan0, new IntPtr((byte*)pointer + 40), length);
                    viewAccessor.SafeMemoryMappedViewHandle.ReleasePointer();
                    // Because the pointer is nulled, the finally block will not release it a
                    // second time.
                    pointer = null; // Just in case someone calls Dispose on the accessor by mistake.

                    // The bitmap is now a complete frame of the film, so unlock the pixels.
                    bitmap.UnlockBits(bitmapData);

                    // Increment the counter for the specific movie (tag == null if cleared frames).
                    switch (tag == null ? null : ((string)tag).Split(',')[0])
                    {
                        case "R8":
                            this._regular8Frames++;
                            break;
                        case "S8":
                            this._super8Frames++;
                            break;
                        case "16":
                            this._sixteenFrames++;
                            break;
                        case "S16":
                            this._superFrames++;
                            break;
                        case "9M":
                            this._nineFrames++;
                            break;
                    }

                    // Because this is nulled after UnlockBits, the finally block will not unlock
                    // the bitmap again.
                    bitmapData = null; // Just in case someone calls Dispose on the bitamper by mistake.

                    // Encode the bitmap to the stream ready to write to the zip archive.
                    bitmap.Save(imageStream, FileEncoder, FileEncoderParameters);
                    imageStream.Seek(0, SeekOrigin.Begin);

                    // Write to the zip archive.
                    this._zipOutput.PutNextEntry(string.Format(CultureInfo.InvariantCulture, "Frame_{0:00000}.jpg", this._count));
                    // GetBuffer can return a buffer longer than the data, so only Length bytes are
                    // written.
                    this._zipOutput.Write(imageStream.GetBuffer(), 0, (int)imageStream.Length);
                    // Flushing after each frame pushes every entry's data to the file as it is
                    // produced.
                    this._zipOutput.Flush();
                }
                finally
                {
                    // We do this just in case we haven't released the lock/pointer.
                    if (pointer != null)
                    {
                        // Reached only when an exception was thrown between acquiring and
                        // releasing the pointer.
                        viewAccessor.SafeMemoryMappedViewHandle.ReleasePointer();
                    }

                    if (bitmapData != null)
                    {
                        // Reached only when an exception was thrown while the bitmap was still
                        // locked, for example during the copy.
                        bitmap.UnlockBits(bitmapData);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the output file.
        /// </summary>
        public void Close()
        {
            if (this._zipOutput == null)
            {
                return;
            }

            // For example, 120 R8 frames and 45 16 frames give "R8:120|S8:0|16:45|S16:0|9M:0".
            this._zipOutput.Comment = "R8:" + this._regular8Frames + "|S8:" + this._super8Frames + "|16:" + this._sixteenFrames + "|S16:" + this._superFrames + "|9M:" + this._nineFrames;

            this._zipOutput.Flush();
            this._zipOutput.Close();
            this._zipOutput.Dispose();
            // Setting the field to null makes a repeated Close return early and makes a later
            // Dispose skip the stream.
            this._zipOutput = null;
        }

        public void SetCompressionMode(int mode)
        {
            // Do nothing. Always uncompressed.
        }

        #endregion
        #region Methods

        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            var encoders = ImageCodecInfo.GetImageDecoders();
            // Returns the first codec whose FormatID equals the format's Guid, or null if none
            // matches.
            return encoders.FirstOrDefault(codec => codec.FormatID == format.Guid);
        }

        #endregion
        #region IDisposable Support

        /// <summary>
        /// Only releases the stream and writes no archive comment, unlike Close. The _disposed flag
        /// turns repeated calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this._zipOutput != null)
                {
                    this._zipOutput.Dispose();
                    this._zipOutput = null;
                }
            }

            this._disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
    }

    #endregion
}
