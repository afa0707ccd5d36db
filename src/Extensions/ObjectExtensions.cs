/*
 * Null-check guard used throughout this library.
 */
using System;

namespace Lantevan.Lss.Common.Extensions
{
    public static class ObjectExtensions
    {
        public static void AssertNotNull<T>(this T value, string message) where T : class
        {
            if (value == null)
            {
                // The message argument becomes the exception's message, and callers pass the
                // parameter name there.
                throw new ArgumentException(message);
            }
        }
    }
}
