/*
 * Bundle action codes as fixed integer values; several actions share low-order bits.
 */
namespace Intel.Deployment.Package
{
  #region BundleAction wrapper enum

  public enum BundleAction : int
  {
    Install = 0x0175,
    Modify = 0x11D76,
    Repair = 0x21177,
    Uninstall = 0x31173,
    Extract = 0x100180,
    ExtractInf = 0x200180,
    ExtractMup = 0x400180,
    About = 0x1000E10,
    Help = 0x7FFF0E01,
  }
  #endregion
}
