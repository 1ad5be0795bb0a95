namespace KWSClasses.Logging
{
    using System;
    using System.IO;

    /// <summary>
    /// The logger in use, set once at the start, and the calls that write to it.
    /// </summary>
    public abstract class Logger
    {
        /// <summary>
        /// The logger that LogInfo writes to; nothing is written while it is null.
        /// </summary>
        public static Logger Log { get; set; }

        /// <summary>
        /// A Logs folder under the user's local application data.
        /// </summary>
        public static string DefaultLogDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Logs"); }
        }

        public static void LogInfo(string message)
        {
            if (Log != null)
                Log.Write(LoggingLevel.Info, message);
        }

        /// <summary>
        /// Writes the message when its level is within the logger's level.
        /// </summary>
        protected abstract void Write(LoggingLevel level, string message);
    }
}
