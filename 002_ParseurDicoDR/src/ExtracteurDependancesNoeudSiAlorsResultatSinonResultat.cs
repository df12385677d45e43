/*
 * Collects the dependencies of an if node with an instruction in both branches. It concatenates
 * the references of the condition, the then instruction and the else instruction, in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudSiAlorsResultatSinonResultat : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudSiAlorsResultatSinonResultat(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            NoeudSiAlorsResultatSinonResultat noeudAsNoeudSiAlorsResultatSinonResultat = noeud as NoeudSiAlorsResultatSinonResultat;

            List<ReferenceLocalisee> listeReferences = new List<ReferenceLocalisee>();

            // Each child needs exactly one accepting extractor, or Single throws
            // InvalidOperationException. A child of a type that no extractor accepts stops the
            // whole extraction.
            listeReferences.AddRange(ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultatSinonResultat.Condition)).Extraire(noeudAsNoeudSiAlorsResultatSinonResultat.Condition));
            listeReferences.AddRange(ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultatSinonResultat.InstructionAlors)).Extraire(noeudAsNoeudSiAlorsResultatSinonResultat.InstructionAlors));
            // Nothing is deduplicated: with a condition on A, then on B and else on B, the result
            // is [A, B, B].
            listeReferences.AddRange(ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudSiAlorsResultatSinonResultat.InstructionSinon)).Extraire(noeudAsNoeudSiAlorsResultatSinonResultat.InstructionSinon));

            return listeReferences;
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudSiAlorsResultatSinonResultat;
        }
    }
}
