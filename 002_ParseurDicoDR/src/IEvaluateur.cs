/*
 * Evaluation contract with three overloads: a single Noeud, a map of compiled formulas keyed by
 * role together with combo line nodes, or a list of valued screens for one reference.
 */
using System.Collections.Generic;
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface IEvaluateur : IStrategieMillesime
    {
        BundleResult<object> Evaluer(Noeud noeud);
        BundleResult<Dictionary<RoleFormuleEnum, object>> Evaluer(string declaration, string reference, Dictionary<RoleFormuleEnum, Noeud> dicoFormulesCompilees, List<Noeud> listeNoeudsLignesCombo);
        BundleResult<ReferenceValorisee> Evaluer(string declaration, List<ReferenceValorisee> ecransEtValeurs, string reference);
    }
}
