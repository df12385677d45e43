/*
 * Debug-level log item that adds caller context fields (layer, method, host, application, user,
 * client) to the base timestamp and message.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;

namespace Framework.Commun.Monitoring
{
    internal class ItemDebugLog : ItemInformationLog
    {
        public string Couche { get; set; }

        public string NomMethode { get; set; }

        public string Hostname { get; set; }

        public string NomApplication { get; set; }

        public string UtilisateurId { get; set; }

        public string NomUtilisateur { get; set; }

        public int ClientId { get; set; }

        public string NomClient { get; set; }

        public override string ToString()
        {
            // The text includes only the timestamp, message, host, application and method name;
            // the layer, user and client fields are carried but not printed.
            return string.Format(CultureInfo.CurrentCulture, "{0} Message : {1} \r\nHote: {2}\r\nApplication: {3}\r\n:{4}", Timestamp, Message, Hostname, NomApplication, NomMethode);
        }

        public override LogLevel ToLevel()
        {
            return LogLevel.Debug;
        }
    }
}
