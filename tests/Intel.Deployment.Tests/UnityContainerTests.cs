/*
 * Runs the shared container from UnityContainer.Instance through each registration style in one
 * ordered sequence: named instances, a plain instance, lazily created singletons, per-call
 * factories, type mappings, open generics and unregistered types. Later asserts see earlier
 * registrations. For example, Factory<ITyped> depends on the ITyped mapping made just before it.
 */
using System;
using System.Collections.Generic;
using Intel.Deployment.Framework;
using Intel.Deployment.Unity;
using Xunit;

namespace Intel.Deployment.Tests
{
  public class UnityContainerTests
  {
    public interface IShape { string Name { get; } }
    public class Square : IShape { public string Name => "square"; }
    public class Circle : IShape { public string Name => "circle"; }
    public interface INamedOnly { }
    public class Named { }
    public class Singleton { }
    public interface IWithSingleton { }
    public class WithSingleton : IWithSingleton { }
    public interface IOneShot { }
    public class OneShot : IOneShot { }
    public interface IPerCall { }
    public class PerCall : IPerCall { }
    public interface ITyped { }
    public class Typed : ITyped { }
    public interface IGenericBox<T> { }
    public class GenericBox<T> : IGenericBox<T> { }

    [Fact]
    public void RegistersAndResolvesEachKindOfRegistration()
    {
      var container = UnityContainer.Instance;

      container.RegisterInstance<IShape>("square", new Square());
      container.RegisterInstance<IShape>("circle", new Circle());
      Assert.Equal("square", container.Resolve<IShape>("square").Name);
      Assert.Equal("circle", container.Resolve<IShape>("circle").Name);
      // An unknown name on a registered type throws KeyNotFoundException. The same lookup on an
      // unregistered interface returns null, while on an unregistered class it throws
      // NoNamedInstance.
      Assert.Throws<KeyNotFoundException>(() => container.Resolve<IShape>("triangle"));
      Assert.Null(container.Resolve<INamedOnly>("none"));
      Assert.Throws<NoNamedInstance>(() => container.Resolve<Named>("none"));

      var singleton = new Singleton();
      container.RegisterInstance(singleton);
      Assert.Same(singleton, container.Resolve<Singleton>());
      Assert.True(container.IsRegistered<Singleton>());

      container.RegisterInstance<IWithSingleton, WithSingleton>();
      Assert.Same(container.Resolve<IWithSingleton>(), container.Resolve<IWithSingleton>());

      int oneShotCalls = 0;
      // The factory runs once, on the first resolve, and its result is reused; the counter ending
      // at 1 proves it.
      container.RegisterInstance<IOneShot>(() => { oneShotCalls++; return new OneShot(); });
      Assert.Same(container.Resolve<IOneShot>(), container.Resolve<IOneShot>());
      Assert.Equal(1, oneShotCalls);
      // Confirms IPerCall is still unregistered before it is registered below.
      Assert.False(container.IsRegistered<IPerCall>());

      // Unlike RegisterInstance, this factory runs on every resolve, so two resolves give
      // different objects.
      container.RegisterType<IPerCall>(() => new PerCall());
      Assert.NotSame(container.Resolve<IPerCall>(), container.Resolve<IPerCall>());

      container.RegisterType<ITyped, Typed>();
      Assert.IsType<Typed>(container.Resolve<ITyped>());
      // Each Create call yields a fresh object through the ITyped mapping registered above.
      Assert.NotSame(new Factory<ITyped>().Create(), new Factory<ITyped>().Create());

      container.RegisterType(typeof(IGenericBox<>), typeof(GenericBox<>));
      Assert.IsType<GenericBox<int>>(container.Resolve<IGenericBox<int>>());
      // An unregistered interface resolves to null, but an unregistered concrete type such as
      // List<Typed> is built.
      Assert.Null(container.Resolve<IList<Typed>>());
      Assert.IsType<List<Typed>>(container.Resolve<List<Typed>>());
      Assert.IsType<Typed>(container.Resolve(typeof(Typed)));
    }
  }
}
