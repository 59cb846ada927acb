/*
 * Exercises the static Log and the Logger class: timestamps and prefixes, format arguments, level
 * passing, dropping blank lines, exception output, and writing nothing before Log.Initialize.
 */
using System;
using System.Collections.Generic;
using Intel.Deployment.Framework;
using Xunit;

namespace Intel.Deployment.Tests
{
  public class LogTests
  {
    readonly List<string> lines = new List<string>();
    readonly List<LogLevel> levels = new List<LogLevel>();

    [Fact]
    public void WritesPrefixedLinesToTheCallback()
    {
      Log.Initialize(message => lines.Add(message), "[BA]", true);

      Log.WriteLine("Detect begin");
      Log.WriteLine("Packages: {0}", 3);

      Assert.Equal(2, lines.Count);
      Assert.EndsWith(" [BA] Detect begin", lines[0]);
      // Parsing whatever precedes the prefix proves each line starts with a timestamp that
      // DateTime.Parse accepts; if it cannot be parsed, the call throws and the test fails.
      DateTime.Parse(lines[0].Substring(0, lines[0].Length - " [BA] Detect begin".Length));
      Assert.EndsWith(" [BA] Packages: 3", lines[1]);
    }

    [Fact]
    public void PassesLevelsDropsBlanksAndSplitsExceptions()
    {
      Log.Initialize((message, level) => { lines.Add(message); levels.Add(level); }, false);
      var exception = new InvalidOperationException("broken");

      // The blank line is dropped, and a message given an empty argument array is kept literally
      // as kept {0}. With the flag false, no timestamp or prefix is added, not even by the Loggers
      // built with [BA].
      Log.WriteLine("");
      Log.WriteLine("kept {0}", new object[0]);
      Log.WriteException(exception, "Apply failed");
      new Logger((message, level) => { lines.Add(message); levels.Add(level); }, "[BA]", false).WriteLine(LogLevel.Verbose, "raw");
      new Logger(message => lines.Add(message), "[BA]", false).WriteLine(LogLevel.Verbose, "plain");

      Assert.Equal(new[] { "kept {0}", "Apply failed", exception.ToString(), "raw", "plain" }, lines);
      // Four levels for five lines: the last Logger takes a message-only callback, so plain
      // records no level. The exception gives two Error entries, its message first and then its
      // ToString.
      Assert.Equal(new[] { LogLevel.Standard, LogLevel.Error, LogLevel.Error, LogLevel.Verbose }, levels.ToArray());
    }

    /// <summary>
    /// Static so it can run inside the fresh domain, where its list lives. The result comes back
    /// through SetData as a string array, and the calls made before Initialize must neither write
    /// nor throw.
    /// </summary>
    static void WriteBeforeAndAfterInitialize()
    {
      var written = new List<string>();
      Log.WriteLine("before");
      Log.WriteException(new Exception(), "before");
      Log.Initialize(message => written.Add(message), false);
      Log.WriteLine("after");
      AppDomain.CurrentDomain.SetData("written", written.ToArray());
    }

    [Fact]
    public void WritesNothingBeforeInitialize()
    {
      // A fresh domain has a Log that no other test has initialized.
      var domain = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
      try
      {
        domain.DoCallBack(WriteBeforeAndAfterInitialize);
        Assert.Equal(new[] { "after" }, (string[])domain.GetData("written"));
      }
      finally
      {
        AppDomain.Unload(domain);
      }
    }
  }
}
