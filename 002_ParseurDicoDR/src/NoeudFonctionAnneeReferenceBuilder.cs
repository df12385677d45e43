/*
 * Builds the ANNEEREFERENCE node with a fixed shape. The reduction is not read, Ecran is the
 * literal text "null", Reference is empty, and the type is Entier.
 */
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudFonctionAnneeReferenceBuilder : INoeudBuilder
    {
        public NoeudFonctionAnneeReferenceBuilder()
        {
        }

        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_FONCTIONS_ANNEEREFERENCE_LPAREN_RPAREN;
        }

        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            return new BundleResult<Noeud>() { Result = new NoeudFonctionAnneeReference { Declaration = declaration, Ecran = "null", Reference = string.Empty, Nom = "AnneeReference", Type = TypeReferenceEnum.Entier } };
        }
    }
}
