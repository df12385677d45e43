/*
 * Groups one ReferenceLocalisee with two sets of other references. Both sets compare entries
 * through ReferenceLocaliseeComparer, so entries it deems equal are stored only once. The sets
 * themselves are never replaced; callers only change their contents.
 */
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public class DependanceReference
    {
        public ReferenceLocalisee Reference { get; set; }
        private HashSet<ReferenceLocalisee> referencesUtilisees = new HashSet<ReferenceLocalisee>(new ReferenceLocaliseeComparer());
        public HashSet<ReferenceLocalisee> ReferencesUtilisees { get { return referencesUtilisees; } }
        private HashSet<ReferenceLocalisee> referencesUtilisant = new HashSet<ReferenceLocalisee>(new ReferenceLocaliseeComparer());
        public HashSet<ReferenceLocalisee> ReferencesUtilisant { get { return referencesUtilisant; } }
    }
}
