using System;
using System.Collections.Generic;

namespace SELDANIX.IHMPAR.FORMULE.Modeles
{
    /// <summary>
    /// Données de références positionnées dans le CRUD (pour le chemin)
    /// </summary>
    public class ReferenceCrud
    {
        #region Methodes
        /// <summary>
        /// Two lists are equal when both are null, or when they have the same count and the
        /// elements match pairwise in order. Reordered lists are not equal.
        /// </summary>
        public static bool EqualsList(List<ReferenceCrud> refCrudA, List<ReferenceCrud> refCrudB)
        {
            // init by status
            bool flag = true;

            // test
            if(refCrudA==null && refCrudB==null)
            {
                return true;
            }

            // test
            if (refCrudA == null || refCrudB == null)
            {
                return false;
            }

            // test
            if (refCrudA.Count != refCrudB.Count)
            {
                return false;
            }

            // loop
            for (int index = 0; (index < refCrudA.Count) && flag; index++)
            {
                // equal
                flag &= refCrudA[index].Equals(refCrudB[index]);
            }

            return flag;
        }

        /// <summary>
        /// Compare les ReferenceCrud de 2 declarations / Indépendant de Ref
        /// </summary>
        /// <param name="refCrud"></param>
        /// <returns></returns>
        public bool Equals(ReferenceCrud refCrud)
        {
            // test
            if (Reference.Equals(refCrud.Reference,StringComparison.CurrentCulture) && this.Ordre == refCrud.Ordre && this.Position == refCrud.Position)
                return true;
            // end
            else
                return false;

        }
        #endregion

        #region Propriétés
        /// <summary>
        /// Référence du CRUD de la référence
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Ordre du RefCRUD
        /// </summary>
        public short Ordre { get; set; }

        /// <summary>
        /// Position du RefCRUD sur le resultat 
        /// </summary>
        public short? Position { get; set; }
        #endregion
    }
}
