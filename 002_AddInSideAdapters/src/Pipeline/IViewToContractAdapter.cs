/*
 * Lets a contract adapter hand back the view it wraps.
 */
namespace Pipeline
{
	public interface IViewToContractAdapter<out TView>
	{
		TView SourceView { get; }
	}
}
