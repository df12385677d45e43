/*
 * Collects the references a NoeudFonctionDiffAnnee depends on by handing its Date1 and Date2
 * operands to their own extractors and joining the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudFonctionDiffAnnee : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudFonctionDiffAnnee(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            // Guards direct calls: a node of another type raises ArgumentException naming both
            // classes.
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }
            else
            {
                NoeudFonctionDiffAnnee noeudAsNoeudFonctionDiffAnnee = noeud as NoeudFonctionDiffAnnee;
                List<ReferenceLocalisee> dependancesDate = new List<ReferenceLocalisee>();

                // Single needs exactly one extractor in the shared list to claim the operand; none
                // or several throws InvalidOperationException.
                ExtracteurDependancesNoeudBase extracteurDate = ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudFonctionDiffAnnee.Date1));
                dependancesDate.AddRange(extracteurDate.Extraire(noeudAsNoeudFonctionDiffAnnee.Date1));

                extracteurDate = ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudFonctionDiffAnnee.Date2));
                // Date2's references follow Date1's, and a reference used by both operands appears
                // twice, since nothing removes duplicates here.
                dependancesDate.AddRange(extracteurDate.Extraire(noeudAsNoeudFonctionDiffAnnee.Date2));

                return dependancesDate;
            }
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudFonctionDiffAnnee;
        }
    }
}
