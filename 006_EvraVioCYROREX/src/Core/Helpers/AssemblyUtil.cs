/*
 * Opens embedded resources of a given assembly and reports its version. A resource is looked up
 * first under the name "<assembly name>.Resources.<resourceName>", and then by searching every
 * manifest name for resourceName.
 */
using System;
using System.IO;
using System.Reflection;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class AssemblyUtil
    {
        public static Stream StreamResourceFromDLL(Assembly a, string resourceName)
        {
            var name = a.GetName().Name + ".Resources." + resourceName;
            var stream = a.GetManifestResourceStream(name);
            if (null == stream)
            {
                // In the fallback, any manifest name that contains resourceName matches. The loop
                // never stops early, so the last match in GetManifestResourceNames order is
                // returned; with no match the result stays null.
                foreach (var r in a.GetManifestResourceNames())
                {
                    if (r.Contains(resourceName))
                    {
                        stream = a.GetManifestResourceStream(r);
                    }
                }
            }

            return stream;
        }

        public static Version GetAssemblyVersion(Assembly a)
        {
            return a.GetName().Version;
        }

        /// <summary>
        /// The version as "major.minor.build.revision", e.g. "1.1.0.0".
        /// </summary>
        public static string GetAssemblyVersionStr(Assembly a)
        {
            return GetAssemblyVersion(a).ToString();
        }
    }
}
