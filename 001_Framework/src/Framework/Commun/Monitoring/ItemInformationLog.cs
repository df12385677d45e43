using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Extensions.Logging;

namespace Framework.Commun.Monitoring
{
    /// <summary>
    /// Contient les informations d’un message envoyé dans les logs.
    /// </summary>
    internal class ItemInformationLog
    {
        /// <summary>
        /// Constructeur par défaut de la classe <see cref="ItemInformationLog"/>.
        /// </summary>
        public ItemInformationLog()
        {
            // Local time, taken when the entry is built, not when it is written.
            this.Timestamp = DateTime.Now;
        }

        /// <summary>
        /// Timestamp à partir de laquelle le message est envoyé.
        /// </summary>
        public DateTime Timestamp { get; private set; }

        public string Message { get; set; }

        public Dictionary<string, object> AdditionalInfo { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0} Message : {1}", Timestamp, Message);
        }

        /// <summary>
        /// Subclasses override this to choose the level; the base level is Information.
        /// </summary>
        public virtual LogLevel ToLevel()
        {
            return LogLevel.Information;
        }
    }
}
