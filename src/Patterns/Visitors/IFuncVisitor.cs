/*
 * Contract for a visitor that maps each registered runtime type, below a common base, to a
 * function returning a result.
 */
using System;

namespace Lantevan.Lss.Common.Patterns.Visitors
{
    public interface IFuncVisitor<in TBase, TResult> where TBase : class
    {
        /// <summary>
        ///     Проверяет наличие регистрации посетителя.
        /// </summary>
        bool HasRegistrationFor(TBase value);

        void Register<T>(Func<T, TResult> action) where T : TBase;

        TResult Visit<T>(T value) where T : TBase;
    }
}
