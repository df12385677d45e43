using Framework.Commun.Monitoring;
using DbUp.Engine.Output;
using Microsoft.Extensions.Configuration;
using System;
using System.Linq;

namespace Framework.Data.Migrations
{
    /// <summary>
    /// Creates the migration logger over a logging service built from an empty configuration.
    /// </summary>
    public class LogBuilder : ILogBuilder<LogMigration>
    {
        public LogMigration ConstructionDuLoggerConforme() => ConstructionDuLoggerConforme(new LoggingService(new ConfigurationBuilder().Build()));
        
        /// <summary>
        /// A null service falls back to the default service instead of producing a logger without
        /// one.
        /// </summary>
        public LogMigration ConstructionDuLoggerConforme(ILoggingService service) => (service == null)
                ? ConstructionDuLoggerConforme()
                : new LogMigration(service);
    }

    /// <summary>
    /// DbUp log adapter forwarding messages to the logging service.
    /// </summary>
    public class LogMigration : IUpgradeLog
    {
        private readonly ILoggingService loggingService;
        
        public LogMigration(ILoggingService loggingService)
        {
            this.loggingService = loggingService;
        }

        /// <summary>
        /// The format string is ignored; only the non-null arguments are logged, joined by ", ".
        /// </summary>
        public void LogError(string format, params object[] args)
        {
            LogFormate(args, loggingService.LoguerErreur);
        }
        

        public void LogInformation(string format, params object[] args)
        {
            LogFormate(args, loggingService.LoguerInformation);
        }


        public void LogWarning(string format, params object[] args)
        {
            LogFormate(args, loggingService.LoguerAvertissement);
        }

        public void LogError(Exception ex, string format, params object[] args)
        {
            LogFormate((args ?? new object[0]).Append(ex).ToArray(), loggingService.LoguerErreur);
        }

        // The legacy service has no trace or debug level: these messages are not logged.
        public void LogTrace(string format, params object[] args)
        {
        }

        public void LogDebug(string format, params object[] args)
        {
        }

        private static void LogFormate(object[] args, Action<string> logVALVIDEX)
        {
            // With no arguments nothing is logged, even if the format string holds the full
            // message.
            if (args == null) return;
            if (args.Count() == 0) return;
            SafeLog(
                string.Join(", ",
                    args.Where(arg => arg != null).ToList().ConvertAll(arg => arg.ToString())),
                logVALVIDEX);

        }
        /// <summary>
        /// A failing log call is written to the console instead of interrupting the migration.
        /// </summary>
        private static void SafeLog(string infoToLog, Action<string> logVALVIDEX)
        {
            try
            {
                logVALVIDEX.Invoke(infoToLog);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex?.Message);
            }
        }
    }
}
