/*
 * Reads XML attributes: one is required, and another is read as a boolean with a fallback.
 */
using System;
using System.Xml.Linq;

namespace Lantevan.Lss.Common.Extensions
{
    public static class XElementExtensions
    {
        public static string GetAttributeValue(this XElement element, string attributeName)
        {
            element.AssertNotNull("element");

            var attribute = element.Attribute(attributeName);
            // A missing attribute throws, but an attribute that is present and empty returns an
            // empty string.
            if (attribute == null)
                throw new InvalidOperationException(
                    "В xml объекте XElement не найден атрибут с именем " + attributeName);
            return attribute.Value;
        }

        public static bool GetBoolAttributeOrDefault(this XElement element, string attributeName, bool defaultValue)
        {
            element.AssertNotNull("element");

            var attribute = element.Attribute(attributeName);

            if (attribute == null)
            {
                return defaultValue;
            }

            // Compares case-insensitively with "True", so "true" and "TRUE" give true; any other
            // present value, such as "1" or "yes", gives false rather than the default.
            return string.Equals(true.ToString(), attribute.Value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
