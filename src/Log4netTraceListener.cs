using log4net;
using System.Diagnostics;

namespace UserMessage
{
   /// <summary>
   /// The trace listener that intercepts wirtes from windows call stack
   /// </summary>
   internal class Log4netTraceListener : TraceListener
   {
      private readonly ILog _log;

      /// <summary>
      /// converts TraceListener.Write to log4net Info calls of the UserMessage logger
      /// </summary>
      public Log4netTraceListener()
      {
         // The logger name comes from the UserMessage type; its output goes to the file only after
         // the root appender has been configured.
         _log = LogManager.GetLogger(typeof(UserMessage));
      }

      /// <summary>
      /// converts TraceListener.Write to log4net Info calls of specified logger
      /// </summary>
      public Log4netTraceListener(ILog log)
      {
         // A null log is accepted; the writes below then do nothing.
         _log = log;
      }

      public override void Write(string message)
      {
         if (_log != null)
         {
            // Write and WriteLine both log one entry per call, so text written in pieces with
            // Write ends up split across several log lines.
            _log.Info(message);
         }
      }

      public override void WriteLine(string message)
      {
         if (_log != null)
         {
            _log.Info(message);
         }
      }
   }
}
