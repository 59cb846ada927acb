// Stand-in for Prism.Core, which is not served here. IUnityImplementation.RegisterUnityEvents
// names this interface and calls no member on it, so it holds none.
namespace Prism.Events
{
  public interface IEventAggregator
  {
  }
}
