/*
 * Exposes a plug-in's frame-reader view to the host as the reader contract, forwarding each call
 * unchanged. Besides the view, the adapter keeps no state, so it enforces no call order. Open, the
 * sprocket, gamma, exposure and gain adjustments, ReadFrame and Close all reach the view exactly
 * as the host makes them.
 */
using System.AddIn.Pipeline;
using System.Drawing;
using System.Threading;
using AddInViews;
using Contracts;
using Pipeline;

namespace AddInSideAdapters
{
	[AddInAdapter]
	public sealed class ViewToContractAdapterIFileReaderAddIn : ContractBase,
		IFileReaderContract, IViewToContractAdapter<IFileReaderAddIn>
	{
		readonly IFileReaderAddIn _view;

		public IFileReaderAddIn SourceView
		{
			get { return _view; }
		}

		public ViewToContractAdapterIFileReaderAddIn(IFileReaderAddIn view)
		{
			_view = view;
		}

		#region IAddInContract Members

		public void Initialize(IHostContract host)
		{
			// The host contract is wrapped as an IHost view before it reaches the plug-in, using
			// the same ContractToViewAdapterIHost as the writer adapter.
			SourceView.Initialize(host.ToView<IHost, IHostContract>(typeof(ContractToViewAdapterIHost)));
		}

		#endregion

		#region IFileReaderContract Members

		public string FileTypeDescription
		{
			get
			{
				return SourceView.FileTypeDescription;
			}
		}

		public string FileExtension
		{
			get
			{
				return SourceView.FileExtension;
			}
		}

		public void Open(string source, int leftOffset, int sprocketTopDistance, int sprocketHorizontalCenter,
                         int sprocketVerticalTop, int width, int height, Color threshold, bool stabilization,
                         bool autoExposure)
		{
			SourceView.Open(source, leftOffset, sprocketTopDistance, sprocketHorizontalCenter, sprocketVerticalTop, width, height, threshold, stabilization, autoExposure);
		}

        public void PauseCapture(bool pause)
		{
			SourceView.PauseCapture(pause);
		}

		/// <summary>
		/// The adjustment value is passed through without clamping or conversion.
		/// </summary>
		public void AdjustSprocketTopDistance(int adjustment)
		{
			SourceView.AdjustSprocketTopDistance(adjustment);
		}

        public void AdjustSprocketHorizontalCenter(int adjustment)
        {
            SourceView.AdjustSprocketHorizontalCenter(adjustment);
        }

		/// <summary>
		/// All four gamma values are forwarded as given, and none are checked against each other
		/// here.
		/// </summary>
		public void SetGammaInformation(double cameraGamma, double shadowGamma, double finalGamma, int shadowRangeEnd)
		{
			SourceView.SetGammaInformation(cameraGamma, shadowGamma, finalGamma, shadowRangeEnd);
		}

        public void SetExposureLevel(double level)
        {
            SourceView.SetExposureLevel(level);
        }

        public void SetGainLevel(double gain)
        {
            SourceView.SetGainLevel(gain);
        }

        /// <summary>
        /// The token source goes to the view as is, so the view sees whatever cancellation the
        /// caller requests, and the returned Bitmap comes straight back to the caller.
        /// </summary>
        public Bitmap ReadFrame(CancellationTokenSource tokenSource)
        {
            return SourceView.ReadFrame(tokenSource);
        }

        public void Close()
        {
            SourceView.Close();
        }

        #endregion
    }
}
