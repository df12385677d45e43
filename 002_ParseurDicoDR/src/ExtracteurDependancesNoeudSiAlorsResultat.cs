/*
 * Collects the dependencies of an if node with no else branch. The condition's references come
 * first, then those of the instruction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudSiAlorsResultat : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudSiAlorsResultat(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            NoeudSiAlorsResultat noeudAsNoeudSiAlorsResultat = noeud as NoeudSiAlorsResultat;

            List<ReferenceLocalisee> listeReferences = new List<ReferenceLocalisee>();

            // Each child goes to the first extractor that accepts it, and
            // InvalidOperationException arises only when none does. A condition on A with an
            // instruction on B yields [A, B].
            listeReferences.AddRange(ListeExtracteurs.First(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultat.Condition)).Extraire(noeudAsNoeudSiAlorsResultat.Condition));
            // Nothing is deduplicated, so a reference appearing in both children is listed twice.
            listeReferences.AddRange(ListeExtracteurs.First(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultat.Instruction)).Extraire(noeudAsNoeudSiAlorsResultat.Instruction));

            return listeReferences;
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudSiAlorsResultat;
        }
    }
}
