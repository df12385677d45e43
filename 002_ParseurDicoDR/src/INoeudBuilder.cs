/*
 * Turns a GOLD parser Reduction into a Noeud for the grammar rules that SaitConstruire accepts.
 */
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public interface INoeudBuilder
    {
        bool SaitConstruire(RuleConstantsEnum regle);
        BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu);
    }
}
