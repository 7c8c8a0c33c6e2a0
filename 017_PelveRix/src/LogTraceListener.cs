/*
 * Turns System.Diagnostics trace events into asynchronous log entries through Manager, mapping
 * Error, Warning and Information to exception, warning and item entries. Write and WriteLine
 * output is discarded, so only TraceEvent calls produce entries. Manager is called without a null
 * check, so it must be set before any event arrives.
 */
using System;
using System.Diagnostics;

namespace PelveRix
{
    public class LogTraceListener : TraceListener
    {
        #region Private Fields
        private LogManager logManager;
        #endregion

        #region Public Properties
        public LogManager Manager
        {
            get { return logManager; }
            set { logManager = value; }
        }
        #endregion

        #region Public Methods
        public override void WriteLine(object o) { }
        public override void WriteLine(object o, string category) { }
        public override void WriteLine(string message) { }
        public override void WriteLine(string message, string category) { }
        public override void Write(object o) { }
        public override void Write(object o, string category) { }
        public override void Write(string message) { }
        public override void Write(string message, string category) { }

        /// <summary>
        /// The format string becomes the entry text as is; args are not formatted into it. For
        /// example, Trace.TraceWarning("Retrying Call...", name) arrives here with args holding
        /// name, giving a warning whose source is name and whose priority is "high".
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            string logSource = eventType.ToString();
            string priority = "high";
            Exception exception = null;
            // Among string arguments, the first one in args becomes the source and any later one
            // becomes the priority; the last such string wins. The match is by reference, so a
            // later argument that is the same string instance as args[0] is treated as the source
            // too. A null argument is skipped.
            if (args.Length > 0)
            {
                foreach (object arg in args)
                {
                    if (arg == null)
                        continue;
                    if (arg.GetType() == typeof(string))
                    {
                        if (arg == args[0])                        
                            logSource = (string) arg;
                        else                        
                            priority = (string) arg;                        
                    }
                    // An exception among the args makes an Error event go to AddAsyncLogException
                    // with the current stack trace, instead of becoming a plain exception item.
                    if (arg.GetType().IsSubclassOf(typeof(System.Exception)))
                        exception = (Exception) arg;
                }
            }

            // Other event types, such as Critical or Verbose, produce no entry in this overload.
            switch (eventType)
            {
                case TraceEventType.Warning:
                    Manager.AddAsyncLogItem(Log.Item.Types.warning, logSource, format, priority);
                    break;
                case TraceEventType.Information:
                    Manager.AddAsyncLogItem(Log.Item.Types.item, logSource, format, priority);
                    break;
                case TraceEventType.Error:
                    if (exception == null)
                        Manager.AddAsyncLogItem(Log.Item.Types.exception, logSource, format, priority);
                    else
                        Manager.AddAsyncLogException(format, exception, Environment.StackTrace);
                    break;
            }
        }

        /// <summary>
        /// No priority is passed, and the source is the event type's name. Every type other than
        /// Error and Information, including Critical and Verbose, becomes a warning here.
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            switch (eventType)
            {
                case TraceEventType.Error:
                    Manager.AddAsyncLogItem(Log.Item.Types.exception, eventType.ToString(), message);
                    break;
                case TraceEventType.Information:
                    Manager.AddAsyncLogItem(Log.Item.Types.item, eventType.ToString(), message);
                    break;
                default:
                    Manager.AddAsyncLogItem(Log.Item.Types.warning, eventType.ToString(), message);
                    break;

            }
        }
        #endregion
    }
}
