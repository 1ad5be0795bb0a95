namespace KWSClasses.Logging
{
    using System;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// Appends each message to a file as one line, making its folder when it is missing.
    /// </summary>
    public class FileLogger : Logger
    {
        private readonly string _filePath;
        private readonly LoggingLevel _level;
        private readonly object _lock = new object();

        /// <summary>
        /// Basic is the only format, so the format needs no field.
        /// </summary>
        public FileLogger(string directory, string fileName, LoggingLevel level, LoggingFormat format)
        {
            Directory.CreateDirectory(directory);
            _filePath = Path.Combine(directory, fileName);
            _level = level;
        }

        protected override void Write(LoggingLevel level, string message)
        {
            if (level > _level)
                return;

            string strLine = String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}{4}", DateTime.Now, Thread.CurrentThread.Name, level, message, Environment.NewLine);
            lock (_lock)
            {
                File.AppendAllText(_filePath, strLine);
            }
        }
    }
}
