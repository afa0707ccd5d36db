/*
 * Tests whether every bit of a flag is set in an enum value of the same type.
 */
using System;

namespace Lantevan.Lss.Common.Extensions
{
    public static class EnumExtensions
    {
        public static bool ContainsFlag(this Enum value, Enum flag)
        {
            value.AssertNotNull("value");

            if (NotSameType(value, flag))
            {
                throw new InvalidOperationException("Тип флага не соотвествует типу перечислению.");
            }

            var longValue = Convert.ToUInt64(value);
            var longFlag = Convert.ToUInt64(flag);

            // Every bit of the flag must be set: value 0b0110 and flag 0b0100 give true, and flag
            // 0b0101 gives false. A zero flag always gives true.
            return (longValue & longFlag) == longFlag;
        }

        private static bool NotSameType(Enum value, Enum flag)
        {
            return value.GetType() != flag.GetType();
        }
    }
}
