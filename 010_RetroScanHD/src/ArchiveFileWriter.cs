/*
 * Saves each appended frame as its own numbered image file inside a folder, using a System.Drawing
 * codec chosen by format name at construction. The constructor resolves the codec, the file ending
 * and one encoder parameter. Open records the folder, derives a file-name prefix from its last
 * segment and resets the counter. AppendFrame then saves every non-null bitmap under the next
 * number, Close only resets the counter, and Dispose releases the encoder parameters.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using HostViews;
using System.Globalization;

namespace RetroScanHD
{
    public class ArchiveFileWriter : IFileWriterAddIn, IDisposable
    {
        /// <summary>
        /// Maximum JPEG quality. The default branch of the constructor also uses it as the quality
        /// setting for BMP, GIF and PNG.
        /// </summary>
        private const long JpegQuality = 100L;
        private bool _disposed;
        private string path;
        private int count;
        private readonly ImageCodecInfo fileEncoder;
        private EncoderParameters fileEncoderParameters;
        private readonly Dictionary<string, string> fileEndings;
        private readonly string fileEnding;
        private string filmName;
        public void Initialize(IHost host)
        {
        }

        public string FileTypeDescription
        {
            get { return "Image Archive"; }
        }

        public string FileExtension
        {
            get { return "archive"; }
        }

        /// <summary>
        /// The encoder name must be one of the five keys below. Any other name makes the dictionary
        /// indexer throw KeyNotFoundException before the parameters are built.
        /// </summary>
        public ArchiveFileWriter(string encoder)
        {
            fileEncoder = GetEncoder(encoder);
            fileEncoderParameters = null;
            fileEndings = new Dictionary<string, string>()
            {
                {"JPEG", "jpg"},
                {"BMP", "bmp"}, 
                {"GIF", "gif"},
                {"PNG", "png"},
                {"TIFF", "tif"}
            };

            fileEnding = fileEndings[encoder];
            // Every branch fills the single parameter slot: JPEG and the default case get a
            // quality setting, and TIFF gets a compression setting instead.
            fileEncoderParameters = new EncoderParameters(1);
            switch (encoder)
            {
                case "JPEG":
                    {
                        EncoderParameter quality = new EncoderParameter(Encoder.Quality, JpegQuality);
                        fileEncoderParameters.Param[0] = quality;
                        break;
                    }
                case "TIFF":
                    {
                        EncoderParameter compression = new EncoderParameter(Encoder.Compression, 2L);
                        fileEncoderParameters.Param[0] = compression;
                        break;
                    }
                default:
                    {
                        EncoderParameter defQuality = new EncoderParameter(Encoder.Quality, JpegQuality);
                        fileEncoderParameters.Param[0] = defQuality;
                        break;
                    }
            }
        }
        /// <summary>
        /// Returns the first codec whose FormatDescription equals the name exactly, or null when
        /// none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoder(string encoder)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            return codecs.FirstOrDefault(codec => codec.FormatDescription == encoder);
        }

        /// <summary>
        /// The path is treated as a folder and frames are saved inside it. The size, bit depth and
        /// frame-rate arguments are not used.
        /// </summary>
        public void Open(string fullPathWithoutExtension, int width, int height, int bitsPerPixel, float framesPerSecond)
        {            
            path = fullPathWithoutExtension;
            count = 0;
            // Combining with a dummy file name and taking the directory back yields the path
            // itself, so the prefix is its last segment: Scans\My Film gives My Film, which
            // becomes My_Film after the replace.
            filmName = Path.GetFileName(Path.GetDirectoryName(Path.Combine(path, "Dummy.txt"))) ?? "Frame";
            filmName = filmName.Replace(' ', '_');
        }

        public void AppendFrame(Bitmap frame)
        {
            if (frame == null)
            {
                return;
            }
            // Numbering starts at 1, and a null frame neither saves nor advances the count. The
            // en-US culture fixes the number format, so the first frame of My_Film as JPEG becomes
            // My_Film_00001.jpg.
            ++count;
            CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("en-US");
            string fileName = String.Format(cultureInfo, "{0}_{1:00000}.{2}", filmName, count, fileEnding);
            string filePath = Path.Combine(path, fileName);
            frame.Save(filePath, fileEncoder, fileEncoderParameters);
        }

        public void Close()
        {
            // Files already written stay on disk; only the numbering restarts for the next Open.
            count = 0;
        }

		public void SetCompressionMode(int mode)
		{
		}

        /// <summary>
        /// The finalizer path (disposing false) leaves the managed encoder parameters untouched and
        /// only marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                if (fileEncoderParameters != null)
                {
                    fileEncoderParameters.Dispose();
                    fileEncoderParameters = null;
                }
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ArchiveFileWriter()
        {
            Dispose(false);
        }
    }
}
