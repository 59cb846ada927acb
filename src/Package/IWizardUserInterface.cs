namespace Intel.Deployment.Package
{
  #region IWizardUserInterface interface

  /// <summary>
  /// Interface marking the wizard's window
  /// </summary>
  /// <remarks>
  /// TypeValidation accepts an implementing class only when it also derives from Window
  /// </remarks>
  public interface IWizardUserInterface
  {
  }
  #endregion
}
