/*
 * Starts external processes in two ways: it hands a folder path to the shell so the default
 * handler opens it, or it runs a console program hidden with both output streams captured into
 * strings. Failures go to Log. Opening a folder swallows the exception, while running a program
 * logs the exe and arguments and then rethrows.
 */
using System.Diagnostics;
using System.Text;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Intel.Deployment.Framework
{
    public static class Launch
    {
        public static async Task OpenFolder(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Log.WriteLine("Opening folder: " + path);

                    // The process starts on the thread pool, so the awaiting caller is not
                    // blocked. Disposing releases only this Process object and does not close what
                    // was opened.
                    await Task.Run(() =>
                    {
                        using (var process = new Process())
                        {
                            process.StartInfo.FileName = path;
                            process.StartInfo.UseShellExecute = true;
                            process.StartInfo.Verb = "open";
                            process.Start();
                        }
                    });
                }
                else
                {
                    Log.WriteLine("Unable to find folder: " + path);
                }
            }
            catch (Exception e)
            {
                Log.WriteException(e);
            }
        }

        public static void RunSilentCliProcess(string exe, string arguments, out string output, out string error)
        {
            var standardOutput = new StringBuilder();
            var standardError = new StringBuilder();

            try
            {
                var startInfo = new ProcessStartInfo(exe, arguments)
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    WorkingDirectory = Directory.GetCurrentDirectory(),
                    CreateNoWindow = true,
                };

                using (var process = new Process())
                {
                    process.StartInfo = startInfo;

                    // These handlers fire per line on other threads. At the end of each stream
                    // Data is null, which AppendLine turns into one trailing empty line.
                    process.OutputDataReceived += (s, e) => standardOutput.AppendLine(e.Data);
                    process.ErrorDataReceived += (s, e) => standardError.AppendLine(e.Data);

                    process.Start();

                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    // The parameterless WaitForExit also waits for the asynchronous readers to
                    // reach end of stream, so both builders are complete before they are read
                    // below.
                    process.WaitForExit();
                }
            }
            catch (Exception e)
            {
                Log.WriteException(e, "Command failed: '{0}' '{1}'", exe, arguments);
                throw;
            }

            output = standardOutput.ToString();
            error = standardError.ToString();
        }
    }
}
