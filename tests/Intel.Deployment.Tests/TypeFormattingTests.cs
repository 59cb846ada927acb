/*
 * Checks the TypeFormatting extensions that produce setup authoring text: GUIDs, file id
 * references, Yes/No values, WiX enum names, hex strings, file hashes and MSI identifiers, plus
 * their failures on missing or invalid input.
 */
using System;
using System.IO;
using Intel.Deployment.Framework;
using Xunit;

namespace Intel.Deployment.Tests
{
  public class TypeFormattingTests
  {
    [Fact]
    public void FormatsSetupAuthoringText()
    {
      var guid = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
      var file = Path.GetTempFileName();
      try
      {
        File.WriteAllText(file, "abc");

        // GUIDs come out uppercase in braces for plain and nullable values alike; a null nullable
        // throws NullReferenceException.
        Assert.Equal("{0F8FAD5B-D9CB-469F-A165-70867728950E}", guid.Format());
        Assert.Equal("{0F8FAD5B-D9CB-469F-A165-70867728950E}", ((Guid?)guid).Format());
        // A bare id is wrapped as [#id], an already wrapped one is left as it is, and a blank one
        // gives the fallback when one is passed.
        Assert.Equal("[#setup.exe]", "setup.exe".FormatAsFileIdReference());
        Assert.Equal("[#setup.exe]", "[#setup.exe]".FormatAsFileIdReference());
        Assert.Equal("none", " ".FormatAsFileIdReference("none"));
        Assert.Equal("Yes", true.ToYesNoTypeValue());
        Assert.Equal("No", false.ToYesNoTypeValue());
        Assert.Equal("verbose", LogLevel.Verbose.ToLowercaseWixEnum());
        Assert.Equal("0xFF", 255UL.ToHexString(true));
        Assert.Equal("FF", 255UL.ToHexString(false));
        // The temp file holds the three bytes abc; the expected hash is 32 uppercase hex digits.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", TypeFormatting.GetFileHash(file));
        Assert.Equal("my_feature_1", TypeFormatting.GetValidMsiIdentifier("my-feature 1"));
        // Example: each of the 40 hyphens becomes an underscore, and the result is cut to 38
        // characters.
        Assert.Equal(new string('_', 38), TypeFormatting.GetValidFeatureId(new string('-', 40)));
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Theory]
    [InlineData("PerMachine", "perMachine")]
    [InlineData("X", "x")]
    [InlineData("", "")]
    [InlineData(null, "null")]
    public void LowersTheFirstCharacterOfAWixEnum(string value, string expected)
    {
      // Only the first character is lowered; an empty string stays empty, and null yields the text
      // null.
      Assert.Equal(expected, value.ToLowercaseWixEnum());
    }

    [Theory]
    [InlineData("0xff", true, 255UL)]
    [InlineData("FF", false, 255UL)]
    [InlineData("0xFFFFFFFFFFFFFFFF", true, ulong.MaxValue)]
    [InlineData("FF", true, null)]
    [InlineData("0XFF", false, null)]
    [InlineData("0x1FFFFFFFFFFFFFFFF", true, null)]
    [InlineData("0xG", false, null)]
    public void ReadsHexStrings(string input, bool requirePrefix, ulong? expected)
    {
      // With requirePrefix, 0x must lead and up to 16 digits fit in a ulong; without it, 0XFF is
      // refused. A seventeenth digit overflows and throws ArgumentException.
      if (expected.HasValue)
        Assert.Equal(expected.Value, TypeFormatting.FromHexString(input, requirePrefix));
      else
        Assert.Throws<ArgumentException>(() => TypeFormatting.FromHexString(input, requirePrefix));

      // FromHexStringSafe returns 0 wherever FromHexString throws, and the same value otherwise.
      Assert.Equal(expected ?? 0UL, TypeFormatting.FromHexStringSafe(input, requirePrefix));
    }

    [Fact]
    public void RejectsMissingValues()
    {
      Assert.Throws<NullReferenceException>(() => ((Guid?)null).Format());
      Assert.Throws<ArgumentNullException>(() => ((string)null).FormatAsFileIdReference());
      Assert.Throws<ArgumentException>(() => " ".FormatAsFileIdReference());
    }
  }
}
