using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    /// <summary>
    /// Visiteur de noeud opération binaire Division.
    /// </summary>

    public class VisiteurNoeudOperationBinaireDivision : VisiteurNoeudBase, IVisiteurNoeud
    {
        #region Constructeur

        /// <summary>
        /// Constructeur de la classe <see cref="VisiteurNoeudOperationBinaireDivision"/>.
        /// </summary>
        /// <param name="millesime">Millesime de la dr en cours d'analyse.</param>
        public VisiteurNoeudOperationBinaireDivision(int millesime) : base(millesime)
        {
        }
        #endregion

        #region Methodes publiques

        /// <summary>
        /// Indique si le visiteur sait visiter le noeud passé en param.
        /// </summary>
        /// <param name="noeudAVisiter">noeud extrait de l'arbre syntaxique Gold.</param>
        /// <returns>True si c'est gérer par le visiteur.</returns>
        public bool SaitVisiter(Noeud noeudAVisiter)
        {
            return noeudAVisiter is NoeudOperationBinaire
                     && (noeudAVisiter as NoeudOperationBinaire).Operateur == OperateurBinaireEnum.Division;
        }

        /// <summary>
        /// Visite le noeud passé en param en utilisant l'evaluateur passé en paramètre.
        /// </summary>
        /// <param name="noeudAVisiter">noeud extrait de l'arbre syntaxique Gold.</param>
        /// <param name="evaluateur">evaluateur d'operande.</param>
        /// <returns>le résultat  de l'evaluation.</returns>
        public BundleResult<object> Visiter(Noeud noeudAVisiter, IEvaluateur evaluateur)
        {
            if (!SaitVisiter(noeudAVisiter))
            {

                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "la classe {0} ne sait pas evaluer un noeud de type {1}", GetType().FullName, noeudAVisiter.GetType().FullName));
            }

            BundleResult<object> resultat = new BundleResult<object>();
            
            NoeudOperationBinaire operation = noeudAVisiter as NoeudOperationBinaire;

            // on infere le type du résultat en fonction du type des operandes.
            if (InfererTypeResultat(operation.OperandeGauche.Type, operation.OperandeDroit.Type, out TypeReferenceEnum typeResultat))
            {
                // on évalue l'operande gauche
                BundleResult<object> resultatEvaluateurGauche = evaluateur.Evaluer(operation.OperandeGauche);
                // on évalue l'operande droit
                BundleResult<object> resultatEvaluateurDroit = evaluateur.Evaluer(operation.OperandeDroit);
                // Transmet les erreurs
                BundleResultOutil.TransfererErreurs(resultatEvaluateurGauche, resultat);
                BundleResultOutil.TransfererErreurs(resultatEvaluateurDroit, resultat);

                // Both operands are always evaluated before this check, so errors from both sides
                // are reported together.
                if (resultat.Status != NiveauErreurEnum.ERROR)
                {
                    switch (typeResultat)
                    {
                        case TypeReferenceEnum.Entier:
                        case TypeReferenceEnum.Valeur:
                            // The divisor is converted first so that a zero divisor can be caught
                            // before dividing.
                            Int32 operandeDroitEntier = Convert.ToInt32(resultatEvaluateurDroit.Result, CultureInfo.InvariantCulture);
                            if (operandeDroitEntier != 0)
                            {
                                // Integer division truncates toward zero, e.g. 7 / 2 gives 3 and
                                // -7 / 2 gives -3.
                                resultat.Result = (Convert.ToInt32(resultatEvaluateurGauche.Result, CultureInfo.InvariantCulture) / operandeDroitEntier);
                            }
                            else
                            {
                                // Division by zero gives 0 instead of throwing or adding an error,
                                // so a zero divisor cannot be told apart from a zero quotient.
                                resultat.Result = 0;
                            }
                            break;
                        case TypeReferenceEnum.Decimal:
                            decimal operandeDroitDecimal = Convert.ToDecimal(resultatEvaluateurDroit.Result, CultureInfo.InvariantCulture);
                            if (operandeDroitDecimal != 0.0m)
                            {
                                // Decimal division keeps the fraction, e.g. 7 / 2 gives 3.5.
                                resultat.Result = (Convert.ToDecimal(resultatEvaluateurGauche.Result, CultureInfo.InvariantCulture) / operandeDroitDecimal);
                            }
                            else
                            {
                                // A zero decimal divisor also gives 0, typed as decimal to match
                                // the non-zero branch.
                                resultat.Result = 0.0m;
                            }
                            break;
                        case TypeReferenceEnum.Chaine:
                            // Strings share a type, so inference succeeds, but division is refused
                            // here with an error instead of a result.
                            resultat.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Operation impossible sur des chaines", this.GetType().Name));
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
                    // for the failed division.
                    resultat.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Impossible d'evaluer un des operandes", this.GetType().Name));
                }
            }
            else
            {
                resultat.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "{0}->Visiter : Impossible de déterminer le type du résultat de l'opération en fonction des operandes", this.GetType().Name));
            }
            return resultat;
        }

        #endregion

        #region Methode Privées

        /// <summary>
        /// Infer le type du résultat en fonction des types des operandes.
        /// </summary>
        /// <param name="typeOperande1">type de l'operande gauche</param>
        /// <param name="typeOperande2">type de l'operande droit</param>
        /// <param name="typeResultat">Type déduit du résultat</param>
        /// <returns>true si le type a été déduit 
        /// ex: operande1 TypeReferenceEnum.Entier, operande2 TypeReferenceEnum.Valeur, typeResultat est setté à TypeReferenceEnum.Entier</returns>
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
            // the division is refused. The result depends on the flag values of TypeReferenceEnum.
            return typeResultat != 0;
        }
        #endregion
    }
}
