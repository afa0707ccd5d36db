/*
 * Creates visitors that dispatch on a value's exact runtime type to a function registered for that
 * type.
 */
using System;
using System.Collections.Generic;

namespace Lantevan.Lss.Common.Patterns.Visitors
{
    public static class VisitorFactory
    {
        /// <summary>
        ///     Инициализирует посетителя func-ом.
        /// </summary>
        public static IFuncVisitor<T, TResult> For<T, TResult>() where T : class
        {
            return new FuncVisitor<T, TResult>();
        }

        private sealed class FuncVisitor<TBase, TResult> : IFuncVisitor<TBase, TResult> where TBase : class
        {
            /// <summary>
            /// Keyed by exact type, so a value whose runtime type is only a subclass of a
            /// registered type finds no entry.
            /// </summary>
            private readonly Dictionary<Type, Func<TBase, TResult>> _repository =
                new Dictionary<Type, Func<TBase, TResult>>();

            /// <summary>
            ///     Проверяет наличие регистрации посетителя.
            /// </summary>
            public bool HasRegistrationFor(TBase value)
            {
                return _repository.ContainsKey(value.GetType());
            }

            /// <summary>
            ///     Регистрирует в посетителе каждый метод func-а.
            /// </summary>
            public void Register<T>(Func<T, TResult> action) where T : TBase
            {
                // A later registration for the same T replaces the earlier one, and the wrapper
                // casts back to T, which holds because the key is T.
                _repository[typeof (T)] = (TBase x) => action((T) x);
            }

            /// <summary>
            ///     Выполняет посещение.
            /// </summary>
            public TResult Visit<T>(T value) where T : TBase
            {
                // The lookup uses the runtime type, not T: Visit<Shape>(circle) runs the function
                // registered for Circle. An unregistered type throws KeyNotFoundException, which
                // HasRegistrationFor lets callers avoid.
                var action = _repository[value.GetType()];
                return action(value);
            }
        }
    }
}
