/*
 * Runs a given delegate again and again on its own thread, with a set interval between runs. The
 * runner loop wakes every 100 ms and calls the delegate once the stored next-run time has passed.
 * Start sets the first due time and starts the thread when it is not alive. Abort clears the
 * thread field so the loop ends, and EnsureThreadIsRunning builds and starts a fresh thread when
 * the old one has stopped. Failures are logged through the common audit manager, with the worker
 * as the audit source.
 */
#region

using System;
using System.Threading;

#endregion

namespace Obrovio.Common
{
    using Security.Auditing;

    /// <summary>
    ///   Summary description for ThreadWorker.
    /// </summary>
    public class ThreadWorker : IAuditable
    {
        #region Fields

        private TimeSpan interval;
        private ThreadPriority threadPriority = ThreadPriority.Normal;
        private Thread thread;
        /// <summary>
        /// Next due time, written by Start on the caller's thread and by the runner after each run.
        /// </summary>
        private DateTime dtNextRun;
        private bool isBackground;
        private bool constantTimeBetweenStarts;
        private ThreadStart threadStart;
        /// <summary>
        /// Set under lock(this) so that only one concurrent caller of EnsureThreadIsRunning
        /// replaces the thread.
        /// </summary>
        private volatile bool isStarting = false;

        public event EventHandler ThreadStart = null;
        public event EventHandler ThreadEnd = null;

        #endregion

        #region Constructors

        public ThreadWorker(TimeSpan interval, ThreadStart threadStart)
            : this(interval, ThreadPriority.Normal, threadStart, true, false)
        {
        }

        public ThreadWorker(TimeSpan interval, ThreadPriority threadPriority, ThreadStart threadStart,
            bool isBackground = true, bool constantTimeBetweenStarts = false)
        {
            this.interval = interval;
            this.threadStart = threadStart;
            this.threadPriority = threadPriority;

            thread = new Thread(ThreadRunner);

            thread.Priority = threadPriority;
            thread.IsBackground = isBackground;

            this.isBackground = isBackground;

            this.constantTimeBetweenStarts = constantTimeBetweenStarts;
        }


        #endregion

        #region Methods

        /// <summary>
        /// Clearing the field ends the run loop at its next check, after the current run.
        /// </summary>
        public ThreadWorker Abort()
        {
            thread = null;

            return this;
        }


        /// <summary>
        ///   Starts the otehred thread.
        /// </summary>
        /// <returns></returns>
        public ThreadWorker Start()
        {
            return Start(false);
        }


        public ThreadWorker Start(bool startImmediately)
        {
            // Set before the state check, so calling Start on a worker that is already running
            // only moves its next run. An immediate start uses a time one millisecond in the past,
            // so the loop's first check calls the delegate at once.
            dtNextRun = startImmediately ? DateTime.Now.AddMilliseconds(-1) : DateTime.Now.Add(interval);

            // Unstarted and stopped threads both fall through to here; a thread that has already
            // run to its end cannot be started again, and EnsureThreadIsRunning builds a new one
            // for that case.
            if (thread == null || ((thread != null) && (!IsRunningState())))
            {
                if (thread == null)
                {
                    thread = new Thread(ThreadRunner);
                    thread.Priority = threadPriority;
                    thread.IsBackground = isBackground;
                }

                try
                {
                    thread.Start();
                }
                catch (Exception)
                {
                    // Logs the thread's state to record why Start failed, then rethrows the
                    // original exception to the caller.
                    if (this.thread == null)
                    {
                        Singleton<CommonAuditManager>.Instance.LogException(
                            new Exception("this.thread == null"), this);
                    }
                    else
                    {
                        Singleton<CommonAuditManager>.Instance.LogException(
                            new Exception("this.thread.ThreadState = " + this.thread.ThreadState.ToString()), this);
                    }

                    throw;
                }
            }

            return this;
        }


