/*
 * Evaluates a checked-box test: the wrapped reference is evaluated through the shared evaluator,
 * and its value is turned into a bool, with a missing value counting as unchecked.
 */
using System;
using System.Globalization;

using Framework.Commun;

namespace ParseurDicoDR
{
    // permet d'évaluer un noeud Coche
    public class VisiteurNoeudOperationUnaireEstCoche : VisiteurNoeudBase, IVisiteurNoeud
    {
        // construit une instance pour un visiteur de noeud optération unaire est coché
        public VisiteurNoeudOperationUnaireEstCoche(int millesime) : base(millesime) { }
        
        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudFonctionEstCocheReference;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            BundleResult<object> resultatEvaluation;
            // This guard rejects any node that SaitVisiter refuses, so the `as` cast on the next
            // step never yields null.
            if (SaitVisiter(noeudAVisiter) != true)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            BundleResult<object> bundleEvaluationRef = evaluateur.Evaluer((noeudAVisiter as NoeudFonctionEstCocheReference).Parametre);

            if (bundleEvaluationRef.IsOk)
            {
                // Convert.ToBoolean maps a number to true when it is non-zero, and a string only
                // from "True" or "False"; any other string throws FormatException. Only this bool
                // is carried into the new bundle.
                bool valeurResultat = (bundleEvaluationRef.Result != null ? Convert.ToBoolean(bundleEvaluationRef.Result, CultureInfo.InvariantCulture) : false);
                resultatEvaluation = new BundleResult<object>() { Result = valeurResultat };
            }
			else
			{
				resultatEvaluation = bundleEvaluationRef;
			}

			return resultatEvaluation;
		}
	}
}
