/*
 * Turns a NoeudReferenceSaisie, a leaf of the tree, into exactly one located reference. No further
 * extractor is consulted, which is where the recursion through the other extractors stops.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudReferenceSaisie : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudReferenceSaisie(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            NoeudReferenceSaisie noeudAsNoeudReferenceSaisie = noeud as NoeudReferenceSaisie;

            return new List<ReferenceLocalisee>
            {
                new ReferenceLocalisee
                {
                    // Only Declaration and Reference are copied. Ecran is not set, so it keeps its
                    // default, unlike the locations built for instructions and for CRUD totals.
                    Declaration = noeudAsNoeudReferenceSaisie.Declaration,
                    Reference = noeudAsNoeudReferenceSaisie.Reference
                }
            };
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudReferenceSaisie;
        }
    }
}
