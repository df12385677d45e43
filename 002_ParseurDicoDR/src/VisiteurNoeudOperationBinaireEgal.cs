/*
 * Evaluates an equality node of an expression tree. Only binary nodes whose operator is Egal are
 * accepted. A common type is inferred from the two operands' declared types, and the evaluator is
 * then asked for both values, which are compared as int, decimal, case-insensitive string or date.
 * Errors from either operand are copied into the returned bundle and stop the comparison, so the
 * bundle holds either a Boolean or an added error.
 */
namespace ParseurDicoDR
{
	using Framework.Commun;
	using System;
	using System.Globalization;

	public class VisiteurNoeudOperationBinaireEgal : VisiteurNoeudBase, IVisiteurNoeud
	{
		public VisiteurNoeudOperationBinaireEgal(int millesime) :
			base(millesime)
		{
		}

		public bool SaitVisiter(Noeud noeudAVisiter)
		{
			return noeudAVisiter is NoeudOperationBinaire noeudOperationBinaire && noeudOperationBinaire.Operateur == OperateurBinaireEnum.Egal;
		}

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			// Visiter must only receive nodes that SaitVisiter accepts; any other node throws
			// instead of producing an error bundle.
			if (!this.SaitVisiter(noeudAVisiter))
				throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", this.GetType().FullName, noeudAVisiter.GetType().FullName));

			BundleResult<object> result = new BundleResult<object>();
			NoeudOperationBinaire noeudOperationBinaire = noeudAVisiter as NoeudOperationBinaire;

			// The type is inferred from the operands' declared types before either operand is
			// evaluated, so a mismatch adds an error and evaluates nothing.
			if (InfererTypeResultat(noeudOperationBinaire.OperandeGauche.Type, noeudOperationBinaire.OperandeDroit.Type, out TypeReferenceEnum typeResultat))
			{
				BundleResult<object> bundleOperandeGauche = evaluateur.Evaluer(noeudOperationBinaire.OperandeGauche);
				BundleResult<object> bundleOperandeDroit = evaluateur.Evaluer(noeudOperationBinaire.OperandeDroit);
				// Both operands are evaluated before their errors are merged, so a failing left
				// side does not stop the right side from running.
				BundleResultOutil.TransfererErreurs(bundleOperandeGauche, result);
				BundleResultOutil.TransfererErreurs(bundleOperandeDroit, result);
				// Only an Erreur-level status blocks the comparison; any other status copied from
				// the operands lets it run.
				if (result.Status != NiveauErreurEnum.Erreur)
					switch (typeResultat)
					{
						case TypeReferenceEnum.Entier:
						case TypeReferenceEnum.Valeur:
							// Entier and Valeur both compare as int, and Convert.ToInt32 rounds a
							// fractional value to the nearest even integer, so 2.5 and 2 compare
							// equal.
							result.Result = Convert.ToInt32(bundleOperandeGauche.Result, CultureInfo.InvariantCulture) == Convert.ToInt32(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
							break;

						case TypeReferenceEnum.Decimal:
							result.Result = Convert.ToDecimal(bundleOperandeGauche.Result, CultureInfo.InvariantCulture) == Convert.ToDecimal(bundleOperandeDroit.Result, CultureInfo.InvariantCulture);
							break;

						case TypeReferenceEnum.Chaine:
							// Case is ignored with an ordinal comparison, so "abc" equals "ABC".
							result.Result = Convert.ToString(bundleOperandeGauche.Result, CultureInfo.InvariantCulture).Equals(Convert.ToString(bundleOperandeDroit.Result, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
							break;

						case TypeReferenceEnum.Date:
							result.Result = BidouillesOutil.ConertirObjetEnDateTime(bundleOperandeGauche.Result) == BidouillesOutil.ConertirObjetEnDateTime(bundleOperandeDroit.Result);
							break;

						case TypeReferenceEnum.NonDefini:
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

		/// <summary>
		/// The inferred type keeps only the bits the two declared types share, so two identical
		/// types yield that same type; the method returns false only when the result is NonDefini.
		/// </summary>
		static private bool InfererTypeResultat(TypeReferenceEnum typeOperande1, TypeReferenceEnum typeOperande2, out TypeReferenceEnum typeResultat)
		{
			typeResultat = typeOperande1 & typeOperande2;
			return typeResultat != TypeReferenceEnum.NonDefini;
		}
	}
}
