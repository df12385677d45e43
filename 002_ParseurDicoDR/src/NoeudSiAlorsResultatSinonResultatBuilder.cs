/*
 * Builds a NoeudSiAlorsResultatSinonResultat from a nine-item reduction whose items 1, 4 and 7
 * hold the condition and the two instructions.
 */
using System;
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudSiAlorsResultatSinonResultatBuilder : INoeudBuilder
    {
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return regle == RuleConstantsEnum.RULE_SIALORSFINEXP_SI_ALORS_RESULTAT_SINON_RESULTAT_FIN;
        }

        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            var tailleReductionAttendu = 9;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            // Example: with 9 items, indices 1, 4 and 7 are read. A shorter reduction, such as one
            // with 8 items, adds the count mismatch error instead of indexing past its end.
            if (reduction.Count() == tailleReductionAttendu)
            {
                // Both branches are instructions, and the node's Type is the type the caller
                // expects.
                resultat.Result = new NoeudSiAlorsResultatSinonResultat()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Condition = reduction.ObtenirNoeudEnfant(1),
                    InstructionAlors = reduction.ObtenirNoeudEnfant(4),
                    InstructionSinon = reduction.ObtenirNoeudEnfant(7),
                    Type = typeAttendu
                };
            }
            else
            {
                resultat.AjouterErreur(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Le nombre d'enfants de la reduction ({0}) n'est pas celui attendu ({1})", reduction.Count(), tailleReductionAttendu));
            }

            return resultat;
        }
    }
}
