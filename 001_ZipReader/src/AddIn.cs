/*
 * Opens a zip archive and treats its entries, in archive index order, as the frames of a film,
 * decoding each one into a Bitmap on request. Open must run first: it reads the archive and sets
 * the starting index and the step that later ReadFrame calls use. ReadFrame moves by the step
 * before each read, and signals the end by throwing EndOfStreamException. The capture and
 * adjustment members accept their arguments and do nothing.
 */
using System;
using System.AddIn;
using System.IO;
using System.Threading;
using System.Linq;
using System.Drawing;

using AddInViews;

using Ionic.Zip;

namespace ZipReader
{
    [AddIn("Film File Reader", Version = "1.0.0.0", Description = "Film (.zip) file reader")]
    public class AddIn : IFileReaderAddIn
    {
        #region Fields

        private bool _disposed;
        private ZipFile _file;
        /// <summary>
        /// _currentIndex is the entry index reached so far, starting at leftOffset; _step is added
        /// to it before every read and may be negative or zero.
        /// </summary>
        private int _currentIndex, _step;

        #endregion

        #region Properties

        public string FileTypeDescription
        {
            get { return "Film File (.zip)"; }
        }

        public string FileExtension
        {
            get { return "zip"; }
        }

        #endregion

        #region Methods

        public void Initialize(IHost host)
        {
        }

        /// <summary>
        /// Only leftOffset and sprocketTopDistance affect the reader; the other parameters are
        /// ignored.
        /// </summary>
        public void Open(string source, int leftOffset, int sprocketTopDistance, int sprocketHorizontalCenter, int sprocketVerticalTop, int width, int height, Color threshold, bool stabilization, bool autoExposure)
        {
            if (string.IsNullOrWhiteSpace(source))
                throw new ArgumentException("Invalid argument", "source");
            if (!File.Exists(source))
                throw new ArgumentException("Invalid argument", "source");

            _file = ZipFile.Read(source);
            _file.CodecBufferSize = (1 << 11) * 100;
            _file.BufferSize = (1 << 11) * 100;

            // The archive is disposed and _file cleared before throwing, so a rejected Open leaves
            // the reader in the not-open state that ReadFrame and Close check for.
            if (leftOffset < 0 || leftOffset >= _file.Count)
            {
                _file.Dispose();
                _file = null;

                throw new ArgumentException("Invalid argument", "leftOffset");
            }
            _currentIndex = leftOffset;
            _step = sprocketTopDistance;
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

        public void SetGammaInformation(double cameraGamma, double shadowGamma, double finalGamma, int shadowRangeEnd)
        {
        }

        public void SetExposureLevel(double level)
        {
        }

        public void SetGainLevel(double gain)
        {
        }

        public Bitmap ReadFrame(CancellationTokenSource tokenSource)
        {
            if (_file == null)
                throw new InvalidOperationException("Film file is not open");
            if (tokenSource != null)
                if (tokenSource.Token.IsCancellationRequested)
                    throw new EndOfStreamException();

            // Since the index moves before reading, the entry at leftOffset itself is never
            // returned: with 10 entries, leftOffset 2 and step 3, reads return entries 5 and 8,
            // then 11 is out of range and ends the film.
            _currentIndex += _step;
            if (_currentIndex < 0 || _currentIndex >= _file.Count)
                throw new EndOfStreamException();
            
            // The stream stays open, as GDI+ reads from it for the bitmap's whole lifetime.
            MemoryStream ms = new MemoryStream();
            _file[_currentIndex].Extract(ms);
            ms.Seek(0, SeekOrigin.Begin);

            return (Bitmap)Image.FromStream(ms);
        }

        public void Close()
        {
            if (_file == null)
                throw new InvalidOperationException("Film file is not open");

            _file.Dispose();
            _file = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the archive is released at most once.
            if (_disposed)
                return;

            if (disposing)
                if (_file != null)
                    _file.Dispose();

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
