/*
 * Declares one method that maps a formula string and its context to a BundleResult of Noeud.
 */
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface ICompilateur
    {
        BundleResult<Noeud> Compiler(int millesime, string declaration, string ecran, string reference, string formule, TypeReferenceEnum typeAttendu);
    }
}
