/*
 * Process-wide logging facade. Serilog writes each message to the console and to a daily file.
 * Once a Windows event log is attached, each message is also written there with a matching entry
 * type. InitializeLog or InitializeServiceLog must run before logging, because the level methods
 * write through the static Serilog logger that they configure, and Serilog's default logger drops
 * messages.
 */
using Serilog;
using System;
using System.Diagnostics;

namespace FiscalPrint.Logger
{
    public class LoggerManager
    {
        private static LoggerManager instance;

        private EventLog serviceLog;

        /// <summary>
        /// The instance is created on the first call and reused after that, and it holds the
        /// attached event log.
        /// </summary>
        public static LoggerManager GetInstance()
        {
            if(instance == null)
            {
                instance = new LoggerManager();
            }
            return instance;
        }

        public void InitializeLog()
        {
            // File names come from "Eventlog-.txt" with the date added by the daily roll. At most
            // 31 files are kept, and each is capped at 1 * 1024^3 = 1,073,741,824 bytes.
            Log.Logger = new LoggerConfiguration()
                .WriteTo.Console()
                .WriteTo.File("Eventlog-.txt", rollingInterval: RollingInterval.Day, retainedFileCountLimit: 31, fileSizeLimitBytes: 1 * 1024 * 1024 * 1024)
                .CreateLogger();
        }

        /// <summary>
        /// The event log is stored before Serilog is configured, so every later level call also
        /// writes an event entry.
        /// </summary>
        public void InitializeServiceLog(EventLog serviceLog)
        {
            this.serviceLog = serviceLog;
            InitializeLog();
        }

        public void Information(String message)
        {
            Log.Information(message);
            if (serviceLog != null)
            {
                serviceLog.WriteEntry(message);
            }
        }

        public void Warning(String message)
        {
            Log.Warning(message);
            if (serviceLog != null)
            {
                serviceLog.WriteEntry(message, EventLogEntryType.Warning);
            }
        }

        public void Error(String message)
        {
            Log.Error(message);
            if (serviceLog != null)
            {
                serviceLog.WriteEntry(message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// EventLogEntryType has no fatal level, so fatal messages go to the event log as errors.
        /// </summary>
        public void Fatal(String message)
        {
            Log.Fatal(message);
            if (serviceLog != null)
            {
                serviceLog.WriteEntry(message, EventLogEntryType.Error);
            }
        }
    }
}
