/*
 * Orders parsed script names by schema priority, then schema version, then execution order,
 * placing names without a schema last.
 */
using System.Collections.Generic;

namespace Framework.Data.Migrations
{
    internal class NomScriptComparer : IComparer<INomScriptValvidex>
    {

        public int Compare(INomScriptValvidex x, INomScriptValvidex y)
        {
            // A null name or schema sorts after any name that has a schema; two such values
            // compare equal.
            if (x?.Schema == null)   { return y?.Schema == null ? 0 : 1;}
            if (y?.Schema == null) return -1;
            
            int priorite1 = ScriptsRules.RT001PrioriteSchema(x.Schema.Nom);
            int priorite2 = ScriptsRules.RT001PrioriteSchema(y.Schema.Nom);
            
            if (priorite1 != priorite2) return priorite1.CompareTo(priorite2); //ordre des schemas
            if (x.Schema.VersionSementique != y.Schema.VersionSementique) return x.Schema.VersionSementique.CompareTo(y.Schema.VersionSementique); //ordre des versions
            // E.g. same schema priority and version on both sides with orders 3 and 7: the script
            // with order 3 comes first.
            return x.OrdreExecution.CompareTo(y.OrdreExecution); //ordre d'exécution
        }

    }
}
