/*
 * Implemented by adapters that wrap a host view, exposing that view.
 */
namespace Pipeline
{
    public interface IViewToContractAdapter<out TView>
    {
        /// <summary>
        /// Provides direct access to underlying host.
        /// </summary>
        TView SourceView { get; }
    }
}
