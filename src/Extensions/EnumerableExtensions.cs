/*
 * Collection helpers that format a sequence as text, assert that it is non-empty, or run an action
 * per item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lantevan.Lss.Common.Extensions
{
    public static class EnumerableExtensions
    {
        public static string ArrayToString<T>(this IEnumerable<T> array)
        {
            // A null sequence gives an empty string, while an empty sequence gives "{}"; items 1,
            // 2, 3 give "{1, 2, 3}".
            if (array == null) return string.Empty;

            var builder = new StringBuilder();
            var first = true;

            foreach (var item in array)
            {
                if (!first)
                    builder.Append(", ");
                first = false;
                builder.Append(item);
            }

            builder.Insert(0, "{");
            builder.Append("}");
            return builder.ToString();
        }

        public static void AssertNotEmpty<T>(this IEnumerable<T> collection, string message)
        {
            // Any() starts enumerating the sequence, so a lazy source runs up to its first item.
            if ((collection == null) || (collection.Any() == false))
            {
                throw new ArgumentException(message);
            }
        }

        public static void Iter<T>(this IEnumerable<T> input, Action<T> action)
        {
            foreach (var item in input)
            {
                action(item);
            }
        }
    }
}
