/*
 * Error-level log item that reuses the debug context fields; its text names the layer instead of
 * the host, application and method.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;

namespace Framework.Commun.Monitoring
{
    internal class ItemErreurApplicativeLog : ItemDebugLog
    {
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0} {1} \r\nCouche: {2} \r\nMessage : {3}", Timestamp, "Erreur applicative", Couche, Message);
        }

        public override LogLevel ToLevel()
        {
            return LogLevel.Error;
        }
    }
}
