/*
 * Evaluates a less-than-or-equal node for binary nodes with the InferieurOuEgal operator. The
 * operands' declared types are combined into one result type, and both operand values are then
 * fetched from the evaluator and compared as int, decimal, string or date according to that type.
 * Operand errors travel into the returned bundle and prevent the comparison.
 */
namespace ParseurDicoDR
{
	using Framework.Commun;
	using System;
	using System.Globalization;

	public class VisiteurNoeudOperationBinaireInferieurOuEgal : VisiteurNoeudBase, IVisiteurNoeud
	{
		public VisiteurNoeudOperationBinaireInferieurOuEgal(int millesime) :
			base(millesime)
		{
		}

		public bool SaitVisiter(Noeud noeudAVisiter)
		{
			return noeudAVisiter is NoeudOperationBinaire noeudOperationBinaire && noeudOperationBinaire.Operateur == OperateurBinaireEnum.InferieurOuEgal;
		}

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (!this.SaitVisiter(noeudAVisiter))
				throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));

			BundleResult<object> result = new BundleResult<object>();
			NoeudOperationBinaire noeudOperationBinaire = (NoeudOperationBinaire)noeudAVisiter;

			// Inference looks only at the declared node types; the evaluator is asked for the
			// operand values only after inference succeeds.
			if (InfererTypeResultat(noeudOperationBinaire.OperandeGauche.Type, noeudOperationBinaire.OperandeDroit.Type, out TypeReferenceEnum typeResultat))
			{
				BundleResult<object> bundleOperandeGauche = evaluateur.Evaluer(noeudOperationBinaire.OperandeGauche);
				BundleResult<object> bundleOperandeDroit = evaluateur.Evaluer(noeudOperationBinaire.OperandeDroit);
				// Errors from both operands are merged before the status check, so a failure on
				// either side blocks the comparison.
				BundleResultOutil.TransfererErreurs(bundleOperandeGauche, result);
				BundleResultOutil.TransfererErreurs(bundleOperandeDroit, result);
				if (result.Status != NiveauErreurEnum.Erreur)
					switch (typeResultat)
					{
						case TypeReferenceEnum.Entier:
						case TypeReferenceEnum.Valeur:
							// For example, 3 and 3 give true here, whereas the strict Inferieur
							// visitor gives false.
							result.Result = Convert.ToInt32(bundleOperandeGauche.Result, CultureInfo.InvariantCulture) <= Convert.ToInt32(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
							break;

						case TypeReferenceEnum.Decimal:
							result.Result = Convert.ToDecimal(bundleOperandeGauche.Result, CultureInfo.InvariantCulture) <= Convert.ToDecimal(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
							break;

						case TypeReferenceEnum.Chaine:
							// A zero from the case-insensitive invariant comparison counts as
							// true, so "Abc" <= "aBC" holds.
							result.Result = String.Compare(Convert.ToString(bundleOperandeGauche.Result, CultureInfo.InvariantCulture), Convert.ToString(bundleOperandeDroit.Result, CultureInfo.InvariantCulture), true, CultureInfo.InvariantCulture) <= 0;
							break;

						case TypeReferenceEnum.Date:
							// Both values pass through the same conversion helper before the <=
							// test.
							result.Result = BidouillesOutil.ConertirObjetEnDateTime(bundleOperandeGauche.Result) <= BidouillesOutil.ConertirObjetEnDateTime(bundleOperandeDroit.Result);
							break;

						case TypeReferenceEnum.NonDefini:
						default:
							// A combined type with no case here adds an error and leaves Result
							// unset.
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
