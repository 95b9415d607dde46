/*
 * Converts between views and contracts. Each method returns the object itself when it is local and
 * already of the requested adapter type; otherwise it builds a new adapter by reflection through
 * that type's one-argument constructor.
 */
using System;
using System.Globalization;
using System.Runtime.Remoting;

namespace Pipeline
{
    public static class Adapt
    {
        public static TView ToView<TView, TContract>(TContract contract, Type contractType)
        {
            if (null == contractType)
            {
                throw new ArgumentNullException("contractType");
            }
            
            // A proxy from another AppDomain, or an object of a different type, falls through to
            // wrapping.
            if (!RemotingServices.IsObjectOutOfAppDomain(contract) && contract.GetType() == contractType)
            {
                return (TView)Convert.ChangeType(contract, contractType, CultureInfo.InvariantCulture);
            }

            // The adapter type needs a public constructor taking exactly TContract, as the
            // contract-to-view adapters here have; without one, the method throws.
            var constructor = contractType.GetConstructor(new Type[] { typeof(TContract) });
            if (null == constructor)
            {
                throw new InvalidOperationException("Contract interface is null");
            }

            var adapter = constructor.Invoke(new object[] { contract });
            // ChangeType returns the adapter as it is because it already has the requested type;
            // the cast fails if that type does not implement TView.
            return (TView)Convert.ChangeType(adapter, contractType, CultureInfo.InvariantCulture);
        }

        public static TContract ToContract<TView, TContract>(TView view, Type adapterType)
        {
            if (null == adapterType)
            {
                throw new ArgumentNullException("adapterType");
            }

            if (!RemotingServices.IsObjectOutOfAppDomain(view) && view.GetType() == adapterType)
            {
                return (TContract)Convert.ChangeType(view, adapterType, CultureInfo.InvariantCulture);
            }

            // For example, ToContract with ViewToContractAdapterIHost finds its IHost constructor
            // and returns the new adapter as the contract.
            var constructor = adapterType.GetConstructor(new Type[] { typeof(TView) });
            if (null == constructor)
            {
                throw new InvalidOperationException("Contract interface is null");
            }

            var adapter = constructor.Invoke(new object[] { view });
            return (TContract)Convert.ChangeType(adapter, adapterType, CultureInfo.InvariantCulture);
        }
    }
}
