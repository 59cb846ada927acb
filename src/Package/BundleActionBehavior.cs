/*
 * Flags that describe which phases an action runs and what user interface it needs. The composite
 * members combine them per action.
 */
using System;

namespace Intel.Deployment.Package
{
  [Flags]
  public enum BundleActionBehavior : int
  {
    None = 0x0000,

    Detect = 0x001,
    Plan = 0x002,
    Apply = 0x004,
    Extract = 0x008,
    ConfirmCompletion = 0x010,
    UIOnly = 0x020,

    // Launch actions without UI not valid
    UIRequired = 0x040,

    InteractiveUIRequired = 0x080,
    SidegradeAction = 0x100,

    SystemChanges = Detect | Plan | Apply,
    InstallBehavior = ConfirmCompletion | Detect | Plan | Apply,
    /// <summary>
    /// Equals 0x1D7: sidegrade 0x100, interactive UI 0x80, UI required 0x40, confirmation 0x10, and
    /// detect, plan and apply 0x7.
    /// </summary>
    ModifyBehavior = SidegradeAction | InteractiveUIRequired | UIRequired | ConfirmCompletion | Detect | Plan | Apply,
    RepairBehavior = SidegradeAction | ConfirmCompletion | Detect | Plan | Apply,
    UninstallBehavior = SidegradeAction | ConfirmCompletion | Detect | Plan | Apply,

    /// <summary>
    /// The three extract behaviors share the same value, 0x18.
    /// </summary>
    ExtractBehavior = Extract | ConfirmCompletion,
    ExtractInfBehavior = Extract | ConfirmCompletion,
    ExtractMupBehavior = Extract | ConfirmCompletion,

    AboutBehavior = InteractiveUIRequired | UIRequired | UIOnly | Detect,
    HelpBehavior = InteractiveUIRequired | UIRequired | UIOnly
  }
}
