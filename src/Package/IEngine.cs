/*
 * Contract over the bootstrapper engine: detect, plan and apply phases, condition evaluation,
 * string formatting, typed variable access, local sources and application launch.
 */
using System;
using System.Collections.Generic;

using Intel.Deployment.Unity;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Intel.Deployment.Package
{
  #region IEngine interface

  public interface IEngine : IUnityImplementation
  {
    #region Methods

    void Apply(IntPtr hwnd);
    void Detect();
    bool Evaluate(string condition, bool defaultValue = false);
    string FormatString(string value);

    /// <summary>
    /// Getters return null when a value is not available, as opposed to false or zero.
    /// </summary>
    Nullable<bool> GetBooleanVariable(string name);
    Nullable<long> GetNumericVariable(string name);
    List<string> GetStringIndexedList(string name);
    string GetStringVariable(string name);
    Version GetVersionVariable(string name);

    bool HasNumericVariable(string name);
    bool HasStringVariable(string name);

    void Plan(LaunchAction action);

    void LaunchApplication(IntPtr hwndParent, string approvedExeForElevationId, string arguments);

    void SetBooleanVariable(string name, bool value);
    void SetLocalSource(string packageOrContainerId, string payloadId, string path);
    void SetNumericVariable(string name, Int64 value);
    void SetStringVariable(string name, string value);
    void SetVersionVariable(string name, Version value);
    #endregion
  }
  #endregion
}
