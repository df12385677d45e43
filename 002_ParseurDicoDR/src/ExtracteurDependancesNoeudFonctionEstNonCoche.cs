/*
 * Returns the dependencies of a NoeudFonctionEstNonCocheReference by delegating its one Parametre
 * to whichever extractor in the shared list claims it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudFonctionEstNonCoche : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudFonctionEstNonCoche(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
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
                // The cast is safe at this point because SaitTraiter has already checked the node
                // type.
                NoeudFonctionEstNonCocheReference noeudAsNoeudFonctionEstNonCoche = (NoeudFonctionEstNonCocheReference)noeud;

                ExtracteurDependancesNoeudBase extracteur = ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudFonctionEstNonCoche.Parametre));
                // No filtering or copying is done: the list comes straight from the child
                // extractor. Single fails when zero or several extractors claim Parametre.
                return extracteur.Extraire(noeudAsNoeudFonctionEstNonCoche.Parametre);
            }
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudFonctionEstNonCocheReference;
        }
    }
}
