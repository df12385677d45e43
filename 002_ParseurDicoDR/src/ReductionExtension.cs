/*
 * Returns the node built earlier for a child reduction, stored as a BundleResult in its Tag.
 */
using Framework.Commun;
using GOLD;

namespace ParseurDicoDR
{
    public static class ReductionExtension
    {
        public static Noeud ObtenirNoeudEnfant(this Reduction reduction, int indice)
        {
            return ((reduction[indice].Data as Reduction).Tag as BundleResult<Noeud>).Result;
        }
    }
}
