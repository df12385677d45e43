/*
 * Collects the dependencies of a binary operation by extracting from the left operand and then the
 * right one through the shared extractor list. The operator itself adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudOperationBinaire : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudOperationBinaire(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            NoeudOperationBinaire noeudAsOperationBinaire = noeud as NoeudOperationBinaire;

            List<ReferenceLocalisee> listeReferences = new List<ReferenceLocalisee>();

            // Left-side references come first: for A + B, with both operands NoeudReferenceSaisie,
            // the result is [A, B]. Duplicates are kept, so A + A gives [A, A]. Each operand needs
            // exactly one accepting extractor, or Single throws.
            listeReferences.AddRange(ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsOperationBinaire.OperandeGauche)).Extraire(noeudAsOperationBinaire.OperandeGauche));
            listeReferences.AddRange(ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsOperationBinaire.OperandeDroit)).Extraire(noeudAsOperationBinaire.OperandeDroit));

            return listeReferences;
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudOperationBinaire;
        }
    }
}
