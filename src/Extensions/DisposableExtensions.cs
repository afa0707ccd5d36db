/*
 * Disposes an object while swallowing any exception its Dispose throws, or passing that exception
 * to a handler if one is given.
 */
using System;

namespace Lantevan.Lss.Common.Extensions
{
    public static class DisposableExtensions
    {
        public static void SafeDispose(this IDisposable disposable, Action<Exception> exceptionHandler = null)
        {
            if (disposable == null)
            {
                return;
            }

            try
            {
                disposable.Dispose();
            }
            catch (Exception exception)
            {
                // With no handler the exception is silently dropped; an exception thrown by the
                // handler itself propagates.
                if (exceptionHandler == null)
                {
                    return;
                }

                exceptionHandler(exception);
            }
        }
    }
}
