/*
 * Drives Parser.ParseArgs over classes described by Option attributes and checks the values it
 * sets, the ProcessArg_ hooks it calls, and the exceptions it raises for bad, repeated or missing
 * arguments.
 */
using System;
using System.Collections.Generic;
using Intel.Deployment.CommandLine;
using Xunit;

namespace Intel.Deployment.Tests
{
  public class ParserTests
  {
    public enum Mode { Full, Passive, Quiet }

    public class Options
    {
      public List<string> Hooked { get; } = new List<string>();

      [Option(Short = 'q', Long = "quiet")]
      public bool Quiet { get; set; }

      [Option(Short = 'l', Long = "log")]
      public string LogFile { get; set; }

      [Option(Short = 'f', Long = "files")]
      public List<string> Files { get; set; }

      /// <summary>
      /// --norestart stores its FlagValue false; the property starts true, so it stays true when
      /// neither switch appears.
      /// </summary>
      [Option(Long = "restart")]
      [Option(Long = "norestart", FlagValue = false)]
      public bool Restart { get; set; } = true;

      /// <summary>
      /// Each switch stores its own FlagValue; with neither given, Mode keeps its default, Full,
      /// the first member.
      /// </summary>
      [Option(Long = "passive", FlagValue = Mode.Passive)]
      [Option(Long = "quietmode", FlagValue = Mode.Quiet)]
      public Mode Mode { get; set; }

      /// <summary>
      /// Hook named after an option's long name; the tests expect it to be called with the value
      /// given for --log.
      /// </summary>
      public void ProcessArg_log(string value)
      {
        Hooked.Add("log " + value);
      }

      public void ProcessArg_quiet(string value)
      {
        Hooked.Add("quiet " + value);
      }
    }

    public class RequiredOptions
    {
      [Option(Short = 'n', Long = "name", Required = true)]
      public string Name { get; set; }
    }

    /// <summary>
    /// Splits on single spaces and joins Quiet|LogFile|Files|Restart|Mode, with Files empty when
    /// null, so one string shows every field.
    /// </summary>
    static string Parse(string commandLine)
    {
      var options = new Parser().ParseArgs<Options>(commandLine.Split(' '));
      return string.Join("|", options.Quiet, options.LogFile, options.Files == null ? "" : string.Join(",", options.Files), options.Restart, options.Mode);
    }

    [Fact]
    public void ReadsACommandLineIntoOptions()
    {
      // setup.exe binds to no option; /q, --log and a single-dash -files are all accepted, and
      // -files takes both values that follow it. Hooked is expected to hold only the log call,
      // even though /q was given.
      var options = new Parser().ParseArgs<Options>(new[] { "setup.exe", "/q", "--log", "setup.log", "-files", "a.msi", "b.msi" });

      Assert.True(options.Quiet);
      Assert.Equal("setup.log", options.LogFile);
      Assert.Equal(new[] { "a.msi", "b.msi" }, options.Files);
      Assert.Equal(new[] { "log setup.log" }, options.Hooked);
    }

    /// <summary>
    /// Example: -l short.log --log long.log gives False|short.log||True|Full, so the first value is
    /// kept and the two spellings raise no duplicate error. --norestart false is expected to leave
    /// Restart true.
    /// </summary>
    [Theory]
    [InlineData("-q", "True|||True|Full")]
    [InlineData("-q FALSE", "False|||True|Full")]
    [InlineData("--quiet true", "True|||True|Full")]
    [InlineData("-f one", "False||one|True|Full")]
    [InlineData("-l short.log --log long.log", "False|short.log||True|Full")]
    [InlineData("--norestart", "False|||False|Full")]
    [InlineData("--norestart false", "False|||True|Full")]
    [InlineData("--passive", "False|||True|Passive")]
    [InlineData("--quietmode", "False|||True|Quiet")]
    public void SetsEachKindOfValue(string commandLine, string expected)
    {
      Assert.Equal(expected, Parse(commandLine));
    }

    /// <summary>
    /// Rejected: a string option with no value or two, a list option with no values, a bool value
    /// other than true or false in any case, a value after an enum switch, and -q repeated in the
    /// same spelling.
    /// </summary>
    [Theory]
    [InlineData("-l", typeof(InvalidArgException))]
    [InlineData("-l a.log b.log", typeof(InvalidArgException))]
    [InlineData("-f", typeof(InvalidArgException))]
    [InlineData("-q yes", typeof(InvalidArgException))]
    [InlineData("--passive now", typeof(InvalidArgException))]
    [InlineData("-q -f a -q", typeof(DuplicateArgException))]
    public void RejectsValuesThatDoNotFit(string commandLine, Type exception)
    {
      Assert.Throws(exception, () => Parse(commandLine));
    }

    [Fact]
    public void RequiresARequiredOptionAndNamesARepeatedOne()
    {
      // -x matches no option, yet the expected failure is the missing name; both messages use the
      // long name.
      Assert.Equal("Missing required argument: name", Assert.Throws<RequiredArgException>(() => new Parser().ParseArgs<RequiredOptions>(new[] { "-x" })).Message);
      Assert.Equal("name", Assert.Throws<DuplicateArgException>(() => new Parser().ParseArgs<RequiredOptions>(new[] { "--name", "a", "--name", "b" })).Message);
    }
  }
}
