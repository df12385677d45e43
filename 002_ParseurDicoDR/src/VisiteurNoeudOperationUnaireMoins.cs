using System;
using System.Globalization;

using Framework.Commun;

namespace ParseurDicoDR
{
	// permet d'évaluer un noeud opération unaire "moins", c'est à dire ayant un opérateur "-"
	public class VisiteurNoeudOperationUnaireMoins : VisiteurNoeudBase, IVisiteurNoeud
	{
        // construit une instance pour un visiteur de noeud optération unaire "moins"
        public VisiteurNoeudOperationUnaireMoins(int millesime) : base(millesime) { }

        public bool SaitVisiter(Noeud noeudAVisiter)
		{
			NoeudOperationUnaire noeud = noeudAVisiter as NoeudOperationUnaire;

			return noeud != null && noeud.Operateur == OperateurUnaireEnum.Moins;
		}

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (SaitVisiter(noeudAVisiter) != true)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
			}

			BundleResult<object> bundleEvaluationRef = new BundleResult<object>();

			NoeudOperationUnaire noeudOpUnaire = noeudAVisiter as NoeudOperationUnaire;

			BundleResult<object> bundleEvalOperande = evaluateur.Evaluer(noeudOpUnaire.Operande);
			// Operand errors are copied first, so the returned bundle carries them whether or not
			// the negation is applied.
			BundleResultOutil.TransfererErreurs(bundleEvalOperande, bundleEvaluationRef);
			// on continue alors valeurNoeud n'est pas valide, mais permet de collecter les erreurs du sous arbre en une foi
			// lors de multiples utilisations successives du validateur (par exemple ajouter une erreur si aucune erreur)
			if (bundleEvaluationRef.Status != NiveauErreurEnum.Fatal)
			{
				// The declared type of the operand node picks the conversion, not the runtime type
				// of its value. An Entier operand holding 2.5 is rounded by Convert.ToInt32 to 2
				// before it is negated.
				switch (noeudOpUnaire.Operande.Type)
				{
					case TypeReferenceEnum.Entier:
					case TypeReferenceEnum.Valeur:
						bundleEvaluationRef.Result = -Convert.ToInt32(bundleEvalOperande.Result, CultureInfo.InvariantCulture);
						break;
					case TypeReferenceEnum.Decimal:
						bundleEvaluationRef.Result = -Convert.ToDecimal(bundleEvalOperande.Result, CultureInfo.InvariantCulture);
						break;
					case TypeReferenceEnum.Chaine:
						// Strings and undetermined types add an error and leave Result unset, so
						// the caller gets errors but no value.
						bundleEvaluationRef.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Operateur non applicable à une chaine", this.GetType().Name));
						break;
					// un cas qui ne devrait pas arriver (mais permet de le detecter (et de silencer le warning du compilateur)
					case TypeReferenceEnum.NonDefini:
					default:
						bundleEvaluationRef.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Impossible de déterminer le type du résultat de l'opération en fonction des operandes", this.GetType().Name));
						break;
				}
			}
			else
			{
				// When the operand is fatal, this error is added on top of the ones already
				// transferred from the operand.
				bundleEvaluationRef.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Impossible d'evaluer l'operande", this.GetType().Name));
			}
			return bundleEvaluationRef;
		}
	}
}
