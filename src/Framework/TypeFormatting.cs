/*
 * Extension and static helpers that format GUIDs, file-id references, yes/no and lower-camel enum
 * text. Other helpers convert 64-bit numbers to and from hex text, hash files and make strings
 * into valid identifiers for Windows Installer.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

using Intel.Deployment.Studio;

namespace Intel.Deployment.Framework
{
  #region TypeFormatting extension methods

  public static class TypeFormatting
  {
    public static string Format(this Guid? guid)
    {
      if (!guid.HasValue)
        throw new NullReferenceException("Cannot format a null GUID value.");

      return guid.Value.Format();
    }

    public static string Format(this Guid guid)
    { 
      // The "B" format gives braces and hyphens, and uppercasing then yields text such as
      // "{XXXXXXXX-XXXX-...}" in capital hex digits.
      return guid.ToString("B").ToUpperInvariant(); 
    }

    public static string FormatAsFileIdReference(this string fileId)
    {
      if (fileId == null)
        throw new ArgumentNullException("fileId", "The Id value of the file being referenced cannot be null.");
      
      if (fileId.IsBlank())
        throw new ArgumentException("The Id value of the file being referenced must contain a valid Id.", "fileId");

      // Text that already contains "[#" is returned unchanged; "File1" becomes "[#File1]".
      return (fileId.Contains("[#") == true) ? fileId : "[#" + fileId + "]";
    }

    /// <summary>
    /// Calls with only one argument bind to the overload above. This one returns defaultValue for
    /// blank input instead of throwing.
    /// </summary>
    public static string FormatAsFileIdReference(this string fileId, string defaultValue = "")
    {
      return fileId.IsBlank() ? defaultValue : FormatAsFileIdReference(fileId);
    }

    public static string ToYesNoTypeValue(this bool boolValue)
    { 
      return boolValue ? "Yes" : "No"; 
    }

    public static string ToLowercaseWixEnum<TEnum>(this TEnum enumValue) where TEnum : Enum
    {
      return enumValue.ToString().ToLowercaseWixEnum();
    }

    public static string ToLowercaseWixEnum(this string enumValue)
    {
      if (enumValue == null)
        return "null";

      if (enumValue.Length == 0)
        return String.Empty;

      if (enumValue.Length == 1)
        return enumValue.ToLowerInvariant();

      // Only the first character is lowercased: "PerMachine" becomes "perMachine".
      return char.ToLowerInvariant(enumValue[0]) + enumValue.Substring(1);
    }

    public static string ToHexString(this UInt64 value, bool includePrefix)
    {
      string output = String.Empty;

      if (includePrefix == true)
        output += "0x";

      output += value.ToString("X");

      return output;
    }

    public static UInt64 FromHexString(String input, bool requirePrefix)
    {
      // Only a lowercase "x" prefix matches, and 1 to 16 digits fit a UInt64; "0xFF" gives 255.
      Match match = Regex.Match(input, @"^0x(?<hexString>[0-9A-Fa-f]{1,16})$");
      if (match.Success == true)
      {
        return Convert.ToUInt64(match.Groups["hexString"].Value, 16);
      }

      if (requirePrefix == false)
      {
        match = Regex.Match(input, @"^(?<hexString>[0-9A-Fa-f]{1,16})$");
        if (match.Success == true)
        {
          return Convert.ToUInt64(match.Groups["hexString"].Value, 16);
        }
      }

      // Also thrown when requirePrefix is true and the prefix is absent.
      throw new ArgumentException(@"The string does not represent a hexadecimal value: " + input.WithQuotes(), "input");
    }

    public static UInt64 FromHexStringSafe(String input, bool requirePrefix)
    {
      try
      {
        return FromHexString(input, requirePrefix);
      }
      catch
      {
        // Every failure returns 0, so "0x0" and invalid text give the same result.
        return 0UL;
      }
    }
    
    public static string GetFileHash(string filepath, string hashAlgorithm = "MD5")
    {
      using (HashAlgorithm hashAlgo = HashAlgorithm.Create(hashAlgorithm))
      {
        using (FileStream file = File.OpenRead(filepath))
        {
          // Gives the digest as hex with the dashes removed, in uppercase, using the algorithm
          // named by hashAlgorithm (MD5 by default).
          return BitConverter.ToString(hashAlgo.ComputeHash(file)).Replace("-", "").ToUpperInvariant();
        }
      }
    }

    public static string GetValidFeatureId(string featureId)
    {
      featureId = GetValidMsiIdentifier(featureId);

      // Cut to at most 38 characters after cleaning.
      return featureId.Length <= 38 ? featureId : featureId.Substring(0, 38);
    }

    public static string GetValidMsiIdentifier(string id)
    {
      // Replaces each character other than a letter, a digit, "_" or "." with "_": "my-feature 1"
      // becomes "my_feature_1".
      return Regex.Replace(id, @"[^a-zA-Z0-9_.]", @"_");
    }
  }

  #endregion
}
