/*
 * Tests the certificate extension methods against two self-signed certificates, each loaded once
 * into a static field from a Base64 file beside the test assembly. It covers decoding errors,
 * reading of subject and issuer attributes, the key-usage check, validity, and JSON output. The
 * validity test swaps the process-wide handler and puts a verifying handler back in a finally
 * block, so later calls do not keep the test's handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Script.Serialization;
using Lantevan.Lss.Common.Extensions;
using Xunit;

namespace Lantevan.Lss.Common.Tests
{
    public class CertificateTests
    {
        // Self-signed: CN=Ivan Petrov, O=Lantevan Test, SN=Petrov, GN=Ivan; key usage digitalSignature.
        private static readonly X509Certificate2 Signing = Load("signing-certificate.b64");

        // Self-signed: CN=Encryption Only, O=Lantevan Test; key usage keyEncipherment.
        private static readonly X509Certificate2 Encryption = Load("encryption-certificate.b64");

        /// <summary>
        /// Resolves the file against the AppDomain base directory, so the .b64 files must sit in
        /// the test output folder. Unlike the example program, it passes the text on without
        /// trimming.
        /// </summary>
        private static X509Certificate2 Load(string fileName)
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName)).ToCertificate();
        }

        [Fact]
        public void ToCertificateReadsBase64()
        {
            Assert.Equal("Ivan Petrov", Signing.GetNameInfo(X509NameType.SimpleName, false));
        }

        [Fact]
        public void ToCertificateRejectsBadInput()
        {
            // Whitespace-only input fails the argument guard with exactly ArgumentException,
            // before any decoding is tried.
            Assert.Throws<ArgumentException>(() => " ".ToCertificate());

            // Text that is not Base64 surfaces as InvalidOperationException, with the decoder's
            // FormatException kept as the inner exception.
            var notBase64 = Assert.Throws<InvalidOperationException>(() => "not base64!".ToCertificate());
            Assert.IsType<FormatException>(notBase64.InnerException);

            // Valid Base64 of bytes that are not a certificate decodes fine but then fails to
            // load. It is still reported as InvalidOperationException with some inner exception,
            // whose type is not pinned down.
            var notCertificate = Convert.ToBase64String(Encoding.ASCII.GetBytes("no certificate here"));
            Assert.NotNull(Assert.Throws<InvalidOperationException>(() => notCertificate.ToCertificate()).InnerException);
        }

        [Fact]
        public void ReadsSubjectAndIssuerAttributes()
        {
            Assert.Equal("Ivan Petrov", Signing.GetSubjectAttribute(DistinguishedNameKeys.CommonNameKey));
            Assert.Equal("Petrov", Signing.GetSubjectAttribute(DistinguishedNameKeys.SurnameKey));
            Assert.Equal("Ivan", Signing.GetSubjectAttribute(DistinguishedNameKeys.GivenNameKey));
            // A null certificate yields an empty string instead of throwing.
            Assert.Equal("", ((X509Certificate2) null).GetSubjectAttribute(DistinguishedNameKeys.CommonNameKey));
            // The certificate is self-signed, so the issuer's common name equals its subject's.
            Assert.Equal("Encryption Only", Encryption.GetIssuerCommonName());
        }

        [Fact]
        public void HasDigitalSignatureKeyUsageReadsTheExtension()
        {
            Assert.True(Signing.HasDigitalSignatureKeyUsage());
            Assert.False(Encryption.HasDigitalSignatureKeyUsage());
        }

        [Fact]
        public void IsValidUsesTheDefaultCheckUntilAHandlerIsSet()
        {
            // The check in place before a handler is set rejects this self-signed certificate, and
            // a null certificate gives false rather than an exception.
            Assert.False(Signing.IsValid());
            Assert.False(((X509Certificate2) null).IsValid());

            // The handler is static shared state. This one accepts only the Signing instance,
            // compared by reference.
            X509Certificate2Extensions.SetIsCertificateValidHandler(x => x == Signing);
            try
            {
                Assert.True(Signing.IsValid());
                Assert.False(Encryption.IsValid());
            }
            finally
            {
                // Installs a handler that returns false for null and otherwise asks
                // X509Certificate2.Verify.
                X509Certificate2Extensions.SetIsCertificateValidHandler(x => x != null && x.Verify());
            }
        }

        [Fact]
        public void ToJsonParsesBack()
        {
            // Parses the JSON back into a dictionary to check the Subject and Thumbprint keys, and
            // RawData as a Base64 string.
            var json = (Dictionary<string, object>) new JavaScriptSerializer().DeserializeObject(Signing.ToJson());

            Assert.Equal(Signing.Subject, json["Subject"]);
            Assert.Equal(Signing.Thumbprint, json["Thumbprint"]);
            Assert.Equal(Convert.ToBase64String(Signing.RawData), json["RawData"]);
            // Unlike GetSubjectAttribute and IsValid, ToJson does not tolerate null and throws
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => ((X509Certificate2) null).ToJson());
        }
    }
}
