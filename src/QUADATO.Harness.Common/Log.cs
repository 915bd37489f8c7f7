using System;
using System.Diagnostics;

namespace QUADATO.Harness.Common
{
    /// <summary>
    /// Application log. Messages go to the trace listeners, prefixed by their level;
    /// task groups indent the messages written between their start and end.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Writes a message.
        /// </summary>
        public static void Write(string message)
        {
            Trace.WriteLine(message, "Info");
        }

        /// <summary>
        /// Writes a message with the name of the place it comes from.
        /// </summary>
        public static void Write(string source, string message)
        {
            Trace.WriteLine(source + ": " + message, "Info");
        }

        /// <summary>
        /// Writes a detail message.
        /// </summary>
        public static void WriteVerbose(string message)
        {
            Trace.WriteLine(message, "Verbose");
        }

        /// <summary>
        /// Writes a detail message built from a format string and its arguments.
        /// </summary>
        public static void WriteVerbose(string format, params object[] args)
        {
            WriteVerbose(string.Format(format, args));
        }

        /// <summary>
        /// Writes a message of the finest detail level.
        /// </summary>
        public static void WriteSuperVerbose(string message)
        {
            Trace.WriteLine(message, "SuperVerbose");
        }

        /// <summary>
        /// Writes an error message.
        /// </summary>
        public static void Error(string message)
        {
            Trace.WriteLine(message, "Error");
        }

        /// <summary>
        /// Writes an exception as an error, with its stack trace when asked.
        /// </summary>
        public static void WriteException(Exception ex, bool withStackTrace)
        {
            if (ex == null)
            {
                return;
            }
            Error(withStackTrace ? ex.ToString() : ex.GetType().Name + ": " + ex.Message);
        }

        /// <summary>
        /// Starts a named group of messages; the following messages are indented until <see cref="EndTaskGroup"/>.
        /// </summary>
        public static void StartTaskGroup(string name)
        {
            Trace.WriteLine(name, "Task");
            Trace.Indent();
        }

        /// <summary>
        /// Ends the group started last by <see cref="StartTaskGroup"/>.
        /// </summary>
        public static void EndTaskGroup()
        {
            Trace.Unindent();
        }
    }
}
