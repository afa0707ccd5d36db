/*
 * Holds the attribute keys that callers pass to DistinguishedNameParser.GetValueByKey.
 */
namespace Lantevan.Lss.Common.Extensions
{
    public class DistinguishedNameKeys
    {
        public const string CommonNameKey = "CN";
        public const string SurnameKey = "SN";
        public const string GivenNameKey = "G";
    }
}
