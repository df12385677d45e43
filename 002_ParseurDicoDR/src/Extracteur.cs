/*
 * For a parsed formula node, picks the extractor that claims it and returns the localized
 * references that node depends on. The constructor fills one list and hands that same list to
 * every extractor. Each extractor can therefore look up the others for child nodes, including ones
 * added after it. ExtraireDependances takes the first extractor whose SaitTraiter accepts the
 * node. The base extractor sits first, so null, constants, variables and the other node kinds it
 * lists yield an empty list.
 */
using System.Collections.Generic;
using System.Linq;

namespace ParseurDicoDR
{
    public class Extracteur : IExtracteur
    {
        /// <summary>
        /// This list is shared by reference with every extractor it holds. Order matters because
        /// ExtraireDependances stops at the first match.
        /// </summary>
        private readonly List<ExtracteurDependancesNoeudBase> extracteursSpecialises = new List<ExtracteurDependancesNoeudBase>();

        public Extracteur()
        {
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudBase(extracteursSpecialises));
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudOperationBinaire(extracteursSpecialises));
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudOperationUnaire(extracteursSpecialises));
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudInstructionSimple(extracteursSpecialises));
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudReferenceSaisie(extracteursSpecialises));
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudReferenceCalculee(extracteursSpecialises));

            //Si alors
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudSiAlorsResultat(extracteursSpecialises));
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudSiAlorsResultatSinonResultat(extracteursSpecialises));
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudSiAlorsResultatSinonExpression(extracteursSpecialises));
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudSiAlorsExpressionSinonExpression(extracteursSpecialises));

            //Fonctions
            //Crud
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudFonctionTotalCrud(extracteursSpecialises));

            //Date
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudFonctionDiffAnnee(extracteursSpecialises));

            //Booléenne
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudFonctionEstNonCoche(extracteursSpecialises));
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudFonctionEstCoche(extracteursSpecialises));
            extracteursSpecialises.Add(new ExtracteurDependancesNoeudFonctionEstRempli(extracteursSpecialises));
        }


        public List<ReferenceLocalisee> ExtraireDependances(Noeud noeud)
        {
            // First throws InvalidOperationException when no extractor claims the node.
            return extracteursSpecialises.First(e => e.SaitTraiter(noeud)).Extraire(noeud);
        }
    }
}
