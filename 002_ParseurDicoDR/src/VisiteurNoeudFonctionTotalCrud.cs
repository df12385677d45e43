using Framework.Commun;
using System;
using System.Globalization;

namespace ParseurDicoDR
{
    /// <summary>
    /// Visiteur de noeud Fonction TOTAL_CRUD
    /// </summary>
    public class VisiteurNoeudFonctionTotalCrud : VisiteurNoeudBase, IVisiteurNoeud
    {
        #region Constructeur

        /// <summary>
        /// Constructeur de la classe <see cref="VisiteurNoeudFonctionTotalCrud"/>.
        /// </summary>
        /// <param name="millesime">Millesime de la dr en cours d'analyse.</param>
        public VisiteurNoeudFonctionTotalCrud(int millesime) : base(millesime)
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
            return noeudAVisiter is NoeudFonctionTotalCrud;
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
            
            NoeudFonctionTotalCrud fonction = noeudAVisiter as NoeudFonctionTotalCrud;
            // Errors from both operands are collected into this bundle, which then decides whether
            // the addition runs.
            BundleResult<object> resultat = new BundleResult<object>();

            // on infere le type du résultat en fonction du type des operandes.
            if (InfererTypeResultat(fonction.Parametre1.Type, fonction.Parametre2.Type, out TypeReferenceEnum typeResultat))
            {
                // on évalue l'operande gauche
                BundleResult<object> resultatEvaluateurGauche = evaluateur.Evaluer(fonction.Parametre1);
                // on évalue l'operande droit
                BundleResult<object> resultatEvaluateurDroit = evaluateur.Evaluer(fonction.Parametre2);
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
                            // on realise l'operation entier 
                            resultat.Result = (Convert.ToInt32(resultatEvaluateurGauche.Result, CultureInfo.InvariantCulture) + Convert.ToInt32(resultatEvaluateurDroit.Result, CultureInfo.InvariantCulture));
                            break;
                        case TypeReferenceEnum.Decimal:
                            // on realise l'operation décimale 
                            resultat.Result = (Convert.ToDecimal(resultatEvaluateurGauche.Result, CultureInfo.InvariantCulture) + Convert.ToDecimal(resultatEvaluateurDroit.Result, CultureInfo.InvariantCulture));
                            break;
                        case TypeReferenceEnum.Chaine:
                            // on realise la concaténation de chaine
                            resultat.Result = (Convert.ToString(resultatEvaluateurGauche.Result, CultureInfo.InvariantCulture) + Convert.ToString(resultatEvaluateurDroit.Result, CultureInfo.InvariantCulture));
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
                    // saying which operation failed.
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
            // The result type is the bitwise AND of the operand types, so only bits shared by both
            // survive. Identical types give that type; types sharing no bit give 0 and the
            // operation is rejected. The outcome depends entirely on the flag values of
            // TypeReferenceEnum.
            return typeResultat != 0;
        }
        #endregion
    }
}
