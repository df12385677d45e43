/*
 * Function node over a list of NoeudReferenceSaisie children, held in References.
 */
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public class NoeudFonctionNbCasesSaisies : NoeudFonction
    {
        public List<NoeudReferenceSaisie> References { get; set; }
    }
}
