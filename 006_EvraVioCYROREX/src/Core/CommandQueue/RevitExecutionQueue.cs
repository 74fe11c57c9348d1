/*
 * Runs queued work on Revit's API thread through an external event, and lets other threads block
 * until that work finishes. Each job is an enumerator of ThreadRouter values: every yield ends one
 * step and names where the next step runs. That can be the Revit thread, a pool thread, or the
 * Revit thread after it is handed back. Enqueue adds the enumerator and raises the event, and
 * Execute drains the queue, requeuing jobs with steps left. The EnqueueWait overloads tag work
 * with a Guid and block the caller through JobNotifier until a value or exception is reported.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace EvraVio.CYROREX.Core.CommandQueue
{
    public class RevitExecutionQueue : IExternalEventHandler
    {
        /// <summary>
        /// Initializing this field creates the single handler and its ExternalEvent before the
        /// static members use them.
        /// </summary>
        private static RevitExecutionQueue instance = new RevitExecutionQueue();

        public static ExternalEvent ExternalEvent { get; private set; }
        /// <summary>
        /// Set by Execute. Until Execute first runs it stays 0, which no managed thread id equals,
        /// so the inline shortcuts below only take effect after that.
        /// </summary>
        private static int RevitThreadId { get; set; }

        private static ConcurrentQueue<IEnumerator<ThreadRouter>> ExecutionQueue { get; } = new ConcurrentQueue<IEnumerator<ThreadRouter>>();

        private RevitExecutionQueue()
        {
            ExternalEvent = ExternalEvent.Create(this);
        }
        private static IEnumerable<ThreadRouter> ProcessAndRelease(Guid id, IEnumerable<ThreadRouter> threadRouters)
        {
            using (var job = threadRouters.GetEnumerator())
            {
                bool cont = false;

                do
                {
                    try
                    {
                        cont = job.MoveNext();
                    }
                    catch(Exception ex)
                    {
                        JobNotifier.NotifyException(id, ex);
                        yield break;
                    }
                    // This also runs once after MoveNext returned false, repeating the last
                    // routing value. The notification below therefore happens one step later, on
                    // the thread that value selects.
                    yield return job.Current;
                }
                while (cont);

                JobNotifier.NotifyReturn(id);
            }
        }

        public static void EnqueueWait(IEnumerable<Action> jobs, ThreadRouter onThread = ThreadRouter.Main)
        {
            var id = Guid.NewGuid();

            var jbs = jobs.ToArray();
            if (jbs.Length == 0)
                return;
            // On the Revit thread the actions run inline. Blocking here would keep Execute from
            // running the very jobs being waited for.
            if (RevitThreadId == Thread.CurrentThread.ManagedThreadId)
            {
                foreach (var j in jbs)
                    j();
                return;
            }
            Exception error = null;

            var done = new bool[jbs.Length];
            for (int idx = 0; idx < jbs.Length; idx++)
                done[idx] = false;

            // Each action is queued as its own job. The done flags, locked on the array, let
            // whichever action finishes last report the first captured exception, or success.
            // Example: with three actions where the second throws, the last to finish sends that
            // exception and WaitOnReturn rethrows it.
            for (int idx = 0; idx < jbs.Length; idx++)
            {
                int tmpIdx = idx;

                Enqueue(() =>
                {
                    try
                    {
                        jbs[tmpIdx]();
                    }
                    catch (Exception ex)
                    {
                        lock (done)
                            error = error ?? ex;
                    }
                    finally
                    {
                        lock (done)
                        {
                            done[tmpIdx] = true;
                            if (done.All(d => d))
                            {
                                if (error != null)
                                    JobNotifier.NotifyException(id, error);
                                else
                                    JobNotifier.NotifyReturn(id);
                            }
                        }
                    }
                }, onThread);
            }

            JobNotifier.WaitOnReturn(id);
        }

        public static T EnqueueWait<T>(Func<T> job)
        {
            T ret = default;
            EnqueueWait(new Action(() => ret = job()));
            return ret;
        }

        public static void EnqueueWait(Action job)
        {
            if (RevitThreadId == Thread.CurrentThread.ManagedThreadId) {
                job();
                return;
            }
            var id = Guid.NewGuid();

            Enqueue(() =>
            {
                try
                {
                    job();
                    JobNotifier.NotifyReturn(id);
                }
                catch(Exception ex)
                {
                    JobNotifier.NotifyException(id, ex);
                }                
            });

            JobNotifier.WaitOnReturn(id);
        }

        /// <summary>
        /// The caller supplies the id. For an iterator method, Invoke runs here and only returns
        /// the enumerator; its body then runs step by step under ProcessAndRelease. Other methods
        /// are invoked inside the queued step.
        /// </summary>
        public static void EnqueueWait(Guid id, MethodInfo job, object invokeObject, params object[] invokeParams)
        {
            if (job.ReturnType == typeof(IEnumerable<ThreadRouter>)) {
                Enqueue(ProcessAndRelease(id, (IEnumerable<ThreadRouter>)job.Invoke(invokeObject, invokeParams)));
            }
            else if (job.ReturnType == typeof(Action)) {
                Enqueue(() => {
                    try {
                        ((Action)job.Invoke(invokeObject, invokeParams))();
                        JobNotifier.NotifyReturn(id);
                    }
                    catch(Exception ex) {
                        JobNotifier.NotifyException(id, ex);
                    }
                });
            }
            else
            {
                Enqueue(() => {
                    try {
                        JobNotifier.NotifyReturn(id, job.Invoke(invokeObject, invokeParams));
                    }
                    catch(Exception ex) {
                        JobNotifier.NotifyException(id, ex);
                    }
                });
            }

            JobNotifier.WaitOnReturn(id);
        }

        /// <summary>
        /// Uses the same dispatch by return type as above, but nothing is notified and the value of
        /// a plain method is discarded.
        /// </summary>
        public static void Enqueue(MethodInfo job, object invokeObject, params object[] invokeParams)
        {
            if (job.ReturnType == typeof(IEnumerable<ThreadRouter>))
                Enqueue((IEnumerable<ThreadRouter>)job.Invoke(invokeObject, invokeParams));
            else if (job.ReturnType == typeof(Action))
                Enqueue((Action)job.Invoke(invokeObject, invokeParams), ThreadRouter.Main);
            else
                Enqueue(() => job.Invoke(invokeObject, invokeParams));
        }

        public static void Enqueue(Action job, ThreadRouter onThread = ThreadRouter.Main) => Enqueue(ActionWrapper(job, onThread));

        /// <summary>
        /// The first step only yields the routing value, so job itself runs in the second step, on
        /// the thread that value selects.
        /// </summary>
        private static IEnumerable<ThreadRouter> ActionWrapper(Action job, ThreadRouter onThread = ThreadRouter.Main)
        {
            yield return onThread;
            job();
        }

        public static void Enqueue(IEnumerable<ThreadRouter> job) => Enqueue(job.GetEnumerator());
        public static void Enqueue(IEnumerator<ThreadRouter> job)
        {
            ExecutionQueue.Enqueue(job);
            Process();
        }

        public static void Process()
        {
            ExternalEvent.Raise();
        }


        /// <summary>
        /// Revit calls this on its API thread after Raise. Each MoveNext runs a job up to its next
        /// yield, routed by the value it yielded before. Jobs with steps left are requeued, and the
        /// loop ends once the queue is empty.
        /// </summary>
        public void Execute(UIApplication app)
        {
            RevitThreadId = Thread.CurrentThread.ManagedThreadId;
            while (true)
            {
                if (!ExecutionQueue.TryDequeue(out var jobState))
                    break;
                switch (jobState.Current)
                {
                    case ThreadRouter.Secondary:
                        // The step runs on a pool thread while this loop goes on. Afterwards the
                        // job is requeued and the event raised again, so its next step comes back
                        // through Execute.
                        ThreadPool.QueueUserWorkItem(_ =>
                        {
                            if (!jobState.MoveNext())
                                return;
                            ExecutionQueue.Enqueue(jobState);
                            Process();
                        });
                        break;
                    // Runs one step, requeues the job and returns, giving the Revit thread back. A
                    // pool thread raises the event again so the queue continues in a later
                    // Execute.
                    case ThreadRouter.MainRelease:
                        if (!jobState.MoveNext())
                            continue;
                        ExecutionQueue.Enqueue(jobState);
                        ThreadPool.QueueUserWorkItem(_ => Process());
                        return;
                    case ThreadRouter.Main:
                    default:
                        if (!jobState.MoveNext())
                            continue;
                        ExecutionQueue.Enqueue(jobState);
                        break;
                }
            }
        }

        public string GetName()
        {
            return "RevitExecutionQueue";
        }
    }
}