        /// <summary>
        ///   Main thread method.
        /// </summary>
        private void ThreadRunner()
        {
            if (this.ThreadStart != null) ThreadStart(this, EventArgs.Empty);

            // Loops until the field is cleared or replaced, or the sleep is interrupted, so a
            // runner left over from Abort does not run beside the one a later Start makes.
            while (thread == Thread.CurrentThread)
            {
                if (dtNextRun <= DateTime.Now)
                {
                    // Example with a 10 s interval and a run due at t that takes 3 s: this mode
                    // makes the next run due at t+10 s, while the other mode sets it after the run
                    // to t+13 s.
                    if (constantTimeBetweenStarts)
                    {
                        dtNextRun = dtNextRun.Add(interval);
                    }

                    try
                    {
                        threadStart();
                    }
                    catch (Exception ex)
                    {
                        // After logging, the runner returns without raising ThreadEnd; the worker
                        // stays stopped until Start or EnsureThreadIsRunning makes a new thread.
                        Singleton<CommonAuditManager>.Instance.LogException(ex, this);
                        return;
                    }

                    if (!constantTimeBetweenStarts)
                    {
                        dtNextRun = DateTime.Now.Add(interval);
                    }
                }

                try
                {
                    // The 100 ms poll means a run can begin up to about that long after its due
                    // time. An Interrupt from EnsureThreadIsRunning lands here and ends the loop.
                    Thread.Sleep(100);
                }
                catch (ThreadInterruptedException)
                {
                    break;
                }
            }


            if (this.ThreadEnd != null) this.ThreadEnd(this, EventArgs.Empty);
        }

        #endregion

        #region Properties

        /// <summary>
        ///   Indicates the next date that the thread will been run.
        /// </summary>
        public DateTime DateNextRun
        {
            get { return dtNextRun; }
        }

        /// <summary>
        ///   Gets/sets the Name for the thread this class encapsulates.
        /// </summary>
        public string Name
        {
            get { return thread != null ? thread.Name : string.Empty; }
            set
            {
                if (thread != null)
                    thread.Name = value;
            }
        }


        /// <summary>
        ///   Ensures the thread is running.
        ///   Sometimes threads just die for no apparent reason, so a stopped thread is replaced by a new one
        ///   that is started immediately.
        /// </summary>
        public void EnsureThreadIsRunning()
        {
            // Both branches check inside lock(this), so when several callers see a dead or missing
            // thread at once, only the first sets isStarting and rebuilds.
            bool creatingThread = false;
            if ((thread != null))
            {
                if (!IsRunningState())
                {
                    lock (this)
                    {
                        if (!isStarting)
                        {
                            isStarting = true;
                            creatingThread = true;
                        }
                    }
                }
            }
            else
            {
                lock (this)
                {
                    if (!isStarting)
                    {
                        isStarting = true;
                        creatingThread = true;
                    }
                }
            }


            if (creatingThread)
            {
                try
                {
                    try
                    {
                        // Interrupting the old thread breaks its sleep, and clearing the field
                        // makes its loop condition false, so it cannot keep running next to the
                        // new one. Exceptions here are ignored.
                        if (thread != null)
                        {
                            thread.Interrupt();
                            thread = null;
                        }
                    }
                    catch
                    {
                    }

                    thread = new Thread(ThreadRunner);
                    thread.Priority = threadPriority;
                    thread.IsBackground = isBackground;


                    Start(true);
                }
                finally
                {
                    // Cleared in finally so a failing Start does not block later repair attempts.
                    isStarting = false;
                }
            }
        }


        /// <summary>
        ///   Ensures the thread is running and gets/sets whether it is a background thread.
        /// </summary>
        public bool IsBackground
        {
            get
            {
                // Both accessors call EnsureThreadIsRunning first, so reading or setting this
                // property can restart a stopped worker.
                EnsureThreadIsRunning();
                return thread.IsBackground;
            }
            set
            {
                EnsureThreadIsRunning();
                thread.IsBackground = value;
                isBackground = value;
            }
        }

        private bool IsRunningState()
        {
            // Needs a non-null thread. A running background thread reports Background, and a
            // sleeping one reports WaitSleepJoin combined with Background; any other state, such
            // as Unstarted or Stopped, counts as not running.
            return ((thread.ThreadState == ThreadState.Running) ||
                    (thread.ThreadState == ThreadState.WaitSleepJoin) ||
                    (thread.ThreadState == ThreadState.Background) ||
                    (thread.ThreadState == (ThreadState.WaitSleepJoin | ThreadState.Background)));
        }

        #endregion

        #region IAuditable Members

        public string AuditSourceName
        {
            get { return "ThreadWorker"; }
        }


        public string ItemID_Name
        {
            get { return string.Empty; }
        }


        public string ItemName_Description
        {
            get { return string.Empty; }
        }

        #endregion
    }
}
