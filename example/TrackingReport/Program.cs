using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

using Intel.Deployment.CommandLine;
using Intel.Deployment.Framework;

namespace TrackingReport
{
  /// <summary>
  /// Command-line options, given by name: "-t IIF_v4_0" and "-r Registry32 Registry64".
  /// </summary>
  public class Options
  {
    [Option(Short = 't', Long = "tracking-version", Help = "Tracking layouts to read (default Unknown: all of them)")]
    public string TrackingVersion { get; set; } = "Unknown";

    [Option(Short = 'r', Long = "views", Help = "Registry views to read (default: both)")]
    public List<string> Views { get; set; } = new List<string>();
  }

  /// <summary>
  /// Writes the tracking report of this machine's installed products to the console.
  /// </summary>
  public static class Program
  {
    public static void Main(string[] args)
    {
      Log.Initialize(message => Console.WriteLine(message), false);

      var options = Parser.Instance.ParseArgs<Options>(args);
      var trackingVersion = (TrackingVersion)Enum.Parse(typeof(TrackingVersion), options.TrackingVersion);
      var views = options.Views.Select(view => (RegistryView)Enum.Parse(typeof(RegistryView), view)).ToArray();

      Tracking.OutputAllEntriesToLog(trackingVersion, views);
    }
  }
}
