/*
 * Exposes the host's IHost view to add-ins as an IHostContract and answers Name and Version from
 * the wrapped view, while ContractBase supplies the contract plumbing the add-in side needs.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;

using Contracts;
using HostViews;

namespace HostSideAdapters
{
    //The ContractAdapter sits on the Host-side and converts calls from the
    //Host to the Contract.
    public sealed class ViewToContractAdapterIHost : ContractBase, Pipeline.IViewToContractAdapter<IHost>, IHostContract
    {
        private readonly IHost _view;

        /// <summary>
        /// Adapt.ToContract finds this constructor by its single IHost parameter.
        /// </summary>
        public ViewToContractAdapterIHost(IHost view)
        {
            this._view = view;
        }

        public string Name { get { return SourceView.Name; } }
        public Version Version { get { return SourceView.Version; } }

        /// <summary>
        /// Provides direct access to underlying host.
        /// </summary>
        public IHost SourceView { get { return _view; } }
    }
}
