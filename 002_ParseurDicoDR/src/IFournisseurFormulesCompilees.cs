/*
 * Supplies the compiled formulas for a reference keyed by RoleFormuleEnum, the combo-line nodes
 * and the linked references, and Initialiser prepares the provider.
 */
using System.Collections.Generic;
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface IFournisseurFormulesCompilees : IStrategieMillesime
    {
        Dictionary<RoleFormuleEnum, Noeud> ObtenirFormuleCompileePourReference(string declaration, List<string> ecrans, string reference);
        List<Noeud> ObtenirFormuleCompileeComboPourReference(string declaration, List<string> ecrans, string reference);
        /// <summary>
        /// Because the result is a HashSet, it holds no duplicate ReferenceLocalisee entries.
        /// </summary>
        HashSet<ReferenceLocalisee> ObtenirReferencesLiees(string declaration, List<string> references);
        void Initialiser();
    }
}
