/*
 * Runs real processes through Launch and checks what it returns and what it logs, capturing the
 * log by pointing Log at the lines list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Intel.Deployment.Framework;
using Xunit;

namespace Intel.Deployment.Tests
{
  public class LaunchTests
  {
    readonly List<string> lines = new List<string>();

    public LaunchTests()
    {
      // Log is static, so each test instance points it at its own list before anything runs.
      Log.Initialize(message => lines.Add(message), false);
    }

    [Fact]
    public void CapturesTheOutputAndErrorOfAProgram()
    {
      string output, error;

      Launch.RunSilentCliProcess("/bin/sh", "-c \"echo installed; echo failed 1>&2\"", out output, out error);

      // Each expected stream holds two newlines after its word: the one echo prints and one more
      // added on capture.
      Assert.Equal("installed" + Environment.NewLine + Environment.NewLine, output);
      Assert.Equal("failed" + Environment.NewLine + Environment.NewLine, error);
    }

    [Fact]
    public void LogsAndRethrowsAMissingProgram()
    {
      string output, error;

      Assert.Throws<Win32Exception>(() => Launch.RunSilentCliProcess("no-such-program", "/q", out output, out error));

      Assert.Equal("Command failed: 'no-such-program' '/q'", lines[0]);
      // The failing command is logged before the exception propagates, and exactly one further
      // line follows it.
      Assert.Equal(2, lines.Count);
    }

    [Fact]
    public async Task LogsTheFolderItOpensOrCannotFind()
    {
      var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

      await Launch.OpenFolder(Path.GetTempPath());
      await Launch.OpenFolder(missing);

      Assert.Equal("Opening folder: " + Path.GetTempPath(), lines[0]);
      // The missing folder's message is checked on the last line rather than the second, so any
      // lines logged between the two calls do not matter.
      Assert.Equal("Unable to find folder: " + missing, lines[lines.Count - 1]);
    }
  }
}
