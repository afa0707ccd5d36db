/*
 * Turns a distinguished name into key/value pairs: it decodes the name with one relative name per
 * line, splits on newlines, and cuts each line at its first equals sign. Each public lookup goes
 * through GetKeyValuePairs, so all of them share the same decoding and quote handling. The parser
 * keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;

namespace Lantevan.Lss.Common
{
    public sealed class DistinguishedNameParser
    {
        private const string DoubleQuotes = "\"\"";
        private const string QuoteSymbol = "\"";

        /// <summary>
        /// UseNewLines puts each relative name on its own line, and pairSeparator splits on those
        /// lines in ParseKeyValuePairs.
        /// </summary>
        private static readonly X500DistinguishedNameFlags decodeFlag = X500DistinguishedNameFlags.UseNewLines;
        private static readonly string keyValueSeparator = "=";
        private static readonly string pairSeparator = Environment.NewLine;

        /// <summary>
        /// Returns only the values, with keys dropped, in the reverse of decoded order; decoded
        /// lines CN=Ivan and O=Org give "Org, Ivan".
        /// </summary>
        public string FormatForUI(string distinguishedName)
        {
            var dn = new X500DistinguishedName(distinguishedName);

            var dnValues = GetValues(dn);

            return string.Join(", ", dnValues.ToArray());
        }

        public string GetCommonName(string distinguishedName)
        {
            var dn = new X500DistinguishedName(distinguishedName);
            return GetValueByKey(dn, DistinguishedNameKeys.CommonNameKey);
        }

        public string GetValueByKey(X500DistinguishedName distinguishedName, string key)
        {
            var keyValues = GetKeyValuePairs(distinguishedName);
            // Keys match by ordinal, case-sensitive comparison, and only the first pair with that
            // key is returned; with no match, FirstOrDefault yields a default pair whose Value is
            // null.
            return keyValues.FirstOrDefault(x => x.Key == key).Value;
        }

        public void Validate(string distinguishedName)
        {
            // Returns nothing; the check is the X500DistinguishedName constructor throwing on a
            // string it cannot encode.
            new X500DistinguishedName(distinguishedName);
        }

        private static KeyValuePair<string, string> ParsePair(string keyValuePair)
        {
            // Only the first equals sign splits the pair, so later ones stay in the value:
            // "CN=a=b" gives key CN and value "a=b".
            var index = keyValuePair.IndexOf(keyValueSeparator, StringComparison.Ordinal);
            var key = keyValuePair.Substring(0, index);
            var valueStartIndex = index + keyValueSeparator.Length;
            var rawValue = keyValuePair.Substring(valueStartIndex);
            var refined = RefineRawValue(rawValue);
            return new KeyValuePair<string, string>(key, refined);
        }

        /// <summary>
        /// Strips one leading and one trailing quote, then collapses doubled quotes; "A ""B"""
        /// becomes A "B".
        /// </summary>
        private static string RefineRawValue(string rawValue)
        {
            if (rawValue.StartsWith(QuoteSymbol))
                rawValue = rawValue.Substring(1);
            if (rawValue.EndsWith(QuoteSymbol))
                rawValue = rawValue.Substring(0, rawValue.Length - 1);
            return rawValue.Replace(DoubleQuotes, QuoteSymbol);
        }

        private string Decode(X500DistinguishedName distinguishedName)
        {
            return distinguishedName.Decode(decodeFlag);
        }

        private IList<KeyValuePair<string, string>> GetKeyValuePairs(X500DistinguishedName x500DistinguishedName)
        {
            var decoded = Decode(x500DistinguishedName);
            return ParseKeyValuePairs(decoded);
        }

        private IList<string> GetValues(X500DistinguishedName distinguishedName)
        {
            return GetKeyValuePairs(distinguishedName)
                .Select(x => x.Value)
                .Reverse()
                .ToList();
        }

        private IList<KeyValuePair<string, string>> ParseKeyValuePairs(string decodedDistinguishedName)
        {
            // RemoveEmptyEntries keeps a trailing separator from producing an empty pair, and each
            // line is trimmed before it is parsed.
            var pairs = decodedDistinguishedName.Split(new[] {pairSeparator}, StringSplitOptions.RemoveEmptyEntries);

            return pairs.Select(x => x.Trim())
                        .Select(x => ParsePair(x))
                        .ToList();
        }
    }
}
