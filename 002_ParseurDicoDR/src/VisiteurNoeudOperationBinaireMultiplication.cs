/*
 * Evaluates a multiplication node for binary nodes with the Multiplication operator. A common type
 * is inferred from the operands' declared types, both operands are evaluated, and an int or
 * decimal product is stored in the returned bundle. Strings are refused with an error, and so is
 * any other combined type, including dates, because no case handles them. Errors from the operands
 * are copied into the bundle and stop the calculation.
 */
namespace ParseurDicoDR
{
	using Framework.Commun;
	using System;
	using System.Globalization;

	public class VisiteurNoeudOperationBinaireMultiplication : VisiteurNoeudBase, IVisiteurNoeud
	{
		public VisiteurNoeudOperationBinaireMultiplication(int millesime) :
			base(millesime)
		{
		}

		public bool SaitVisiter(Noeud noeudAVisiter)
		{
			return noeudAVisiter is NoeudOperationBinaire noeudOperationBinaire && noeudOperationBinaire.Operateur == OperateurBinaireEnum.Multiplication;
		}

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (!this.SaitVisiter(noeudAVisiter))
				throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));

			BundleResult<object> result = new BundleResult<object>();
			NoeudOperationBinaire noeudOperationBinaire = noeudAVisiter as NoeudOperationBinaire;

			// The common type is the set of bits both declared types share; if that is NonDefini,
			// nothing is evaluated and an error is returned.
			if (InfererTypeResultat(noeudOperationBinaire.OperandeGauche.Type, noeudOperationBinaire.OperandeDroit.Type, out TypeReferenceEnum typeResultat))
			{
				BundleResult<object> bundleOperandeGauche = evaluateur.Evaluer(noeudOperationBinaire.OperandeGauche);
				BundleResult<object> bundleOperandeDroit = evaluateur.Evaluer(noeudOperationBinaire.OperandeDroit);
				BundleResultOutil.TransfererErreurs(bundleOperandeGauche, result);
				BundleResultOutil.TransfererErreurs(bundleOperandeDroit, result);
				// The product is computed only when no operand brought an Erreur-level status into
				// the bundle.
				if (result.Status != NiveauErreurEnum.Erreur)
					switch (typeResultat)
					{
						case TypeReferenceEnum.Entier:
						case TypeReferenceEnum.Valeur:
							// The int product is stored for both Entier and Valeur, for example 7
							// * 6 gives 42. Operands or a product outside the int range throw.
							result.Result = checked(Convert.ToInt32(bundleOperandeGauche.Result, CultureInfo.InvariantCulture) * Convert.ToInt32(bundleOperandeDroit.Result, CultureInfo.InvariantCulture));
							break;

						case TypeReferenceEnum.Decimal:
							// Decimal arithmetic throws OverflowException on overflow whatever the
							// checked context, and strings are parsed with the invariant culture;
							// for example, "2.5" times 4 gives 10.0.
							result.Result = Convert.ToDecimal(bundleOperandeGauche.Result, CultureInfo.InvariantCulture) * Convert.ToDecimal(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
							break;

						case TypeReferenceEnum.Chaine:
							// Strings cannot be multiplied, so an error is added and Result stays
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
