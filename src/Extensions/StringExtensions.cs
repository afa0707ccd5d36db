/*
 * String helpers that check for blank text and build an X509 certificate from Base64 text.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.DotNet4Emulation;

namespace Lantevan.Lss.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Only these content types are accepted, so PKCS#7 and other encodings recognised by
        /// GetCertContentType are rejected.
        /// </summary>
        private static readonly X509ContentType[] ValidCertificateContentTypes =
            new[] {X509ContentType.Cert, X509ContentType.Pfx, X509ContentType.SerializedCert};

        public static void AssertNotNullOrWhiteSpace(this string value, string message)
        {
            if (StringUtils.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException(message);
            }
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return StringUtils.IsNullOrWhiteSpace(value);
        }

        public static X509Certificate2 ToCertificate(this string certificateBase64)
        {
            // This check sits outside the try, so a blank input raises ArgumentException without
            // being wrapped.
            certificateBase64.AssertNotNullOrWhiteSpace("Невозможно получить сертификат из пустой строки.");

            try
            {
                // Any failure from here on is rethrown as InvalidOperationException with the
                // original as inner exception, including a bad Base64 string, a rejected content
                // type, or a failure in the certificate constructor.
                var rawData = Convert.FromBase64String(certificateBase64);
                ValidateContentType(rawData);
                return new X509Certificate2(rawData);
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException("Невозможно получить сертификат из Base64 строки.", exception);
            }
        }

        private static void ValidateContentType(byte[] certificateRawData)
        {
            var contentType = X509Certificate2.GetCertContentType(certificateRawData);
            if (!ValidCertificateContentTypes.Contains(contentType))
            {
                throw new InvalidOperationException("Сертификат закодирован в тип, который не поддерживается.");
            }
        }
    }
}
