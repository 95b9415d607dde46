using System;
using System.IO;

namespace Common
{
    /// <summary>
    /// This class is an IDisposable file containing fixed-size non-indexed image data.
    /// </summary>
    public class FilmFile : IDisposable
    {
        /// <summary>
        /// The image byte-size data at the beginning of the file.
        /// </summary>
        private const int countSize = sizeof(Int32);

        /// <summary>
        /// The size to use for the buffer that contains image data.
        /// </summary>
        public const Int32 ImageBufferSize = 200 * 1024;

        private bool disposed;

        /// <summary>
        /// This buffer contains 4 bytes for size plus the image data.
        /// </summary>
        private readonly Byte[] buffer;

        private FileStream fileStream;

        private BufferedStream bufferedStream;

        private BinaryReader reader;

        private BinaryWriter writer;

        private readonly Int32 actualBufferSize;

        /// <summary>
        /// Returns the count of images.
        /// </summary>
        public Int64 Count
        {
            get
            {
                Int64 length = fileStream.Length;
                Int64 count = length / actualBufferSize;

                return count;
            }
        }

        /// <summary>
        /// Gets or sets an image data at the specified index.
        /// Image data is stored in sequential order.
        /// An attempt to find image at non existing index is an exception.
        /// </summary>
        public Stream this[Int32 index]
        {
            get { return GetAt(index); }
            set { SetAt(index, value); }
        }

        /// <summary>
        /// This should be private.  Nobody is supposed to be able to create it without using <see cref="Read"/>.
        /// </summary>
        public FilmFile(string file)
        {
            disposed = false;

            Byte[] countBuffer = new Byte[countSize];

            // I don't use FileMode.OpenOrCreate because I want file to exist after I call constructor.
            // Thus I don't use it by mistake when I want to Open integer-size file.
            using (FileStream readStream =
                new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                readStream.Read(countBuffer, 0, countSize);
                actualBufferSize = BitConverter.ToInt32(countBuffer, 0);
            }

            if (actualBufferSize < countSize || actualBufferSize > Int32.MaxValue / 4)
            {
                throw new InvalidDataException("Invalid image buffer size.");
            }

            buffer = new byte[actualBufferSize];

            fileStream =
                new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, actualBufferSize);

            bufferedStream = new BufferedStream(fileStream, 4 * actualBufferSize);

            // This is only needed for getting to the "image area".  Here, we don't need the size any more.
            bufferedStream.Read(countBuffer, 0, countSize);

            reader = new BinaryReader(bufferedStream);
        }

        /// <summary>
        /// Creates an instance of the <see cref="FilmFile"/> from an image file.
        /// Use this method instead of the constructor.
        /// </summary>
        public static FilmFile Read(string file)
        {
            FilmFile result;
            FilmFile filmFile = null;
            try
            {
                filmFile = new FilmFile(file);
                result = filmFile;
                filmFile = null;
            }
            finally
            {
                if (filmFile != null)
                {
                    // Only reached when creation failed; on success the file stays open for the caller.
                    filmFile.Dispose();
                }
            }

            return result;
        }

        private Stream GetAt(Int64 key)
        {
            Stream result;
            Stream stream = null;
            try
            {
                // Gets a stream from file.
                if (key < 0 || key >= Count)
                {
                    throw new InvalidOperationException("Index out of range.");
                }

                long position = key * actualBufferSize + countSize;

                if (position != bufferedStream.Position)
                {
                    bufferedStream.Seek(position, SeekOrigin.Begin);
                }

                // This function automatically advances the buffered stream.
                reader.Read(buffer, 0, actualBufferSize);

                var actualImageDataSize = BitConverter.ToInt32(buffer, 0);

                if (actualImageDataSize < 0 || actualImageDataSize > actualBufferSize - countSize)
                {
                    throw new InvalidDataException("Invalid image data size.");
                }

                byte[] imageData = new byte[actualImageDataSize];

                Buffer.BlockCopy(buffer, countSize, imageData, 0, actualImageDataSize);

                stream = new MemoryStream(imageData, 0, actualImageDataSize);
                result = stream;
                stream = null;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }

            return result;
        }

        private void SetAt(Int64 key, Stream stream)
        {
            if (key < 0 || key >= Count)
            {
                throw new InvalidOperationException("Index out of range.");
            }

            if (stream == null)
            {
                throw new InvalidOperationException("Invalid stream.");
            }

            if (stream.Length > actualBufferSize - countSize)
            {
                throw new InvalidOperationException("Image data is too large.");
            }

            long position = key * actualBufferSize + countSize;

            byte[] sizeBuffer = BitConverter.GetBytes((Int32) stream.Length);

            Buffer.BlockCopy(sizeBuffer, 0, buffer, 0, countSize);

            stream.Position = 0;
            Int32 totalRead = 0;
            while (totalRead < (Int32) stream.Length)
            {
                Int32 bytesRead = stream.Read(buffer, countSize + totalRead, (Int32) stream.Length - totalRead);
                if (bytesRead == 0)
                {
                    throw new EndOfStreamException("Image data is incomplete.");
                }

                totalRead += bytesRead;
            }

            if (writer == null)
            {
                // The file is opened for reading only; it is opened again for writing on the first write.
                string file = fileStream.Name;
                reader.Dispose();
                fileStream = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.Read, actualBufferSize);
                bufferedStream = new BufferedStream(fileStream, 4 * actualBufferSize);
                reader = new BinaryReader(bufferedStream);
                writer = new BinaryWriter(bufferedStream);
            }

            // I need to seek on the buffered stream because we are going to write eventually.
            bufferedStream.Seek(position, SeekOrigin.Begin);

            // This function automatically advances the buffered stream.
            writer.Write(buffer, 0, actualBufferSize);
        }

        /// <summary>
        /// This is called by the IDisposable.Dispose it inherited
        /// and also by the destructor of this class.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }

                if (reader != null)
                {
                    reader.Dispose();
                    reader = null;
                }

                if (bufferedStream != null)
                {
                    bufferedStream.Dispose();
                    bufferedStream = null;
                }

                if (fileStream != null)
                {
                    fileStream.Dispose();
                    fileStream = null;
                }
            }

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~FilmFile()
        {
            Dispose(false);
        }
    }
}
