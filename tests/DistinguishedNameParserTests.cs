/*
 * Tests the distinguished-name parser on inline strings. Display formatting joins the values in
 * order with comma-space, and lookups return a key's value or null when the key is absent.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Xunit;

namespace Lantevan.Lss.Common.Tests
{
    public class DistinguishedNameParserTests
    {
        private readonly DistinguishedNameParser parser = new DistinguishedNameParser();

        [Fact]
        public void FormatForUIShowsValuesInDisplayOrder()
        {
            Assert.Equal("A, B", parser.FormatForUI("CN=A, O=B"));
        }

        [Fact]
        public void ReadsValuesByKey()
        {
            Assert.Equal("A", parser.GetCommonName("CN=A, O=B"));
            Assert.Equal("B", parser.GetValueByKey(new X500DistinguishedName("CN=A, O=B"), "O"));
            Assert.Null(parser.GetCommonName("O=B"));
            // The quoted value keeps its inner comma and loses its quotes.
            Assert.Equal("A, B", parser.GetCommonName("CN=\"A, B\", O=C"));
        }

        [Fact]
        public void ValidateThrowsOnTextThatIsNoName()
        {
            parser.Validate("CN=A, O=B");
            // Validate returns silently for a well-formed name.
            Assert.ThrowsAny<Exception>(() => parser.Validate("no name at all"));
        }
    }
}
