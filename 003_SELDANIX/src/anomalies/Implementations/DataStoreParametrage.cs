/*
 * Builds the dictionary query for the millesime fixed at construction and passes it to
 * DataStoreBase.ObtenirListeModeles. Both ObtenirListeParametrage overloads share
 * CreerCommandeObtenirParametrage, which reads a null declaration as "no filter". SaitTraiter lets
 * a caller choose the instance built for a given millesime. ObtenirDependances never touches the
 * database.
 */
using System.Collections.Generic;
using System.Data.Common;
using Framework.Commun;
using Framework.Commun.Config;
using Framework.Data.DAL;
using ParseurDicoDR;
using SELDANIX.Anomalies.Contrats;

namespace SELDANIX.Anomalies.Implementations
{
    /// <summary>
    /// Lit le dictionnaire des références (DICO_SF_millesime de la base COMMUN) : type, genre,
    /// formules et lignes de combo de chaque référence.
    /// </summary>
    public class DataStoreParametrage : DataStoreBase, IDataStoreParametrage
    {
        private readonly int millesimeTraite;

        public DataStoreParametrage(int millesime, IFournisseurConfiguration fournisseurConfiguration) : base(fournisseurConfiguration.ObtenirChaineConnnexionCommun(), SgbdEnum.Firebird)
        {
            millesimeTraite = millesime;

            AjouterMappage(typeof(ParametrageReference), null, new List<string>() { nameof(ParametrageReference.Cle) });
            AjouterMappage(typeof(FormuleCombo), null, new List<string>() { nameof(FormuleCombo.FormuleLigneCombo) });
        }

        public BundleResult<IEnumerable<ParametrageReference>> ObtenirListeParametrage()
        {
            // A null argument selects the unfiltered query, so every declaration of the millesime
            // is read.
            return ObtenirListeModeles<ParametrageReference, string>(null, CreerCommandeObtenirParametrage);
        }

        public BundleResult<IEnumerable<ParametrageReference>> ObtenirListeParametrage(string declaration)
        {
            return ObtenirListeModeles<ParametrageReference, string>(declaration, CreerCommandeObtenirParametrage);
        }

        /// <summary>
        /// Le dictionnaire ne stocke pas de dépendances : FournisseurParametrageReferences les extrait des formules compilées.
        /// </summary>
        public BundleResult<IEnumerable<DependanceReference>> ObtenirDependances(List<string> listeReferences, string nomDeclaration)
        {
            // The result is an empty list rather than null, together with a warning, so callers
            // can enumerate it without a null check.
            var resultat = new BundleResult<IEnumerable<DependanceReference>> { Result = new List<DependanceReference>() };
            resultat.AjouterAvertissement("le dictionnaire ne stocke pas de dépendances entre références");
            return resultat;
        }

        public bool SaitTraiter(int millesime)
        {
            return millesimeTraite == millesime;
        }

        /// <summary>
        /// Une ligne par référence et par ligne de combo ; sans déclaration, tout le dictionnaire.
        /// </summary>
        private DbCommand CreerCommandeObtenirParametrage(string declaration)
        {
            // The LEFT JOIN keeps references that have no combo line, leaving FormuleLigneCombo
            // null, and repeats a reference's columns once per combo line. ORDER BY keeps those
            // rows together, with their lines in ORDRE order. A null SF_ECRAN comes back as the
            // text 'null'.
            var dbCommand = ObtenirCommande(@"
SELECT CAST(s.CODE_DICO_SF_@Millesime@ AS VARCHAR(20)) AS Cle, s.SF_DECLARATION AS Declaration, COALESCE(s.SF_ECRAN, 'null') AS Ecran,
 s.SF_REFERENCE AS Nom, HASH(s.SF_REFERENCE) AS NomHashCode, s.SF_TYPE AS Type, s.SF_GENRE AS TypeReference,
 s.SF_FORMULE_CALCUL AS FormuleCalcul, s.SF_FORMULE_GRISE AS FormuleGrise, s.SF_FORMULE_OBLIGATOIRE AS FormuleObligatoire,
 s.SF_FORMULE_VISIBLE AS FormuleVisible, s.SF_VALEUR_DEFAUT_SIGNIFICATIVE AS ValeurDefautSignificative,
 c.FORMULE_LIGNE AS FormuleLigneCombo
FROM DICO_SF_@Millesime@ s
LEFT JOIN DICO_SF_COMBO_@Millesime@ c ON c.CODE_DICO_SF_@Millesime@ = s.CODE_DICO_SF_@Millesime@
@Filtre
ORDER BY s.CODE_DICO_SF_@Millesime@, c.ORDRE
");
            // Table and column names cannot be parameters, so the millesime is spliced in as text:
            // for 2023, DICO_SF_@Millesime@ becomes DICO_SF_2023. @Filtre becomes either nothing
            // or the WHERE clause that uses the @declaration parameter.
            dbCommand.CommandText = dbCommand.CommandText.Replace("@Millesime@", millesimeTraite.ToString())
                                                         .Replace("@Filtre", declaration == null ? string.Empty : "WHERE s.SF_DECLARATION = @declaration");
            // The parameter is added only when the WHERE clause that names it was spliced in.
            if (declaration != null)
            {
                var parametre = dbCommand.CreateParameter();
                parametre.ParameterName = "@declaration";
                parametre.Value = declaration;
                dbCommand.Parameters.Add(parametre);
            }
            return dbCommand;
        }
    }
}
