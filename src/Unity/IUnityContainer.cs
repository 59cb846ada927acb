/*
 * Contract for a dependency-injection container: callers register interfaces against concrete
 * types, existing instances or factory delegates, optionally under a name, then check registration
 * or resolve by generic type, Type object or name.
 */
using System;

namespace Intel.Deployment.Unity
{
    public interface IUnityContainer
    {
        bool IsRegistered<T>();

        object Resolve(Type t);
        T Resolve<T>();
        T Resolve<T>(string name);

        void RegisterInstance<I, T>();
        void RegisterInstance<T>(T instance);
        void RegisterInstance<I>(object instance);
        void RegisterInstance<I>(string name, object instance);
        void RegisterInstance<I>(Func<I> factory);

        void RegisterType<I, T>();
        void RegisterType(Type tInterface, Type tClass);
        void RegisterType<I>(Func<I> factory);
    }
}
