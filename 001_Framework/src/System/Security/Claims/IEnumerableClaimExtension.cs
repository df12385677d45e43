/*
 * Returns the value of the first claim whose type equals the name exactly and case-sensitively; a
 * blank name or null claim list gives null.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.Security.Claims
{
    public static class IEnumerableClaimExtension
    {
        public static string GetValueOrNull(this IEnumerable<Claim> claims, string nameClaim) =>
            string.IsNullOrWhiteSpace(nameClaim) ? null : claims?.FirstOrDefault(c => c.Type.Equals(nameClaim, StringComparison.InvariantCulture))?.Value;
    }
}
