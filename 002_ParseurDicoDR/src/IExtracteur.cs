/*
 * Contract that lists the ReferenceLocalisee entries a given Noeud depends on.
 */
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public interface IExtracteur
    {
        List<ReferenceLocalisee> ExtraireDependances(Noeud noeud);
    }
}
