/*
 * Reads Base64 certificate text from the file named by the first argument and turns it into a
 * certificate. It then prints the formatted subject, three subject attributes, the issuer's common
 * name, whether the key usage allows digital signatures, the validity result and a JSON form.
 */
using System;
using System.IO;
using Lantevan.Lss.Common;
using Lantevan.Lss.Common.Extensions;

namespace CertificateInfo
{
    /// <summary>
    /// Prints what the library reads from a certificate kept as Base64 text in the file given as the argument.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Trim drops surrounding whitespace such as a trailing newline before the text is
            // decoded. The tests show that whitespace-only text is rejected with
            // ArgumentException.
            var certificate = File.ReadAllText(args[0]).Trim().ToCertificate();
            var parser = new DistinguishedNameParser();

            Console.WriteLine("Subject: " + parser.FormatForUI(certificate.Subject));
            Console.WriteLine("CN: " + certificate.GetSubjectAttribute(DistinguishedNameKeys.CommonNameKey));
            Console.WriteLine("SN: " + certificate.GetSubjectAttribute(DistinguishedNameKeys.SurnameKey));
            Console.WriteLine("G: " + certificate.GetSubjectAttribute(DistinguishedNameKeys.GivenNameKey));
            Console.WriteLine("Issuer CN: " + certificate.GetIssuerCommonName());
            Console.WriteLine("Digital signature: " + certificate.HasDigitalSignatureKeyUsage());
            // IsValid asks a process-wide handler that can be replaced through
            // X509Certificate2Extensions.SetIsCertificateValidHandler.
            Console.WriteLine("Valid: " + certificate.IsValid());
            Console.WriteLine("JSON: " + certificate.ToJson());
        }
    }
}
