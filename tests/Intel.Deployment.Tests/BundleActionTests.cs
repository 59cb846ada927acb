/*
 * Checks that each BundleAction maps to its WiX LaunchAction, owns its behavior flags and converts
 * back again, and that launch actions with no bundle counterpart throw.
 */
using System;
using Intel.Deployment.Package;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace Intel.Deployment.Tests
{
  public class BundleActionTests
  {
    /// <summary>
    /// Each row gives an action, the launch action it should map to, one behavior it must have and
    /// one flag it must lack. Actions with no launch counterpart, such as Extract or About, map to
    /// Unknown.
    /// </summary>
    [Theory]
    [InlineData(BundleAction.Install, LaunchAction.Install, BundleActionBehavior.InstallBehavior, BundleActionBehavior.SidegradeAction)]
    [InlineData(BundleAction.Modify, LaunchAction.Modify, BundleActionBehavior.ModifyBehavior, BundleActionBehavior.Extract)]
    [InlineData(BundleAction.Repair, LaunchAction.Repair, BundleActionBehavior.RepairBehavior, BundleActionBehavior.UIRequired)]
    [InlineData(BundleAction.Uninstall, LaunchAction.Uninstall, BundleActionBehavior.UninstallBehavior, BundleActionBehavior.UIOnly)]
    [InlineData(BundleAction.Extract, LaunchAction.Unknown, BundleActionBehavior.ExtractBehavior, BundleActionBehavior.Apply)]
    [InlineData(BundleAction.ExtractInf, LaunchAction.Unknown, BundleActionBehavior.ExtractInfBehavior, BundleActionBehavior.Detect)]
    [InlineData(BundleAction.ExtractMup, LaunchAction.Unknown, BundleActionBehavior.ExtractMupBehavior, BundleActionBehavior.Plan)]
    [InlineData(BundleAction.About, LaunchAction.Unknown, BundleActionBehavior.AboutBehavior, BundleActionBehavior.Plan)]
    [InlineData(BundleAction.Help, LaunchAction.Help, BundleActionBehavior.HelpBehavior, BundleActionBehavior.Detect)]
    public void TranslatesEachBundleAction(BundleAction action, LaunchAction launchAction, BundleActionBehavior behavior, BundleActionBehavior missing)
    {
      Assert.Equal(launchAction, action.ToLaunchAction());
      Assert.True(action.HasBehavior(behavior));
      // None is expected to match every action, and the owned flag combined with the missing one
      // is expected to fail, so a mask matches only when every flag in it is present.
      Assert.True(action.HasBehavior(BundleActionBehavior.None));
      Assert.False(action.HasBehavior(behavior | missing));

      // Unknown is skipped because several actions map to it; converting it back throws, as the
      // next test shows.
      if (launchAction != LaunchAction.Unknown)
        Assert.Equal(action, launchAction.ToBundleAction());
    }

    [Theory]
    [InlineData(LaunchAction.Unknown)]
    [InlineData(LaunchAction.Layout)]
    public void RefusesLaunchActionsWithoutABundleAction(LaunchAction launchAction)
    {
      Assert.Throws<NotImplementedException>(() => launchAction.ToBundleAction());
    }
  }
}
