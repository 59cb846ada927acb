/*
 * Gives a type a settable target Bitness.
 */
using Intel.Deployment.Framework;

namespace Intel.Deployment.Studio
{
  public interface IPlatformSpecific
  {
    Bitness Platform { get; set; }
  }
}
