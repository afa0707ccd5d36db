using System;
using System.Threading;

using NLog;

namespace Lantevan.Lss.Common.PeriodicalRunners
{
    /// <summary>
    /// Runs work on a thread-pool timer, skipping ticks while a previous run is younger than
    /// workTimeout.
    /// </summary>
    public sealed class PeriodicalRunner : IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IPeriodicalRunner periodicalRunner;
        private readonly TimeSpan workTimeout;
        private readonly Timer timer;
        private readonly object sync = new object();
        private DateTime? workStartedTime;

        public PeriodicalRunner(Action action, TimeSpan period, TimeSpan workTimeout)
            : this(new ActionRunner(action), period, workTimeout, TimeSpan.Zero)
        {
        }

        public PeriodicalRunner(IPeriodicalRunner periodicalRunner, TimeSpan period, TimeSpan workTimeout)
    : this(periodicalRunner, period, workTimeout, TimeSpan.Zero)
        {
        }

        public PeriodicalRunner(IPeriodicalRunner periodicalRunner, TimeSpan period, TimeSpan workTimeout, TimeSpan startDelay)
        {
            this.periodicalRunner = periodicalRunner;
            this.workTimeout = workTimeout;
            // The timer starts at construction; the first tick fires after startDelay.
            timer = new Timer(OnTimerTick, null, startDelay, period);
        }

        /// <summary>
        ///     Позволяет освободить ресурсы.
        /// </summary>
        public void Dispose()
        {
            if (timer == null)
            {
                return;
            }

            timer.Dispose();
        }

        private void OnTimerTick(object state)
        {
            // Overlap guard: after workTimeout elapses a new tick starts work even if the earlier
            // run is still going. The check and the mark are taken under one lock.
            DateTime started;
            lock (sync)
            {
                if (workStartedTime.HasValue)
                {
                    var currentTime = DateTime.UtcNow;
                    var worked = currentTime - workStartedTime.Value;
                    if (worked < workTimeout)
                    {
                        return;
                    }
                }

                started = DateTime.UtcNow;
                workStartedTime = started;
            }

            // A run clears only its own start mark in finally, so a failed run does not block
            // later ticks and an outlasted run does not clear the mark of a newer one.
            try
            {
                periodicalRunner.DoWork();
            }
            catch (Exception exception)
            {
                // Exceptions are logged and not rethrown so the timer callback keeps firing.
                logger.Error(exception);
            }
            finally
            {
                lock (sync)
                {
                    if (workStartedTime == started)
                    {
                        workStartedTime = null;
                    }
                }
            }
        }

        private sealed class ActionRunner : IPeriodicalRunner
        {
            private readonly Action action;

            public ActionRunner(Action action)
            {
                this.action = action;
            }

            public void DoWork()
            {
                action();
            }
        }
    }
}
