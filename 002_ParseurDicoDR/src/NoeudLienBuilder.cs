/*
 * Builds the tree node for a dotted link expression. The left part names a source declaration and
 * screen, and the right part names a reference reached through it. It resolves the source's
 * parametrage, derives the linked declaration from it, and resolves the target reference under
 * that linked declaration. It then emits either a NoeudReferenceSaisie or a NoeudReferenceCalculee
 * holding the target's compiled calculation formula.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudLienBuilder : NoeudBuilderMillesimeBase, INoeudBuilder
    {
        private IFournisseurParametrageReferences fournisseurParametrage;
        private IFournisseurFormulesCompilees fournisseurFormulesCompilees;
        
        public NoeudLienBuilder(int millesime, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrage, IFournisseurFormulesCompilees fournisseurFormulesCompilees) : base(millesime)
        {
            //Pour le moment du moins, il n'y a qu'un seul parser qui convient pour le millesime indiqué
            this.fournisseurParametrage = fournisseurParametrage.First(f => f.SaitTraiter(millesime));
            this.fournisseurFormulesCompilees = fournisseurFormulesCompilees;
        }

        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return (regle == RuleConstantsEnum.RULE_PROPRIETEOULIEN_DOT_PROPRIETECLASSEOULIEN);
        }

        public Framework.Commun.BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            Framework.Commun.BundleResult<Noeud> resultat = new Framework.Commun.BundleResult<Noeud>();

            //On recupere le parametrage de la reference e partir de l'ecran de departde laquelle on est
            string declarationSource = (reduction.get_Data(0) as Reduction).get_Data(0).ToString();
            string ecranSourceExplicitement = (reduction.get_Data(0) as Reduction).get_Data(2).ToString();
            string referenceSource = reduction.get_Data(2).ToString();

            ParametrageReferenceComplet parametrageDeclarationSource;
            if (fournisseurParametrage.ObtenirParametragePourReference(declarationSource, ecranSourceExplicitement, out parametrageDeclarationSource))
            {
                // For a source parametrage with Declaration A and Nom B, the linked declaration is
                // A.B. That value becomes the Declaration of the node built below and the key for
                // the second lookup.
                var declarationLiee = String.Concat(parametrageDeclarationSource.Declaration, ".", parametrageDeclarationSource.Nom);
                ParametrageReferenceComplet parametrageDeclarationCible;
                if (fournisseurParametrage.ObtenirParametragePourReference(String.Concat(parametrageDeclarationSource.Declaration, ".", parametrageDeclarationSource.Nom), referenceSource, out parametrageDeclarationCible))
                {
                    bool? saisie = fournisseurParametrage.EstReferenceSaisie(parametrageDeclarationCible.Declaration, referenceSource);
                    // If the target lookup above fails or EstReferenceSaisie returns null, Result
                    // stays null and no error is added.
                    if (saisie.HasValue)
                    {
                        // A recursive reference is built as an input reference too, so no compiled
                        // formula is fetched or attached for it.
                        if (saisie.Value || fournisseurParametrage.EstReferenceRecursive(parametrageDeclarationCible.Declaration, new List<string>() { parametrageDeclarationCible.Ecran }, referenceSource))
                        {
                            resultat.Result = new NoeudReferenceSaisie()
                            {
                                Declaration = declarationLiee,
                                Reference = referenceSource
                                , Type = parametrageDeclarationCible.Type
                            };
                        }
                        else
                        {
                            // The indexer throws KeyNotFoundException if the returned dictionary
                            // has no Calcul entry.
                            Dictionary<RoleFormuleEnum, Noeud> noeuds = fournisseurFormulesCompilees.ObtenirFormuleCompileePourReference(parametrageDeclarationCible.Declaration, null, parametrageDeclarationCible.Nom);
                            resultat.Result = new NoeudReferenceCalculee()
                            {
                                Declaration = declarationLiee,
                                Reference = referenceSource
                                ,
                                Type = parametrageDeclarationCible.Type,
                                FormuleCalculCompilee = noeuds[RoleFormuleEnum.Calcul]
                            };
                        }
                    }
                }
            }
            else
            {
                // Only a missing source parametrage throws here; the message joins declaration,
                // screen and reference.
                throw new Exception(string.Format(System.Globalization.CultureInfo.InvariantCulture, "AUCUN PARAMETRAGE TROUVE POUR LA REFERENCE {0}{1}.{2}", declarationSource, ecranSourceExplicitement, referenceSource));
            }
            return resultat;
        }
    }
}
