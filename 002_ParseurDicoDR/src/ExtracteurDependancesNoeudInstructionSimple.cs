/*
 * Gathers the dependencies of a NoeudInstructionSimple. It lists the node's own location when the
 * node carries a reference name, followed by whatever the extractor chosen for its inner
 * Instruction returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudInstructionSimple : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudInstructionSimple(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            NoeudInstructionSimple noeudAsNoeudInstructionSimple = noeud as NoeudInstructionSimple;

            List<ReferenceLocalisee> listeReferences = new List<ReferenceLocalisee>();

            // A null or empty Reference means the node names nothing itself, so only the inner
            // instruction's references are returned.
            if (!string.IsNullOrEmpty(noeudAsNoeudInstructionSimple.Reference))
            {
                listeReferences.Add(new ReferenceLocalisee
                {
                    Declaration = noeudAsNoeudInstructionSimple.Declaration,
                    Ecran = noeudAsNoeudInstructionSimple.Ecran,
                    Reference = noeudAsNoeudInstructionSimple.Reference
                });
            }

            // First takes the earliest matching extractor and throws InvalidOperationException
            // only when none accepts Instruction.
            listeReferences.AddRange(ListeExtracteurs.First(e => e.SaitTraiter(noeudAsNoeudInstructionSimple.Instruction)).Extraire(noeudAsNoeudInstructionSimple.Instruction));

            return listeReferences;
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            // The is test also accepts NoeudInstructionDouble, which derives from this type.
            // Extraire never visits its Instruction2.
            return noeud is NoeudInstructionSimple;
        }
    }
}
