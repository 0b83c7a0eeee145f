/*
 * Holds controller readings, events and alarms in FIFO queues, and three kinds of settings in
 * stacks, until ProcessQueue pushes them to the cloud client, which happens only while cloud
 * communication is enabled in the config. Readings, events and alarms go out in batches of up to
 * ten. After a successful send, each item is flagged as sent and its nonzero Id is handed to the
 * agent's DbSaveQueue so the stored row can be marked. A failed batch is put back at the tail of
 * its queue, and that category stops for the current pass. For each settings kind only the most
 * recently pushed object is sent, and older ones are discarded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Evvitor.Agent.Logging;
using Evvitor.Model;
using Obrovio.Common;

namespace Evvitor.Agent.Queues
{
  public class ApiSendQueue
  {
    /// <summary>
    /// Readings, events and alarms sit in FIFO queues that are drained in batches. The settings
    /// collections below are stacks because only their top, the latest pushed object, is ever sent.
    /// </summary>
    ConcurrentQueue<OdczytSterownika> odczytyToSend;
    ConcurrentQueue<Zdarzenie> zdarzeniaToSend;
    ConcurrentQueue<Alarm> alarmyToSend;
    ConcurrentStack<UstawieniaAgenta> ustawieniaToSend;
    ConcurrentStack<UstawieniaAgentaMałżeSync> ustawieniaMalzeToSend;
    ConcurrentStack<UstawieniaAlarmów> ustawieniaAlarmowToSend;
    IAgent agent;
    public ApiSendQueue(IAgent agent)
    {
      this.agent = agent;
      odczytyToSend = new ConcurrentQueue<OdczytSterownika>();
      zdarzeniaToSend = new ConcurrentQueue<Zdarzenie>();
      ustawieniaToSend = new ConcurrentStack<UstawieniaAgenta>();
      ustawieniaMalzeToSend = new ConcurrentStack<UstawieniaAgentaMałżeSync>();
      ustawieniaAlarmowToSend = new ConcurrentStack<UstawieniaAlarmów>();
      alarmyToSend = new ConcurrentQueue<Alarm>();
    }

    public int OdczytyQueueCount => odczytyToSend.Count;

    public int ZdarzeniaQueueCount => zdarzeniaToSend.Count;

    public int AlarmyQueueCount => alarmyToSend.Count;

    /// <summary>
    /// Each Enqueue locks the collection object itself. The GetLastKnown methods and the settings
    /// senders take the same lock, so an add waits while a scan or a peek-and-clear is under way.
    /// The send methods also call these overloads to put failed items back.
    /// </summary>
    public void Enqueue(OdczytSterownika odczyt)
    {
      lock (odczytyToSend)
        odczytyToSend.Enqueue(odczyt);
    }

    public void Enqueue(Zdarzenie zdarzenie)
    {
      lock (zdarzeniaToSend)
        zdarzeniaToSend.Enqueue(zdarzenie);
    }

    public void Enqueue(Alarm alarm)
    {
      lock (alarmyToSend)
        alarmyToSend.Enqueue(alarm);
    }

    /// <summary>
    /// Settings are pushed, not queued, so a later push becomes the top and replaces the earlier
    /// one at the next send.
    /// </summary>
    public void Enqueue(UstawieniaAgenta ustawieniaAgenta)
    {
      lock (ustawieniaToSend)
        ustawieniaToSend.Push(ustawieniaAgenta);
    }

    public void Enqueue(UstawieniaAgentaMałżeSync ustawieniaMalze)
    {
      lock (ustawieniaMalzeToSend)
        ustawieniaMalzeToSend.Push(ustawieniaMalze);
    }

    public void Enqueue(UstawieniaAlarmów ustawieniaAlarmow)
    {
      lock (ustawieniaAlarmowToSend)
        ustawieniaAlarmowToSend.Push(ustawieniaAlarmow);
    }

    /// <summary>
    /// Returns the largest Id among alarms still waiting to be sent, or 0 when none are waiting.
    /// For queued Ids 5, 0 and 9 the result is 9.
    /// </summary>
    public long GetLastKnownAlarmId()
    {
      lock (alarmyToSend)
      {
        if (alarmyToSend.Count > 0)
        {
          return alarmyToSend.OrderByDescending(a => a.Id).First().Id;
        }
      }
      return 0;
    }

    /// <summary>
    /// Same rule for readings. The result is also 0 when every queued reading still has Id 0.
    /// </summary>
    public long GetLastKnownOdczytId()
    {
      lock (odczytyToSend)
      {
        if (odczytyToSend.Count > 0)
        {
          return odczytyToSend.OrderByDescending(o => o.Id).First().Id;
        }
      }
      return 0;
    }

    public long GetLastKnownZdarzenieId()
    {
      lock (zdarzeniaToSend)
      {
        if (zdarzeniaToSend.Count > 0)
        {
          return zdarzeniaToSend.OrderByDescending(o => o.Id).First().Id;
        }
      }
      return 0;
    }

    /// <summary>
    /// Does nothing unless KomunikacjaCloud is set, and items keep piling up in the queues
    /// meanwhile. Categories are sent one after another on the calling thread. An unsuccessful send
    /// in one category only ends that category, so the later ones still run.
    /// </summary>
    public void ProcessQueue()
    {
      if (agent.ConfigManager.KomunikacjaCloud)
      {
        ProcessQueue_SendOdczyty();
        ProcessQueue_SendZdarzenia();
        ProcessQueue_SendAlarmy();
        ProcessQueue_SendUstawienia();
        ProcessQueue_SendUstawieniaMalze();
        ProcessQueue_SendUstawieniaAlarmow();
      }
    }

    /// <summary>
    /// Sends full batches of ten while the queue keeps filling them. TryDequeueBatchAlarmy returns
    /// false on the call that empties the queue, and that partial batch is sent after the loop.
    /// With 23 alarms waiting, two batches of 10 go inside the loop and the last 3 after it. With
    /// exactly 20, the third call collects nothing, and the trailing send of an empty list returns
    /// true without calling the cloud.
    /// </summary>
    private void ProcessQueue_SendAlarmy()
    {
      List<Alarm> alarmyBatch;

      while (TryDequeueBatchAlarmy(out alarmyBatch))
      {
        // On failure, the batch goes back to the tail of the queue and the method returns, leaving
        // the rest of the queue for the next pass.
        if (!TrySendAlarmy(alarmyBatch))
        {
          alarmyBatch.ForEach(item =>
          {
            Enqueue(item);
          });
          return;
        }
      }
      if (!TrySendAlarmy(alarmyBatch))
      {
        alarmyBatch.ForEach(item =>
        {
          Enqueue(item);
        });
      }
    }

    /// <summary>
    /// An empty batch counts as success. The call blocks until the cloud client's task completes.
    /// On success, every item's sent flag is set, which is what TryDequeueBatchAlarmy checks, and
    /// each item with a nonzero Id is passed to DbSaveQueue; items with Id 0 get no status update.
    /// A false return, from an unsucceeded response or from an exception, makes the caller
    /// re-enqueue the whole batch.
    /// </summary>
    private bool TrySendAlarmy(List<Alarm> alarmyBatch)
    {
      if (alarmyBatch.Count == 0)
        return true;
      EvvitorCloudClientResponse<string> response = null;
      try
      {
        response = agent.CloudClient.SaveAlarmy(alarmyBatch.ToArray()).GetAwaiter().GetResult();
        if (response.Succeeded == false)
        {
          agent.Logger.Write(LogEventLevel.Debug, $"{response.Result} (unsucceeded)");
          return false;
        }
        else
        {
          foreach (var item in alarmyBatch)
          {
            item.CzyWysłanoDoChmury = true;
            if (item.Id != 0)
            {
              agent.DbSaveQueue.EnqueueSentAlarmyToServerStatus(item.Id);
            }
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        agent.Logger.Write(ex);
        // response is still null when SaveAlarmy itself threw, so only a response that actually
        // arrived is logged.
        agent.Logger.Write(LogEventLevel.Debug, (response != null) ? response.Result : string.Empty);
        return false;
      }
    }

    /// <summary>
    /// Dequeues until ten unsent alarms are collected. Alarms whose sent flag is already set are
    /// dropped, so more than ten may be taken off the queue. Returns false as soon as the queue is
    /// empty, leaving whatever was collected, possibly nothing, in the out list.
    /// </summary>
    private bool TryDequeueBatchAlarmy(out List<Alarm> alarmyBatch)
    {
      alarmyBatch = new List<Alarm>();
      while (alarmyBatch.Count < 10)
      {
        Alarm alarm = null;
        if (alarmyToSend.TryDequeue(out alarm))
        {
          // A batch put back after a send that threw partway through marking can hold already
          // flagged alarms; those are discarded here instead of being sent again.
          if (!alarm.CzyWysłanoDoChmury)
            alarmyBatch.Add(alarm);
        }
        else
          return false;
      }
      return true;
    }

    /// <summary>
    /// Same batching and put-back scheme as the alarm sender, applied to controller readings. Here
    /// the flag is IsSentToCloud, and the Ids go to EnqueueSentToServerStatus.
    /// </summary>
    private void ProcessQueue_SendOdczyty()
    {
      List<OdczytSterownika> odczytyBatch;

      while (TryDequeueBatch(out odczytyBatch))
      {
        if (!TrySend(odczytyBatch))
        {
          odczytyBatch.ForEach(item =>
          {
            Enqueue(item);
          });
          return;
        }
      }
      if (!TrySend(odczytyBatch))
      {
        odczytyBatch.ForEach(item =>
        {
          Enqueue(item);
        });
      }
    }

    private bool TrySend(List<OdczytSterownika> odczytyBatch)
    {
      if (odczytyBatch.Count == 0)
        return true;
      EvvitorCloudClientResponse<string> response = null;
      try
      {
        response = agent.CloudClient.SaveOdczytySterownika(odczytyBatch.ToArray()).GetAwaiter().GetResult();
        if (response.Succeeded == false)
        {
          agent.Logger.Write(LogEventLevel.Debug, $"{response.Result} (unsucceeded)");
          return false;
        }
        else
        {
          foreach (var item in odczytyBatch)
          {
            item.IsSentToCloud = true;
            if (item.Id != 0)
            {
              agent.DbSaveQueue.EnqueueSentToServerStatus(item.Id);
            }
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        agent.Logger.Write(ex);
        agent.Logger.Write(LogEventLevel.Debug, (response != null) ? response.Result : string.Empty);
        return false;
      }
    }

    private bool TryDequeueBatch(out List<OdczytSterownika> odczytyBatch)
    {
      odczytyBatch = new List<OdczytSterownika>();
      while (odczytyBatch.Count < 10)
      {
        OdczytSterownika odczyt = null;
        if (odczytyToSend.TryDequeue(out odczyt))
        {
          if (!odczyt.IsSentToCloud)
            odczytyBatch.Add(odczyt);
        }
        else
          return false;
      }
      return true;
    }

    /// <summary>
    /// Same scheme again for events, using CzyWysłanoDoChmury and
    /// EnqueueSentZdarzeniaToServerStatus.
    /// </summary>
    private void ProcessQueue_SendZdarzenia()
    {
      List<Zdarzenie> zdarzeniaBatch;

      while (TryDequeueBatchZdarzenia(out zdarzeniaBatch))
      {
        if (!TrySendZdarzenia(zdarzeniaBatch))
        {
          zdarzeniaBatch.ForEach(item =>
          {
            Enqueue(item);
          });
          return;
        }
      }
      if (!TrySendZdarzenia(zdarzeniaBatch))
      {
        zdarzeniaBatch.ForEach(item =>
        {
          Enqueue(item);
        });
      }
    }

    private bool TrySendZdarzenia(List<Zdarzenie> zdarzeniaBatch)
    {
      if (zdarzeniaBatch.Count == 0)
        return true;
      EvvitorCloudClientResponse<string> response = null;
      try
      {
        response = agent.CloudClient.SaveZdarzenia(zdarzeniaBatch.ToArray()).GetAwaiter().GetResult();
        if (response.Succeeded == false)
        {
          agent.Logger.Write(LogEventLevel.Debug, $"{response.Result} (unsucceeded)");
          return false;
        }
        else
        {
          foreach (var item in zdarzeniaBatch)
          {
            item.CzyWysłanoDoChmury = true;
            if (item.Id != 0)
            {
              agent.DbSaveQueue.EnqueueSentZdarzeniaToServerStatus(item.Id);
            }
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        agent.Logger.Write(ex);
        agent.Logger.Write(LogEventLevel.Debug, (response != null) ? response.Result : string.Empty);
        return false;
      }
    }

    private bool TryDequeueBatchZdarzenia(out List<Zdarzenie> zdarzeniaBatch)
    {
      zdarzeniaBatch = new List<Zdarzenie>();
      while (zdarzeniaBatch.Count < 10)
      {
        Zdarzenie zdarzenie = null;
        if (zdarzeniaToSend.TryDequeue(out zdarzenie))
        {
          if (!zdarzenie.CzyWysłanoDoChmury)
            zdarzeniaBatch.Add(zdarzenie);
        }
        else
          return false;
      }
      return true;
    }

    /// <summary>
    /// Takes the top of the stack, the most recently pushed settings, and clears the rest under one
    /// lock, so only the latest settings reach SaveUstawieniaAgenta. For example, pushes of A, B
    /// and C between passes leave C on top; C is sent and A and B are gone.
    /// </summary>
    private void ProcessQueue_SendUstawienia()
    {
      UstawieniaAgenta? item = null;
      bool result = false;

      try
      {
        lock (ustawieniaToSend)
        {
          result = ustawieniaToSend.TryPeek(out item);
          if (result)
          {
            ustawieniaToSend.Clear();
          }
        }
        if (result)
        {
          var response = agent.CloudClient.SaveUstawieniaAgenta(item).GetAwaiter().GetResult();
          if (response.Succeeded == false)
          {
            agent.Logger.Write(LogEventLevel.Debug, $"ProcessQueue_SendUstawienia: {response.Result} (unsucceeded)");

            // On failure, the item is pushed back only if nothing newer arrived during the send.
            // The emptiness test is repeated inside the lock because an Enqueue can push between
            // the first check and taking the lock. If a newer object is present, the failed one is
            // dropped and the newer one is sent on the next pass.
            if (ustawieniaToSend.IsEmpty)
              lock (ustawieniaToSend)
                if (ustawieniaToSend.IsEmpty)
                  ustawieniaToSend.Push(item);
          }
          else
          {
            agent.Logger.Write(LogEventLevel.Debug, $"ProcessQueue_SendUstawienia: {response.Result}");
          }
        }
      }
      catch (Exception ex)
      {
        agent.Logger.Write(ex);
        // item is non-null only once TryPeek has found something, so nothing is restored
        // otherwise; the same newest-wins rule as above applies.
        if (ustawieniaToSend.IsEmpty && item != null)
          lock (ustawieniaToSend)
            if (ustawieniaToSend.IsEmpty && item != null)
              ustawieniaToSend.Push(item);
      }
    }
    /// <summary>
    /// Same newest-wins send for the UstawieniaAgentaMałżeSync stack, through SaveUstawieniaMalze.
    /// </summary>
    private void ProcessQueue_SendUstawieniaMalze()
    {
      UstawieniaAgentaMałżeSync? item = null;
      bool result = false;

      try
      {
        lock (ustawieniaMalzeToSend)
        {
          result = ustawieniaMalzeToSend.TryPeek(out item);
          if (result)
          {
            ustawieniaMalzeToSend.Clear();
          }
        }
        if (result)
        {
          var response = agent.CloudClient.SaveUstawieniaMalze(item).GetAwaiter().GetResult();
          if (response.Succeeded == false)
          {
            agent.Logger.Write(LogEventLevel.Debug, $"ProcessQueue_SendUstawieniaMalze: {response.Result} (unsucceeded)");

            if (ustawieniaMalzeToSend.IsEmpty)
              lock (ustawieniaMalzeToSend)
                if (ustawieniaMalzeToSend.IsEmpty)
                  ustawieniaMalzeToSend.Push(item);
          }
          else
          {
            agent.Logger.Write(LogEventLevel.Debug, $"ProcessQueue_SendUstawieniaMalze: {response.Result}");
          }
        }
      }
      catch (Exception ex)
      {
        agent.Logger.Write(ex);
        if (ustawieniaMalzeToSend.IsEmpty && item != null)
          lock (ustawieniaMalzeToSend)
            if (ustawieniaMalzeToSend.IsEmpty && item != null)
              ustawieniaMalzeToSend.Push(item);
      }
    }

    /// <summary>
    /// Same newest-wins send for the alarm settings stack, through SaveUstawieniaAlarmów.
    /// </summary>
    private void ProcessQueue_SendUstawieniaAlarmow()
    {
      UstawieniaAlarmów? item = null;
      bool result = false;

      try
      {
        lock (ustawieniaAlarmowToSend)
        {
          result = ustawieniaAlarmowToSend.TryPeek(out item);
          if (result)
          {
            ustawieniaAlarmowToSend.Clear();
          }
        }
        if (result)
        {
          var response = agent.CloudClient.SaveUstawieniaAlarmów(item).GetAwaiter().GetResult();
          if (response.Succeeded == false)
          {
            agent.Logger.Write(LogEventLevel.Debug, $"ProcessQueue_SendAlarmow: {response.Result} (unsucceeded)");

            if (ustawieniaAlarmowToSend.IsEmpty)
              lock (ustawieniaAlarmowToSend)
                if (ustawieniaAlarmowToSend.IsEmpty)
                  ustawieniaAlarmowToSend.Push(item);
          }
          else
          {
            agent.Logger.Write(LogEventLevel.Debug, $"ProcessQueue_SendAlarmow: {response.Result}");
          }
        }
      }
      catch (Exception ex)
      {
        agent.Logger.Write(ex);
        if (ustawieniaAlarmowToSend.IsEmpty && item != null)
          lock (ustawieniaAlarmowToSend)
            if (ustawieniaAlarmowToSend.IsEmpty && item != null)
              ustawieniaAlarmowToSend.Push(item);
      }
    }
  }
}
