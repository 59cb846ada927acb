/*
 * Copies a folder tree with Folder.CopyTo into a destination that already holds a file of the same
 * name, then checks the overwritten file, the nested file, the empty folder and the returned path.
 */
using System;
using System.IO;
using Intel.Deployment.Framework;
using Xunit;

namespace Intel.Deployment.Tests
{
  public class FolderTests : IDisposable
  {
    /// <summary>
    /// A fresh folder under the temp path for each test, because xUnit builds a new instance per
    /// test and calls Dispose after it; Dispose deletes the whole tree.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
      Directory.Delete(root, true);
    }

    [Fact]
    public void CopiesNestedAndEmptyFoldersOverExistingFiles()
    {
      var source = Path.Combine(root, "source");
      var destination = Path.Combine(root, "destination");
      new Folder(Path.Combine(source, "sub")).Create();
      new Folder(Path.Combine(source, "empty")).Create();
      File.WriteAllText(Path.Combine(source, "setup.ini"), "new");
      File.WriteAllText(Path.Combine(source, "sub", "driver.inf"), "inf");
      new Folder(destination).Create();
      File.WriteAllText(Path.Combine(destination, "setup.ini"), "old");

      Assert.Equal(destination, new Folder(source).CopyTo(destination));

      Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "setup.ini")));
      Assert.Equal("inf", File.ReadAllText(Path.Combine(destination, "sub", "driver.inf")));
      Assert.True(Directory.Exists(Path.Combine(destination, "empty")));
    }
  }
}
