/*
 * Error-level log item that adds an exception and a correlation id, and prints the exception's
 * source and stack trace with the layer and message.
 */
using System;
using System.Globalization;
using Microsoft.Extensions.Logging;

namespace Framework.Commun.Monitoring
{
    internal class ItemExceptionLog : ItemErreurApplicativeLog
    {
        [Obsolete("Préférer la propriété 'ExceptionALogguer'")]
        public Exception Exception { get; set; }

        public Exception ExceptionALogguer { get; set; }

        public string CorrelationId { get; set; }

        public override string ToString()
        {
            // ExceptionALogguer must be set before formatting, because its Source and StackTrace
            // are read directly; the Exception property is not read here.
            return string.Format(
                CultureInfo.CurrentCulture,
                "{0} {1} \r\nCouche: {2} \r\nSource : {3} \r\nPile d'appels : \r\n{4}  \r\nMessage : {5}",
                Timestamp,
                "Une exception a été levée",
                Couche,
                ExceptionALogguer.Source,
                ExceptionALogguer.StackTrace,
                Message);
        }
    }
}
