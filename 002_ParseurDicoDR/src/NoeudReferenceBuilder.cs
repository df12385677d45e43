/*
 * Builds the node for a reference written either alone or prefixed by a declaration and a dot. It
 * reads the declaration and reference name from the reduction and looks up their parametrage
 * through the provider chosen for the millesime. It returns a NoeudReferenceSaisie for input or
 * recursive references, or otherwise a NoeudReferenceCalculee carrying the compiled Calcul
 * formula. Unrecognized item counts, failed lookups and an undetermined input status all leave
 * Result null with no error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GOLD;

namespace ParseurDicoDR
{
    public class NoeudReferenceBuilder : NoeudBuilderMillesimeBase, INoeudBuilder
    {
        private IFournisseurParametrageReferences fournisseurParametrage;
        private IFournisseurFormulesCompilees fournisseurFormulesCompilees;

        public NoeudReferenceBuilder(int millesime, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrage, IFournisseurFormulesCompilees fournisseurFormulesCompilees) : base(millesime)
        {
            //Pour le moment du moins, il n'y a qu'un seul parser qui convient pour le millesime indiqué
            this.fournisseurParametrage = fournisseurParametrage.First(f => f.SaitTraiter(millesime));
            this.fournisseurFormulesCompilees = fournisseurFormulesCompilees;
        }

        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return (regle == RuleConstantsEnum.RULE_PROPRIETECLASSEOULIEN_PROPRIETECLASSEOULIEN || regle == RuleConstantsEnum.RULE_PROPRIETEOULIEN_PROPRIETECLASSEOULIEN_DOT_PROPRIETECLASSEOULIEN);
        }

        public Framework.Commun.BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            Framework.Commun.BundleResult<Noeud> resultat = new Framework.Commun.BundleResult<Noeud>();

            //Références
            var tailleReductionListeProprieteClasse = 1;
            var tailleReductionClasseProprieteClasse = 3;

            // A one-item reduction is a bare reference, and a three-item one is declaration, dot,
            // reference. Any other count falls through to an empty result.
            var isProprieteClasse = reduction.Count() == tailleReductionListeProprieteClasse;
            var isClasseProprieteClasse = reduction.Count() == tailleReductionClasseProprieteClasse;
            if (isClasseProprieteClasse || isProprieteClasse)
            {
                // Example: for D.R the declaration is D and the name is R; for a bare R it is the
                // caller's declaration with R. ecranAUtiliser carries that reference name and ends
                // up as the node's Reference.
                string declaraionAUtilsier = isClasseProprieteClasse ? reduction.get_Data(0).ToString() : declaration;
                string ecranAUtiliser = isProprieteClasse ? reduction.get_Data(0).ToString() : reduction.get_Data(2).ToString();

                //On recupere le parametrage de la reference e partir de l'ecran de departde laquelle on est
                ParametrageReferenceComplet parametrageDeclaration;
                if (fournisseurParametrage.ObtenirParametragePourReference(declaraionAUtilsier, ecranAUtiliser, out parametrageDeclaration))
                {
                    bool? saisie = fournisseurParametrage.EstReferenceSaisie(parametrageDeclaration.Declaration, ecranAUtiliser);
                    if (saisie.HasValue)
                    {
                        // A recursive reference takes the input branch, so only the calculated
                        // branch calls the formula provider.
                        if (saisie.Value || fournisseurParametrage.EstReferenceRecursive(parametrageDeclaration.Declaration, new List<string>() { parametrageDeclaration.Ecran }, ecranAUtiliser))
                        {
                            // Ecran is set to the literal text null rather than a null reference,
                            // in both branches. Declaration is the one read from the reduction or
                            // caller, not the parametrage's.
                            resultat.Result = new NoeudReferenceSaisie()
                            {
                                Declaration = declaraionAUtilsier
                                ,
                                Ecran = "null"
                                ,
                                Reference = ecranAUtiliser
                                ,
                                Type = parametrageDeclaration.Type
                            };
                        }
                        else
                        {
                            // The formula is looked up with a null screen and the parametrage's
                            // Nom. The indexer throws KeyNotFoundException if no Calcul entry
                            // comes back.
                            Dictionary<RoleFormuleEnum, Noeud> noeuds = fournisseurFormulesCompilees.ObtenirFormuleCompileePourReference(parametrageDeclaration.Declaration, null, parametrageDeclaration.Nom);
                            resultat.Result = new NoeudReferenceCalculee()
                            {
                                Declaration = declaraionAUtilsier
                                ,
                                Ecran = "null"
                                ,
                                Reference = ecranAUtiliser
                                ,
                                Type = parametrageDeclaration.Type
                                ,
                                FormuleCalculCompilee = noeuds[RoleFormuleEnum.Calcul]
                            };
                        }
                    }
                }
            }
            return resultat;
        }
    }
}
