/*
 * Function node over a list of NoeudReference children of either subtype.
 */
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public class NoeudFonctionSommeCases : NoeudFonction
    {
        public List<NoeudReference> References { get; set; }
    }
}
