/*
 * Lists the fluent steps of a migration. Each step returns the DbUpAction instance so the steps
 * can be chained, and DbUpAction implements them all.
 */
using System.Collections.Generic;
using DbUp.Builder;
using DbUp.Engine;
using DbUp.Engine.Output;

namespace Framework.Data.Migrations.DbUpManager
{
    internal interface IDbUpAction
    {
        DbUpAction PuisSeConnecter();
        /// <summary>
        /// Unlike DbUpAction's version, this declaration has no default value, so calls through the
        /// interface must pass the flag.
        /// </summary>
        DbUpAction EtAssurerLExistanceBdd(bool createIfExist);
        DbUpAction EtPreparerLeJournal(string schemaTech, string nomTablejournal);
        DbUpAction FinaliserMigration();
        DbUpAction EtSeLoggerA(IUpgradeLog logger);
        DbUpAction PourCompareOnUtilise(IComparer<string> comparer);
        DbUpAction FiltrerAvec(IScriptFilter filter);
        DbUpAction ActiverRemplacementDesVariables(bool replaceVariable);
        DbUpAction UneTransactionParScript(bool uneTransacParScript);
        DbUpAction AppliquerUnDelai(int timeout);
        DbUpAction AvantDAssurerLexistanceDesSchema(IEnumerable<string> schemas, bool cederGestionSchema);
        DbUpAction EnfinExecuterLesScript(IEnumerable<string> paths);
        DbUpAction EffectuerLaMiseAJour(bool effacerLesScripts);
    }
}
