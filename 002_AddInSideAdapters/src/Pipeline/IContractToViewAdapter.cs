/*
 * Lets a view adapter hand back the contract it wraps.
 */
using System.AddIn.Contract;

namespace Pipeline
{
	public interface IContractToViewAdapter<out TContract> where TContract : IContract
	{
		TContract SourceContract { get; }
	}
}
