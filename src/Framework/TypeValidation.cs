using System;
using System.Linq;
using System.Reflection;
using System.Windows;

using Intel.Deployment.Package;

namespace Intel.Deployment.Framework
{
  #region TypeValidation class

  /// <summary>
  /// Checks that a type can be instantiated as a setup application or a wizard user interface.
  /// </summary>
  public static class TypeValidation
  {
    #region Public methods

    public static bool IsValid<TType>(Type type)
    {
      return IsValid(type, typeof(TType));
    }

    /// <summary>
    /// Only ISetupApplication and IWizardUserInterface are recognised. Any other validation type,
    /// or a null argument, gives false.
    /// </summary>
    public static bool IsValid(Type type, Type validationType)
    {
      if (type == null || validationType == null)
        return false;

      if (validationType == typeof(ISetupApplication))
        return IsValidSetupApplication(type);

      if (validationType == typeof(IWizardUserInterface))
        return IsValidUserInterfaceType(type);

      return false;
    }
    #endregion

    #region Private methods

    private static bool IsValidSetupApplication(Type type)
    {
      // # Must be a setup application class
      if (!typeof(ISetupApplication).IsAssignableFrom(type))
        return false;

      // # Cannot not be an abstract class
      if (type.IsAbstract == true)
        return false;

      // # Must have a public constructor
      if (type.HasPublicConstructor() == false)
        return false;
      
      return true;
    }

    /// <summary>
    /// The type must implement the interface, derive from Window without being Window itself, be
    /// concrete, and have a public constructor.
    /// </summary>
    private static bool IsValidUserInterfaceType(Type type)
    {
      // # Must be a wizard user interface class
      if (!typeof(IWizardUserInterface).IsAssignableFrom(type))
        return false;

      // # Cannot be a direct 'Window' class, the window must extend 'Window'
      if (type == typeof(Window))
        return false;

      if (!typeof(Window).IsAssignableFrom(type))
        return false;

      // # Cannot be an abstract class
      if (type.IsAbstract == true)
        return false;

      // # Must have a public constructor
      if (type.HasPublicConstructor() == false)
        return false;

      return true;
    }

    /// <summary>
    /// A type passes when it has at least one public instance constructor, whatever its parameters.
    /// </summary>
    private static bool HasPublicConstructor(this Type type)
    {
      // # Does it have a public constructor?

      if (type.GetConstructors(BindingFlags.Public).Any() == true)
        return true;

      // # Does it have a default constructor which we've made public

      if (type.GetConstructors().Any(ctor => ctor.Attributes.HasFlag(MethodAttributes.Public)) == true)
        return true;

      return false;
    }
    #endregion
  }

  #endregion
}
