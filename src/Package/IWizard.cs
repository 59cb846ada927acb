/*
 * Wizard contract: a window with style resources, a current page and pages built lazily from
 * factories. It can also repeat, begin, clear and show modal dialogs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

using Intel.Deployment.Unity;

namespace Intel.Deployment.Package
{
  #region IWizard interface

  public interface IWizard : IUnityImplementation
  {
    #region Properties

    System.Windows.Window UserInterface { get; }
    List<Uri> StyleResources { get; }
    Control CurrentPage { get; }
    #endregion

    #region Methods
    
    void AddPage<T>(Func<T> factory) where T : System.Windows.Controls.Control;
    void InsertPage<T>(Type after, Func<T> factory) where T : System.Windows.Controls.Control;

    void Repeat();

    void Begin();
    void Clear();

    void DisplayModalInputDialog(IModalInput modalInput);
    #endregion
  }
  #endregion
}
