using System;
using System.ComponentModel;
using System.Drawing;
using HostViews;

namespace RetroScanHD
{
    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A display file writer. </summary>
    ///-------------------------------------------------------------------------------------------------

    public class DisplayFileWriter : IFileWriterAddIn
    {
        #region [ Fields ]

        private bool _disposed;

        readonly UpdateDisplay _updateDisplay;
        readonly BackgroundWorker _frameUpdater;

        private ushort _count;
        private readonly ushort _frequency;

        #endregion

        #region [ Constructors ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Initializes a new instance of the DisplayFileWriter class. </summary>
        ///
        /// <param name="updateDisplay">    The update display. </param>
        ///-------------------------------------------------------------------------------------------------

        public DisplayFileWriter(UpdateDisplay updateDisplay)
        {
            _updateDisplay = updateDisplay;
            _frameUpdater = null;
            _frequency = 1;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Initializes a new instance of the DisplayFileWriter class. </summary>
        ///
        /// <param name="frameUpdater"> The frame updater. </param>
        ///-------------------------------------------------------------------------------------------------

        public DisplayFileWriter(BackgroundWorker frameUpdater)
        {
            _frameUpdater = frameUpdater;
            _updateDisplay = null;
            _frequency = 1;
        }

        #endregion

        #region [ IAddIn Implementation ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>
        /// A generic method called just after creation. Primarily used to set the IHost.
        /// </summary>
        ///
        /// <param name="host"> The host. </param>
        ///-------------------------------------------------------------------------------------------------

        public void Initialize(IHost host)
        {
        }

        #endregion

        #region [ IFileWriterAddIn Implementation ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>
        /// A brief string identifying the file type this addin manipulates.
        /// </summary>
        ///
        /// <value> The file type description. </value>
        ///-------------------------------------------------------------------------------------------------

        public string FileTypeDescription
        {
            get { return "Display"; }
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>
        /// A brief string specifying the file extension associated with this file type.
        /// </summary>
        ///
        /// <value> The file extension. </value>
        ///-------------------------------------------------------------------------------------------------

        public string FileExtension
        {
            get { return "display"; }
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Updates the display. </summary>
        ///
        /// <param name="bitmap">   The bitmap. </param>
        ///-------------------------------------------------------------------------------------------------

        private void UpdateDisplay(Bitmap bitmap)
        {
            if (_updateDisplay != null)
            {
                _updateDisplay(bitmap);
                return;
            }

            if (_frameUpdater == null)
                return;

            if (_frameUpdater.IsBusy)
            {
                if (bitmap != null)
                    bitmap.Dispose();

                return;
            }

            _frameUpdater.RunWorkerAsync(bitmap);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Opens. </summary>
        ///
        /// <param name="fullPathWithoutExtension"> Full pathname of the full path without extension
        ///                                         file. </param>
        /// <param name="width">                    The width. </param>
        /// <param name="height">                   The height. </param>
        /// <param name="bitsPerPixel">             The bits per pixel. </param>
        /// <param name="framesPerSecond">          The frames per second. </param>
        ///-------------------------------------------------------------------------------------------------

        public void Open(string fullPathWithoutExtension, int width, int height, int bitsPerPixel, float framesPerSecond)
        {
            _count = 0;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Appends a frame. </summary>
        ///
        /// <param name="frame">    The frame. </param>
        ///-------------------------------------------------------------------------------------------------

        public void AppendFrame(Bitmap frame)
        {
            _count++;

            if ((_count % _frequency) != 0)
            {
                if (frame != null)
                    frame.Dispose();

                UpdateDisplay(null);

                return;
            }
            
            UpdateDisplay(frame);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Closes this object. </summary>
        ///-------------------------------------------------------------------------------------------------

        public void Close()
        {
            _count = 0;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Sets a compression mode. </summary>
        ///
        /// <param name="mode"> The mode. </param>
        ///-------------------------------------------------------------------------------------------------

        public void SetCompressionMode(int mode)
        {
        }

        #endregion 

        #region [ IDisposable Implementation ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Releases unmanaged and - optionally - managed resources. </summary>
        ///
        /// <param name="disposing">    True to release both managed and unmanaged resources; false to
        ///                             release only unmanaged resources. </param>
        ///-------------------------------------------------------------------------------------------------

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>
        /// Disposes of this AddIn instance by calling the Dispose(bool) overload with a argument of
        /// true.
        /// </summary>
        ///-------------------------------------------------------------------------------------------------

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
