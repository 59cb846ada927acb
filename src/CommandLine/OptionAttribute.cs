using System;

namespace Intel.Deployment.CommandLine
{
  /// <summary>
  /// Several attributes may bind one property to different names. Each is matched on its own, so
  /// the last one matched sets the value.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
  public sealed class OptionAttribute : Attribute
  {
    #region Properties

    /// <summary>
    /// A default value that is used when the argument is included, form the command-line
    /// </summary>
    public object FlagValue { get; set; }

    /// <summary>
    /// Help text description for the argument
    /// </summary>
    public string Help { get; set; }

    /// <summary>
    /// Long form of the argument
    /// </summary>
    public string Long { get; set; }

    /// <summary>
    /// When set to true, the option is required
    /// </summary>
    public bool Required { get; set; }

    /// <summary>
    /// Short form of the argument
    /// </summary>
    public char Short { get; set; }

    #endregion
  }
}
