/*
 * Certificate helpers: they read subject and issuer attributes through DistinguishedNameParser,
 * check key usage and validity, and serialize chosen properties to JSON. Validity is delegated to
 * a static, replaceable function that defaults to Verify, so one call to
 * SetIsCertificateValidHandler changes IsValid for every caller in the process.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web.Script.Serialization;

namespace Lantevan.Lss.Common.Extensions
{
    public static class X509Certificate2Extensions
    {
        /// <summary>
        /// Default handler: a null certificate is invalid, and otherwise the result of Verify is
        /// returned.
        /// </summary>
        private static Func<X509Certificate2, bool> isCertificateValidHandler = x => x != null && x.Verify();

        public static string GetSubjectAttribute(this X509Certificate2 certificate, string key)
        {
            var distinguishedNameParser = new DistinguishedNameParser();

            // A null certificate gives an empty string, but a key missing from a present
            // certificate gives null from GetValueByKey.
            if (certificate == null)
            {
                return string.Empty;
            }

            return distinguishedNameParser.GetValueByKey(certificate.SubjectName, key);
        }

        public static string GetIssuerCommonName(this X509Certificate2 certificate)
        {
            var distinguishedNameParser = new DistinguishedNameParser();

            if (certificate == null)
            {
                return string.Empty;
            }

            return distinguishedNameParser.GetValueByKey(certificate.IssuerName, DistinguishedNameKeys.CommonNameKey);
        }

        public static bool HasDigitalSignatureKeyUsage(this X509Certificate2 certificate)
        {
            // Returns false when the certificate has no key-usage extension; otherwise it is true
            // if any such extension has the DigitalSignature bit set.
            return certificate.Extensions
                              .OfType<X509KeyUsageExtension>()
                              .Any(x => x.KeyUsages.ContainsFlag(X509KeyUsageFlags.DigitalSignature));
        }

        public static bool IsValid(this X509Certificate2 certificate)
        {
            return isCertificateValidHandler(certificate);
        }

        public static void SetIsCertificateValidHandler(Func<X509Certificate2, bool> func)
        {
            // Replaces the handler for all later IsValid calls in the process, not just the
            // current caller's.
            isCertificateValidHandler = func;
        }

        public static string ToJson(this X509Certificate2 certificate)
        {
            if (certificate == null) { throw new ArgumentNullException("certificate"); }

            return ConvertCertificateToJson(certificate);
        }

        private static string ConvertCertificateToJson(X509Certificate2 certificate)
        {
            // Only the listed properties are serialized; RawData is sent as Base64 so the JSON
            // carries the full encoded certificate as one string.
            var jsonCertificate =
                new
                    {
                        certificate.Archived,
                        certificate.Extensions,
                        certificate.FriendlyName,
                        certificate.Issuer,
                        certificate.NotAfter,
                        certificate.NotBefore,
                        RawData = Convert.ToBase64String(certificate.RawData),
                        certificate.SerialNumber,
                        certificate.SignatureAlgorithm,
                        certificate.Subject,
                        certificate.Thumbprint,
                        certificate.Version
                    };

            // JavaScriptSerializer writes the DateTime fields NotAfter and NotBefore in its own
            // \/Date(milliseconds)\/ form.
            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(jsonCertificate);
        }
    }
}
