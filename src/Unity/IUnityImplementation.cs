/*
 * Contract for a module that registers its types in an IUnityContainer, hooks into a Prism event
 * aggregator and initializes itself.
 */
using Prism.Events;

namespace Intel.Deployment.Unity
{
    public interface IUnityImplementation
    {
        void RegisterUnityTypes(IUnityContainer unityContainer);
        void RegisterUnityEvents(IEventAggregator eventAggregator);
        void Initialize();
    }
}
