/*
 * Per-millesime value provider that reads calculated and entered values, stores them by
 * ReferenceValorisee or by class and property, checks whether instances exist, and is initialised
 * from a criterion of any type.
 */
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface IFournisseurValeurs : IStrategieMillesime
    {
        bool ObtenirValeurCalculee(string declaration, string reference, out ReferenceValorisee referenceValorisee);
        /// <summary>
        /// An entered value can be requested either with a NoeudReferenceSaisie or with an explicit
        /// TypeReferenceEnum.
        /// </summary>
        BundleResult<object> ObtenirUneValeurSaisie(string declaration, string reference, NoeudReferenceSaisie noeudAsReferenceSaisie);
        BundleResult<object> ObtenirUneValeurSaisie(string declaration, string reference, TypeReferenceEnum type);
        void MemoriserValeur(ReferenceValorisee referenceValorisee);
        void MemoriserValeur(string classe, string propriete, object valeur);
        bool InstanceExiste(string nomInstance);
        void Initialiser<T>(T critere);
    }
}
