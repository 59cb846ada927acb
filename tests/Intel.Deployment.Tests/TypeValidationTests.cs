/*
 * Checks TypeValidation.IsValid against nested setup classes that differ only in how they can be
 * built. The type named by the assembly-level SetupApplication attribute must pass. Abstract,
 * privately constructed, interface, unrelated and null inputs must all fail. AbstractSetup gives
 * every ISetupApplication member an empty body, so the tests turn on constructors and type kind
 * alone.
 */
using System;
using System.Reflection;
using Intel.Deployment.Framework;
using Intel.Deployment.Package;
using Intel.Deployment.Unity;
using Prism.Events;
using Xunit;

[assembly: SetupApplication(typeof(Intel.Deployment.Tests.TypeValidationTests.Setup))]

namespace Intel.Deployment.Tests
{
  public class TypeValidationTests
  {
    public abstract class AbstractSetup : ISetupApplication
    {
      public IEngine Engine => null;
      public IBundle Bundle => null;
      public Version Version => null;
      public IWizard Wizard => null;
      public void Run() { }
      public void RegisterUnityTypes(IUnityContainer unityContainer) { }
      public void RegisterUnityEvents(IEventAggregator eventAggregator) { }
      public void Initialize() { }
    }

    public class Setup : AbstractSetup { }

    public class HiddenSetup : AbstractSetup
    {
      /// <summary>
      /// The only constructor is private, so the theory expects this implementation to be rejected.
      /// </summary>
      private HiddenSetup() { }
    }

    [Fact]
    public void AcceptsTheSetupApplicationThatTheAssemblyNames()
    {
      // Reads the type back from the attribute at the top of this file, so both asserts break if
      // that declaration names another class.
      var type = typeof(TypeValidationTests).Assembly.GetCustomAttribute<SetupApplicationAttribute>().SetupApplicationType;

      Assert.Equal(typeof(Setup), type);
      Assert.True(TypeValidation.IsValid<ISetupApplication>(type));
    }

    /// <summary>
    /// A null in either argument must give false rather than throw, since the assert would fail on
    /// an exception.
    /// </summary>
    [Theory]
    [InlineData(typeof(AbstractSetup), typeof(ISetupApplication))]
    [InlineData(typeof(HiddenSetup), typeof(ISetupApplication))]
    [InlineData(typeof(ISetupApplication), typeof(ISetupApplication))]
    [InlineData(typeof(string), typeof(ISetupApplication))]
    [InlineData(null, typeof(ISetupApplication))]
    [InlineData(typeof(Setup), typeof(IEngine))]
    [InlineData(typeof(Setup), null)]
    public void RejectsTypesThatCannotRunAsTheValidationType(Type type, Type validationType)
    {
      Assert.False(TypeValidation.IsValid(type, validationType));
    }
  }
}
