using System;
using System.Collections.Generic;
using SELDANIX.IHMPAR.FORMULE.Modeles;

namespace SELDANIX.IHMPAR.FormuleCalc.Modeles
{
    /// <summary>
    /// A reference of a declaration: its value, its CRUD path and the results computed for display.
    /// </summary>
    public class Reference
    {
        #region Méthodes
        /// <summary>
        /// Ref must not be null, but the value may be null.
        /// </summary>
        public Reference(string reference, string valeur)
        {
            Ref = reference ?? throw new ArgumentNullException(nameof(reference));
            Val = valeur ;
        }

        /// <summary>
        /// Parameterless constructor, which leaves Ref null, so the object can be created for
        /// deserialization or initializers.
        /// </summary>
        public Reference()
        {
        }
        #endregion

        #region Propriétés
        /// <summary>
        /// Référence
        /// </summary>
        public string Ref { get; set; }

        /// <summary>
        /// Valeur stockée dans la déclaration
        /// </summary>
        public string Val { get; set; }

        /// <summary>
        /// Indique que la valeur a été modifié par l'utilisateur
        /// </summary>
        public bool ValModifie { get; set; }

        /// <summary>
        /// Type de la référence
        /// </summary>
        public TypeEnum TypeRef { get; set; }

        /// <summary>
        /// Liste [ Reference : Ordre ] pour le reférentiel CRUD
        /// </summary>
        public List<ReferenceCrud> ReferenceCheminCrud { get; set; }

        /// <summary>
        /// Ordre du RefCRUD
        /// </summary>
        public short Ordre { get; set; }

        /// <summary>
        /// Position du RefCRUD sur le resultat 
        /// </summary>
        public short? Position { get; set; }


        /// <summary>
        /// Contient la valeur grise, si propriété grisée
        /// </summary>
        public string ResultGrise { get; set; }

        /// <summary>
        /// Contient la valeur obligatoire, si propriété obligatoire
        /// </summary>
        public string ResultObligatoire { get; set; }

        /// <summary>
        /// Contient true si la propriété doit être visible
        /// </summary>
        public string ResultVisible { get; set; }

        /// <summary>
        /// Contient la liste des valeurs possible pour une référence (Combo)
        /// </summary>
        public List<string> ResultCombo { get; set; }

        #endregion
    }
}
