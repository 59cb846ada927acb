/*
 * Enumerations for platform bitness, how driver package files are detected, driver setup APIs and
 * command-line tools, logging levels, pnputil add and delete options, and tracking-format
 * versions. Several carry Description attributes that hold display text.
 */
using System;

namespace Intel.Deployment.Framework
{
  using System.ComponentModel;

  [Flags]
  public enum Bitness
  {
    x86 = 0x1,
    x64 = 0x2,
    /// <summary>
    /// Both bits set, value 0x3.
    /// </summary>
    All = Bitness.x86 | Bitness.x64
  }

  public enum DriverPackageDetectionMethod
  {
    [Description(@"Include all folder and subfolder contents")]
    FromFolderContentsRecursive = 0x0,

    [Description(@"Include all top-level folder contents")]
    FromFolderContents = 0x1,

    [Description(@"Detect driver package files from inf")]
    FromSetupFile = 0x2,

    [Description(@"Detect driver package files from security catalog")]
    FromSecurityCatalog = 0x3,
  }

  public enum DriverSetupApiType
  {
    SetupDi = 0x0,
    DriverInstallFrameworks = 0x1,
    SetupAPI = 0x2
  }

  public enum DriverSetupCommandType
  {
    [Description(@"Default install utility (InfDefaultInstall.exe)")] DefaultInstall,
    [Description(@"Plug and Play Utility (pnputil.exe)")] PlugAndPlayUtility,
  }

  [Flags]
  [Description("Setup method")]
  public enum DriverSetupMethod
  {
    [Description(@"Standard device driver setup - SetupDi API (default)")] SetupDi = (int)DriverSetupApiType.SetupDi,
    [Description(@"Driver Install Frameworks, if available - DIFx API")] DriverInstallFrameworks = (int)DriverSetupApiType.DriverInstallFrameworks,
    [Description(@"")] SetupAPI = (int)DriverSetupApiType.SetupAPI,

    /// <summary>
    /// Tool-based methods are offset by 0x100 so they cannot collide with the API values 0 to 2.
    /// DefaultInstall is 0x100 and PlugAndPlayUtility is 0x101, so subtracting 0x100 gives back the
    /// DriverSetupCommandType value.
    /// </summary>
    [Description(@"Default install utility - InfDefaultInstall.exe")] DefaultInstall = (int)DriverSetupCommandType.DefaultInstall + 0x0100,
    [Description(@"Plug and Play Utility - pnputil.exe")] PlugAndPlayUtility = (int)DriverSetupCommandType.PlugAndPlayUtility + 0x0100,
  }

  public enum DriverSetupRunType
  {
    API = 0x0,
    Executable = 0x1
  }

  public enum LogLevel
  {
    None = 0,
    Standard = 1,
    Verbose = 2,
    Debug = 3,
    Error = 4,
  }

  [Flags]
  public enum PlugAndPlayUtilityOptions_AddDriver
  {
    Subdirs = 0x1,
    Install = 0x2,
    Reboot = 0x4
  }

  [Flags]
  public enum PlugAndPlayUtilityOptions_DeleteDriver
  {
    Uninstall = 0x1,
    Force = 0x2,
    Reboot = 0x4
  }

  [Flags]
  public enum TrackingVersion
  {
    Unknown = 0x1,

    IIF_v4_0 = 0x2,

    SecureDeployment_v1_0 = 0x4,
    SecureDeployment_v1_1 = 0x8,
    SecureDeployment_v1_0_D = 0x10,
    SecureDeployment_v1_0_E = 0x20,

    /// <summary>
    /// An alias with the same value, 0x8, as SecureDeployment_v1_1.
    /// </summary>
    Current = TrackingVersion.SecureDeployment_v1_1
  }
}
