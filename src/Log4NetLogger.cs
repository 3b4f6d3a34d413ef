using System;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Config;

namespace UserMessage
{
   internal static class Log4NetLogger
   {
      private static ILog _logger;

      internal static void Initialize(string logFile)
      {
         // Attempt to configure first, as GetLogger will attempt
         // to configure before this function returns (even if this method has
         // yet to execute)
         ConfigureAppLog(logFile, Level.Info);
         // GetLogger must come after the configuration step, or the logger would be set up before
         // the file appender exists.
         _logger = LogManager.GetLogger(typeof(Log4NetLogger));
      }

      private static void ConfigureAppLog(string logFile, Level level)
      {
         var appender = new FileAppender
         {
            Layout = new log4net.Layout.PatternLayout("%date - %message%newline"),
            File = logFile,
            AppendToFile = true,
            Threshold = level
         };
         // ActivateOptions must run after the properties are set, or the appender will not open
         // the file.
         appender.ActivateOptions();
         // BasicConfigurator adds this appender to the root logger, so every log4net logger writes
         // to this file at Info level and above.
         BasicConfigurator.Configure(appender);
      }

      internal static ILog GetLogger()
      {
         if (_logger == null)
         {
            // Calling this before Initialize is a programming error, so it throws rather than
            // return null.
            throw new InvalidOperationException("Please call Initialize before this method");
         }
         return _logger;
      }
   }
}
