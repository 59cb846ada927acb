/*
 * Turns a command-line string array into a typed options object. ReadCommandLine first groups each
 * option token with the plain values that follow it and stores one typed argument per name in
 * EnumeratedArgs. ParseArgs then walks the target's properties that carry OptionAttribute, looks
 * each one up by short and then by long name, checks the stored kind against the property type,
 * and assigns it through SetValue. EnumeratedArgs belongs to the Parser instance and is never
 * cleared, so names read by one call stay in it for later calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Intel.Deployment.Unity;

namespace Intel.Deployment.CommandLine
{
  #region Argument class

  /// <summary>
  /// Lets arguments of different value types share one dictionary; ParseArgs finds the real kind
  /// with "as" casts.
  /// </summary>
  internal interface IParsedArgument
  {
    string Name { get; }
  }

  internal abstract class ParsedArgument<T> : IParsedArgument
  {
    #region Properties

    public string Name { get; protected set; }

    public T Value { get; protected set; }

    #endregion

    #region Override methods

    public abstract override string ToString();
    #endregion
  }

  internal class FlagArgument : ParsedArgument<bool>
  {
    #region Constructor

    public FlagArgument(bool value)
    {
      this.Value = value;
    }
    #endregion

    #region Override methods

    public override string ToString()
    {
      return this.Value == false ? @"False" : @"True";
    }
    #endregion
  }

  internal class StringArgument : ParsedArgument<string>
  {
    #region Constructor

    public StringArgument(string value)
    {
      this.Value = value;
    }
    #endregion

    #region Override methods

    public override string ToString()
    {
      return this.Value;
    }
    #endregion
  }

  internal class ListArgument : ParsedArgument<List<string>>
  {
    #region Constructor

    public ListArgument(List<string> value)
    {
      this.Value = value;
    }
    #endregion

    #region Override methods

    /// <summary>
    /// Rebuilds the values as one space-separated string, for example ["a", "b"] gives "a b".
    /// </summary>
    public override string ToString()
    {
      return String.Join(" ", this.Value);
    }
    #endregion
  }

  #endregion

  #region Parser class

  public class DuplicateArgException : Exception
  {
    public DuplicateArgException(string name)
      : base(name)
    {
    }
  }

  public class InvalidArgException : Exception
  {
    public InvalidArgException(string message)
      : base(message)
    {
    }
  }

  public class RequiredArgException : Exception
  {
    public RequiredArgException(string name)
      : base(name)
    {
    }
  }

  public class Parser
  {
    #region Static accessors

    /// <summary>
    /// One shared instance, so every caller of Instance adds to the same EnumeratedArgs.
    /// </summary>
    public static Parser Instance { get { return instance; } }
    #endregion

    #region Member variables

    /// <summary>
    /// The order matters: "--" is tested before "-", so "--files" strips to "files" and not to
    /// "-files".
    /// </summary>
    private readonly List<string> TOKENS = new List<string>() { @"--", @"-", @"/" };

    private readonly static Parser instance = new Parser();
    #endregion

    #region Properties

    /// <summary>
    /// Keys are the names with their token removed, compared case-sensitively, and map to the typed
    /// value read for that name.
    /// </summary>
    private Dictionary<string, IParsedArgument> EnumeratedArgs { get; } = new Dictionary<string, IParsedArgument>();
    #endregion

    #region Constructor/Destructor

    public Parser()
    {
    }
    #endregion

    #region Private methods

    private bool IsArg(string arg)
    {
      foreach (string token in TOKENS)
      {
        if (arg.StartsWith(token))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Returns null when no token matches, which ReadCommandLine uses to skip plain values.
    /// </summary>
    private string StripToken(string arg)
    {
      foreach (string token in TOKENS)
      {
        if (arg.StartsWith(token))
          return arg.Substring(token.Length);
      }

      return null;
    }
    #endregion

    #region Reader Methods

    private void AddArg(string name, bool value)
    {
      AddArg(name, new FlagArgument(value));
    }

    private void AddArg(string name, string value)
    {
      AddArg(name, new StringArgument(value));
    }

    private void AddArg(string name, List<string> value)
    {
      AddArg(name, new ListArgument(value));
    }

    /// <summary>
    /// Every name may be added only once, so a repeated option, or reading the same name in a later
    /// call on this instance, throws DuplicateArgException.
    /// </summary>
    private void AddArg(string name, IParsedArgument value)
    {
      if (EnumeratedArgs.ContainsKey(name) == true)
        throw new DuplicateArgException(name);

      EnumeratedArgs[name] = value;
    }

    /// <summary>
    /// Worked example: {"x", "-v", "--files", "a", "b", "/mode", "FALSE"} skips "x" and then stores
    /// v as flag true, files as a list [a, b] and mode as flag false.
    /// </summary>
    private void ReadCommandLine(string[] args)
    {
      for (int pos = 0; pos < args.Length;)
      {
        string arg = args[pos];
        string name = StripToken(arg);

        // Values before the first option have no name to attach to and are dropped.
        if (name == null)
        {
          pos++;
          continue;
        }

        List<string> values = new List<string>();
        int next = pos + 1;

        // Collects values up to the next item that starts with a token or up to the end of the
        // array.
        for (; next < args.Length; ++next)
        {
          string narg = args[next];

          if (IsArg(narg) == true)
            break;

          values.Add(narg);
        }

        // A single "true" or "false", in any case, becomes a flag and not a string. So a string
        // property given "-name true" later fails with InvalidArgException.
        if (values.Count == 1)
        {
          string sValue = values[0];
          if (sValue.ToLowerInvariant() == "false")
          {
            this.AddArg(name, false);
          }
          else if (sValue.ToLowerInvariant() == "true")
          {
            this.AddArg(name, true);
          }
          else
          {
            this.AddArg(name, sValue);
          }
        }
        else if (values.Count > 1)
        {
          this.AddArg(name, values);
        }
        else
        {
          // An option with no values is a switch that is turned on.
          this.AddArg(name, true);
        }

        // Moves straight to the next option, past the values already used.
        pos = next;
      }
    }
    #endregion

    #region Set methods

    /// <summary>
    /// Before assigning, looks for a public method named "ProcessArg_" followed by the option's
    /// Long name on the object's runtime type. It calls that method only if it returns void and
    /// takes exactly one parameter whose type is exactly the runtime type of the value.
    /// </summary>
    private void SetValue(OptionAttribute optionAttribute, PropertyInfo propertyInfo, object obj, object value)
    {
      var processMethod = obj.GetType().GetMethod("ProcessArg_" + optionAttribute.Long);

      if (processMethod != null && processMethod.ReturnType == typeof(void) 
          && processMethod.GetParameters().Length == 1 
          && processMethod.GetParameters()[0].ParameterType == value.GetType())
      {
        processMethod.Invoke(obj, new object[] { value });
      }

      // The property is always assigned, whether or not a hook was called.
      propertyInfo.SetValue(obj, value);
    }
    #endregion

    #region Public methods

    /// <summary>
    /// T must have a public parameterless constructor for Activator.CreateInstance to build it.
    /// </summary>
    public T ParseArgs<T>(string[] args)
    {
      return this.ParseArgs(args, Activator.CreateInstance<T>());
    }

    public T ParseArgs<T>(string[] args, T obj)
    {
      this.ReadCommandLine(args);

      // Get all properties in the type 'T'
      var properties = obj.GetType().GetProperties();

      // Examine properties decorated with the 'OptionAttribute'
      foreach (var property in properties)
      {
        // Several OptionAttribute instances may sit on one property; each match calls SetValue, so
        // the last matching attribute's value is the one that stays.
        var options = property.GetCustomAttributes(typeof(OptionAttribute), false);
        if (options.Any() == true)
        {
          // Process multiple attributed options
          foreach (OptionAttribute optionAttribute in options.Cast<OptionAttribute>())
          {
            // Find argument by its short form
            string matchValue = optionAttribute.Short.ToString();
            // The short form wins whenever its name was given; the long form is looked up only if
            // it was not.
            if ((matchValue == "") || (string.IsNullOrWhiteSpace(matchValue) == true) || (this.EnumeratedArgs.ContainsKey(matchValue) == false))
            {
              // Otherwise by its long form
              matchValue = optionAttribute.Long;
              if ((matchValue == "") || (string.IsNullOrWhiteSpace(matchValue) == true) || (this.EnumeratedArgs.ContainsKey(matchValue) == false))
              {
                // Required option not present
                if (optionAttribute.Required == true)
                {
                  // Thrown only when neither form was found and Required is set; an optional
                  // option that is absent leaves the property unchanged.
                  throw new RequiredArgException(@"Missing required argument: " + (optionAttribute.Long ?? optionAttribute.Short.ToString()));
                }

                continue;
              }
            }

            IParsedArgument arg = this.EnumeratedArgs[matchValue];

            // Set property value from string
            if (property.PropertyType == typeof(string))
            {
              StringArgument stringArgument = arg as StringArgument;
              if (stringArgument == null)
                throw new InvalidArgException("Expected one string value");

              SetValue(optionAttribute, property, obj, stringArgument.Value);
            }

            // Set property value from list of strings
            else if (property.PropertyType == typeof(List<string>))
            {
              // A single value is wrapped in a one-element list, so "-f a" and "-f a b" both fill
              // a List<string> property.
              StringArgument stringArgument = arg as StringArgument;
              if (stringArgument != null)
              {
                SetValue(optionAttribute, property, obj, new List<string>() { stringArgument.Value });
                continue;
              }

              ListArgument listArgument = arg as ListArgument;
              if (listArgument == null)
                throw new InvalidArgException("Expected one or more values");

              SetValue(optionAttribute, property, obj, listArgument.Value);
            }

            // Set property value from boolean
            else if (property.PropertyType == typeof(bool))
            {
              var boolArgument = arg as FlagArgument;
              if (boolArgument == null)
                throw new InvalidArgException("Expected no values or true/false");

              // Handle boolean values which are actually strings
              if (optionAttribute.FlagValue != null)
              {
                // With FlagValue set, an explicit "false" leaves the property untouched, and only
                // a true flag writes FlagValue.
                if (boolArgument.Value == true)
                  SetValue(optionAttribute, property, obj, optionAttribute.FlagValue);

                continue;
              }

              SetValue(optionAttribute, property, obj, boolArgument.Value);
            }
            else
            {
              // Handle flag boolean values which are actually strings

              if (optionAttribute.FlagValue == null)
                continue;

              // Properties of any other type, such as an enum, are set only through FlagValue, and
              // only when the option appears as a true flag.
              var boolArgument = arg as FlagArgument;
              if (boolArgument == null)
                throw new InvalidArgException("Expected no values or true/false");

              if ((optionAttribute.FlagValue != null) && (boolArgument.Value == true))
              {
                SetValue(optionAttribute, property, obj, optionAttribute.FlagValue);
                continue;
              }
            }
          } // foreach option attribute
        }
      }
      return obj;
    }
    #endregion
  }
  #endregion
}
