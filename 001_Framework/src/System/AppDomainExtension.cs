/*
 * Lazily yields the assemblies loaded in an app domain whose simple names start with neither
 * "Microsoft" nor "System", compared case-sensitively. A null domain yields an empty sequence,
 * checked only when enumeration begins.
 */
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
namespace System
{
    public static class AppDomainExtension
    {
        public static IEnumerable<Assembly> GetNotMicrosoftOrSystemAssemblies(this AppDomain appDomain)
        {
            if (appDomain != null)
            {
                foreach (var assembly in appDomain.GetAssemblies().Where(a => 
                    !a.GetName().Name.StartsWith("Microsoft", StringComparison.InvariantCulture)
                    && !a.GetName().Name.StartsWith("System", StringComparison.InvariantCulture)))
                {
                    yield return assembly;
                }
            }
        }
    }
}
