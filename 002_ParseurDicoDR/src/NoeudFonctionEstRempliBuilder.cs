using Framework.Commun;
using GOLD;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Contient l'ensemble des méthodes pour créer un noeud FonctionEstRempli
    /// </summary>
    public class NoeudFonctionEstRempliBuilder : NoeudBuilderMillesimeBase, INoeudBuilder
    {
        /// <summary>
        /// Fournisseur des paramétrages de références
        /// </summary>
        private IFournisseurParametrageReferences fournisseurParametrageReferences;

        /// <summary>
        /// Initialise une nouvelle instance de la classe NoeudFonctionEstRempliBuilder
        /// </summary>
        /// <param name="millesime">Millesime de travail</param>
        /// <param name="fournisseurParametrageReferences">Fournisseur des pparamétrage de références</param>
        public NoeudFonctionEstRempliBuilder(int millesime, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrageReferences) : base(millesime)
        {
            // The provider is picked once for the millesime; First throws when no provider accepts
            // that millesime.
            this.fournisseurParametrageReferences = fournisseurParametrageReferences.First(f => f.SaitTraiter(millesime));
        }

        /// <summary>
        /// Si la Rule est reconnu, le builder est significatif
        /// </summary>
        /// <param name="regle"> règle associé à la methode</param>
        /// <returns>Si la règle est savoir contruite</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Only the parenthesised form is matched.
            return regle == RuleConstantsEnum.RULE_FONCTIONS_ESTREMPLI_LPAREN_RPAREN;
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
            // Keyword, left parenthesis, reference and right parenthesis give four children.
            int nombreTokenAttendu = 4;
            BundleResult<Noeud> resultat = new BundleResult<Noeud>();

            if (reduction.Count() == nombreTokenAttendu)
            {
                // The argument must be an already built node that has a Declaration and a
                // Reference for the lookup below.
                var parametre = reduction.ObtenirNoeudEnfant(2);

                ParametrageReferenceComplet ParametrageReferenceComplet;
                // The result of the lookup is not checked; the out value is used as the provider
                // left it.
                this.fournisseurParametrageReferences.ObtenirParametragePourReference(parametre.Declaration, parametre.Reference, out ParametrageReferenceComplet);

                resultat.Result = new NoeudFonctionEstRempli()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = "NoeudFonctionEstRempli",
                    Parametre = parametre,
                    Type = TypeReferenceEnum.Valeur,
                    ValeurDefautSignificative = (ParametrageReferenceComplet.ValeurDefautSignificative == 1)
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
