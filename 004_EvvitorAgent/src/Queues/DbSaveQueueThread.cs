/*
 * Runs the inherited DbSaveQueue.ProcessQueue from a ThreadWorker that the constructor creates
 * with a one-second interval and ProcessThread as callback, and starts at once. Database writes
 * stay off until Start sets the volatile canRun flag. Stop clears the flag without stopping the
 * worker.
 */
using System;
using System.Collections.Concurrent;
using Evvitor.Agent.DAL.Model;
using Evvitor.Model;
using Obrovio.Common;

namespace Evvitor.Agent.Queues
{
  public class DbSaveQueueThread : DbSaveQueue
  {
    ThreadWorker threadWorker;
    volatile bool canRun;

    public DbSaveQueueThread(IAgent agent) : base(agent)
    {
      canRun = false;
      threadWorker = new ThreadWorker(TimeSpan.FromSeconds(1), System.Threading.ThreadPriority.Normal, ProcessThread, true, false);
      threadWorker.Name = "DbSaveQueueThread";
      threadWorker.Start();
    }

    private void ProcessThread()
    {
      if (canRun)
        ProcessQueue();
    }

    public void Start()
    {
      canRun = true;
    }

    public void Stop()
    {
      canRun = false;
    }
  }
}
