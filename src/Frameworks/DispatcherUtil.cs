/*
 * Runs actions on the task scheduler captured from the synchronization context of the thread that
 * called Initialize, either waiting until the action finishes (Invoke) or returning at once
 * (BeginInvoke).
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace ObvaTia.Frameworks
{
    public static class DispatcherUtil
    {
        public static TaskScheduler Scheduler { get; private set; }

        /// <summary>
        /// Must run first, on the thread whose synchronization context should run the actions.
        /// </summary>
        public static void Initialize()
        {
            Scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        public static void Invoke(Action action)
        {
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, Scheduler).Wait();
        }

        public static void BeginInvoke(Action action)
        {
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, Scheduler);
        }
    }
}
