/*
 * A BackgroundWorker that reports progress and runs on request: each request raises RunRequestet
 * first, then waits for any earlier run to end before starting a new run with the given argument.
 */
#region Using Directives

using System;

using System.ComponentModel;
using System.Threading;

#endregion

namespace Library
{
    public class DatabaseWorker : BackgroundWorker
    {
        #region Public

        public event EventHandler RunRequestet;

        public DatabaseWorker()
        {
            WorkerReportsProgress = true;
        }

        public void RequestRun()
        {
            RequestRun(null);
        }

        public void RequestRun(object args)
        {
            if (RunRequestet != null)
                RunRequestet.Invoke(this, EventArgs.Empty);

            // Blocks the calling thread, checking every 100 ms, because RunWorkerAsync throws
            // while a run is still in progress.
            while (IsBusy)
                Thread.Sleep(100);

            RunWorkerAsync(args);
        }

        #endregion
    }
}
