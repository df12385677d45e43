/*
 * Node visitor that evaluates the Noeud values it accepts, receiving an IEvaluateur in each
 * Visiter call.
 */
using Framework.Commun;

namespace ParseurDicoDR
{
    public interface IVisiteurNoeud
    {
        bool SaitVisiter(Noeud noeudAVisiter);
        BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur);
    }
}
