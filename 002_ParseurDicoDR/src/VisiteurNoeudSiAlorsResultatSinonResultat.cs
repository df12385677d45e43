using System;
using System.Globalization;

using Framework.Commun;

namespace ParseurDicoDR
{
    // permet d'évaluer un noeud Si Alors résultat Sinon résultat
    public class VisiteurNoeudSiAlorsResultatSinonResultat : VisiteurNoeudBase, IVisiteurNoeud
    {
        // construit une instance pour un visiteur de noeud optération unaire Si Alors résultat Sinon résultat
        public VisiteurNoeudSiAlorsResultatSinonResultat(int millesime) : base(millesime) { }

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudSiAlorsResultatSinonResultat;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (SaitVisiter(noeudAVisiter) != true)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            NoeudSiAlorsResultatSinonResultat noeudSimple = noeudAVisiter as NoeudSiAlorsResultatSinonResultat;

            BundleResult<object> bundleEvalCondition = evaluateur.Evaluer(noeudSimple.Condition);
            BundleResult<object> bundleEvalAlorsSinon = null;

            // A fatal condition is returned as is, as in the other si forms. A non-bool Result
            // makes the cast throw.
            if (bundleEvalCondition.Status == NiveauErreurEnum.Fatal)
            {
                return bundleEvalCondition;
            }
            if (bundleEvalCondition.Result != null && (bool)bundleEvalCondition.Result)
            {
                bundleEvalAlorsSinon = evaluateur.Evaluer(noeudSimple.InstructionAlors);
            }
            else
            {
                bundleEvalAlorsSinon = evaluateur.Evaluer(noeudSimple.InstructionSinon);
            }

            // Condition errors, fatal ones included, are appended to the branch result.
            BundleResultOutil.TransfererErreurs(bundleEvalCondition, bundleEvalAlorsSinon);

            return bundleEvalAlorsSinon;
        }
    }
}
