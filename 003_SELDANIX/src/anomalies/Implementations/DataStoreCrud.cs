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
    /// Lit les racines des tableaux répétables (CRUD_millesime de la base Dossier) : le nombre
    /// d'occurrences de chaque référence d'une classe de déclaration.
    /// </summary>
    public class DataStoreCrud : DataStoreBase, IDataStoreCrud
    {
        private readonly int millesimeTraite;

        public DataStoreCrud(int millesime, IFournisseurConfiguration fournisseurConfiguration) : base(fournisseurConfiguration.ObtenirChaineConnnexionDossier(), SgbdEnum.Firebird)
        {
            millesimeTraite = millesime;

            AjouterMappage(typeof(RacineCrud), null, new List<string>() { nameof(RacineCrud.Cle) });
        }

        /// <summary>
        /// Les racines de la classe de déclaration reçue (D2042...), comme la nomment les formules.
        /// </summary>
        public BundleResult<IEnumerable<RacineCrud>> ObtenirListeRacineCrud(string declaration)
        {
            return ObtenirListeModeles<RacineCrud, string>(declaration, CreerCommandeObtenirRacinesCrud);
        }

        /// <summary>
        /// True only for the year given at construction.
        /// </summary>
        public bool SaitTraiter(int millesime)
        {
            return millesimeTraite == millesime;
        }

        private DbCommand CreerCommandeObtenirRacinesCrud(string declaration)
        {
            var dbCommand = ObtenirCommande(@"
SELECT CAST(CODE_CRUD_@Millesime@ AS VARCHAR(20)) AS Cle, CLASSE AS Declaration, REFERENCE AS Reference, OCCURRENCES AS Occurrences
FROM CRUD_@Millesime@
WHERE CLASSE = @classe
");
            dbCommand.CommandText = dbCommand.CommandText.Replace("@Millesime@", millesimeTraite.ToString());
            var parametre = dbCommand.CreateParameter();
            parametre.ParameterName = "@classe";
            parametre.Value = declaration;
            dbCommand.Parameters.Add(parametre);
            return dbCommand;
        }
    }
}
