/*
 * Collects the dependencies of a unary operation by passing its single operand to the one
 * extractor in the shared list that accepts it. The operator is ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudOperationUnaire : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudOperationUnaire(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            NoeudOperationUnaire noeudAsOperationUnaire = noeud as NoeudOperationUnaire;

            List<ReferenceLocalisee> listeReferences = new List<ReferenceLocalisee>();

            // Single throws InvalidOperationException unless exactly one extractor accepts
            // Operande. The references it returns are copied into a new list rather than handed
            // back directly.
            listeReferences.AddRange(ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsOperationUnaire.Operande)).Extraire(noeudAsOperationUnaire.Operande));

            return listeReferences;
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudOperationUnaire;
        }
    }
}
