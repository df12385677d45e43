/*
 * Adapts DbUp's IUpgradeLog to the framework's ILoggingService. LogBuilder supplies the
 * LogMigration and builds a LoggingService over an empty configuration when no service is given.
 * LogMigration formats each message and passes it to the matching service method, keeping logging
 * failures from reaching callers.
 */
using Framework.Commun.Monitoring;
using DbUp.Engine.Output;
using Microsoft.Extensions.Configuration;
using System;
using System.Globalization;
using System.Linq;

namespace Framework.Data.Migrations
{
    public class LogBuilder : ILogBuilder<LogMigration>
    {
        /// <summary>
        /// An empty ConfigurationBuilder gives the service no configured settings.
        /// </summary>
        public LogMigration ConstructionDuLoggerConforme() => ConstructionDuLoggerConforme(new LoggingService(new ConfigurationBuilder().Build()));
        
        /// <summary>
        /// A null service falls back to the parameterless overload.
        /// </summary>
        public LogMigration ConstructionDuLoggerConforme(ILoggingService service) => (service == null)
                ? ConstructionDuLoggerConforme()
                : new LogMigration(service);
    }

    public class LogMigration : IUpgradeLog
    {
        private readonly ILoggingService loggingService;
        
        public LogMigration(ILoggingService loggingService)
        {
            this.loggingService = loggingService;
        }

        /// <summary>
        /// The message is the format filled with its arguments, or the format itself when there
        /// are none.
        /// </summary>
        public void LogError(string format, params object[] args)
        {
            LogFormate(format, args, loggingService.LoguerErreur);
        }
        

        public void LogInformation(string format, params object[] args)
        {
            LogFormate(format, args, loggingService.LoguerInformation);
        }


        public void LogWarning(string format, params object[] args)
        {
            LogFormate(format, args, loggingService.LoguerAvertissement);
        }

        public void LogError(Exception ex, string format, params object[] args)
        {
            // The exception's string form follows the formatted message after a comma.
            LogFormate(format, args, message => loggingService.LoguerErreur(message + ", " + ex));
        }

        // The legacy service has no trace or debug level: these messages are not logged.
        public void LogTrace(string format, params object[] args)
        {
        }

        public void LogDebug(string format, params object[] args)
        {
        }

        private static void LogFormate(string format, object[] args, Action<string> logVALVIDEX)
        {
            // Formatting only when there are arguments keeps a message with literal braces and no
            // arguments from being parsed as a format string; invariant culture keeps numbers and
            // dates independent of the machine locale.
            SafeLog(
                args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args),
                logVALVIDEX);

        }
        private static void SafeLog(string infoToLog, Action<string> logVALVIDEX)
        {
            try
            {
                // Any exception from the logging service is caught and its message written to the
                // console, so a logging failure does not propagate to the caller.
                logVALVIDEX.Invoke(infoToLog);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex?.Message);
            }
        }
    }
}
