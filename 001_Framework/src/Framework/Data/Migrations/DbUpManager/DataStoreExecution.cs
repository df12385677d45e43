/*
 * Concrete subclass of DataStoreBase that adds no members; each constructor passes its arguments
 * unchanged to the matching base constructor.
 */
using FastMember;
using Framework.Commun.Config;
using Framework.Commun.Monitoring;
using Framework.Data.DAL;
using Microsoft.SqlServer.Server;

namespace Framework.Data.Migrations.DbUpManager
{
    public class DataStoreExecution : DataStoreBase
    {
        public DataStoreExecution(string connexionString, SgbdEnum sgbd) : base(connexionString, sgbd) { }

        /// <summary>
        /// Also hands the logging service to the base.
        /// </summary>
        public DataStoreExecution(string connexionString, SgbdEnum sgbd, ILoggingService logservice) : base(connexionString, sgbd, logservice) { }
    }
}
