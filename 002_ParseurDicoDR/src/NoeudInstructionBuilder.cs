using Framework.Commun;
using GOLD;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Builder d'un noeud d'instruction
    /// </summary>
    public class NoeudInstructionBuilder : INoeudBuilder
    {
        /// <summary>
        /// Indique si ce builder sait construire pour une regle
        /// </summary>
        /// <param name="regle">regle</param>
        /// <returns>True si regle </returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Both program forms, with and without the end marker, build the same node.
            return new[] { RuleConstantsEnum.RULE_PROGRAM_RESULTAT
                         , RuleConstantsEnum.RULE_PROGRAM_RESULTAT_FIN
             }.Contains(regle);
        }

        /// <summary>
        /// Construction du noeud d'instruction
        /// </summary>
        /// <param name="reduction">reduction</param>
        /// <param name="declaration">declaration</param>
        /// <param name="ecran">ecran</param>
        /// <param name="reference">reference courante</param>
        /// <param name="typeAttendu">type attendu pour la reference (peut etre null)</param>
        /// <returns>Bundle (resultat=noeud, erreurs et warning eventuels)</returns>
        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            // Two symbols, three with Fin; child 1 holds the instruction.
            const int NOMBRE_ELEMENT_ATTENDU = 2;

            BundleResult<Noeud> result = new BundleResult<Noeud>();

            if (reduction.Count() == NOMBRE_ELEMENT_ATTENDU || reduction.Count() == NOMBRE_ELEMENT_ATTENDU + 1)
            {
                result.Result = new NoeudInstructionSimple()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Instruction = reduction.ObtenirNoeudEnfant(1),
                    Type = typeAttendu
                };
            }
            else
            {
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), NOMBRE_ELEMENT_ATTENDU));
            }


            return result;
        }
    }
}
