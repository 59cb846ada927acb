/*
 * Contract for a bundle's state as exposed to the setup UI. It covers install status, version and
 * upgrade checks, supported actions, the chosen action and feature set, retry limits, and
 * launching an application. It also offers variable helpers for conditions, strings and booleans.
 * Because it extends INotifyPropertyChanged, bound views can follow its changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Intel.Deployment.Unity;

namespace Intel.Deployment.Package
{
  #region IBundle interface

  public interface IBundle : IUnityImplementation, INotifyPropertyChanged
  {
    #region Properties

    bool CanCancel { get; }
    bool CommonUI_Readme { get; }
    bool CommonUI_Destination { get; }
    string DefaultInstallFolder { get; }
    string DisplayName { get; }
    Version FrameworkVersion { get; }
    bool IsAlreadyInstalled { get; }
    bool IsCanceled { get; }
    bool IsDetectPhaseDelayed { get; }
    bool IsDetecting { get; }
    bool IsDetectPhaseRequired { get; }
    bool IsDowngrade { get; }
    bool IsElevated { get; }
    bool IsExtractPhaseRequired { get; }
    bool IsNetworkWarningEnabled { get; }
    bool IsSelectAction { get; }
    bool IsUpgrade { get; }
    string LogFile { get; }
    List<string> InstalledProductCodes { get; }
    Version InstalledVersion { get; }
    string ProductName { get; }
    bool ShowUI { get; }

    /// <summary>
    /// Nullable, so an unset status can be told apart from any numeric code.
    /// </summary>
    Nullable<int> Status { get; set; }
    bool SupportedAction_Modify { get; }
    bool SupportedAction_Repair { get; }
    bool SupportedAction_Uninstall { get; }
    Version Version { get; }

    string InstallFolder { get; set; }

    IBundlePackages Packages { get; }

    // Features and actions
    BundleAction Action { get; set; }
    string FeatureSet { get; }
    bool RestrictedFeatureSet { get; }

    long AutoRetryCountLimit { get; }
    long AutoRetryTimeLimit { get; }

    bool CanLaunchApplication { get; }
    bool IsApplicationLaunchScheduled { get; set; }
    #endregion

    #region Methods

    bool Evaluate(string condition, bool defaultValue = false);
    string[] GetFeatureTreeInfo(string packageId, string featureId = null);
    string GetString(string name);
    /// <summary>
    /// Splits a named string into parts on the separator, a semicolon by default.
    /// </summary>
    string[] GetStringArray(string name, char separator = ';');
    List<string> GetStringIndexedList(string name);

    void SetBoolean(string name, bool value);

    void LaunchApplication();
    #endregion
  }
  #endregion
}
