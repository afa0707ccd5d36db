/*
 * Tests the periodic runner with real threads and real time, using a 20 ms period. WaitFor polls a
 * condition instead of sleeping for a fixed time, so slow machines only make the tests slower. The
 * runner takes an action or a worker, a period, a timeout that is usually zero here, and an
 * optional start delay. Runs happen on other threads, so shared counters use Interlocked and
 * Volatile. One test installs a global NLog configuration with a memory target to capture what is
 * logged.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Lantevan.Lss.Common.PeriodicalRunners;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Lantevan.Lss.Common.Tests
{
    public class PeriodicalRunnerTests
    {
        private static readonly TimeSpan Period = TimeSpan.FromMilliseconds(20);
        private static readonly TimeSpan Deadline = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Polls every 10 ms and gives up with false after 30 s, so a hung runner fails the
        /// assertion instead of blocking the test run.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed > Deadline) return false;
                Thread.Sleep(10);
            }
            return true;
        }

        [Fact]
        public void RunsAnActionAgainAndAgainUntilDisposed()
        {
            var runs = 0;
            using (new PeriodicalRunner(() => Interlocked.Increment(ref runs), Period, TimeSpan.Zero))
            {
                // Disposal follows directly, and the next check makes sure the runs stop.
                Assert.True(WaitFor(() => Volatile.Read(ref runs) >= 3));
            }

            // Ticks already queued may still run; after them the count must stand still.
            Assert.True(WaitFor(() =>
            {
                // True only once the count stays unchanged for a 300 ms window. WaitFor retries
                // the window until late ticks have drained or the deadline passes.
                var before = Volatile.Read(ref runs);
                Thread.Sleep(300);
                return Volatile.Read(ref runs) == before;
            }));
        }

        [Fact]
        public void RunsAWorkerAfterTheStartDelay()
        {
            var worker = new CountingWorker();
            var clock = Stopwatch.StartNew();
            using (new PeriodicalRunner(worker, Period, TimeSpan.Zero, TimeSpan.FromMilliseconds(500)))
            {
                Assert.True(WaitFor(() => worker.Runs >= 1));
                // The bound is 450 ms rather than the 500 ms start delay, leaving 50 ms of slack
                // for timer imprecision.
                Assert.True(clock.Elapsed >= TimeSpan.FromMilliseconds(450));
                Assert.True(WaitFor(() => worker.Runs >= 3));
            }
        }

        [Fact]
        public void LogsAFailedRunAndGoesOn()
        {
            // Replaces LogManager's process-wide configuration so every log message, at any level,
            // lands in the target's list.
            var target = new MemoryTarget {Layout = "${message}"};
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(target);
            LogManager.Configuration = configuration;

            var runs = 0;
            using (new PeriodicalRunner(() =>
            {
                // Only the first run throws. Reaching three runs shows the runner carries on after
                // a failure.
                if (Interlocked.Increment(ref runs) == 1) throw new InvalidOperationException("first run fails");
            }, Period, TimeSpan.Zero))
            {
                Assert.True(WaitFor(() => Volatile.Read(ref runs) >= 3));
            }

            // The exception's message appears somewhere in the logged text.
            Assert.Contains(target.Logs.ToArray(), x => x.Contains("first run fails"));
        }

        [Fact]
        public void StartsNoSecondRunWhileOneIsYoungerThanTheTimeout()
        {
            var running = 0;
            var overlapped = false;
            var runs = 0;
            using (new PeriodicalRunner(() =>
            {
                // Counts actions running at once and marks an overlap if a second one starts. Each
                // run sleeps 200 ms, ten periods, so ticks arrive mid-run, yet with a one-minute
                // timeout none may start another.
                if (Interlocked.Increment(ref running) > 1) overlapped = true;
                Thread.Sleep(200);
                Interlocked.Decrement(ref running);
                Interlocked.Increment(ref runs);
            }, Period, TimeSpan.FromMinutes(1)))
            {
                Assert.True(WaitFor(() => Volatile.Read(ref runs) >= 3));
            }

            Assert.False(overlapped);
        }

        [Fact]
        public void AnEarlierRunFinishingDoesNotClearTheMarkOfALaterRun()
        {
            // Runs last 1500 ms against a 1 s timeout. The second run starts once the first is
            // about 1 s old, and the first ends near 1.5 s, when the second is about 0.5 s old. If
            // that end cleared the second run's mark, a third could start near 1.5 s, too soon for
            // the check below.
            var timeout = TimeSpan.FromSeconds(1);
            var clock = Stopwatch.StartNew();
            var starts = new ConcurrentQueue<TimeSpan>();
            using (new PeriodicalRunner(() =>
            {
                starts.Enqueue(clock.Elapsed);
                Thread.Sleep(1500);
            }, Period, timeout))
            {
                Assert.True(WaitFor(() => starts.Count >= 3));
            }

            // The first run ends while the second is still younger than the timeout.
            var times = starts.ToArray();
            // The 50 ms slack allows for timer jitter around the timeout.
            Assert.True(times[2] - times[1] >= timeout - TimeSpan.FromMilliseconds(50));
        }

        /// <summary>
        /// Counts DoWork calls, and the polling thread reads the count through Volatile.
        /// </summary>
        private sealed class CountingWorker : IPeriodicalRunner
        {
            private int runs;

            public int Runs
            {
                get { return Volatile.Read(ref runs); }
            }

            public void DoWork()
            {
                Interlocked.Increment(ref runs);
            }
        }
    }
}
