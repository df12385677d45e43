/*
 * Evaluates a strict greater-than node for binary nodes with the Superieur operator. The operands'
 * declared types are combined into one result type, both values are fetched from the evaluator,
 * and they are compared as int, decimal, case-insensitive string or date. Errors from the operands
 * are merged into the returned bundle and block the comparison, so the bundle ends with a Boolean
 * or an error.
 */
namespace ParseurDicoDR
{
	using Framework.Commun;
	using System;
	using System.Globalization;

	public class VisiteurNoeudOperationBinaireSuperieur : VisiteurNoeudBase, IVisiteurNoeud
	{
		public VisiteurNoeudOperationBinaireSuperieur(int millesime) :
			base(millesime)
		{
		}

		public bool SaitVisiter(Noeud noeudAVisiter)
		{
			return noeudAVisiter is NoeudOperationBinaire noeudOperationBinaire && noeudOperationBinaire.Operateur == OperateurBinaireEnum.Superieur;
		}

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (!this.SaitVisiter(noeudAVisiter))
				throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));

			BundleResult<object> result = new BundleResult<object>();
			NoeudOperationBinaire noeudOperationBinaire = (NoeudOperationBinaire)noeudAVisiter;

			// The common type is the bits both declared types share; NonDefini means no comparison
			// and no evaluation.
			if (InfererTypeResultat(noeudOperationBinaire.OperandeGauche.Type, noeudOperationBinaire.OperandeDroit.Type, out TypeReferenceEnum typeResultat))
			{
				BundleResult<object> bundleOperandeGauche = evaluateur.Evaluer(noeudOperationBinaire.OperandeGauche);
				BundleResult<object> bundleOperandeDroit = evaluateur.Evaluer(noeudOperationBinaire.OperandeDroit);
				BundleResultOutil.TransfererErreurs(bundleOperandeGauche, result);
				BundleResultOutil.TransfererErreurs(bundleOperandeDroit, result);
				// The comparison runs only when no operand contributed an Erreur-level status.
				if (result.Status != NiveauErreurEnum.Erreur)
					switch (typeResultat)
					{
						case TypeReferenceEnum.Entier:
						case TypeReferenceEnum.Valeur:
							// Values are compared as int, so a value beyond the int range makes
							// Convert.ToInt32 throw instead of adding an error.
							result.Result = Convert.ToInt32(bundleOperandeGauche.Result, CultureInfo.InvariantCulture) > Convert.ToInt32(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
							break;

						case TypeReferenceEnum.Decimal:
							result.Result = Convert.ToDecimal(bundleOperandeGauche.Result, CultureInfo.InvariantCulture) > Convert.ToDecimal(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
							break;

						case TypeReferenceEnum.Chaine:
							// The comparison uses culture rules with case ignored, so "Banana" is
							// greater than "apple".
							result.Result = String.Compare(Convert.ToString(bundleOperandeGauche.Result, CultureInfo.InvariantCulture), Convert.ToString(bundleOperandeDroit.Result, CultureInfo.InvariantCulture), true, CultureInfo.InvariantCulture) > 0;
							break;

						case TypeReferenceEnum.Date:
							// Both dates pass through the same conversion helper before the >
							// test.
							result.Result = BidouillesOutil.ConertirObjetEnDateTime(bundleOperandeGauche.Result) > BidouillesOutil.ConertirObjetEnDateTime(bundleOperandeDroit.Result);
							break;

						case TypeReferenceEnum.NonDefini:
						// Any combined type without its own case lands here with an error and no
						// value.
						default:
							result.AjouterErreur(String.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Impossible de déterminer le type du résultat de l'opération en fonction des operandes", this.GetType().Name));
							break;
					}
				else
					result.AjouterErreur(String.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Impossible d'evaluer un des operandes", this.GetType().Name));
			}
			else
				result.AjouterErreur(String.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Impossible de déterminer le type du résultat de l'opération en fonction des operandes", this.GetType().Name));
			return result;
		}

		static private bool InfererTypeResultat(TypeReferenceEnum typeOperande1, TypeReferenceEnum typeOperande2, out TypeReferenceEnum typeResultat)
		{
			typeResultat = typeOperande1 & typeOperande2;
			return typeResultat != TypeReferenceEnum.NonDefini;
		}
	}
}
