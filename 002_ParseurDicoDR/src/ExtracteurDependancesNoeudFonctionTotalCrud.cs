/*
 * Reports the dependency of a NoeudFonctionTotalCrud whose two parameters are both
 * NoeudReferenceSaisie. It returns a single located reference, built from the second parameter
 * alone, and consults no other extractor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudFonctionTotalCrud : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudFonctionTotalCrud(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            NoeudFonctionTotalCrud noeudAsNoeudReferenceSaisie = noeud as NoeudFonctionTotalCrud;

            return new List<ReferenceLocalisee>
            {
                new ReferenceLocalisee
                {
                    // Declaration, Ecran and Reference are copied from Parametre2. Parametre1 is
                    // only type-checked by SaitTraiter and adds nothing to the list.
                    Declaration = noeudAsNoeudReferenceSaisie.Parametre2.Declaration,
                    Ecran = noeudAsNoeudReferenceSaisie.Parametre2.Ecran,
                    Reference = noeudAsNoeudReferenceSaisie.Parametre2.Reference
                }
            };
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            NoeudFonctionTotalCrud noeudAsNoeudReferenceCalculee = noeud as NoeudFonctionTotalCrud;

            // Accepts a NoeudFonctionTotalCrud only when Parametre1 and Parametre2 are both
            // NoeudReferenceSaisie. A null node, or a total over any other child type, yields
            // false, so Extraire rejects it.
            return noeudAsNoeudReferenceCalculee != null && noeudAsNoeudReferenceCalculee.Parametre1 is NoeudReferenceSaisie && noeudAsNoeudReferenceCalculee.Parametre2 is NoeudReferenceSaisie;
        }
    }
}
