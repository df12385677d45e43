/*
 * Provider of reference settings for one millesime, offering lookups by declaration and reference
 * and predicates that classify a reference as entered, link or recursive.
 */
using System.Collections.Generic;
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface IFournisseurParametrageReferences : IStrategieMillesime
    {
        /// <summary>
        /// Each of these two lookups returns a bool together with an out value: one yields a
        /// complete setting, and the other yields every setting of the reference in a declaration.
        /// </summary>
        bool ObtenirParametragePourReference(string declaration, string reference, out ParametrageReferenceComplet parametrage);
        bool ObtenirParametrageReferencePourDeclaration(string declaration, string reference, out IEnumerable<ParametrageReference> parametrage);
        IEnumerable<ParametrageReferenceComplet> ObtenirTousLesParametrages();

        bool EstReferenceSaisie(string declaration, string reference);
        bool EstReferenceSaisie(ReferenceValorisee referenceValorisee);
        bool EstReferenceLien(string declaration, string reference);
        bool EstReferenceRecursive(string declaration, List<string> ecrans, string reference);
        /// <summary>
        /// Initialiser and Reinitialiser are separate entry points, and the interface itself
        /// imposes no order between them.
        /// </summary>
        void Initialiser();
        void Reinitialiser();
    }
}
