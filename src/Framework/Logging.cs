/*
 * Routes log text from anywhere in the program to one callback supplied at startup. Log is a
 * static front that forwards to a single Logger and drops every call until an Initialize overload
 * has run; a later Initialize replaces the earlier Logger. Logger adds an optional timestamp and
 * prefix, expands composite format strings, and passes each message to whichever callback kind it
 * was built with, plain or level-aware. Factory gets its object from the shared container on each
 * Create.
 */
using System;
using Intel.Deployment.Unity;

namespace Intel.Deployment.Framework
{
    public class Factory<T> : IFactory<T>
    {
        /// <summary>
        /// Each call goes back to the container, so whether the result is shared or new depends on
        /// how T was registered there.
        /// </summary>
        public T Create()
        {
            return UnityContainer.Instance.Resolve<T>();
        }
    }

    public class Logger
    {
        /// <summary>
        /// Each constructor sets exactly one of these two callbacks; the other stays null and is
        /// skipped when sending.
        /// </summary>
        readonly LogCallback callback;
        readonly LogCallbackLeveled callbackLeveled;
        readonly string prefix = string.Empty;
        readonly bool prefixTimestamp = true;

        public Logger(LogCallback callback, bool prefixTimestamp)
        {
            this.callback = callback;
            this.prefixTimestamp = prefixTimestamp;
        }

        public Logger(LogCallback callback, string prefix, bool prefixTimestamp)
        {
            this.callback = callback;
            this.prefix = prefix;
            this.prefixTimestamp = prefixTimestamp;
        }

        public Logger(LogCallbackLeveled callbackLeveled, bool prefixTimestamp)
        {
            this.callbackLeveled = callbackLeveled;
            this.prefixTimestamp = prefixTimestamp;
        }

        public Logger(LogCallbackLeveled callbackLeveled, string prefix, bool prefixTimestamp)
        {
            this.callbackLeveled = callbackLeveled;
            this.prefix = prefix;
            this.prefixTimestamp = prefixTimestamp;
        }

        private void SendMessage(string message)
        {
            SendMessage(LogLevel.Standard, message);
        }

        private void SendMessage(LogLevel logLevel, string message)
        {
            // Null or empty plain messages are dropped here. The format overload below has no such
            // check and still sends the bare prefix.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            var formattedMessage = FormatMessage(message);

            // A plain callback receives only the text, so the level is lost there.
            if (callback != null)
            {
                callback(formattedMessage);
            }

            if (callbackLeveled != null)
            {
                callbackLeveled(formattedMessage, logLevel);
            }
        }

        private void SendMessage(string format, params object[] list)
        {
            SendMessage(LogLevel.Standard, format, list);
        }

        private void SendMessage(LogLevel logLevel, string format, params object[] list)
        {
            var formattedMessage = FormatMessage(format, list);
            if (callback != null)
            {
                callback(formattedMessage);
            }

            if (callbackLeveled != null)
            {
                callbackLeveled(formattedMessage, logLevel);
            }
        }

        /// <summary>
        /// Rebuilt for every message, so each line gets the current time. E.g. with the timestamp
        /// on and prefix Setup, it yields the local DateTime text, a space, Setup and a space; with
        /// neither set it is empty.
        /// </summary>
        private string FormattedPrefix
        {
            get
            {
                var prefix = string.Empty;

                if (prefixTimestamp)
                {
                    prefix += DateTime.Now + " ";
                }

                if (!string.IsNullOrEmpty(this.prefix))
                {
                    prefix += this.prefix + " ";
                }

                return prefix;
            }
        }

        private string FormatMessage(string message)
        {
            return FormattedPrefix + message;
        }

        private string FormatMessage(string format, params object[] list)
        {
            // A blank format sends only the prefix and ignores any arguments.
            if (string.IsNullOrWhiteSpace(format))
            {
                return FormattedPrefix;
            }

            // With no arguments the format text is used as is, so braces in it are not parsed and
            // cannot make string.Format throw.
            if (list == null || list.Length == 0)
            {
                return FormattedPrefix + format;
            }

            // If the placeholders and arguments don't match, string.Format throws a
            // FormatException here, on the caller's thread.
            return FormattedPrefix + string.Format(format, list);
        }

        /// <summary>
        /// Sends the message without timestamp or prefix to whichever callback is set.
        /// </summary>
        public void WriteLine(LogLevel logLevel, string message)
        {
            if (callback != null)
            {
                callback(message);
            }

            if (callbackLeveled != null)
            {
                callbackLeveled(message, logLevel);
            }
        }

        public void WriteLine(string message)
        {
            // Goes through the empty-message check and is sent at Standard level.
            SendMessage(message);
        }

        public void WriteLine(LogLevel logLevel, string format, params object[] list)
        {
            SendMessage(logLevel, format, list);
        }

        public void WriteLine(string format, params object[] list)
        {
            SendMessage(format, list);
        }

        public void WriteException(string message)
        {
            SendMessage(LogLevel.Error, message);
        }

        public void WriteException(string format, params object[] list)
        {
            SendMessage(LogLevel.Error, format, list);
        }

        public void WriteException(Exception e)
        {
            // e.ToString() carries the type, message and stack trace, all sent as one Error entry.
            WriteException(e.ToString());
        }

        public void WriteException(Exception e, string message)
        {
            // The context message and the exception go out as two separate Error entries, each
            // with its own timestamp and prefix.
            WriteException(message);
            WriteException(e.ToString());
        }

        public void WriteException(Exception e, string format, params object[] list)
        {
            WriteException(format, list);
            WriteException(e.ToString());
        }
    }

    public static class Log
    {
        /// <summary>
        /// Stays null until Initialize runs. Every method below checks it, so logging before setup
        /// does nothing.
        /// </summary>
        private static Logger Logger {get; set;}

        public static void Initialize(LogCallback logMethod, bool prefixTimestamp)
        {
            Logger = new Logger(logMethod, prefixTimestamp);
        }

        public static void Initialize(LogCallback logMethod, string prefix, bool prefixTimestamp)
        {
            Logger = new Logger(logMethod, prefix, prefixTimestamp);
        }

        public static void Initialize(LogCallbackLeveled logMethod, bool prefixTimestamp)
        {
            Logger = new Logger(logMethod, prefixTimestamp);
        }

        public static void Initialize(LogCallbackLeveled logMethod, string prefix, bool prefixTimestamp)
        {
            Logger = new Logger(logMethod, prefix, prefixTimestamp);
        }

        public static bool IsInitialized { get { return Logger != null; } }

        public static void WriteLine( string message )
        {
            if (Logger != null)
            {
                Logger.WriteLine(message);
            }
        }

        public static void WriteLine( string format, params object[] list )
        {
            if (Logger != null)
            {
                Logger.WriteLine(format, list);
            }
        }

        public static void WriteException( string message )
        {
            if (Logger != null)
            {
                Logger.WriteException(message);
            }
        }

        public static void WriteException( string format, params object[] list )
        {
            if (Logger != null)
            {
                Logger.WriteException(format, list);
            }
        }

        public static void WriteException(Exception e)
        {
            if (Logger != null)
            {
                Logger.WriteException(e);
            }
        }

        public static void WriteException(Exception e, string message)
        {
            if (Logger != null)
            {
                Logger.WriteException(e, message);
            }
        }

        public static void WriteException(Exception e, string format, params object[] list)
        {
            if (Logger != null)
            {
                Logger.WriteException(e, format, list);
            }
        }
    }
}
