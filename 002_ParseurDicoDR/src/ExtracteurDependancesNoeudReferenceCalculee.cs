/*
 * Resolves a NoeudReferenceCalculee into the references its compiled formula depends on. It does
 * so by delegating FormuleCalculCompilee to the one matching extractor in the shared list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudReferenceCalculee : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudReferenceCalculee(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            NoeudReferenceCalculee noeudAsNoeudReferenceCalculee = noeud as NoeudReferenceCalculee;

            List<ReferenceLocalisee> listeReferences = new List<ReferenceLocalisee>();

            // The calculated reference itself is not added, only its formula's references. If the
            // formula is A + B over NoeudReferenceSaisie nodes, the result is [A, B]. A formula
            // that contains further calculated references is expanded recursively through this
            // same extractor.
            listeReferences.AddRange(ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudReferenceCalculee.FormuleCalculCompilee)).Extraire(noeudAsNoeudReferenceCalculee.FormuleCalculCompilee));

            return listeReferences;
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudReferenceCalculee;
        }
    }
}
