using UnityEngine;

namespace nl.SOLLETIX.Utils.Enums
{
    /// <summary>States of a load or request; spellings of one state share its value.</summary>
    public enum LoadingState
    {
        Default,
        Idle,
        Wait,
        Start,
        RequestingAPI,
        Parsing,
        ParsingData,
        ParsingResult,
        Processing,
        Finished,
        ENDED,
        Completed,
        COMPLETED = Completed,
        ParsingError,
        RequestError,
        Error,
        FILE_DOES_NOT_EXIST,
        FILE_PARSING_ERROR,
        ErrorParsingResult,
        Failed
    }

    /// <summary>Severity of a log message, lowest first; spellings of one level share its value.</summary>
    public enum LoggingLevel
    {
        Verbose,
        Trace,
        Info,
        INFO = Info,
        Information = Info,
        Release,
        Error,
        ERROR = Error,
        Critical
    }

    /// <summary>How a parameter of an API request is sent.</summary>
    public enum APITypes
    {
        INT,
        APIInteger = INT,
        APIString
    }

    public enum APIMethods
    {
        GET,
        POST
    }

    public static class LogExtensions
    {
        /// <summary>
        /// Writes the message through Debug when its level is at or above the threshold; Error and
        /// Critical as errors. With prefixLevel the level's name leads the message.
        /// </summary>
        public static void Log(this LoggingLevel level, string message, LoggingLevel threshold, Object context = null, bool prefixLevel = false)
        {
            if (level < threshold)
            {
                return;
            }

            if (prefixLevel)
            {
                message = $"[{level}] {message}";
            }

            if (level >= LoggingLevel.Error)
            {
                Debug.LogError(message, context);
            }
            else
            {
                Debug.Log(message, context);
            }
        }
    }
}
