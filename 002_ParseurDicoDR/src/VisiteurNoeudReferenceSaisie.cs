/*
 * Evaluates an entered reference by handing its declaration, its reference and the node itself to
 * the value provider, which builds the whole result bundle; unlike the other visitors, it takes no
 * millesime.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

using Framework.Commun;

namespace ParseurDicoDR
{
	// permet d'évaluer un noeud référence saisie
	public class VisiteurNoeudReferenceSaisie : IVisiteurNoeud
	{
		private readonly IFournisseurValeurs fournisseurValeurs;

		// construit une instance pour un visiteur de noeud référence Saisie
		public VisiteurNoeudReferenceSaisie(IFournisseurValeurs fournisseurValeurs)
		{
			this.fournisseurValeurs = fournisseurValeurs;
		}

		public bool SaitVisiter(Noeud noeudAVisiter)
		{
			return noeudAVisiter is NoeudReferenceSaisie;
		}

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (SaitVisiter(noeudAVisiter) != true)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

			NoeudReferenceSaisie noeudRefSaisie = (NoeudReferenceSaisie)noeudAVisiter;

			// Declaration and Reference are read from the base Noeud, and the typed node is passed
			// along as well; the guard above makes the cast before this step always succeed.
			return this.fournisseurValeurs.ObtenirUneValeurSaisie(noeudAVisiter.Declaration, noeudAVisiter.Reference, noeudRefSaisie);
		}
	}
}
