using System.Collections.Generic;

namespace SELDANIX.IHMPAR.FORMULE.Modeles
{
    /// <summary>
    /// Reference utilisée dans la formule
    /// </summary>
    public class ReferenceFormule
    {
        #region Propriétés
        /// <summary>
        /// Declaration that the formula's reference belongs to.
        /// </summary>
        public string Declaration { get; set; }
        public string Reference { get; set; }
        /// <summary>
        /// Values read from the declaration that this formula works on.
        /// </summary>
        public List<SELDANIX.IHMPAR.FormuleCalc.Modeles.Reference> ReferencesUtilisees { get; set; }

        /// <summary>
        /// Référence du crud associée à cette formule
        /// </summary>
        public string ReferenceCrudRef { get; set; } // du CRUD
        #endregion
    }
}
