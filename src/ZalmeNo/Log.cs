/*
 * Static front over one log4net logger named "Game"; each method forwards its message at the
 * matching level.
 */
using System;
using log4net;

namespace ZalmeNo
{
    public static class Log
    {
        private static readonly ILog Logger = LogManager.GetLogger("Game");

        public static void Debug(object message)
        {
            Logger.Debug(message);
        }

        public static void Info(object message)
        {
            Logger.Info(message);
        }

        public static void Warn(object message)
        {
            Logger.Warn(message);
        }

        public static void Error(object message)
        {
            Logger.Error(message);
        }

        public static void Error(Exception exception)
        {
            // The exception's Message becomes the log text and the exception itself is passed
            // along; a null exception throws here.
            Logger.Error(exception.Message, exception);
        }
    }
}
