/*
 * Forwards each ILoggingService call to a console ILogger named "Valvidex", filtered by the
 * Logging section of the configuration. The message is wrapped in an error, warning or information
 * log item, and that item supplies both the log level and the text written.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Framework.Commun.Monitoring
{
    /// <summary>
    /// Ecrit les Item*Log dans la console, filtrés par la section Logging de la configuration.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        private readonly ILogger logger;

        public LoggingService(IConfiguration configuration)
        {
            // Each LoggingService builds its own logger factory, so the Logging filters are read
            // once, at construction.
            logger = LoggerFactory.Create(builder => builder.AddConfiguration(configuration.GetSection("Logging")).AddConsole())
                                  .CreateLogger("Valvidex");
        }

        public void LoguerErreur(string message) => Loguer(new ItemErreurApplicativeLog { Message = message });

        public void LoguerInformation(string message) => Loguer(new ItemInformationLog { Message = message });

        public void LoguerAvertissement(string message) => Loguer(new ItemAvertissementLog { Message = message });

        private void Loguer(ItemInformationLog item) => logger.Log(item.ToLevel(), item.ToString());
    }
}
