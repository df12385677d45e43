/*
 * Acts both as the fallback extractor and as the parent of the specialized ones: it claims
 * leaf-like nodes and returns no dependencies for them. Subclasses override SaitTraiter to claim
 * one node type, and override Extraire to walk that node's children. They find each child's
 * extractor in the shared ListeExtracteurs.
 */
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public class ExtracteurDependancesNoeudBase : IExtracteurDependancesNoeud
    {
        /// <summary>
        /// This is the same list the Extracteur fills, and it includes this base instance, so a
        /// child node the base claims resolves back here.
        /// </summary>
        protected List<ExtracteurDependancesNoeudBase> ListeExtracteurs { get; set; }

        public ExtracteurDependancesNoeudBase(List<ExtracteurDependancesNoeudBase> listeExtracteurs)
        {
            ListeExtracteurs = listeExtracteurs;
        }

        /// <summary>
        /// Returns a new empty list on each call, so nodes claimed here add no dependency and
        /// callers may append to the result.
        /// </summary>
        public virtual List<ReferenceLocalisee> Extraire(Noeud noeud)
        {
            return new List<ReferenceLocalisee>();
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, each line is one complete test. The node
        /// matches if it is null, a constant, a variable, a NoeudFonctionNbCasesSaisies or
        /// NoeudFonctionLocationInvalide, or a NoeudFonction whose Nom equals a listed name
        /// ignoring case. It also matches if it is a NoeudFonctionDateReference or a
        /// NoeudEtatElement. A NoeudFonction with any other name and type gets false, so another
        /// extractor must claim it or the First and Single lookups throw.
        /// </summary>
        public virtual bool SaitTraiter(Noeud noeud)
        {
            //Les constantes et les variables ne donne pas lieu à des extractions de dépendance.
            if (noeud == null || noeud is NoeudConstante || noeud is NoeudVariable ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("DeclarationProduite", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && noeud is NoeudFonctionNbCasesSaisies ||
                noeud is NoeudFonction && noeud is NoeudFonctionLocationInvalide ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("SituationDeces", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("DotationAAJ1", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("DotationBEI", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("DotationBEJ1", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("DotationBEJ2", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("DotationBEJ3", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("DotationBEL1", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("DotationBEL2", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("DotationBEL3", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("ReportTravaux", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("GriserProrogationPRU1", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("GriserProrogationPRU2", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("GriserProrogationPRU3", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("GriserProrogationPRU4", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("GriserProrogationPRU5", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("GriserProrogationPRU6", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("GriserProrogationPRU7", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonction && (noeud as NoeudFonction).Nom.Equals("GriserProrogationPRU8", System.StringComparison.InvariantCultureIgnoreCase) ||
                noeud is NoeudFonctionDateReference ||
                noeud is NoeudEtatElement
                )
            {
                // A null child is claimed here, so extracting from it gives an empty list instead
                // of failing.
                return true;
            }

            // The overrides in DiffAnnee, EstCoche and EstNonCoche replace this test without
            // calling it, so they do not also claim these leaf nodes.
            return false;
        }
    }
}
