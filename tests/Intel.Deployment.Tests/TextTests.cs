/*
 * Checks the string helpers and PathComparer, used both as a dictionary comparer and through its
 * static IsEqual.
 */
using System.Collections.Generic;
using Intel.Deployment.Framework;
using Xunit;

namespace Intel.Deployment.Tests
{
  public class TextTests
  {
    [Fact]
    public void HandlesTextAndComparesPaths()
    {
      Assert.True(" \t".IsBlank());
      Assert.True(((string)null).IsBlank());
      Assert.False("a".IsBlank());
      Assert.Equal(new[] { "one", "two", "three", "four" }, "one\r\ntwo\rthree\nfour".SplitLines());
      Assert.Equal("\"C:\\Program Files\"", @"C:\Program Files".WithQuotes());
      Assert.Equal("\"\"", ((string)null).WithQuotes());

      // The comparer ignores case, so the key with different casing still finds the entry.
      var folders = new Dictionary<string, int>(new PathComparer()) { { @"C:\Program Files\Intel", 1 } };
      Assert.Equal(1, folders[@"c:\program files\INTEL"]);
      Assert.True(PathComparer.IsEqual(null, null));
      Assert.False(new PathComparer().Equals(@"C:\Intel", null));
      // No normalization is done: a trailing backslash makes the two paths unequal.
      Assert.False(PathComparer.IsEqual(@"C:\Intel", @"C:\Intel\"));
    }
  }
}
