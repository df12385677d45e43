using Framework.Commun;
using GOLD;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    ///  Contient l'ensemble des méthodes pour créer un noeud FonctionEstNonRempli
    /// </summary>
    public class NoeudFonctionEstNonRempliBuilder : NoeudBuilderMillesimeBase, INoeudBuilder
    {
        /// <summary>
        /// Fournisseur des paramétrages de références
        /// </summary>
        private IFournisseurParametrageReferences fournisseurParametrageReferences;

        /// <summary>
        /// Initialise une nouvelle instance de la classe NoeudFonctionEstNonRempliBuilder
        /// </summary>
        /// <param name="millesime">Millesime de travail</param>
        /// <param name="fournisseurParametrageReferences">Fournisseur des pparamétrage de références</param>
        public NoeudFonctionEstNonRempliBuilder(int millesime, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrageReferences) : base(millesime)
        {
            // The first provider whose SaitTraiter accepts this millesime is kept; First throws at
            // construction time when none accepts it.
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
            return regle == RuleConstantsEnum.RULE_FONCTIONS_ESTNONREMPLI_LPAREN_RPAREN;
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
                // The child at index 2 must already be built; a null node throws on the next
                // lookup, which reads its Declaration and Reference.
                var parametre = reduction.ObtenirNoeudEnfant(2);
              
                ParametrageReferenceComplet ParametrageReferenceComplet;
                // The boolean result of the lookup is ignored, so a reference that is not found
                // leaves the out value as the provider set it.
                this.fournisseurParametrageReferences.ObtenirParametragePourReference(parametre.Declaration, parametre.Reference, out ParametrageReferenceComplet);

                resultat.Result = new NoeudFonctionEstNonRempli()
                {
                    Declaration = declaration,
                    Ecran = ecran,
                    Reference = reference,
                    Nom = "NoeudFonctionEstNonRempli",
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
