/*
 * Treats two ReferenceLocalisee as equal when Declaration and Reference match ignoring case under
 * the invariant culture; Ecran plays no part.
 */
using System;
using System.Collections.Generic;

namespace ParseurDicoDR
{
    public class ReferenceLocaliseeComparer : IEqualityComparer<ReferenceLocalisee>
    {
        public bool Equals(ReferenceLocalisee x, ReferenceLocalisee y)
        {
            return x.Declaration.Equals(y.Declaration, StringComparison.InvariantCultureIgnoreCase) && x.Reference.Equals(y.Reference, StringComparison.InvariantCultureIgnoreCase);
        }

        public int GetHashCode(ReferenceLocalisee obj)
        {
            // Summing the same case-insensitive hashes keeps equal items on equal hash codes.
            return obj.Declaration.GetHashCode(StringComparison.InvariantCultureIgnoreCase) + obj.Reference.GetHashCode(StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
