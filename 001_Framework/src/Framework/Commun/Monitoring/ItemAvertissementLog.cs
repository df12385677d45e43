/*
 * Information log item that keeps the base text format but is emitted at Warning level.
 */
using Microsoft.Extensions.Logging;

namespace Framework.Commun.Monitoring
{
    internal class ItemAvertissementLog : ItemInformationLog
    {
        public override LogLevel ToLevel()
        {
            return LogLevel.Warning;
        }
    }
}
