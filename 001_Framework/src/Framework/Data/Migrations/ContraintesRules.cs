/*
 * Decides whether a migration script may run. Its name must follow the naming rule, its schema
 * version must reach a minimum, and each of its constraints must be met by at least one earlier
 * script.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Framework.Data.Migrations
{
    internal static class ContraintesRules
    {
        /// <summary>
        /// RG0004 - Contrainte respectée.
        /// </summary>
        internal static bool RGContrainteRespectee(INomScriptValvidex script,IEnumerable<INomScriptValvidex> scriptsAnterieurs,bool estStricte)
        {
            // A null constraint list means there is nothing to check. An empty list also passes,
            // since All is true over no items.
            if (script.Contraintes == null) return true;
            if (script.Contraintes.All(c => scriptsAnterieurs.Any(sa => sa.RespecteLaContrainte(c))))
            {
                return true;
            }

            // Strict mode turns an unmet constraint into an exception instead of returning false.
            if (estStricte)
                throw new InvalidOperationException(
                    $"Les contraintes du script : '{script.NomComplet}' ne sont pas respectées.");

            return false;
        }

        internal static bool ScriptEstBonPourLaMigration(Version versionMinimale,INomScriptValvidex script)
        {
            if (!ScriptValide(script)) return false;
            // A null minimum is replaced by version 0.0 before the comparison.
            return script.Schema.VersionSementique >= (versionMinimale ?? new Version());
        }

        /// <summary>
        /// RG0005 - Script Vlide.
        /// </summary>
        internal static bool ScriptValide(INomScriptValvidex script)
        {
            if (script == null) return false;
            if (!ScriptsRules.RG0001NommageConforme(script.NomComplet)) return false;
            return true;
        }
        
    }
}
