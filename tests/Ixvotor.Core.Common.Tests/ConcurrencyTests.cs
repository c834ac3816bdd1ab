/*
 * Tests drive WaitHandler's barrier from real threads and check that ThreadPerTaskScheduler runs
 * tasks on its own named threads and finishes them when disposed. RunOnThreads starts one thread
 * per participant, waits for all of them, and returns what each thread reported. Every handler and
 * scheduler is disposed before the results are asserted, so the checks see the state after
 * shutdown.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixvotor.Core.Common.TaskSchedulers;
using Xunit;

namespace Ixvotor.Core.Common.Tests
{
    public class ConcurrencyTests
    {
        /// <summary>
        /// Has a settable phase name so each thread can set its phase just before it waits.
        /// </summary>
        private class Participant : ISyncParticipant
        {
            public string SyncPhaseName { get; set; }
        }

        private static Exception[] RunOnThreads(Participant[] participants, Func<Participant, Exception> body)
        {
            var errors = new Exception[participants.Length];
            // The Select index overload gives each thread its own slot in errors, so threads never
            // write the same element and need no lock.
            Thread[] threads = participants.Select((p, i) => new Thread(() => errors[i] = body(p))).ToArray();
            // All threads are started before any is joined, so every participant is running while
            // another waits at the barrier; joining one thread before starting the next would
            // leave the first waiting for a partner that never starts.
            Array.ForEach(threads, t => t.Start());
            Array.ForEach(threads, t => t.Join());
            return errors;
        }

        [Fact]
        public void WaitHandlerRunsTheActionOnceAPhase()
        {
            var participants = new[] { new Participant(), new Participant() };
            // Changed with Interlocked because the action can run on either thread; the expected
            // total of 2 means one run per phase over two phases, not one run per participant.
            int runs = 0;
            using (var handler = new WaitHandler())
            {
                handler.Init(participants);
                RunOnThreads(participants, p =>
                {
                    foreach (string phase in new[] { "Start", "Measure" })
                    {
                        // Set before waiting because the phase names of all participants are
                        // compared when the phase closes.
                        p.SyncPhaseName = phase;
                        handler.WaitSynchronization(phase, () => Interlocked.Increment(ref runs));
                    }
                    return null;
                });
            }

            Assert.Equal(2, runs);
        }

        [Fact]
        public void WaitHandlerAddsAndRemovesParticipants()
        {
            var first = new Participant();
            var second = new Participant();
            using (var handler = new WaitHandler())
            {
                handler.Init(new[] { first });
                handler.AddParticipant(second);
                // Added twice, yet the expected list holds its hash code once, so a repeated add
                // must not create a second entry.
                handler.AddParticipant(second);
                // Participant numbers are expected to equal the participants' hash codes; both
                // sides are sorted because the order is not asserted.
                Assert.Equal(new[] { first.GetHashCode(), second.GetHashCode() }.OrderBy(n => n), handler.GetSyncParticipantNos().OrderBy(n => n));

                Assert.Equal(1, handler.RemoveParticipant(first));
                // Removing first again is still expected to return 1, so this return value does
                // not show whether the participant was present.
                Assert.Equal(1, handler.RemoveParticipant(first));
                Assert.Equal(new[] { second.GetHashCode() }, handler.GetSyncParticipantNos());

                // With one participant left, its wait closes the phase alone.
                second.SyncPhaseName = "Alone";
                bool ran = false;
                handler.WaitSynchronization("Alone", () => ran = true);
                Assert.True(ran);
            }
        }

        [Fact]
        public void WaitHandlerThrowsWhenPhaseNamesDiffer()
        {
            var participants = new[] { new Participant { SyncPhaseName = "A" }, new Participant { SyncPhaseName = "B" } };
            bool ran = false;
            Exception[] errors;
            using (var handler = new WaitHandler())
            {
                handler.Init(participants, "Info");
                // Record.Exception keeps each thread's exception in errors instead of letting it
                // escape the thread, which would end the process.
                errors = RunOnThreads(participants, p =>
                    Record.Exception(() => handler.WaitSynchronization(p.SyncPhaseName, () => ran = true)));
            }

            Assert.False(ran);
            Assert.All(errors, e =>
            {
                // The mismatch is expected inside a BarrierPostPhaseException on every thread, not
                // only on the thread that closed the phase.
                var mismatch = Assert.IsType<SyncParticipantPhaseNameMismatchException>(Assert.IsType<BarrierPostPhaseException>(e).InnerException);
                Assert.Contains("Phase Name: B", mismatch.Message);
            });
        }

        [Fact]
        public void SchedulerRunsTasksOnItsOwnThreadsAndFinishesThemOnDispose()
        {
            var threads = new ConcurrentBag<Thread>();
            // Six tasks of 20 ms each on two threads, so most of them have to wait in the queue.
            var scheduler = new ThreadPerTaskScheduler(2);
            Task[] tasks = Enumerable.Range(0, 6).Select(_ => Task.Factory.StartNew(() =>
            {
                Thread.Sleep(20);
                threads.Add(Thread.CurrentThread);
            }, CancellationToken.None, TaskCreationOptions.None, scheduler)).ToArray();
            // The tasks are never awaited; the asserts below expect Dispose itself to run every
            // queued task to completion and to end the worker threads.
            scheduler.Dispose();

            Assert.All(tasks, t => Assert.Equal(TaskStatus.RanToCompletion, t.Status));
            Assert.All(threads, t => Assert.StartsWith("TPT_", t.Name));
            Assert.All(threads, t => Assert.False(t.IsAlive));
        }

        [Fact]
        public void SchedulerTaskQueuesMoreTasksThanThreadsWithoutBlocking()
        {
            // One worker thread, so the inner tasks can only run after the outer task has returned
            // and freed it.
            var scheduler = new ThreadPerTaskScheduler(1);
            // A task on the only worker queues three more; none may run before it returns.
            Task<int> outer = Task.Factory.StartNew(() => Enumerable.Range(0, 3)
                .Select(i => Task.Factory.StartNew(() => i)).Count(),
                CancellationToken.None, TaskCreationOptions.None, scheduler);

            // The timeout makes a hang fail the test instead of blocking it.
            Assert.True(outer.Wait(5000));
            // Count only enumerates the three started tasks without waiting for them, so the outer
            // task can finish while they are still queued.
            Assert.Equal(3, outer.Result);
            scheduler.Dispose();
        }
    }
}
