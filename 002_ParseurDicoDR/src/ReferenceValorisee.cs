/*
 * Value of one reference in one declaration: a computed value of any type, greyed, mandatory and
 * visible flags, and combo lines. Evaluateur reads entered values from it and fills one in as its
 * result.
 */
using System;
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public class ReferenceValorisee
    {
        public string Cle { get; set; }

        public string Declaration { get; set; }

        public string Crud { get; set; }

        public string Reference { get; set; }

        public object ValeurCalcul { get; set; }

        public Boolean ValeurGrise { get; set; }

        public Boolean ValeurObligatoire { get; set; }

        public Boolean ValeurVisible { get; set; }

        public List<string> ValeursCombo { get; set; }
    }
}
