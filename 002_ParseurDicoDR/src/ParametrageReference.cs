/*
 * Setting for one reference in a declaration: its key, screen and name, its declared and actual
 * types, and the formula texts for calculation, greyed, mandatory and visible states. It also
 * holds its combo formulas and a numeric default-value setting.
 */
using System;
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public class ParametrageReference
    {
        public string Declaration { get; set; }
        public string Cle { get; set; }
        public string Ecran { get; set; }
        public string Nom { get; set; }
        public Int64 NomHashCode { get; set; }
        public TypeReferenceEnum Type { get; set; }
        public TypeReferenceReelEnum TypeReference { get; set; }
        public string FormuleCalcul { get; set; }
        public string FormuleGrise { get; set; }
        public string FormuleObligatoire { get; set; }
        public string FormuleVisible { get; set; }
        public List<FormuleCombo> FormulesCombo { get; set; }
        public int ValeurDefautSignificative { get; set; }
    }
}
