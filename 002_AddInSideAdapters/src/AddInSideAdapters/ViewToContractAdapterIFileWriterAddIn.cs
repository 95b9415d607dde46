/*
 * Exposes a plug-in's file-writer view to the host as the writer contract by forwarding every
 * contract member unchanged to the wrapped view. Initialize is the one call that translates
 * anything: the host contract it receives is wrapped as an IHost view through Adapt.ToView and
 * ContractToViewAdapterIHost before it reaches the plug-in.
 */
using System.AddIn.Pipeline;
using Pipeline;
using AddInViews;
using Contracts;

namespace AddInSideAdapters
{
    /// <summary>
    /// The attribute lets the add-in pipeline discover this class as the add-in-side adapter, and
    /// ContractBase supplies the lifetime handling the host relies on across the boundary.
    /// </summary>
    [AddInAdapter]
    public sealed class ViewToContractAdapterIFileWriterAddIn
        : ContractBase, IFileWriterContract, IViewToContractAdapter<IFileWriterAddIn>
    {
        public IFileWriterAddIn SourceView
        {
            get { return _view; }
        }

        private readonly IFileWriterAddIn _view;

        public ViewToContractAdapterIFileWriterAddIn(IFileWriterAddIn view)
        {
            _view = view;
        }

        #region IAddInContract Members

        public void Initialize(IHostContract host)
        {
            SourceView.Initialize(host.ToView<IHost, IHostContract>(typeof(ContractToViewAdapterIHost)));
        }

        #endregion

        #region IFileWriterContract Members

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

        public string BitmapName
        {
            get
            {
                return SourceView.BitmapName;
            }
        }

        public void Open(
            string fullPathWithoutExtension,
            int width,
            int height,
            int bitsPerPixel,
            float framesPerSecond)
        {
            SourceView.Open(
                fullPathWithoutExtension, 
                width, 
                height, 
                bitsPerPixel, 
                framesPerSecond);
        }

        public void AppendFrame(object tag)
        {
            // The tag is an untyped object handed across as is; this adapter neither inspects nor
            // converts it.
            SourceView.AppendFrame(tag);
        }

        public void Close()
        {
            SourceView.Close();
        }

        /// <summary>
        /// The mode number is forwarded untouched, and this adapter gives it no meaning.
        /// </summary>
        public void SetCompressionMode(int mode)
        {
            SourceView.SetCompressionMode(mode);
        }

        #endregion
    }
}
