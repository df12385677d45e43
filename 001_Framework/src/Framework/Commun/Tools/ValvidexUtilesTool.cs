/*
 * Extension that returns a Content folder two levels above the type's assembly directory, or the
 * assembly directory itself when that folder does not exist.
 */
using System;
using System.IO;

namespace Framework.Commun.Tools
{
    public static class ValvidexUtilesTool
    {
        public static string ContentDirectory(this Type myType)
        {
            var assemblyDirectory = Path.GetDirectoryName(myType.Assembly.Location);
            var contentDirectory = Path.Combine(assemblyDirectory, "..\\..\\Content");
            if (!Directory.Exists(contentDirectory))
            {
                return assemblyDirectory;
            }

            return contentDirectory;
        }
    }
}
