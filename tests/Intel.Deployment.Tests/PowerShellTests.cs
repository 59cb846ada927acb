/*
 * Runs PowerShell.RunCommand against the program StandIn locates, and checks how the executable
 * path is found and kept and how output and error lines are logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intel.Deployment.Framework;
using Xunit;

namespace Intel.Deployment.Tests
{
  public class PowerShellTests
  {
    readonly List<string> lines = new List<string>();

    public PowerShellTests()
    {
      Log.Initialize(message => lines.Add(message), false);
    }

    /// <summary>
    /// stubs/powershell/powershell, found from the test's folder upwards.
    /// </summary>
    static string StandIn()
    {
      // Climbs from the test's base folder through its parents until one holds a stubs folder.
      var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
      while (!Directory.Exists(Path.Combine(folder.FullName, "stubs")))
      {
        folder = folder.Parent;
      }

      return Path.Combine(folder.FullName, "stubs", "powershell", "powershell");
    }

    [Fact]
    public void RunsTheRegisteredPowerShellAndLogsItsOutput()
    {
      using (var registry = new RegistryScratch())
      {
        registry.Write(@"SOFTWARE\Microsoft\PowerShell\1\ShellIds\Microsoft.PowerShell", "Path", StandIn());
        // Clearing the static ExePath makes RunCommand read the path from the registry value just
        // written; afterwards ExePath holds that path.
        PowerShell.ExePath = null;

        PowerShell.RunCommand("Write-Output \"one\"; Write-Output \"two words\"");
      }

      Assert.Equal(StandIn(), PowerShell.ExePath);
      Assert.Equal(new[] { "PowerShell command: Write-Output \"one\"; Write-Output \"two words\"", "    Output:", "    one", "    two words" }, lines.Take(4));
    }

    [Fact]
    public void LogsNoOutputAndTheErrorLines()
    {
      // Setting ExePath directly skips the registry lookup; the first logged line is the command,
      // so the check skips it.
      PowerShell.ExePath = StandIn();

      PowerShell.RunCommand("[Console]::Error.WriteLine('first'); [Console]::Error.WriteLine('second')");

      Assert.Equal(new[] { "    Output: <none>", "    Error output:", "    first", "    second" }, lines.Skip(1).Take(4));
    }
  }
}
