using System;

namespace Lantevan.Lss.Common.DotNet4Emulation
{
    public static class StringUtils
    {
        /// <summary>
        ///     Этот класс эмулирует возможность использовать данный метод в случае
        ///     вынужденной использовании .Net 3.5.
        /// </summary>
        /// <param name="value">Строка.</param>
        public static bool IsNullOrWhiteSpace(string value)
        {
            // Null and empty strings both count as whitespace; any non-whitespace character
            // returns false early.
            if (value == null) { return true; }

            for (var i = 0; i < value.Length; i++)
            {
                if (Char.IsWhiteSpace(value[i]) == false) { return false; }
            }

            return true;
        }
    }
}
