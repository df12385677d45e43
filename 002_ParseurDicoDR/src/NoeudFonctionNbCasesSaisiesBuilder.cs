/*
 * Builds an integer-typed NoeudFonctionNbCasesSaisies from a four-symbol GOLD reduction whose
 * symbol at index 2 carries an argument node. The argument text is either a single list name,
 * expanded into reference names through the list provider, or several reference names separated by
 * semicolons. Each name is then looked up in the reference provider for the current declaration
 * and, when found, added as a NoeudReferenceSaisie; a name with no parametrage is dropped
 * silently. Both providers are chosen once in the constructor for the builder's millesime and
 * reused by every Construire call.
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
    /// Builder d'un noeud <see cref="NoeudFonctionNbCasesSaisies"/>
    /// </summary>
    public class NoeudFonctionNbCasesSaisiesBuilder : NoeudBuilderMillesimeBase, INoeudBuilder
    {
        /// <summary>
        /// Used only when the argument holds no semicolon, to turn a list name into the names of
        /// its references.
        /// </summary>
        private readonly IFournisseurParametrageListe fournisseurParametrageListe;
        /// <summary>
        /// Resolves each reference name against the declaration passed to Construire.
        /// </summary>
        private readonly IFournisseurParametrageReferences fournisseurParametrageReferences;

        /// <summary>
        /// Default ctor
        /// </summary>
        /// <param name="millesime">millesime de travail</param>
        /// <param name="fournisseurParametrageListe">fournisseur parametrage de liste</param>
        /// <param name="fournisseurParametrageReferences">fournisseur parametrage de reference</param>
        public NoeudFonctionNbCasesSaisiesBuilder(int millesime, IEnumerable<IFournisseurParametrageListe> fournisseurParametrageListe, IEnumerable<IFournisseurParametrageReferences> fournisseurParametrageReferences): base(millesime)
        {
            // First throws InvalidOperationException when no provider accepts the millesime, so
            // construction fails instead of leaving a null field; when several accept it, the
            // first in enumeration order is kept.
            this.fournisseurParametrageListe = fournisseurParametrageListe.First(f => f.SaitTraiter(millesime));
            // Same selection rule as above: the first provider accepting the millesime, or an
            // exception if none does.
            this.fournisseurParametrageReferences = fournisseurParametrageReferences.First(f => f.SaitTraiter(millesime));
        }

        /// <summary>
        /// Indique si ce builder sait construire pour une regle donnée
        /// </summary>
        /// <param name="regle">regle de production</param>
        /// <returns>True si encapsulé, false sinon</returns>
        public bool SaitConstruire(RuleConstantsEnum regle)
        {
            return (regle == RuleConstantsEnum.RULE_FONCTIONS_NBCASESSAISIES_LPAREN_RPAREN);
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
            // The count must match exactly, and the argument is read from index 2.
            const int NOMBRE_ELEMENT_ATTENDU = 4;

            BundleResult<Noeud> result = new BundleResult<Noeud>();
            // Filled by either argument form below; it stays null only on the wrong-count branch,
            // which never reads it.
            List<string> listeReferencesAVerifier = null;

            // Created before the count check so that its References list exists before the loop
            // fills it; Ecran and Reference are not set on this node.
            NoeudFonctionNbCasesSaisies noeudFonctionSommeCases = new NoeudFonctionNbCasesSaisies()
            {
                Declaration = declaration,
                Nom = nameof(NoeudFonctionNbCasesSaisies),
                References = new List<NoeudReferenceSaisie>(),
                Type = TypeReferenceEnum.Entier,
            };

            if (reduction.Count() == NOMBRE_ELEMENT_ATTENDU)
            {
                // Index 2 must be a nested Reduction whose Tag holds the BundleResult already
                // built for it; any other shape makes these casts throw InvalidCastException
                // rather than add a bundle error.
                BundleResult<Noeud> bundleNoeudEnfant = ((BundleResult<Noeud>)((Reduction)reduction.Data[2]).Tag);
                NoeudArgumentVariable noeudArgumentVariable = (NoeudArgumentVariable)bundleNoeudEnfant.Result;

                // The semicolon alone decides the form: "LISTE_A" is treated as a list name, while
                // "A1;B2" is split into two reference names.
                if (!noeudArgumentVariable.Arguments.Contains(';', StringComparison.InvariantCulture))
                {
                    ParametrageListe parametrageListe = fournisseurParametrageListe.ObtenirParametrageListe(noeudArgumentVariable.Arguments);
                    listeReferencesAVerifier = new List<string>();
                    parametrageListe.References.ForEach(r => listeReferencesAVerifier.Add(r.Nom));
                }
                else
                {
                    // StringSplitOptions.None keeps empty entries: "A1;;B2" gives "A1", "" and
                    // "B2", and "A1;" gives "A1" and "", so an empty name goes through the lookup
                    // like any other.
                    listeReferencesAVerifier = new List<string>(noeudArgumentVariable.Arguments.Split(";", StringSplitOptions.None));
                }

                // References are added in the order of the list or of the argument text; a name
                // given twice gives two nodes.
                foreach (var nomReference in listeReferencesAVerifier)
                {
                    // The lookup uses the caller's declaration, but the added node takes
                    // Declaration and Ecran from the parametrage found; an unknown name adds
                    // neither a node nor an error.
                    if (fournisseurParametrageReferences.ObtenirParametragePourReference(declaration, nomReference, out ParametrageReferenceComplet param))
                    {
                        noeudFonctionSommeCases.References.Add(new NoeudReferenceSaisie()
                        {
                            Declaration = param.Declaration,
                            Ecran = param.Ecran,
                            Reference = param.Nom,
                            Type = param.Type
                        });
                    }
                }

                // Set even when no name was found, which gives a node with an empty References
                // list.
                result.Result = noeudFonctionSommeCases;
            }
            else
            {
                // On a wrong count only this error is returned, and Result is not assigned.
                result.AjouterErreur(string.Format(CultureInfo.CurrentCulture, "Methode {0} : Le nombre d'enfants de la reduction ({1}) n'est pas celui attendu ({2})", MethodBase.GetCurrentMethod().Name, reduction.Count(), NOMBRE_ELEMENT_ATTENDU));
            }

            return result;
        }
    }
}
