/*
 * Runs the inherited ProcessQueue from a ThreadWorker that the constructor creates with a
 * one-second interval and starts right away. Sending stays off until Start sets the volatile
 * canRun flag. Stop only clears the flag; the worker itself keeps running.
 */
using System;
using System.Collections.Concurrent;
using Evvitor.Agent.DAL.Model;
using Evvitor.Model;
using Obrovio.Common;

namespace Evvitor.Agent.Queues
{
  public class ApiSendQueueThread : ApiSendQueue
  {
    ThreadWorker threadWorker;
    volatile bool canRun;

    public ApiSendQueueThread(IAgent agent) : base(agent)
    {
      canRun = false;
      threadWorker = new ThreadWorker(TimeSpan.FromSeconds(1), System.Threading.ThreadPriority.Normal, ProcessThread, true, false);
      threadWorker.Name = "ApiSendQueueThread";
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
