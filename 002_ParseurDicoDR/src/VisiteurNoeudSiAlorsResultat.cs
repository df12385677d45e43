/*
 * Evaluates an if-then with no else part. The condition is evaluated, and the instruction is
 * evaluated only when the condition is true; otherwise an empty bundle takes its place. The
 * condition's messages are copied into the returned bundle, except when the condition is fatal, in
 * which case the condition's bundle is returned as is.
 */
using System;
using System.Globalization;

using Framework.Commun;

namespace ParseurDicoDR
{
    // permet d'évaluer un noeud Si Alors résultat
    public class VisiteurNoeudSiAlorsResultat : VisiteurNoeudBase, IVisiteurNoeud
    {
        // construit une instance pour un visiteur de noeud optération unaire Si Alors résultat
        public VisiteurNoeudSiAlorsResultat(int millesime) : base(millesime) { }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudSiAlorsResultat;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (SaitVisiter(noeudAVisiter) != true)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudSiAlorsResultat noeudSimple = noeudAVisiter as NoeudSiAlorsResultat;

            BundleResult<object> bundleEvalCondition = evaluateur.Evaluer(noeudSimple.Condition);
            if (bundleEvalCondition.Status != NiveauErreurEnum.Fatal)
            {
                BundleResult<object> bundleEvalAlors = null;
                // Null counts as false. A non-bool result makes the cast throw
                // InvalidCastException.
                if (bundleEvalCondition.Result != null && (bool)bundleEvalCondition.Result)
                {
                    bundleEvalAlors = evaluateur.Evaluer(noeudSimple.Instruction);
                }
                else
                {
                    // A fresh bundle is needed on the false path so the condition's messages still
                    // have a bundle to be copied into.
                    bundleEvalAlors = new BundleResult<object>();
                }

                BundleResultOutil.TransfererErreurs(bundleEvalCondition, bundleEvalAlors);

                return bundleEvalAlors;
            }
            else
            {
                return bundleEvalCondition;
            }
        }
    }
}
