/*
 * Builds WPF pack URIs that point at a resource compiled into an assembly. The one-argument
 * overload passes the assembly that called it on to the two-argument overload. A null or empty
 * path gives null instead of a URI.
 */
using System;
using System.Windows;
using System.Reflection;

namespace taltaTro.Hurricane
{
    public static class ResourceHelper
    {
        /// <param name="resourcePath">e.g. images/yourpic.jpg</param>
        /// <remarks>
        /// http://stackoverflow.com/questions/7602825/how-to-set-the-background-image-of-a-wpf-button-using-c
        /// </remarks>
        public static Uri GetResourceUriFromPath(string resourcePath)
        {
            return GetResourceUriFromPath(Assembly.GetCallingAssembly(), resourcePath);
        }

        public static Uri GetResourceUriFromPath(Assembly resourceAssembly, string resourcePath)
        {
            if (string.IsNullOrEmpty(resourcePath))
            {
                return null;
            }

            var assemblyName = resourceAssembly.GetName().Name;
            // Creating a WPF Application registers the pack scheme, and the Uri constructor below
            // needs that scheme to parse the string.
            if (!UriParser.IsKnownScheme("pack"))
            {
                //needed to initialize uri resolving
                new Application();
            }
            var uri = new Uri(string.Format("pack://application:,,,/{0};component/{1}", assemblyName, resourcePath), UriKind.RelativeOrAbsolute);
            return uri;
        }

    }
    
}
