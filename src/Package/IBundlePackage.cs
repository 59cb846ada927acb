/*
 * Contract for one package in a bundle: its id, display data, UI order, execute and rollback
 * action states, and extra properties.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Intel.Deployment.Package
{
  #region BundlePackage interface

  public interface IBundlePackage : INotifyPropertyChanged
  {
    #region Properties

    bool BARequestedPresent { get; set; }
    string DisplayCondition { get; }
    string DisplayNameResourceId { get; }
    ActionState Execute { get; }
    string Id { get; set; }
    ActionState Rollback { get; }
    int UISequence { get; }
    Dictionary<string, string> Properties { get; }
    #endregion
  }
  #endregion
}
