/*
 * Evaluates the opposite of a checked-box test: the wrapped reference is evaluated, and the result
 * is true when its value is null or converts to false.
 */
using System;
using System.Globalization;

using Framework.Commun;

namespace ParseurDicoDR
{
    // permet d'évaluer un noeud Non Coche
    public class VisiteurNoeudOperationUnaireEstNonCoche : VisiteurNoeudBase, IVisiteurNoeud
    {
        // construit une instance pour un visiteur de noeud optération unaire est non coché
        public VisiteurNoeudOperationUnaireEstNonCoche(int millesime) : base(millesime) { }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionEstNonCocheReference;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			BundleResult<object> resultatEvaluation;

			if (SaitVisiter(noeudAVisiter) != true)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
			}

			BundleResult<object> bundleEvaluationRef = evaluateur.Evaluer((noeudAVisiter as NoeudFonctionEstNonCocheReference).Parametre);
            
			if(bundleEvaluationRef.IsOk)
			{
				// Null counts as unchecked and so yields true; for example, a value of 0 gives
				// true and a value of 1 gives false.
				bool valeurResultat = bundleEvaluationRef.Result == null || Convert.ToBoolean(bundleEvaluationRef.Result, CultureInfo.InvariantCulture) != true;
				resultatEvaluation = new BundleResult<object>() { Result = valeurResultat};
			}
			else
			{
                // On a failed evaluation, the operand's bundle is returned unchanged, with its
                // errors and whatever Result it holds.
                resultatEvaluation = bundleEvaluationRef;
            }

			return resultatEvaluation;
			
		}
	}
}
