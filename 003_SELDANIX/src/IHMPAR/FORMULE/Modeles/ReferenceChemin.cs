using System.Collections.Generic;

namespace SELDANIX.IHMPAR.FORMULE.Modeles
{
    /// <summary>
    /// Reference qui existe dans l'arbre referenciel des données
    /// </summary>
    public class ReferenceChemin
    {
        #region Propriétés
        /// <summary>
        /// Reference whose path in the CRUD tree is described by RefCrud.
        /// </summary>
        public string Ref { get; set; }
        public List<ReferenceCrud> RefCrud { get; set; } // liste [ Reference : Ordre ] pour le reférentiel CRUD
        public IEnumerable<string> RefARechercher { get; set; } // liste des références recherhées dans l'arbre
        #endregion
    }
}
