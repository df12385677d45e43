using Framework.Commun;
using GOLD;
using System;
using System.Globalization;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Builder d'un noeud <see cref="INoeud"/>
    /// On construit un objet <see cref="NoeudFonctionMois"/>
    /// </summary>
    public class NoeudFonctionMoisBuilder : INoeudBuilder
    {
        /// <summary>
        /// Default ctor
        /// </summary>
        public NoeudFonctionMoisBuilder()
        {
        }

        /// <summary>
        /// Indique si ce builder sait construire pour une regle donnée
        /// </summary>
        /// <param name="regle">regle de production</param>
        /// <returns>True si encapsulé, false sinon</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Only the MOIS production is handled here; the dispatcher picks this builder when
            // this returns true, so a rule added to the grammar needs its own builder or an entry
            // here.
            return
                (regle == RuleConstantsEnum.RULE_FONCTIONS_MOIS_LPAREN_RPAREN);
        }

        /// <summary>
        /// On construit le noeud d'une reduction
        /// </summary>
        /// <param name="reduction">reduction de GOLD</param>
        /// <param name="declaration">declaration de référence</param>
        /// <param name="ecran">ecran de référence (peut etre nulle)</param>
        /// <param name="reference">reference</param>
        /// <param name="typeAttendu">type attendu</param>
        /// <returns>Noeud construit (BundleResult)</returns>
        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            // Four symbols for the production: the function keyword, the opening parenthesis, the
            // argument expression and the closing parenthesis.
            const int NOMBRE_ELEMENT_ATTENDU = 4;

            BundleResult<Noeud> result = new BundleResult<Noeud>();

            if (reduction.Count() == NOMBRE_ELEMENT_ATTENDU)
            {
                Noeud noeudExpression;
                // Index 2 is the argument between the parentheses; indices 0, 1 and 3 are the
                // keyword and the two parentheses.
                noeudExpression = reduction.ObtenirNoeudEnfant(2);

                // The month is taken only from a Date expression; any other argument type gives an
                // error and leaves Result unset rather than building an integer node.
                if (noeudExpression.Type == TypeReferenceEnum.Date)
                {
                    result.Result = new NoeudFonctionMois()
                    {
                        Declaration = declaration,
                        Ecran = ecran,
                        Reference = reference,
                        Nom = nameof(NoeudFonctionMois),
                        Expression = noeudExpression,
                        Type = TypeReferenceEnum.Entier,
                    };
                }
                else
                {
                    // Type mismatch is reported through the bundle, not thrown, so compilation of
                    // other references can go on.
                    result.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le noeud dont on veut extraire le mois n'est pas du type date)", MethodBase.GetCurrentMethod().Name));
                }
            }
            else
            {
                // A count other than four means the grammar and this builder disagree; the bundle
                // carries the error and Result stays null.
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), NOMBRE_ELEMENT_ATTENDU));
            }

            return result;
        }
    }
}
