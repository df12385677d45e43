/*
 * Has the same SaitVisiter and Visiter pair as IVisiteurNoeud, but this Visiter takes no
 * IEvaluateur.
 */
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface IVisteurNoeud
    {
        bool SaitVisiter(Noeud noeudAVisiter);
        BundleResult<object> Visiter(Noeud noeudAVisiter);
    }
}
