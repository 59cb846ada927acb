/*
 * Runs PowerShell commands through the hidden console runner and can echo their output to the log.
 * The executable path is read from the registry the first time it is needed and then cached;
 * setting ExePath overrides or clears that cache. The shorter RunCommand overloads discard the
 * streams they don't return.
 */
using Microsoft.Win32;
using System.IO;

namespace Intel.Deployment.Framework
{
    public static class PowerShell
    {
        static string _ExePath;
        public static string ExePath
        {
            // A null cached value starts another registry search, so a failed lookup is tried
            // again on each access.
            get { return _ExePath ?? (_ExePath = GetExePath()); }
            set { _ExePath = value; }
        }

        public static void RunCommand(string command, bool logOutput = true)
        {
            string output;
            string error;
            RunCommand(command, out output, out error, logOutput);
        }

        public static void RunCommand(string command, out string output, bool logOutput = true)
        {
            string error;
            RunCommand(command, out output, out error, logOutput);
        }

        public static void RunCommand(string command, out string output, out string error, bool logOutput = true)
        {
            Log.WriteLine("PowerShell command: " + command);
            // Inner double quotes are backslash-escaped so the command stays one argument, e.g.
            // Write-Host "hi" becomes -Command "Write-Host \"hi\"".
            var arguments = string.Format("-NoLogo -NonInteractive -NoProfile -WindowStyle Hidden -Command \"{0}\"", command.Replace("\"", "\\\""));
            Launch.RunSilentCliProcess(ExePath, arguments, out output, out error);

            if (logOutput)
            {
                if (output.IsBlank())
                {
                    Log.WriteLine("    Output: <none>");
                }
                else
                {
                    Log.WriteLine("    Output:");

                    foreach (var line in output.SplitLines())
                    {
                        Log.WriteLine("    " + line);
                    }
                }

                if (!error.IsBlank())
                {
                    Log.WriteLine("    Error output:");
                    foreach (var line in error.SplitLines())
                    {
                        Log.WriteLine("    " + line);
                    }
                }
            }
        }

        static string GetExePath()
        {
            // Tries the default registry view, then the 32-bit and 64-bit views, and returns the
            // first path that exists on disk, or null.
            return GetExePath(RegistryView.Default) ?? GetExePath(RegistryView.Registry32) ?? GetExePath(RegistryView.Registry64);
        }

        static string GetExePath(RegistryView registryView)
        {
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                using (var powerShellKey = localMachine.OpenSubKey(@"SOFTWARE\Microsoft\PowerShell\1\ShellIds\Microsoft.PowerShell", false))
                {
                    if (powerShellKey == null)
                    {
                        return null;
                    }

                    var exePath = powerShellKey.GetValue("Path", null, RegistryValueOptions.None) as string;
                    // A missing or non-string Path value gives null, and File.Exists returns false
                    // for null.
                    return File.Exists(exePath) ? exePath : null;
                }
            }
        }
    }
}
