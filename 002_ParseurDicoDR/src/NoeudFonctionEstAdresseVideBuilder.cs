using Framework.Commun;
using GOLD;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Contient l'ensemble des méthodes pour créer un noeud FonctionAdresseVide
    /// </summary>
    public class NoeudFonctionEstAdresseVideBuilder : NoeudFonctionAdresseBuilderBase, INoeudBuilder
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe NoeudFonctionEstAdresseVideBuilder
        /// </summary>
        /// <param name="millesime">Millesime de travail</param>
        /// <param name="fournisseurParametrage">Fournisseur des pparamétrage de références</param>
        /// <param name="fournisseurFormulesCompilees">Fournisseur de formules compilées</param>
        public NoeudFonctionEstAdresseVideBuilder(int millesime, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrage, IFournisseurFormulesCompilees fournisseurFormulesCompilees) : base(millesime, fournisseurParametrage, fournisseurFormulesCompilees)
        {
        }

        /// <summary>
        /// Si la Rule est reconnu, le builder est significatif
        /// </summary>
        /// <param name="regle"> règle associé à la methode</param>
        /// <returns>Si la règle est savoir contruite</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // The argument must be a class property or link inside the parentheses.
            bool resultat = regle == RuleConstantsEnum.RULE_FONCTIONS_ESTADRESSEVIDE_LPAREN_PROPRIETECLASSEOULIEN_RPAREN;

            return resultat;
        }

        /// <summary>
        /// Construction d'un noeud
        /// </summary>
        /// <param name="reduction">reduction GOLD</param>
        /// <param name="declaration">declaration courante</param>
        /// <param name="ecran">ecran courant</param>
        /// <param name="reference">reference courante</param>
        /// <param name="typeAttendu">Type attendu du noeud</param>
        /// <returns>BundleResult du noeud</returns>
        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            // Keyword, left parenthesis, property and right parenthesis give four children.
            int nombreTokenAttendu = 4;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            if (reduction.Count() == nombreTokenAttendu)
            {
                // The property at index 2 is resolved as an Adresse by the base class for this
                // declaration.
                NoeudReference parametre = ObtenirNoeudEnfant(reduction, 2, declaration, TypeReferenceEnum.Adresse);

                resultat.Result = new NoeudFonctionEstAdresseVide()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = "NoeudFonctionEstAdresseVide",
                    Parametre = parametre,
                    Type = TypeReferenceEnum.Bool
                };
            }
            else
            {
                // With a wrong child count, Result stays unset and only this error is added.
                resultat.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), nombreTokenAttendu));
            }

            return resultat;
        }
    }
}
