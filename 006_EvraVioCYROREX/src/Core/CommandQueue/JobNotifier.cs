/*
 * Pairs a thread that blocks for a job's outcome with the code that later reports it, keyed by a
 * Guid. BlockWaits maps each id to tuples of semaphore, return value and exception. A waiter
 * registers a fresh 0/1 semaphore and blocks, and a notifier rewrites the tuples with the outcome
 * and releases their semaphores. If the outcome arrives first, it is parked under a null semaphore
 * for the waiter to claim. The waiter then removes the id and returns the value or rethrows the
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace EvraVio.CYROREX.Core.CommandQueue
{
    public class JobNotifier
    {
        public static Dictionary<Guid, List<Tuple<Semaphore, object, Exception>>> BlockWaits { get; } = new Dictionary<Guid, List<Tuple<Semaphore, object, Exception>>>();

        public static void NotifyReturn(Guid id)          => NotifyReturn(id, null);
        public static void NotifyReturn(Guid id, object retVal)
        {
            List<Tuple<Semaphore, object, Exception>> sms;
            lock (BlockWaits)
            {
                // With no registered waiter the result is kept under a null semaphore, so a job that
                // finishes before WaitOnReturn registers still reaches its waiter.
                if (!BlockWaits.TryGetValue(id, out sms))
                {
                    BlockWaits[id] = new List<Tuple<Semaphore, object, Exception>> { new Tuple<Semaphore, object, Exception>(null, retVal, null) };
                    return;
                }

                // Tuples are immutable, so each waiter's entry is rebuilt with its own semaphore
                // and the new value. The semaphores are released only after the lock is left, so
                // woken waiters can take the lock to read their entry.
                sms = sms
                    .Select(x => new Tuple<Semaphore, object, Exception>(x.Item1, retVal, null))
                    .ToList();

                BlockWaits[id] = sms;
            }

            foreach (var sem in sms)
                sem.Item1.Release();
        }
        public static void NotifyException(Guid id, Exception excep)
        {
            List<Tuple<Semaphore, object, Exception>> sms;
            lock (BlockWaits)
            {
                if (!BlockWaits.TryGetValue(id, out sms))
                {
                    BlockWaits[id] = new List<Tuple<Semaphore, object, Exception>> { new Tuple<Semaphore, object, Exception>(null, null, excep) };
                    return;
                }

                sms = sms
                    .Select(x => new Tuple<Semaphore, object, Exception>(x.Item1, null, excep))
                    .ToList();

                BlockWaits[id] = sms;
            }

            foreach (var sem in sms)
                sem.Item1.Release();
        }

        public static T WaitOnReturn<T>(Guid id) => (T)WaitOnReturn(id);
        public static object WaitOnReturn(Guid id)
        {
            using (var sm = new Semaphore(0, 1))
            {
                var retVal = new Tuple<Semaphore, object, Exception>(sm, null, null);

                lock (BlockWaits)
                {
                    if (BlockWaits.TryGetValue(id, out var sms))
                    {
                        // A job that finished before this waiter came left its result under a null
                        // semaphore; the waiter takes it over and does not block.
                        var done = sms.FirstOrDefault(x => x.Item1 == null);
                        if (done != null)
                        {
                            sms.Remove(done);
                            retVal = new Tuple<Semaphore, object, Exception>(sm, done.Item2, done.Item3);
                            // Pre-releasing its own 0/1 semaphore makes the WaitOne below return
                            // at once.
                            sm.Release();
                        }
                        sms.Add(retVal);
                        BlockWaits[id] = sms;
                    }
                    else
                        BlockWaits.Add(id, new List<Tuple<Semaphore, object, Exception>> { retVal });
                }

                sm.WaitOne();

                // Notify replaced the tuple but kept the same semaphore, so matching by reference
                // finds the tuple that holds the outcome.
                lock (BlockWaits) retVal = BlockWaits[id].Single(x => x.Item1 == sm);

                lock (BlockWaits) BlockWaits.Remove(id);

                // An exception reported by the job is raised on the waiting thread in place of a
                // value.
                if (retVal.Item3 != null)
                    throw retVal.Item3;

                return retVal.Item2;
            }
        }
    }
}
