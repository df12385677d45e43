/*
 * Evaluates a subtraction node for binary nodes with the Soustraction operator. A common type is
 * inferred from the two operands' declared types, both operands are evaluated through the
 * evaluator, and the difference is stored as an int or a decimal. Strings and any other combined
 * type, dates included, produce an error instead. Errors from the operands are merged into the
 * returned bundle and prevent the subtraction.
 */
namespace ParseurDicoDR
{
	using Framework.Commun;
	using System;
	using System.Globalization;

	public class VisiteurNoeudOperationBinaireSoustraction : VisiteurNoeudBase, IVisiteurNoeud
	{
		public VisiteurNoeudOperationBinaireSoustraction(int millesime) :
			base(millesime)
		{
		}

		public bool SaitVisiter(Noeud noeudAVisiter)
		{
			return noeudAVisiter is NoeudOperationBinaire noeudOperationBinaire && noeudOperationBinaire.Operateur == OperateurBinaireEnum.Soustraction;
		}

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (!this.SaitVisiter(noeudAVisiter))
				throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));

			BundleResult<object> result = new BundleResult<object>();
			NoeudOperationBinaire noeudOperationBinaire = (NoeudOperationBinaire)noeudAVisiter;

			// Inference uses the declared types only and precedes evaluation, so incompatible
			// operands are reported without being evaluated.
			if (InfererTypeResultat(noeudOperationBinaire.OperandeGauche.Type, noeudOperationBinaire.OperandeDroit.Type, out TypeReferenceEnum typeResultat))
			{
				BundleResult<object> bundleOperandeGauche = evaluateur.Evaluer(noeudOperationBinaire.OperandeGauche);
				BundleResult<object> bundleOperandeDroit = evaluateur.Evaluer(noeudOperationBinaire.OperandeDroit);
				BundleResultOutil.TransfererErreurs(bundleOperandeGauche, result);
				BundleResultOutil.TransfererErreurs(bundleOperandeDroit, result);
				// An Erreur-level status from either operand skips the switch and adds a generic
				// evaluation error.
				if (result.Status != NiveauErreurEnum.Erreur)
					switch (typeResultat)
					{
						case TypeReferenceEnum.Entier:
						case TypeReferenceEnum.Valeur:
							// Entier and Valeur both subtract as int; for example, 7 - 10 gives
							// -3.
							result.Result = Convert.ToInt32(bundleOperandeGauche.Result, CultureInfo.InvariantCulture) - Convert.ToInt32(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
							break;

						case TypeReferenceEnum.Decimal:
							// Decimal subtraction keeps the decimal scale, so 5.50 - 2.25 gives
							// 3.25.
							result.Result = Convert.ToDecimal(bundleOperandeGauche.Result, CultureInfo.InvariantCulture) - Convert.ToDecimal(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
							break;

						case TypeReferenceEnum.Chaine:
							// Strings have no subtraction, so an error is added and Result stays
							// unset.
							result.AjouterErreur(String.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Operation impossible sur des chaines", this.GetType().Name));
							break;

						case TypeReferenceEnum.NonDefini:
						// Date has no case here, so a Date type also ends in this error.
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
