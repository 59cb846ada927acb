/*
 * Delegates for log sinks, with and without a LogLevel.
 */
namespace Intel.Deployment.Framework
{
  public delegate void LogCallback(string message);
  public delegate void LogCallbackLeveled(string message, LogLevel logLevel);
}
