using System.Threading;

namespace ValraVel.Project
{
    /// <summary>
    /// Runs one background loop of the program; the loop asks IsActive whether to go on.
    /// </summary>
    public class WorkingThread
    {
        private static int _count;
        private readonly string _name = "WorkingThread" + Interlocked.Increment(ref _count);
        private Thread _thread;
        private volatile bool _stopRequested;

        public void StartWorking(ThreadStart p)
        {
            _stopRequested = false;
            _thread = new Thread(p) { IsBackground = true, Name = _name };
            _thread.Start();
        }

        public bool IsActive()
        {
            return _thread != null && _thread.IsAlive;
        }

        /// <summary>
        /// Waits x milliseconds, looking for a stop every y; false once p is stopped.
        /// </summary>
        public static bool IsActive(WorkingThread p, int x, int y)
        {
            for (int waited = 0; waited < x; waited += y)
            {
                if (p == null || p._stopRequested)
                    return false;
                Thread.Sleep(y);
            }
            return p != null && !p._stopRequested;
        }

        public void Stop()
        {
            _stopRequested = true;
        }

        public string GetName()
        {
            return _name;
        }

        public bool IsStopRequested()
        {
            return _stopRequested;
        }
    }

    /// <summary>
    /// A flag of pending work: Release marks work pending, Stop marks it done.
    /// </summary>
    public class PendingWorkFlag
    {
        private readonly ManualResetEvent _ready = new ManualResetEvent(true);

        public void Release()
        {
            _ready.Reset();
        }

        public bool IsReady()
        {
            return _ready.WaitOne(0);
        }

        public void Stop()
        {
            _ready.Set();
        }
    }
}
