using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Intel.Deployment.Package
{
  /// <summary>
  /// Interface defining controls needed for wizard user interface notification dialog
  /// </summary>
  /// <remarks>
  /// Plugged into the notification dialog and should be defined in each wizard user interface
  /// </remarks>
  public interface IModalInput
  {
    // Dialog message parameters
    string Message { get; }

    // Dialog buttons
    bool DisplayOkButton { get; }
    /// <summary>
    /// Each flag shows its button independently of the others. The button the user picks comes back
    /// through ReturnResult as Burn's Result.
    /// </summary>
    bool DisplayYesButton { get; }
    bool DisplayNoButton { get; }
    bool DisplayRetryButton { get; }
    bool DisplayAbortButton { get; }
    bool DisplayIgnoreButton { get; }
    bool DisplayCancelButton { get; }

    // Dialog callback
    Result ReturnResult { get; set; }
  }
}
