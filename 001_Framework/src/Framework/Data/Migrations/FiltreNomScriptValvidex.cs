/*
 * Decides which DbUp scripts run by reading each script name into its schema, version, order and
 * dependencies. Filter parses both the sorted candidates and the names already executed, and drops
 * any name that does not parse. It then walks the candidates in order and elects each one that
 * passes the checks; elected scripts count as available to the candidates after them. The result
 * keeps the input order and contains only elected scripts.
 */
using System.Collections.Generic;
using System.Linq;
using DbUp.Engine;
using DbUp.Support;
using static Framework.Data.Migrations.NomScriptValvidexHelper;

namespace Framework.Data.Migrations
{
    internal class FiltreNomScriptValvidex : IScriptFilter
    {
        private readonly SeuilDeToleranceEnum seuilDeTolerance;
        private readonly System.Version versionMinimale;

        public FiltreNomScriptValvidex(System.Version versionMinimale, SeuilDeToleranceEnum seuilDeTolerance)
        {
            this.versionMinimale = versionMinimale;
            this.seuilDeTolerance = seuilDeTolerance;
        }

        /// <summary>
        /// Only NotSet, or any value below IgnorerScriptsNonConformes, counts as strict for the dependency check.
        /// </summary>
        private bool EstStricte => seuilDeTolerance < SeuilDeToleranceEnum.IgnorerScriptsNonConformes;

        public IEnumerable<SqlScript> Filter(IEnumerable<SqlScript> sorted, HashSet<string> executedScriptNames, ScriptNameComparer comparer)
        {

            IEnumerable<NomScriptValvidex> candidats = sorted
                .ToList()
                .ConvertAll(so => FabriqueNomScriptValvidex(so.Name))
                .Where(s => s != null);
            IEnumerable<NomScriptValvidex> executes = executedScriptNames
                .ToList()
                .ConvertAll(FabriqueNomScriptValvidex)
                .Where(s => s != null); 
                
            List<NomScriptValvidex> elus = ElireScriptPourLaMigration(executes, candidats);    
                
            

            // A script whose name does not parse never enters elus, so it is left out of the
            // migration.
            return sorted.Where(so => elus.Any(elu => elu.NomComplet.EstEquivalent(so.Name)) ); //On conserve l'ordre des scripts fourni en entrée...
        }

        private List<NomScriptValvidex> ElireScriptPourLaMigration(IEnumerable<NomScriptValvidex> executes, IEnumerable<NomScriptValvidex> candidats)
        {
            List<NomScriptValvidex> elus = new List<NomScriptValvidex>();
            // Order matters: a candidate is checked only against those elected before it, so a
            // dependency on a script later in the list is not seen.
            candidats.All(candidat =>
            {
                if (EstEligible(candidat, executes, elus)) elus.Add(candidat);
                return true; //Besoin d'itérer sur chaque candidat
            });
            return elus;


        }


        private bool EstEligible(NomScriptValvidex nomScript, IEnumerable<NomScriptValvidex> executes, IEnumerable<NomScriptValvidex> elus)
        {
            // ExecuterTousLesScripts elects every parsable candidate and skips even the
            // already-executed check.
            return seuilDeTolerance == SeuilDeToleranceEnum.ExecuterTousLesScripts ||
                   DoitEtreExecute(nomScript, elus, executes);
        }

        private bool DoitEtreExecute(NomScriptValvidex nomScript, IEnumerable<NomScriptValvidex> aPasserAvant, IEnumerable<NomScriptValvidex> executes)
        {
            // All three must hold: not already run, accepted for the minimum version, and its
            // constraints met by scripts elected earlier or executed before.
            return !executes.Any(e => e.NomComplet.EstEquivalent(nomScript.NomComplet)) &&
                   ContraintesRules.ScriptEstBonPourLaMigration(versionMinimale, nomScript) &&
                   ContraintesRules.RGContrainteRespectee(nomScript, aPasserAvant.Concat(executes), EstStricte);
        }
    }
}
