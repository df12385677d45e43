using Framework.Commun;
using GOLD;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Builder d'un noeud <see cref="NoeudFonctionSommeCases"/>
    /// </summary>
    public class NoeudFonctionSommeCasesBuilder : NoeudBuilderMillesimeBase, INoeudBuilder
    {
        private IFournisseurParametrageListe fournisseurParametrageListe;
        private IFournisseurParametrageReferences fournisseurParametrageReferences;
        private IFournisseurFormulesCompilees fournisseurFormulesCompilees;
        /// <summary>
        /// Default ctor
        /// </summary>
        /// <param name="millesime">millesime de travail</param>
        /// <param name="fournisseurParametrageListe">fournisseur parametrage de liste</param>
        /// <param name="fournisseurParametrageReferences">fournisseur parametrage de reference</param>
        /// <param name="fournisseurFormulesCompilees">fournisseur de formules compilées</param>
        public NoeudFonctionSommeCasesBuilder(int millesime, IEnumerable<IFournisseurParametrageListe> fournisseurParametrageListe, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrageReferences,IFournisseurFormulesCompilees fournisseurFormulesCompilees): base(millesime)
        {
            // First provider accepting the year is kept; none matching throws at construction.
            this.fournisseurParametrageListe = fournisseurParametrageListe.First(f => f.SaitTraiter(millesime));
            this.fournisseurParametrageReferences = fournisseurParametrageReferences.First(f => f.SaitTraiter(millesime));
            // Taken as given, not chosen by year; it is used for calculated references only.
            this.fournisseurFormulesCompilees = fournisseurFormulesCompilees;
        }

        /// <summary>
        /// Indique si ce builder sait construire pour une regle donnée
        /// </summary>
        /// <param name="regle">regle de production</param>
        /// <returns>True si encapsulé, false sinon</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return (regle == RuleConstantsEnum.RULE_FONCTIONS_SOMMECASES_LPAREN_RPAREN);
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
            // Four symbols: keyword, opening parenthesis, argument list, closing parenthesis.
            const int NOMBRE_ELEMENT_ATTENDU = 4;

            BundleResult<Noeud> result = new BundleResult<Noeud>();
            List<string> listeReferencesAVerifier = null;

            // Nom is set as on the other function nodes: visitors matching functions by name read it.
            NoeudFonctionSommeCases noeudFonctionSommeCases = new NoeudFonctionSommeCases()
            {
                Nom = nameof(NoeudFonctionSommeCases),
                Declaration = declaration,
                References = new List<NoeudReference>(),
                Type = TypeReferenceEnum.Entier,
            };

            if (reduction.Count() == NOMBRE_ELEMENT_ATTENDU)
            {
                // The built argument bundle sits in the Tag of child reduction 2; the cast assumes
                // a NoeudArgumentVariable.
                BundleResult<Noeud> bundleNoeudEnfant = ((BundleResult<Noeud>)((Reduction)reduction.Data[2]).Tag);
                NoeudArgumentVariable noeudArgumentVariable = (NoeudArgumentVariable)bundleNoeudEnfant.Result;

                // No semicolon means a configured list name; semicolons mean explicit reference
                // names.
                if (!noeudArgumentVariable.Arguments.Contains(';', StringComparison.InvariantCulture))
                {
                    ParametrageListe parametrageListe = fournisseurParametrageListe.ObtenirParametrageListe(noeudArgumentVariable.Arguments);
                    listeReferencesAVerifier = new List<string>();
                    parametrageListe.References.ForEach(r => listeReferencesAVerifier.Add(r.Nom));
                }
                else
                {
                    // Empty entries are kept, so "A;;B" gives three names, the middle one empty.
                    listeReferencesAVerifier = new List<string>(noeudArgumentVariable.Arguments.Split(";", StringSplitOptions.None));
                }

                foreach (var nomReference in listeReferencesAVerifier)
                {
                    // Names with no configuration for the declaration are skipped, not reported.
                    if (fournisseurParametrageReferences.ObtenirParametragePourReference(declaration, nomReference, out ParametrageReferenceComplet param))
                    {
                        // Une reference saisie ou recursive est lue telle quelle, une reference calculee avec sa formule.
                        if (fournisseurParametrageReferences.EstReferenceSaisie(param.Declaration,param.Nom)|| fournisseurParametrageReferences.EstReferenceRecursive(param.Declaration, new List<string>(), param.Nom))
                        {
                            noeudFonctionSommeCases.References.Add(
                                                   new NoeudReferenceSaisie()
                                                   {
                                                       Declaration = param.Declaration,
                                                       Ecran = param.Ecran,
                                                       Reference = param.Nom,
                                                       Type = param.Type
                                                   });
                        }
                        else
                        {
                            // Null is passed for the screen when fetching the compiled formula;
                            // the indexer throws if no Calcul role exists.
                            Dictionary<RoleFormuleEnum, Noeud> formuleCalcul = fournisseurFormulesCompilees.ObtenirFormuleCompileePourReference(param.Declaration,null,param.Nom);
                            noeudFonctionSommeCases.References.Add(new NoeudReferenceCalculee()
                            {
                                Declaration = param.Declaration,
                                Ecran = "null",
                                Reference = param.Nom,
                                Type = param.Type,
                                FormuleCalculCompilee = formuleCalcul[RoleFormuleEnum.Calcul],
                            });
                        }
                    }
                }

                // The returned node holds the input, recursive and calculated references.
                result.Result = noeudFonctionSommeCases;
            }
            else
            {
                // A wrong count is reported in the bundle and Result stays null.
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), NOMBRE_ELEMENT_ATTENDU));
            }

            return result;
        }
    }
}
