/*
 * Returns the dependencies of a NoeudFonctionEstCocheReference, which are exactly those of its
 * single Parametre, found through the shared extractor list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudFonctionEstCoche : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudFonctionEstCoche(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {

        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }
            else
            {
                // The direct cast cannot fail here because SaitTraiter has just confirmed the
                // type.
                NoeudFonctionEstCocheReference noeudAsNoeudFonctionEstCoche = (NoeudFonctionEstCocheReference)noeud;

                ExtracteurDependancesNoeudBase extracteur = ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudFonctionEstCoche.Parametre));
                // The child extractor's list is returned as is, without copying or filtering.
                // Single throws unless exactly one extractor claims Parametre.
                return extracteur.Extraire(noeudAsNoeudFonctionEstCoche.Parametre);
            }
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudFonctionEstCocheReference;
        }
    }
}
