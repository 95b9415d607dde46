/*
 * Stand-in for the System.AddIn attributes and contract base classes (System.AddIn,
 * System.AddIn.Pipeline, System.AddIn.Contract; not in Mono). AddInStore reads the attributes to
 * find add-ins and the adapters that join them to the host.
 */
using System.Collections.Generic;

namespace System.AddIn
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public AddInAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string Version { get; set; }

        public string Description { get; set; }
    }
}

namespace System.AddIn.Contract
{
    public interface IContract
    {
        int AcquireLifetimeToken();

        void RevokeLifetimeToken(int token);
    }
}

namespace System.AddIn.Pipeline
{
    using System.AddIn.Contract;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class QualificationDataAttribute : Attribute
    {
        public QualificationDataAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAdapterAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HostAdapterAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class AddInBaseAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class AddInContractAttribute : Attribute
    {
    }

    /// <summary>
    /// A contract that counts the lifetime tokens its holders take; it is in use while any is held.
    /// </summary>
    public abstract class ContractBase : IContract
    {
        private readonly HashSet<int> _tokens = new HashSet<int>();
        private int _lastToken;

        public int AcquireLifetimeToken()
        {
            lock (_tokens)
            {
                _tokens.Add(++_lastToken);
                return _lastToken;
            }
        }

        public void RevokeLifetimeToken(int token)
        {
            lock (_tokens)
            {
                if (!_tokens.Remove(token))
                {
                    throw new InvalidOperationException("Unknown lifetime token");
                }
            }
        }
    }

    /// <summary>
    /// Holds a lifetime token on a contract until disposed.
    /// </summary>
    public class ContractHandle : IDisposable
    {
        private readonly int _token;
        private IContract _contract;

        public ContractHandle(IContract contract)
        {
            if (contract == null)
            {
                throw new ArgumentNullException("contract");
            }
            _contract = contract;
            _token = contract.AcquireLifetimeToken();
        }

        public void Dispose()
        {
            if (_contract == null)
            {
                return;
            }
            _contract.RevokeLifetimeToken(_token);
            _contract = null;
        }
    }
}
