/*
 * Wraps a reader add-in contract as the host's IFileReaderAddIn view and forwards every call to
 * the contract unchanged. Open passes the sprocket geometry, frame size, threshold colour and the
 * stabilization and auto-exposure flags. The adjust and set methods tune capture afterwards, and
 * ReadFrame returns each captured frame. Unlike the writer, frames come back as a Bitmap straight
 * from the contract rather than through shared memory.
 */
using System;
using System.AddIn.Pipeline;
using System.Drawing;
using System.Threading;

using Contracts;
using HostViews;

namespace HostSideAdapters
{
    [HostAdapter]
    public sealed class ContractToViewAdapterIFileReaderAddIn : Pipeline.IContractToViewAdapter<IFileReaderContract>, IFileReaderAddIn
    {
        private readonly IFileReaderContract _contract;

        /// <summary>
        /// Lifetime token for the contract, released in Dispose.
        /// </summary>
        private readonly ContractHandle _handle;

        /// <summary>
        /// Provides direct access to underlying add-in
        /// </summary>
        public IFileReaderContract SourceContract { get { return _contract; } }

        public ContractToViewAdapterIFileReaderAddIn(IFileReaderContract contract)
        {
            this._contract = contract;
            this._handle = new ContractHandle(this._contract);
        }

        public string FileTypeDescription { get { return SourceContract.FileTypeDescription; } }
        public string FileExtension { get { return SourceContract.FileExtension; } }

        public void Initialize(IHost host)
        {
            // Adapt.ToContract wraps the host view in a ViewToContractAdapterIHost so that it can
            // reach the add-in as an IHostContract.
            SourceContract.Initialize(Pipeline.Adapt.ToContract<IHost, IHostContract>(host, typeof(ViewToContractAdapterIHost)));
        }

        public void Open(String source, int leftOffset, int sprocketTopDistance, int sprocketHorizontalCenter, int sprocketVerticalTop, int width, int height, Color threshold, bool stabilization, bool autoExposure)
        {
            SourceContract.Open(source, leftOffset, sprocketTopDistance, sprocketHorizontalCenter, sprocketVerticalTop, width, height, threshold, stabilization, autoExposure);
        }

        public void PauseCapture(bool pause)
        {
            SourceContract.PauseCapture(pause);
        }

        public void AdjustSprocketTopDistance(int adjustment)
        {
            SourceContract.AdjustSprocketTopDistance(adjustment);
        }

        public void AdjustSprocketHorizontalCenter(int adjustment)
        {
            SourceContract.AdjustSprocketHorizontalCenter(adjustment);
        }

        public void SetGammaInformation(double cameraGamma, double shadowGamma, double finalGamma, int shadowRangeEnd)
        {
            SourceContract.SetGammaInformation(cameraGamma, shadowGamma, finalGamma, shadowRangeEnd);
        }

        public void SetExposureLevel(double level)
        {
            SourceContract.SetExposureLevel(level);
        }

        public void SetGainLevel(double gain)
        {
            SourceContract.SetGainLevel(gain);
        }

        /// <summary>
        /// The token source is passed as it is, and whatever Bitmap the contract returns, including
        /// null, is handed back unchanged.
        /// </summary>
        public Bitmap ReadFrame(CancellationTokenSource tokenSource)
        {
            return SourceContract.ReadFrame(tokenSource);
        }

        public void Close()
        {
            SourceContract.Close();
        }

        /// <summary>
        /// Repeat calls do nothing; the handle is disposed only on the explicit path, never from
        /// the finalizer.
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
            // Finalization is skipped once the handle has been released.
            GC.SuppressFinalize(this);
        }

        ~ContractToViewAdapterIFileReaderAddIn()
        {
            Dispose(false);
        }

        private bool _disposed;        
    }
}
