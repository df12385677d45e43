/*
 * SaitTraiter says whether this extractor handles a Noeud, and Extraire returns that node's
 * dependencies.
 */
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public interface IExtracteurDependancesNoeud
    {
        bool SaitTraiter(Noeud noeud);
        List<ReferenceLocalisee> Extraire(Noeud noeud);
    }
}
