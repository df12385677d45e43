/*
 * Extends a reference setting with the list of other reference settings it uses, and builds such
 * an extended setting from a plain one.
 */
using System;
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public class ParametrageReferenceComplet : ParametrageReference
    {
        public List<ParametrageReference> ReferencesUtilisees { get; set; }
    }

    public static class ParametrageReferenceOutil
    {
        /// <summary>
        /// Copies the fields one by one. Cle and NomHashCode are not copied and keep their
        /// defaults. FormulesCombo refers to the same list as the source, and ReferencesUtilisees
        /// starts empty. A null source throws NullReferenceException.
        /// </summary>
        public static ParametrageReferenceComplet CreerInstance(ParametrageReference parametrageSource)
        {
            return new ParametrageReferenceComplet
            {
                Declaration = parametrageSource.Declaration,
                Ecran = parametrageSource.Ecran,
                FormuleCalcul = parametrageSource.FormuleCalcul,
                FormuleGrise = parametrageSource.FormuleGrise,
                FormuleObligatoire = parametrageSource.FormuleObligatoire,
                FormulesCombo = parametrageSource.FormulesCombo,
                FormuleVisible = parametrageSource.FormuleVisible,
                Nom = parametrageSource.Nom,
                ReferencesUtilisees = new List<ParametrageReference>(),
                Type = parametrageSource.Type,
                TypeReference = parametrageSource.TypeReference,
                ValeurDefautSignificative = parametrageSource.ValeurDefautSignificative,
            };
        }
    }
}
