/*
 * Evaluates a logical AND with short-circuiting. The left operand is evaluated first and converted
 * to a Boolean. The right operand is evaluated only when the left one is true or has reported an
 * error, and errors from both are merged into the returned bundle.
 */
namespace ParseurDicoDR
{
	using Framework.Commun;
	using System;
	using System.Globalization;

	public class VisiteurNoeudOperationBinaireEtLogique : VisiteurNoeudBase, IVisiteurNoeud
	{
		public VisiteurNoeudOperationBinaireEtLogique(int millesime) :
			base(millesime)
		{
		}

		public bool SaitVisiter(Noeud noeudAVisiter)
		{
			return noeudAVisiter is NoeudOperationBinaire noeudOperationBinaire && noeudOperationBinaire.Operateur == OperateurBinaireEnum.EtLogique;
		}

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (!this.SaitVisiter(noeudAVisiter))
				throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));

			BundleResult<object> result = new BundleResult<object>();
			NoeudOperationBinaire noeudOperationBinaire = (NoeudOperationBinaire)noeudAVisiter;

			BundleResult<object> bundleOperandeGauche = evaluateur.Evaluer(noeudOperationBinaire.OperandeGauche);
			BundleResultOutil.TransfererErreurs(bundleOperandeGauche, result);
			// When the left value converts to false without an error, false is returned at once;
			// for example, 0 or "false" skips the right operand.
			if ((bundleOperandeGauche.Status != NiveauErreurEnum.Erreur) && (!Convert.ToBoolean(bundleOperandeGauche.Result, CultureInfo.InvariantCulture)))
			{
				result.Result = false;
				return result;
			}

			BundleResult<object> bundleOperandeDroit = evaluateur.Evaluer(noeudOperationBinaire.OperandeDroit);
			BundleResultOutil.TransfererErreurs(bundleOperandeDroit, result);
			// The right operand's Boolean becomes the result only if neither side reported an
			// error; otherwise Result stays unset.
			if (result.Status != NiveauErreurEnum.Erreur)
				result.Result = Convert.ToBoolean(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
			return result;
		}
	}
}
