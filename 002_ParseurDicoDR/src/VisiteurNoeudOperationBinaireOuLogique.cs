/*
 * Evaluates a logical OR with short-circuiting. The left operand is evaluated and converted to a
 * Boolean. The right operand is evaluated and ORed in only when the left value is false and the
 * bundle is still OK.
 */
namespace ParseurDicoDR
{
	using Framework.Commun;
	using System;
	using System.Globalization;

	public class VisiteurNoeudOperationBinaireOuLogique : VisiteurNoeudBase, IVisiteurNoeud
	{
		public VisiteurNoeudOperationBinaireOuLogique(int millesime) :
			base(millesime)
		{
		}

		public bool SaitVisiter(Noeud noeudAVisiter)
		{
			return noeudAVisiter is NoeudOperationBinaire noeudOperationBinaire && noeudOperationBinaire.Operateur == OperateurBinaireEnum.OuLogique;
		}

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (!this.SaitVisiter(noeudAVisiter))
				throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));

			BundleResult<object> result = new BundleResult<object>();
			NoeudOperationBinaire noeudOperationBinaire = (NoeudOperationBinaire)noeudAVisiter;

			BundleResult<object> bundleOperandeGauche = evaluateur.Evaluer(noeudOperationBinaire.OperandeGauche);
			// The conversion happens before errors are checked, so the left Result is converted
			// even when its evaluation failed.
			bool operandeGauche = Convert.ToBoolean(bundleOperandeGauche.Result, CultureInfo.InvariantCulture);
			BundleResultOutil.TransfererErreurs(bundleOperandeGauche, result);
			if (!operandeGauche && result.IsOk)
			{
				BundleResult<object> bundleOperandeDroit = evaluateur.Evaluer(noeudOperationBinaire.OperandeDroit);
				BundleResultOutil.TransfererErreurs(bundleOperandeDroit, result);
				operandeGauche |= Convert.ToBoolean(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
			}
			// Result is assigned on every path, including after operand errors, so callers must
			// read the bundle status to tell a real false from a failure.
			result.Result = operandeGauche;
			return result;
		}
	}
}
