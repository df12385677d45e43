/*
 * Base for millesime-bound builders that turn a reference named in a formula into a node.
 * ObtenirNoeudEnfant looks the reference up in a parameter provider. References that are entered,
 * or that are recursive, become NoeudReferenceSaisie. The others become NoeudReferenceCalculee,
 * carrying their compiled calculation formula from the compiled-formula provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Framework.Commun;

namespace ParseurDicoDR
{
    public abstract class NoeudFonctionAdresseBuilderBase : NoeudBuilderMillesimeBase
    {
        protected IFournisseurParametrageReferences FournisseurParametrage { get; set; }
        protected IFournisseurFormulesCompilees FournisseurFormulesCompilees { get; set; }

        public NoeudFonctionAdresseBuilderBase(int millesime, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrage, IFournisseurFormulesCompilees fournisseurFormulesCompilees) : base(millesime)
        {
            // The provider kept is the first one whose SaitTraiter accepts 2019, independently of
            // the millesime given to the constructor. First throws if no provider accepts it.
            FournisseurParametrage = fournisseurParametrage.First(f => f.SaitTraiter(2019));
            FournisseurFormulesCompilees = fournisseurFormulesCompilees;
        }

        protected NoeudReference ObtenirNoeudEnfant(GOLD.Reduction reduction, int indice, string classe, TypeReferenceEnum typeAttendu)
        {
            // The child at indice must be a token whose data is the reference name; otherwise
            // reference is null.
            string reference = reduction[indice].Data as string;
            if (FournisseurParametrage.ObtenirParametragePourReference(classe, reference, out ParametrageReferenceComplet parametrageRubrique))
            {
                bool? estReferenceSaisie = FournisseurParametrage.EstReferenceSaisie(parametrageRubrique.Declaration, reference);
                // When EstReferenceSaisie has no value, neither node is built and the method
                // returns null.
                if (estReferenceSaisie.HasValue)
                {
                    if (estReferenceSaisie.Value || FournisseurParametrage.EstReferenceRecursive(parametrageRubrique.Declaration, new List<string> { parametrageRubrique.Ecran }, reference))
                    {
                        return new NoeudReferenceSaisie { Declaration = classe, Ecran = "null", Reference = reference, Type = typeAttendu };
                    }
                    else
                    {
                        var formuleCalcul = FournisseurFormulesCompilees.ObtenirFormuleCompileePourReference(parametrageRubrique.Declaration, null, parametrageRubrique.Nom);
                        // This node takes its Declaration and Reference from the parameter entry,
                        // not from classe and reference. Its formula is the entry stored under the
                        // Calcul role.
                        return new NoeudReferenceCalculee { Declaration = parametrageRubrique.Declaration, Ecran = "null", Reference = parametrageRubrique.Nom, Type = parametrageRubrique.Type, FormuleCalculCompilee = formuleCalcul[RoleFormuleEnum.Calcul] };
                    }
                }
            }
            else
            {
                throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Methode NoeudFonctiondresseBuilderBase.ObtenirNoeudEnfant : Aucun parametrage trouvé pour la reference {0}.{1}", classe, reference));
            }
            return null;
        }
    }
}
