/*
 * Converts between a packed BundleAction and plain LaunchAction values. In a BundleAction the low
 * four bits hold a LaunchAction and the higher bits hold behavior flags. Also defines an assembly
 * attribute that names a setup application type.
 */
using System;
using Intel.Deployment.Framework;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Intel.Deployment.Package
{
    public static class Extensions
    {
        public static LaunchAction ToLaunchAction(this BundleAction action)
        {
            return (LaunchAction)((int)action & 0x0F);
        }

        public static bool HasBehavior(this BundleAction action, BundleActionBehavior behavior)
        {
            // True only when every requested flag bit is set, e.g. action 0x23 shifts to behavior
            // bits 0x2.
            return ((BundleActionBehavior)((int)action >> 4) & behavior) == behavior;
        }

        public static BundleAction ToBundleAction(this LaunchAction launchAction)
        {
            if (launchAction != LaunchAction.Unknown)
            {
                // Enum.GetValues lists values in ascending order, so the lowest BundleAction with
                // a matching low nibble wins. Unknown, or no match, throws.
                foreach (BundleAction action in Enum.GetValues(typeof(BundleAction)))
                {
                    if (launchAction == action.ToLaunchAction())
                    {
                        return action;
                    }
                }
            }

            throw new NotImplementedException("LaunchAction not supported: " + launchAction.ToString());
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class SetupApplicationAttribute : Attribute
    {
        Type setupApplicationType;

        public SetupApplicationAttribute(Type setupApplicationType)
        {
            SetupApplicationType = setupApplicationType;
        }

        public Type SetupApplicationType { get { return setupApplicationType; } private set { setupApplicationType = value; } }
    }
}
