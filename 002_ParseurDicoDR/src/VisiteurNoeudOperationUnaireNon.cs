using System;
using System.Globalization;

using Framework.Commun;

namespace ParseurDicoDR
{
	// permet d'évaluer un noeud opération unaire "non", c'est à dire ayant un opérateur "!"
	public class VisiteurNoeudOperationUnaireNon : VisiteurNoeudBase, IVisiteurNoeud
	{
        // construit une instance pour un visiteur de noeud optération unaire "non"
        public VisiteurNoeudOperationUnaireNon(int millesime) : base(millesime) { }

        public bool SaitVisiter(Noeud noeudAVisiter)
		{
			NoeudOperationUnaire noeud = noeudAVisiter as NoeudOperationUnaire;

			return noeud != null && noeud.Operateur == OperateurUnaireEnum.Non;
		}

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			BundleResult<object> resultatEvaluation;
			if (SaitVisiter(noeudAVisiter) != true)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
			}

			NoeudOperationUnaire noeudOpUnaire = noeudAVisiter as NoeudOperationUnaire;

            BundleResult<object> bundleEvalOperande = evaluateur.Evaluer(noeudOpUnaire.Operande);
			// Only a fatal status stops evaluation. Lesser operand messages are carried into the
			// new bundle.
			if (bundleEvalOperande.Status != NiveauErreurEnum.Fatal)
			{
				// Convert.ToBoolean turns a null result into false, so a null operand yields true.
				// A string other than a boolean literal throws.
				resultatEvaluation = new BundleResult<object>() { Result = !Convert.ToBoolean(bundleEvalOperande.Result, CultureInfo.InvariantCulture) };
				BundleResultOutil.TransfererErreurs(bundleEvalOperande, resultatEvaluation);
			}
			else
			{
				resultatEvaluation = bundleEvalOperande;
            }
			return resultatEvaluation;
		}
	}
}
