/*
 * Setup application root that exposes the engine, the bundle, the wizard and a version, and starts
 * with Run.
 */
using Intel.Deployment.Unity;

namespace Intel.Deployment.Package
{
  #region ISetupApplication interface

  public interface ISetupApplication : IUnityImplementation
  {
    #region Properties

    IEngine Engine { get; }
    IBundle Bundle { get; }
    System.Version Version { get; }
    IWizard Wizard { get; }
    #endregion

    #region Methods

    void Run();
    #endregion
  }
  #endregion
}
