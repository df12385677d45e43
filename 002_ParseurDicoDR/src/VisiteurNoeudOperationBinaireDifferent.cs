using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    public class VisiteurNoeudOperationBinaireDifferent : VisiteurNoeudBase, IVisiteurNoeud
    {
        public VisiteurNoeudOperationBinaireDifferent(int millesime) : base(millesime)
        {
        }
        #region Methodes publiques

        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudOperationBinaire
                     && (noeudAVisiter as NoeudOperationBinaire).Operateur == OperateurBinaireEnum.Different;
        }

        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            BundleResult<object> resultat = new BundleResult<object>();

            NoeudOperationBinaire operation = noeudAVisiter as NoeudOperationBinaire;

            // Operands are evaluated only when a common type exists; otherwise only the type error
            // is returned.
            if (InfererTypeResultat(operation.OperandeGauche.Type, operation.OperandeDroit.Type, out TypeReferenceEnum typeResultat))
            {
                // on évalue l'operande gauche
                BundleResult<object> resultatEvaluateurGauche = evaluateur.Evaluer(operation.OperandeGauche);
                // on évalue l'operande droit
                BundleResult<object> resultatEvaluateurDroit = evaluateur.Evaluer(operation.OperandeDroit);
                // Transmet les erreurs
                BundleResultOutil.TransfererErreurs(resultatEvaluateurGauche, resultat);
                BundleResultOutil.TransfererErreurs(resultatEvaluateurDroit, resultat);

                if (resultat.Status != NiveauErreurEnum.ERROR)
                {
                    switch (typeResultat)
                    {
                        case TypeReferenceEnum.Entier:
                        case TypeReferenceEnum.Valeur:
                            // on realise l'operation entier 
                            resultat.Result = (Convert.ToInt32(resultatEvaluateurGauche.Result, CultureInfo.InvariantCulture) != Convert.ToInt32(resultatEvaluateurDroit.Result, CultureInfo.InvariantCulture));
                            break;
                        case TypeReferenceEnum.Decimal:
                            // on realise l'operation décimale 
                            resultat.Result = (Convert.ToDecimal(resultatEvaluateurGauche.Result, CultureInfo.InvariantCulture) != Convert.ToDecimal(resultatEvaluateurDroit.Result, CultureInfo.InvariantCulture));
                            break;
                        case TypeReferenceEnum.Chaine:
                            // on realise la comparaison de chaine
                            resultat.Result = (!Convert.ToString(resultatEvaluateurGauche.Result, CultureInfo.InvariantCulture).Equals(Convert.ToString(resultatEvaluateurDroit.Result, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase));
                            break;
                        case TypeReferenceEnum.Date:
                            // on compare les dates converties par l'outil commun
                            resultat.Result = BidouillesOutil.ConertirObjetEnDateTime(resultatEvaluateurGauche.Result) != BidouillesOutil.ConertirObjetEnDateTime(resultatEvaluateurDroit.Result);
                            break;
                        case TypeReferenceEnum.NonDefini:
                        default:
                            resultat.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Impossible de déterminer le type du résultat de l'opération en fonction des operandes", this.GetType().Name));
                            break;
                    }
                }
                else
                {
                    // The operands' own errors are already copied above; this line adds one more
                    // for the failed comparison.
                    resultat.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Impossible d'evaluer un des operandes", this.GetType().Name));
                }
            }
            else
            {
                resultat.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Impossible de déterminer le type du résultat de l'opération en fonction des operandes", this.GetType().Name));
            }
            return resultat;
        }

        private static bool InfererTypeResultat(TypeReferenceEnum typeOperande1, TypeReferenceEnum typeOperande2, out TypeReferenceEnum typeResultat)
        {
            // Si les deux operandes sont Numérique, on retourne un operande de même type (sauf si les deux operandes sont des valeurs).
            // Si les deux operandes sont numérique dont un est une valeur, on retourne l'operande est de type entier
            // Si les deux operandes sont alphanumérique, on retourne un resultat alphanumérique.
            // Si les deux operandes sont de types différents on retourne un résultat de type alphanumérique
            // Si un des deux operandes est de type non définis, on retourne le type d'operande du sens inverse.
            // Si les deux operandes sont indéfinis , on retourne un type indéfini.
            typeResultat = typeOperande1 & typeOperande2;
            // The bitwise AND keeps only flags shared by both types; 0 means no common type and
            // the comparison is refused.
            return typeResultat != 0;
        }
        #endregion
    }
}
