/*
 * Provides two extension helpers that turn an object on one side of the add-in pipeline into the
 * type the other side expects. Each helper first checks whether the object is local and already of
 * the requested type, and if so returns it unchanged. Otherwise it looks up a one-argument
 * constructor on the given adapter type through reflection, builds an adapter around the object
 * and returns that. The reader and writer adapters call ToView with ContractToViewAdapterIHost to
 * turn the host contract into an IHost.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Runtime.Remoting;

namespace Pipeline
{
    public static class Adapt
    {
        #region Allow r (rear) adapter to be ToView

        /// <summary>
        /// Convert contract to view, in case where both are the same type and the rear adapter is being used to adapt the contract
        /// 
        /// If the contract isnt in this app domain, pass it through as the same contract type and thunk the calls through
        /// the remoting boundary.
        /// 
        /// If the contract is in the same app domain use the reflection to create an adapter of the given type
        /// and wrap the contract in this.
        /// 
        /// Designed behavior is that the return value of this method can be passed as a parameter to cross the pipeline boundary
        /// and expect the contract to be returned from parameter adaptation at the other side.
        /// </summary>
        /// <typeparam name="TView">Type of the view</typeparam>
        /// <typeparam name="TContract">Type of the contract</typeparam>
        /// <param name="contract">The contract to be adapted as a view</param>
        /// <param name="contractType">The type of contract to be adapted out of</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        public static TView ToView<TView, TContract>(this TContract contract, Type contractType)
        {
            #region Parameter Validation
            // The type is checked up front because both branches below rely on it.
            if (null == contractType)
            {
                throw new ArgumentNullException("contractType");
            }
            #endregion

            // Wrapping is skipped only when the contract is local and its runtime type is exactly
            // contractType; a proxy for a remote object is always wrapped. On that path
            // Convert.ChangeType returns a non-IConvertible object unchanged when its type equals
            // the target, so it acts as a plain cast.
            if (!RemotingServices.IsObjectOutOfAppDomain(contract) && contract.GetType() == contractType)
            {
                // hostWriter & Adapter.SourceContract are in the same domain, so the instance is compliant
                // so return as the view type.

                // Use convert to do it dynamically (Cast<T> uses static generics - we cannot provide this type statically)
                // This can result in any non TView types being passed as a TView as the type is unconstrained, hence invalid cast exceptions can be thrown
                return (TView)Convert.ChangeType(contract, contractType, CultureInfo.InvariantCulture);
            }

            // So create an adapter that will intercept calls between a local instance passed as a TView of the type expceted and a remote instance of TContract type
            ConstructorInfo constructorInfo = contractType.GetConstructor(new Type[] { typeof(TContract) });
            // validate that the constructorInfo matches expectations
            if (null == constructorInfo)
            {
                // Reached when contractType has no public constructor whose only parameter is
                // exactly TContract; ContractToViewAdapterIHost(IHostContract), for example,
                // qualifies when TContract is IHostContract.
                throw new InvalidOperationException("Contract interface is null");
            }

            // Invoke wraps any exception thrown by the adapter's constructor in a
            // TargetInvocationException.
            var viewAdapter = constructorInfo.Invoke(new object[] { contract });
            // The adapter's runtime type is contractType itself, so ChangeType returns the same
            // instance. The cast to TView then throws InvalidCastException unless the adapter
            // implements TView, as ContractToViewAdapterIHost implements IHost.
            return (TView)Convert.ChangeType(viewAdapter, contractType, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Allow f (forward) adapter to be ToContract

        /// <summary>
        /// Convert view to contract, in case where both are the same type and the forward adapter is being used to adapt the view
        /// 
        /// If the view isnt in this app domain, pass it through as the same type of view and thunk the calls through
        /// the remoting boundary.
        /// 
        /// If the view is in the same app domain use the reflection to create an adapter of the given type and wrap the view in this.
        /// 
        /// Designed behavior is that the return value of this method can be passed as a parameter to cross the pipeline boundary
        /// and expect the view to be returned from parameter adaptation at the other side.
        /// </summary>
        /// <typeparam name="TView">Type of the view</typeparam>
        /// <typeparam name="TContract">Type of the contract</typeparam>
        /// <param name="view">The view to be adapted as a contract</param>
        /// <param name="adapterType">The type of adapter to use to adapt the contract</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        public static TContract ToContract<TView, TContract>(this TView view, Type adapterType)
        {
            #region Parameter Validation
            if (null == adapterType)
            {
                throw new ArgumentNullException("adapterType");
            }
            #endregion

            // This mirrors ToView with the roles swapped: a local view already of exactly
            // adapterType passes through, and anything else, including a remote proxy, is wrapped.
            if (!RemotingServices.IsObjectOutOfAppDomain(view) && view.GetType() == adapterType)
            {
                // as the hostWriter & view are in the same app-domain, they are guaranteed to implement the same fully resolved & qualified types
                // simply nasty cast the AddIn impl as the same requested Type

                // Use convert to do it dynamically (Cast<T> uses static generics - we cannot provide this type statically)
                // This can result in any non TContract types being passed as a TContract as the type is unconstrained, hence invalid cast exceptions can be thrown
                return (TContract)Convert.ChangeType(view, adapterType, CultureInfo.InvariantCulture);
            }

            // So create an adapter that will intercept calls between a local instance passed as a TContract of the type expected and a remote instance of TView type
            ConstructorInfo constructorInfo = adapterType.GetConstructor(new Type[] { typeof(TView) });
            // validate that the constructorInfo matches expectations
            if (null == constructorInfo)
            {
                // Reached when adapterType lacks a public constructor taking exactly TView, such
                // as ViewToContractAdapterIFileReaderAddIn(IFileReaderAddIn) when TView is
                // IFileReaderAddIn.
                throw new InvalidOperationException("Contract interface is null");
            }
            var adapter = constructorInfo.Invoke(new object[] { view });
            // As in ToView, ChangeType returns the adapter itself, and the cast fails unless
            // adapterType implements TContract.
            return (TContract)Convert.ChangeType(adapter, adapterType, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
