/*
 * Implemented by host adapters that wrap an add-in contract, giving callers the contract behind
 * the view.
 */
using System.AddIn.Contract;
using System.AddIn.Pipeline;

namespace Pipeline
{
    public interface IContractToViewAdapter<out TContract> where TContract : IContract
    {
        /// <summary>
        /// Provides direct access to underlying add-in.
        /// </summary>
        TContract SourceContract { get; }
    }
}
