/*
 * Reads the company and product names from assembly-level attributes and returns an empty string
 * when an attribute is absent.
 */
using System.Linq;
using System.Reflection;

namespace Lantevan.Lss.Common.Extensions
{
    public static class AssemblyExtensions
    {
        public static string GetCompanyName(this Assembly assembly)
        {
            // Throws ArgumentException for a null assembly rather than returning an empty string.
            assembly.AssertNotNull("assembly");

            var attribute = assembly.GetAttribute<AssemblyCompanyAttribute>();

            if (attribute != null)
            {
                return attribute.Company;
            }

            return string.Empty;
        }

        public static string GetProductName(this Assembly assembly)
        {
            assembly.AssertNotNull("assembly");

            var attribute = assembly.GetAttribute<AssemblyProductAttribute>();

            if (attribute != null)
            {
                return attribute.Product;
            }

            return string.Empty;
        }

        private static T GetAttribute<T>(this Assembly assembly)
        {
            // Inherited attributes are not searched; the cast of a missing attribute gives null,
            // which the callers turn into an empty string.
            return (T) assembly.GetCustomAttributes(typeof (T), false).FirstOrDefault();
        }
    }
}
