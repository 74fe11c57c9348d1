/*
 * Checks a queue that hands actions to the Revit host. Actions queued from another thread must
 * wait until the host runs the raised external event, and then run in the order they were queued.
 * A job's exception must reach the thread waiting on its job list. A result reported before anyone
 * waits for it must still reach the later waiter.
 */
using System.Threading;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

using EvraVio.CYROREX.Core.CommandQueue;

using Xunit;

namespace EvraVio.CYROREX.Tests.Core
{
    public class RevitExecutionQueueTests
    {
        [Fact]
        public void QueuedActions_RunInOrder_OnlyWhenTheHostRunsTheRaisedEvent()
        {
            var uiapp = new UIApplication(new Application("2024"));
            var ran = new List<string>();

            // Queued from another thread, as the add-in's windows do.
            var ui = new Thread(() =>
            {
                RevitExecutionQueue.Enqueue(() => ran.Add("first"));
                RevitExecutionQueue.Enqueue(() => ran.Add("second"));
                RevitExecutionQueue.Enqueue(() => ran.Add("third"));
            });
            ui.Start();
            ui.Join();

            // Queuing only raises the external event, so nothing has run yet and the event stays
            // pending.
            Assert.Empty(ran);
            Assert.True(RevitExecutionQueue.ExternalEvent.IsPending);

            // Runs the raised event on this thread, which drains the queue in the order the three
            // actions were added.
            uiapp.RunPendingExternalEvents();

            Assert.Equal(new[] { "first", "second", "third" }, ran);
            // Draining the queue clears the pending flag.
            Assert.False(RevitExecutionQueue.ExternalEvent.IsPending);
        }

        [Fact]
        public void JobListWait_HandsAJobsExceptionToTheWaiter()
        {
            var uiapp = new UIApplication(new Application("2024"));
            var ran = new List<string>();
            Exception caught = null;
            int waiters;
            // Counts the waiters already registered, under the same lock the list uses, so the
            // spin below can see this thread's waiter even if earlier tests left entries.
            lock (JobNotifier.BlockWaits) waiters = JobNotifier.BlockWaits.Count;

            var ui = new Thread(() =>
            {
                try
                {
                    // EnqueueWait blocks this thread while the host runs the jobs, and the second
                    // job throws after the first has added its entry.
                    RevitExecutionQueue.EnqueueWait(new Action[] { () => ran.Add("first"), () => throw new InvalidOperationException("job failed") });
                }
                catch (Exception ex)
                {
                    caught = ex;
                }
            });
            ui.Start();
            // The host runs the event once the waiter is registered.
            Assert.True(SpinWait.SpinUntil(() => { lock (JobNotifier.BlockWaits) return JobNotifier.BlockWaits.Count > waiters; }, 5000));

            uiapp.RunPendingExternalEvents();

            // Bounded join, so a waiter that never gets the exception fails the test instead of
            // hanging it.
            Assert.True(ui.Join(5000));
            // The throwing job added nothing, so only the first entry is present.
            Assert.Equal(new[] { "first" }, ran);
            Assert.IsType<InvalidOperationException>(caught);
        }

        [Fact]
        public void AJobThatFinishesBeforeItsWaiterComes_StillHandsItsResultToTheWaiter()
        {
            var id = Guid.NewGuid();
            // The result is reported for a new id before any thread waits on it, so the notifier
            // has to keep 42 until WaitOnReturn asks for it.
            JobNotifier.NotifyReturn(id, 42);

            object result = null;
            // A background thread cannot keep the process alive if it stays stuck after Join times
            // out.
            var waiter = new Thread(() => result = JobNotifier.WaitOnReturn(id)) { IsBackground = true };
            waiter.Start();

            Assert.True(waiter.Join(5000));
            Assert.Equal(42, result);
        }
    }
}
