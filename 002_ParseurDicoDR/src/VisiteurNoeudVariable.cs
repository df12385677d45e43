/*
 * Resolves named variables in formulas. VisiteurNoeudVariable accepts any NoeudVariable and
 * forwards it to the first visitor in its list whose SaitVisiter matches the variable's Valeur,
 * compared without regard to case. Each specialised visitor returns a value taken from
 * BouchonsOutil or a literal, without calling the evaluator. Any failure during that lookup or
 * evaluation is rethrown as an ApplicationException naming the declaration, reference and
 * variable. The classes implementing IVisteurNoeud take no evaluator and return literal results of
 * their own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

using Framework.Commun;

namespace ParseurDicoDR
{
    // visiteur de noeud variable, délègue l'évaluation au visiteur spécialisé qui connait la variable
    public class VisiteurNoeudVariable : IVisiteurNoeud
    {
        /// <summary>
        /// The same provider instance is also handed to every specialised visitor.
        /// </summary>
        private IFournisseurValeurs fournisseurValeurs;

        /// <summary>
        /// Order matters: First stops at the earliest visitor whose SaitVisiter is true, so if two
        /// visitors matched the same name, the one added earlier would win.
        /// </summary>
        private List<IVisiteurNoeud> visiteursSpecialises = new List<IVisiteurNoeud>();

        // construit une instance pour un visiteur de noeud variable
        public VisiteurNoeudVariable(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
            
            // The list is filled only in this constructor, so supporting a new variable means
            // adding its visitor here.
            visiteursSpecialises.Add(new VisiteurNoeudVariablePersonnesACharge(fournisseurValeurs));
            visiteursSpecialises.Add(new VisiteurNoeudVariableSAA2047Suisse(fournisseurValeurs));
            visiteursSpecialises.Add(new VisiteurNoeudVariableListeDeclarants(fournisseurValeurs));
            visiteursSpecialises.Add(new VisiteurNoeudVariableCategorieRevenu2047ACA(fournisseurValeurs));
            visiteursSpecialises.Add(new VisiteurNoeudVariableTauxCSG(fournisseurValeurs));
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudVariable;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (SaitVisiter(noeudAVisiter) != true)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
			}

			BundleResult<object> resultat;
			try
			{
				// First throws InvalidOperationException when no visitor matches. That exception,
				// and any exception thrown by the chosen visitor's own Visiter, lands in the catch
				// below.
				resultat = this.visiteursSpecialises.First(v => v.SaitVisiter(noeudAVisiter)).Visiter(noeudAVisiter, evaluateur);
			}
			catch (Exception)
			{
				// Every caught exception is reported with this one message. For example, variable
				// $X on declaration D and reference R gives "Impossible d'évaluer la variable D.R
				// (aucun visiteur connu pour la valeur $X)".
				throw new ApplicationException(string.Format(CultureInfo.InvariantCulture, "Impossible d'évaluer la variable {0}.{1} (aucun visiteur connu pour la valeur {2})", noeudAVisiter.Declaration, noeudAVisiter.Reference, (noeudAVisiter as NoeudVariable).Valeur));
            }

			return resultat;
		}
    }

    /// <summary>
    /// Each specialised visitor repeats the NoeudVariable type test before the name check, so
    /// SaitVisiter returns false for non-variable nodes instead of throwing.
    /// </summary>
    public class VisiteurNoeudVariableCategorieRevenu2047ACA : IVisiteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;

        /// <summary>
        /// This name is compared with OrdinalIgnoreCase, so "$categorie_revenu_2047aca" also
        /// selects this visitor.
        /// </summary>
        private readonly string nomVariable = "$Categorie_Revenu_2047ACA";


        // construit une instance pour un visiteur de noeud Categorie_Revenu_2047ACA
        public VisiteurNoeudVariableCategorieRevenu2047ACA(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            NoeudVariable noeudVariable = noeudAVisiter as NoeudVariable;
            // A node whose Valeur is null makes Equals throw NullReferenceException; when reached
            // through VisiteurNoeudVariable, this becomes the ApplicationException raised there.
            return noeudVariable != null && noeudVariable.Valeur.Equals(nomVariable, StringComparison.OrdinalIgnoreCase);
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (SaitVisiter(noeudAVisiter) != true)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            // The result comes entirely from
            // BouchonsOutil.ValeurBouchonneeVariableCategorie_Revenu_2047ACA; neither the
            // evaluator nor the provider is consulted.
            return BouchonsOutil.ValeurBouchonneeVariableCategorie_Revenu_2047ACA;
        }
    }

    /// <summary>
    /// Matches the same variable name as VisiteurNoeudVariableCategorieRevenu2047ACA, but
    /// implements IVisteurNoeud and returns the literal string "[BOUCHON]" as its Result.
    /// </summary>
    public class VisiteurNoeudVariableCategorie_Revenu_2047ACA : IVisteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;

        private readonly string nomVariable = "$Categorie_Revenu_2047ACA";


        // construit une instance pour un visiteur de noeud Categorie_Revenu_2047ACA
        public VisiteurNoeudVariableCategorie_Revenu_2047ACA(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            NoeudVariable noeudVariable = noeudAVisiter as NoeudVariable;
            return noeudVariable != null && noeudVariable.Valeur.Equals(nomVariable, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes only the node, with no evaluator parameter.
        /// </summary>
        public BundleResult<object> Visiter(Noeud noeudAVisiter)
        {
            if (SaitVisiter(noeudAVisiter) != true)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }
            return new BundleResult<object>() { Result = "[BOUCHON]" };
        }
    }

    public class VisiteurNoeudVariableListeDeclarants : IVisiteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;

        private readonly string nomVariable = "$Liste_Declarants";
        // construit une instance pour un visiteur de noeud ListeDeclarants
        public VisiteurNoeudVariableListeDeclarants(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            NoeudVariable noeudVariable = noeudAVisiter as NoeudVariable;
            return noeudVariable != null && noeudVariable.Valeur.Equals(nomVariable, StringComparison.OrdinalIgnoreCase);
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (SaitVisiter(noeudAVisiter) != true)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            // Delegates to BouchonsOutil.ObtenirValeurVariable with the node, the same call used
            // for $PersACharg, and returns that helper's bundle as produced.
            return BouchonsOutil.ObtenirValeurVariable(noeudAVisiter as NoeudVariable);
        }
    }

    public class VisiteurNoeudVariablePersonnesACharge : IVisiteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;

        /// <summary>
        /// Like the other names, this one is matched without regard to case.
        /// </summary>
        private readonly string nomVariable = "$PersACharg";

        // construit une instance pour un visiteur de noeud PersonnesACharge
        public VisiteurNoeudVariablePersonnesACharge(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            NoeudVariable noeudVariable = noeudAVisiter as NoeudVariable;
            return noeudVariable != null && noeudVariable.Valeur.Equals(nomVariable, StringComparison.OrdinalIgnoreCase);
        }

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (SaitVisiter(noeudAVisiter) != true)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
			}

			// This is the same helper call as in the $Liste_Declarants visitor.
			return BouchonsOutil.ObtenirValeurVariable(noeudAVisiter as NoeudVariable);
		}
	}

	public class VisiteurNoeudVariableSAA2047Suisse : IVisiteurNoeud
	{
		private IFournisseurValeurs fournisseurValeurs;

		/// <summary>
		/// Only one of the five registered visitors can match this name, so its position in the
		/// list does not change the outcome.
		/// </summary>
		private readonly string nomVariable = "$SAA_2047Suisse";

		// construit une instance pour un visiteur de noeud SAA_2047Suisse
		public VisiteurNoeudVariableSAA2047Suisse(IFournisseurValeurs fournisseurValeurs)
		{
			this.fournisseurValeurs = fournisseurValeurs;
		}

		public bool SaitVisiter(Noeud noeudAVisiter)
		{
			NoeudVariable noeudVariable = noeudAVisiter as NoeudVariable;
			return noeudVariable != null && noeudVariable.Valeur.Equals(nomVariable, StringComparison.OrdinalIgnoreCase);
		}

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (SaitVisiter(noeudAVisiter) != true)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
			}

            // Only the Result of BouchonsOutil.ValeurBouchonneeTypeValeur is copied into a new
            // bundle, so no messages from that bundle reach the caller.
            return new BundleResult<object> { Result = BouchonsOutil.ValeurBouchonneeTypeValeur.Result };
        }
	}

    /// <summary>
    /// Shares the $SAA_2047Suisse name with VisiteurNoeudVariableSAA2047Suisse, but implements
    /// IVisteurNoeud and returns a fixed string Result.
    /// </summary>
    public class VisiteurNoeudVariableSAA_2047Suisse : IVisteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;

        private readonly string nomVariable = "$SAA_2047Suisse";

        // construit une instance pour un visiteur de noeud SAA_2047Suisse
        public VisiteurNoeudVariableSAA_2047Suisse(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            NoeudVariable noeudVariable = noeudAVisiter as NoeudVariable;
            return noeudVariable != null && noeudVariable.Valeur.Equals(nomVariable, StringComparison.OrdinalIgnoreCase);
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter)
        {
            if (SaitVisiter(noeudAVisiter) != true)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            return new BundleResult<object>() { Result = "[BOUCHON] Declarant 1" };
        }
    }

    public class VisiteurNoeudVariableTauxCSG : IVisiteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;

        private readonly string nomVariable = "$Taux_CSG";

        // construit une instance pour un visiteur de noeud Taux_CSG
        public VisiteurNoeudVariableTauxCSG(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            NoeudVariable noeudVariable = noeudAVisiter as NoeudVariable;
            return noeudVariable != null && noeudVariable.Valeur.Equals(nomVariable, StringComparison.OrdinalIgnoreCase);
        }

		public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
		{
			if (SaitVisiter(noeudAVisiter) != true)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
			}
			// The Result is the decimal 1 (1m), so consumers that test the runtime type see
			// System.Decimal.
			return new BundleResult<object>() { Result = 1m };
		}
	}

    /// <summary>
    /// Same name as VisiteurNoeudVariableTauxCSG, but its Result is the int 1 rather than the
    /// decimal 1m.
    /// </summary>
    public class VisiteurNoeudVariableTaux_CSG : IVisteurNoeud
    {
        private IFournisseurValeurs fournisseurValeurs;

        private readonly string nomVariable = "$Taux_CSG";

        // construit une instance pour un visiteur de noeud Taux_CSG
        public VisiteurNoeudVariableTaux_CSG(IFournisseurValeurs fournisseurValeurs)
        {
            this.fournisseurValeurs = fournisseurValeurs;
        }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            NoeudVariable noeudVariable = noeudAVisiter as NoeudVariable;
            return noeudVariable != null && noeudVariable.Valeur.Equals(nomVariable, StringComparison.OrdinalIgnoreCase);
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter)
        {
            if (SaitVisiter(noeudAVisiter) != true)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            // The Result is boxed as System.Int32; Convert.ToDecimal turns it into 1m wherever a
            // decimal is needed.
            return new BundleResult<object>() { Result = 1};
        }
    }
}
