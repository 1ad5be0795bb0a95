namespace KWSClasses.Logging
{
    /// <summary>
    /// How much is written: a logger writes the messages at its own level and those above it.
    /// </summary>
    public enum LoggingLevel
    {
        Info,
        Verbose
    }

    /// <summary>
    /// Basic is one line of date and time, thread name, level and message.
    /// </summary>
    public enum LoggingFormat
    {
        Basic
    }
}
