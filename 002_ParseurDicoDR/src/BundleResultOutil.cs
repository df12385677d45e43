/*
 * Copies the problems of a failed BundleResult into another BundleResult. There is one overload
 * for each pair of result types the parser combines, and every overload has the same body. Nothing
 * moves unless the source exists, reports it is not ok, and the destination exists. Each entry is
 * re-added by its message only: an entry whose Gravite is Avertissement becomes a warning on the
 * destination, and every other severity becomes an error.
 */
using System.Collections.Generic;
using Framework.Commun;

namespace ParseurDicoDR
{
    public static class BundleResultOutil
    {
        /// <summary>
        /// When source.IsOk is true nothing is copied, so any warnings held by a successful source
        /// stay behind. A null source or a null destination is silently ignored.
        /// </summary>
        public static void TransfererErreurs(BundleResult<object> source, BundleResult<object> destination)
        {
            if (source != null &&
                !source.IsOk &&
                destination != null)
            {
                source.Erreurs.ForEach(
                    e => {
                        // Severity is folded to two levels. Only Avertissement stays a warning;
                        // anything else, whatever its level, lands as an error on the destination.
                        if (e.Gravite == NiveauErreurEnum.Avertissement) { destination.AjouterAvertissement(e.Message); } else { destination.AjouterErreur(e.Message); }
                    });
            }
        }

        /// <summary>
        /// Same copy as above. A separate overload is needed because a BundleResult of one type
        /// argument cannot be passed where another type argument is expected.
        /// </summary>
        public static void TransfererErreurs(BundleResult<object> bundleResultSource, BundleResult<Dictionary<RoleFormuleEnum, object>> bundleResultCible)
        {
            if (bundleResultSource != null &&
                !bundleResultSource.IsOk &&
                bundleResultCible != null)
            {
                bundleResultSource.Erreurs.ForEach(e => { if (e.Gravite == NiveauErreurEnum.Avertissement) { bundleResultCible.AjouterAvertissement(e.Message); } else { bundleResultCible.AjouterErreur(e.Message); } });
            }
        }

        public static void TransfererErreurs(BundleResult<ReferenceValorisee> bundleResultSource, BundleResult<IEnumerable<object>> bundleResultCible)
        {
            if (bundleResultSource != null &&
                !bundleResultSource.IsOk &&
                bundleResultCible != null)
            {
                bundleResultSource.Erreurs.ForEach(e => { if (e.Gravite == NiveauErreurEnum.Avertissement) { bundleResultCible.AjouterAvertissement(e.Message); } else { bundleResultCible.AjouterErreur(e.Message); } });
            }
        }

        public static void TransfererErreurs(BundleResult<Dictionary<RoleFormuleEnum, object>> bundleResultSource, BundleResult<ReferenceValorisee> bundleResultCible)
        {
            if (bundleResultSource != null &&
                !bundleResultSource.IsOk &&
                bundleResultCible != null)
            {
                bundleResultSource.Erreurs.ForEach(e => { if (e.Gravite == NiveauErreurEnum.Avertissement) { bundleResultCible.AjouterAvertissement(e.Message); } else { bundleResultCible.AjouterErreur(e.Message); } });
            }
        }

        public static void TransfererErreurs(BundleResult<List<string>> bundleResultSource, BundleResult<Dictionary<RoleFormuleEnum, object>> bundleResultCible)
        {
            if (bundleResultSource != null &&
                !bundleResultSource.IsOk &&
                bundleResultCible != null)
            {
                bundleResultSource.Erreurs.ForEach(e => { if (e.Gravite == NiveauErreurEnum.Avertissement) { bundleResultCible.AjouterAvertissement(e.Message); } else { bundleResultCible.AjouterErreur(e.Message); } });
            }
        }
    }
}
