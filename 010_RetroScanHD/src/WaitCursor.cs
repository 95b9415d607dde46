using System;
using System.Windows.Forms;

namespace RetroScanHD
{
    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A wait cursor. If disposed, restores the prior cursor. </summary>
    ///-------------------------------------------------------------------------------------------------

    public class WaitCursor : IDisposable
    {
        #region [ Fields ]

        private readonly Cursor prior;
        private bool disposed;

        #endregion

        #region [ Constructor / Destructor ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Initializes a new instance of the WaitCursor class. </summary>
        ///-------------------------------------------------------------------------------------------------

        public WaitCursor()
        {
            disposed = false;
            prior = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Releases unmanaged resources and performs other cleanup operations before the
        ///             <see cref="WaitCursor" /> is reclaimed by garbage collection. </summary>
        ///-------------------------------------------------------------------------------------------------

        ~WaitCursor()
        {
            Dispose(false);
        }

        #endregion

        #region [ IDisposable ]

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Releases unmanaged and - optionally - managed resources. </summary>
        ///
        /// <param name="disposing">    True to release both managed and unmanaged resources; false to
        ///                             release only unmanaged resources. </param>
        ///-------------------------------------------------------------------------------------------------

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                Cursor.Current = prior;
            }

            disposed = true;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Releases unmanaged and managed resources. </summary>
        ///-------------------------------------------------------------------------------------------------

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
