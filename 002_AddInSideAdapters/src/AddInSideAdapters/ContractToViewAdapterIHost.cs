/*
 * Wraps the host contract received on the plug-in side as an IHost view, answering Name and
 * Version by asking the contract on every call. It holds a ContractHandle for its whole lifetime
 * so the contract stays alive across the isolation boundary. It gives that handle up through the
 * standard dispose pattern, either explicitly or from the finalizer.
 */
using System;
using System.AddIn.Pipeline;
using System.Diagnostics.CodeAnalysis;
using Pipeline;
using AddInViews;
using Contracts;

namespace AddInSideAdapters
{
    public sealed class ContractToViewAdapterIHost : IContractToViewAdapter<IHostContract>, IHost, IDisposable
    {
        bool _disposed;
        private readonly IHostContract _contract;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private readonly ContractHandle _handle; // needs to be stored to stop it being garbage collected until we are done with it

        public ContractToViewAdapterIHost(IHostContract contract)
        {
            _contract = contract;
            // Creating the handle acquires a lifetime token on the contract, and disposing the
            // handle gives the token back.
            _handle = new ContractHandle(_contract);
        }

        #region IHost Members

        public string Name
        {
            get
            {
                return SourceContract.Name;
            }
        }

        public Version Version
        {
            get
            {
                return SourceContract.Version;
            }
        }

        public IHostContract SourceContract
        {
            get 
            {
                return _contract; 
            }
        }

        #endregion

        #region IDisposable Members

        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            // Only an explicit Dispose releases the handle, because on the finalizer path the
            // handle may already have been finalized itself.
            if (disposing)
            {
                // free other managed objects that implement IDisposable only
                if (_handle != null)
                {
                    _handle.Dispose();
                }
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ContractToViewAdapterIHost()
        {
            Dispose(false);
        }

        #endregion
    }
}
