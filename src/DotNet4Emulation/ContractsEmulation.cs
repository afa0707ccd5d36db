using System;

namespace Lantevan.Lss.Common.DotNet4Emulation
{
    /// <summary>
    /// Runtime checks that always run, throwing InvalidOperationException on a false condition.
    /// </summary>
    public static class ContractsEmulation
    {
        /// <summary>
        ///     Описывает постусловие для текущего метода. Если утверждение не выполняется,
        ///     то генерируется исключение.
        /// </summary>
        /// <param name="condition">Условие утверждения.</param>
        /// <exception cref="InvalidOperationException">Если утверждение не выполняется.</exception>
        public static void Ensures(bool condition)
        {
            if (!condition)
            {
                throw new InvalidOperationException("Не выполнено постусловие для функции.");
            }
        }

        /// <summary>
        ///     Описывает предусловие для текущего метода. Если утверждение не выполняется,
        ///     то генерируется исключение.
        /// </summary>
        /// <exception cref="InvalidOperationException">Если утверждение не выполняется.</exception>
        public static void Requires(bool condition)
        {
            if (!condition)
            {
                throw new InvalidOperationException("Не выполнено предусловие для функции.");
            }
        }
    }
}
