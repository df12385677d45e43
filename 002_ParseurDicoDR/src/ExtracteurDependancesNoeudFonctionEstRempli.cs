/*
 * Collects the references a NoeudFonctionEstRempli depends on by handing its Parametre to
 * whichever extractor in the shared list accepts it. The node adds no reference of its own, and
 * its ValeurDefautSignificative flag plays no part in the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudFonctionEstRempli : ExtracteurDependancesNoeudBase
    {
        public ExtracteurDependancesNoeudFonctionEstRempli(List<ExtracteurDependancesNoeudBase> listeExtracteurs) : base(listeExtracteurs)
        {
        }

        public override List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            if (!SaitTraiter(noeud))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas traiter un noeud de type {1}", GetType().FullName, noeud.GetType().FullName));
            }

            NoeudFonctionEstRempli noeudAsNoeudFonctionEstRempli = (NoeudFonctionEstRempli)noeud;

            // Single throws InvalidOperationException when no extractor, or more than one, accepts
            // Parametre, so the list must hold exactly one match for the parameter's node type.
            return ListeExtracteurs.Single(e => e.SaitTraiter(noeudAsNoeudFonctionEstRempli.Parametre)).Extraire(noeudAsNoeudFonctionEstRempli.Parametre);
        }

        public override bool SaitTraiter(Noeud noeud)
        {
            return noeud is NoeudFonctionEstRempli;
        }
    }
}
