/*
 * Builds a NoeudFonctionTotalCrud of type Valeur from a six-symbol reduction holding two reference
 * names, read from symbols 2 and 4. Each name is resolved against the current declaration through
 * the reference provider chosen for the builder's millesime. A failed lookup becomes an error in
 * the returned bundle rather than an exception. Both lookups always run, so one call can report
 * two errors. The node is built only when both names resolve.
 */
using Framework.Commun;
using GOLD;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ParseurDicoDR
{
    /// <summary>
    /// Builder d'un noeud <see cref="NoeudFonctionTotalCrud"/>
    /// </summary>
    public class NoeudFonctionTotalCrudBuilder : NoeudBuilderMillesimeBase, INoeudBuilder
    {
        /// <summary>
        /// Set once in the constructor and shared by every Construire call.
        /// </summary>
        private IFournisseurParametrageReferences fournisseurParametrage;

        /// <summary>
        /// Default ctor
        /// </summary>
        /// <param name="millesime">millesime de travail</param>
        /// <param name="fournisseurParametrage">fournisseur parametrage de reference</param>
        public NoeudFonctionTotalCrudBuilder(int millesime, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrage) : base(millesime)
        {
            // First throws InvalidOperationException if no provider accepts the millesime;
            // otherwise the first one that does is kept.
            this.fournisseurParametrage = fournisseurParametrage.First(f => f.SaitTraiter(millesime));
        }

        /// <summary>
        /// Indique si ce builder sait construire pour une regle donnée
        /// </summary>
        /// <param name="regle">regle de production</param>
        /// <returns>True si encapsulé, false sinon</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            // Only the two-argument form with a semicolon between the names is accepted.
            return
                (regle == RuleConstantsEnum.RULE_FONCTIONS_TOTALCRUD_LPAREN_PROPRIETECLASSEOULIEN_SEMI_PROPRIETECLASSEOULIEN_RPAREN);
        }

        /// <summary>
        /// On construit le noeud d'une reduction
        /// </summary>
        /// <param name="reduction">reduction de GOLD</param>
        /// <param name="declaration">declaration de référence</param>
        /// <param name="ecran">ecran de référence (peut etre nulle)</param>
        /// <param name="reference">reference</param>
        /// <param name="typeAttendu">type attendu</param>
        /// <returns>Noeud construit (BundleResult)</returns>
        public BundleResult<Noeud> Construire(Reduction reduction, string declaration, string ecran, string reference, TypeReferenceEnum typeAttendu)
        {
            // The count must match exactly; the two reference names are read from indices 2 and 4.
            const int NOMBRE_ELEMENT_ATTENDU = 6;

            BundleResult<Noeud> result = new BundleResult<Noeud>();
            // Each stays null when its lookup fails, and the final check relies on that.
            NoeudReferenceSaisie param1 = null;
            NoeudReferenceSaisie param2 = null;

            if (reduction.Count() == NOMBRE_ELEMENT_ATTENDU)
            {
                // The symbol text is passed whole to the lookup, with no declaration.reference
                // splitting, so it is resolved only against the caller's declaration.
                var param = reduction.Data[2].ToString();
                if (fournisseurParametrage.ObtenirParametragePourReference(declaration, param, out ParametrageReferenceComplet p))
                {
                    // Reference keeps the text as written, while Declaration, Ecran and Type come
                    // from the parametrage found.
                    param1 = new NoeudReferenceSaisie
                    {
                        Declaration = p.Declaration,
                        Ecran = p.Ecran,
                        Reference = param,
                        Type = p.Type
                    };
                }
                else
                {
                    // Adding the error does not stop the method, so the second name is still
                    // checked and both failures can be reported together.
                    result.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "PAS DE PARAMETRAGE TROUVE POUR LEA REFERENCE {0}", param));
                }

                // The same variable is reused for the second name, at index 4.
                param = reduction.Data[4].ToString();
                if (fournisseurParametrage.ObtenirParametragePourReference(declaration, param, out ParametrageReferenceComplet q))
                {
                    param2 = new NoeudReferenceSaisie
                    {
                        Declaration = q.Declaration,
                        Ecran = q.Ecran,
                        Reference = param,
                        Type = q.Type
                    };
                }

                else
                {
                    result.AjouterErreur(string.Format(CultureInfo.InvariantCulture, "PAS DE PARAMETRAGE TROUVE POUR LA REFERENCE {0}", param));
                }


                // If either lookup failed, Result is never assigned and the bundle carries only
                // the errors.
                if (param1 != null && param2 != null)
                {
                    // Declaration, Ecran and Reference are not set on this node, and Nom is the
                    // literal "TotaCrud" rather than a nameof value, so any code matching nodes by
                    // Nom must use this exact text.
                    result.Result = new NoeudFonctionTotalCrud()
                    {
                        Parametre1 = param1,
                        Parametre2 = param2,
                        Nom = "TotaCrud",
                        Type = TypeReferenceEnum.Valeur,
                    };
                }
            }
            else
            {
                // On a wrong count neither lookup runs, and only this error is returned.
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), NOMBRE_ELEMENT_ATTENDU));
            }

            return result;
        }
    }
}
