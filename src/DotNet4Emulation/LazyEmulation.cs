/*
 * Defers a value until its first read, then caches it.
 */
using System;

using Lantevan.Lss.Common.Extensions;

namespace Lantevan.Lss.Common.DotNet4Emulation
{
    public sealed class LazyEmulation<T>
    {
        private readonly Func<T> valueFactory;
        /// <summary>
        /// Set only after the factory returns; if the factory throws, the next read calls it again.
        /// </summary>
        private bool loaded;
        private T value;

        public LazyEmulation(Func<T> valueFactory)
        {
            valueFactory.AssertNotNull("valueFactory");
            this.valueFactory = valueFactory;
        }

        public T Value
        {
            get
            {
                if (!loaded)
                {
                    // A null or default result is cached like any other value, so the factory runs
                    // at most once per successful read.
                    value = valueFactory();
                    loaded = true;
                }
                return value;
            }
        }
    }
}
