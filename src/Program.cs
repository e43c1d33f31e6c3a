/*
 * Runs the scheduled execution manager until Ctrl+C is pressed, then stops it before the process
 * ends.
 */
using System.Threading;
using Server.SF_ScheduledExecutionManager;

namespace Server
{
    public static class Program
    {
        public static void Main()
        {
            var manager = new ScheduledExecutionManager();
            var stopped = new ManualResetEventSlim();
            System.Console.CancelKeyPress += (sender, e) =>
            {
                // Cancelling the default termination lets Main get past Wait and call Stop.
                e.Cancel = true;
                stopped.Set();
            };

            manager.Start();
            stopped.Wait();
            manager.Stop();
        }
    }
}
