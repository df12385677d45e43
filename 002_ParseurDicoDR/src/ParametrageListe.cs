/*
 * Named list setting: a numeric key, a name and its member references.
 */
using System;
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public class ParametrageListe
    {
        public Int64 Cle { get; set; }

        public string Nom { get; set; }

        public List<ReferenceDansListe> References { get; set; }
    }
}
