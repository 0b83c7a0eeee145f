/*
 * Collects readings, events and alarms for writing to the database, along with Ids of rows to mark
 * as sent to the server, and works through all of them on each ProcessQueue call. Each model is
 * converted to its DAL counterpart and saved; on success the Id assigned by the DAL is copied back
 * onto the model object. Saves and status updates that fail are gathered and re-enqueued only
 * after their queue has been drained. Each pass ends by saving the changed entries of the system
 * state's Małże collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Evvitor.Model;

namespace Evvitor.Agent.Queues
{
  public class DbSaveQueue
  {
    ConcurrentQueue<OdczytSterownika> odczytyToSave;
    ConcurrentQueue<Alarm> alarmyToSave;
    ConcurrentQueue<Zdarzenie> zdarzeniaToSave;
    ConcurrentQueue<long> sentToServerStatus;
    ConcurrentQueue<long> sentZdarzeniaToServerStatus;
    ConcurrentQueue<long> sentAlarmyToServerStatus;
    IAgent agent;

    public DbSaveQueue(IAgent agent)
    {
      this.agent = agent;
      odczytyToSave = new ConcurrentQueue<OdczytSterownika>();
      alarmyToSave = new ConcurrentQueue<Alarm>();
      zdarzeniaToSave = new ConcurrentQueue<Zdarzenie>();
      sentToServerStatus = new ConcurrentQueue<long>();
      sentZdarzeniaToServerStatus = new ConcurrentQueue<long>();
      sentAlarmyToServerStatus = new ConcurrentQueue<long>();
    }

    public void Enqueue(OdczytSterownika odczyt)
    {
      lock (odczytyToSave)
        odczytyToSave.Enqueue(odczyt);
    }

    public void Enqueue(Alarm alarm)
    {
      lock (alarmyToSave)
        alarmyToSave.Enqueue(alarm);
    }

    public void Enqueue(Zdarzenie zdarzenie)
    {
      lock (zdarzeniaToSave)
        zdarzeniaToSave.Enqueue(zdarzenie);
    }

    public void EnqueueSentToServerStatus(long id)
    {
      lock (sentToServerStatus)
        sentToServerStatus.Enqueue(id);
    }

    public void EnqueueSentZdarzeniaToServerStatus(long id)
    {
      lock (sentZdarzeniaToServerStatus)
        sentZdarzeniaToServerStatus.Enqueue(id);
    }

    public void EnqueueSentAlarmyToServerStatus(long id)
    {
      lock (sentAlarmyToServerStatus)
        sentAlarmyToServerStatus.Enqueue(id);
    }

    /// <summary>
    /// The order is readings, their status updates, events, their status updates, alarms, their
    /// status updates, then system state. Each step catches and logs its own exceptions per item,
    /// so one failing item does not stop the steps after it.
    /// </summary>
    public void ProcessQueue()
    {
      ProcessQueue_OdczytySterownika();
      ProcessQueue_AktualizacjeStanuWysylki();
      ProcessQueue_Zdarzenia();
      ProcessQueue_AktualizacjeStanuWysylkiZdarzen();
      ProcessQueue_Alarmy();
      ProcessQueue_AktualizacjeStanuWysylkiAlarmow();

      ProcessQueue_SaveSystemState();
    }

    /// <summary>
    /// Drains the whole queue. A reading whose save returns false or throws (only a throw is
    /// logged) is kept in notSaved. Putting items back waits until the loop ends, because
    /// re-enqueueing inside the loop would let TryDequeue hand the same item out again, and a
    /// lasting database failure would never let the loop finish.
    /// </summary>
    private void ProcessQueue_OdczytySterownika()
    {
      var notSaved = new List<OdczytSterownika>();
      OdczytSterownika odczyt = null;
      while (odczytyToSave.TryDequeue(out odczyt))
      {
        try
        {
          DAL.Model.OdczytSterownika odczytDb = new DAL.Model.OdczytSterownika();
          odczytDb.FromOdczytSterownikaWithAbsValues(odczyt);
          if (agent.OdczytyDAL.Odczyt_Save(odczytDb))
          {
            // The object passed to Enqueue carries its database Id from here on.
            odczyt.Id = odczytDb.Id;
          }
          else
          {
            notSaved.Add(odczyt);
          }
        }
        catch (Exception ex)
        {
          agent.Logger.Write(ex);
          notSaved.Add(odczyt);
        }
      }
      if (notSaved.Count > 0)
        notSaved.ForEach(item =>
        {
          Enqueue(item);
        });
    }

    /// <summary>
    /// Same drain-then-retry scheme for alarms, saved as AlarmWyliczony through
    /// AgentDAL.Alarm_Save.
    /// </summary>
    private void ProcessQueue_Alarmy()
    {
      var notSaved = new List<Alarm>();
      Alarm alarm = null;
      while (alarmyToSave.TryDequeue(out alarm))
      {
        try
        {
          DAL.Model.AlarmWyliczony alarmDb = new DAL.Model.AlarmWyliczony();
          alarmDb.FromAlarmModel(alarm);
          if (agent.AgentDAL.Alarm_Save(alarmDb))
          {
            alarm.Id = alarmDb.Id;
          }
          else
          {
            notSaved.Add(alarm);
          }
        }
        catch (Exception ex)
        {
          agent.Logger.Write(ex);
          notSaved.Add(alarm);
        }
      }
      if (notSaved.Count > 0)
        notSaved.ForEach(item =>
        {
          Enqueue(item);
        });
    }

    /// <summary>
    /// Same scheme for events, saved through AgentDAL.Zdarzenie_Save.
    /// </summary>
    private void ProcessQueue_Zdarzenia()
    {
      var notSaved = new List<Zdarzenie>();
      Zdarzenie zdarzenie = null;
      while (zdarzeniaToSave.TryDequeue(out zdarzenie))
      {
        try
        {
          DAL.Model.Zdarzenie zdarzenieDb = new DAL.Model.Zdarzenie();
          zdarzenieDb.FromEvvitorModel(zdarzenie);
          if (agent.AgentDAL.Zdarzenie_Save(zdarzenieDb))
          {
            zdarzenie.Id = zdarzenieDb.Id;
          }
          else
          {
            notSaved.Add(zdarzenie);
          }
        }
        catch (Exception ex)
        {
          agent.Logger.Write(ex);
          notSaved.Add(zdarzenie);
        }
      }
      if (notSaved.Count > 0)
        notSaved.ForEach(item =>
        {
          Enqueue(item);
        });
    }

    /// <summary>
    /// Applies the queued Ids through OdczytStan_Save. Ids whose update returns false or throws are
    /// re-enqueued after draining, for the next pass.
    /// </summary>
    private void ProcessQueue_AktualizacjeStanuWysylki()
    {
      var notSaved = new List<long>();
      long id;
      while (sentToServerStatus.TryDequeue(out id))
      {
        try
        {
          if (!agent.OdczytyDAL.OdczytStan_Save(id))
          {
            notSaved.Add(id);
          }
        }
        catch (Exception ex)
        {
          agent.Logger.Write(ex);
          notSaved.Add(id);
        }
      }
      if (notSaved.Count > 0)
        notSaved.ForEach(item =>
        {
          EnqueueSentToServerStatus(item);
        });
    }

    private void ProcessQueue_AktualizacjeStanuWysylkiZdarzen()
    {
      var notSaved = new List<long>();
      long id;
      while (sentZdarzeniaToServerStatus.TryDequeue(out id))
      {
        try
        {
          if (!agent.AgentDAL.ZdarzenieStan_Save(id))
          {
            notSaved.Add(id);
          }
        }
        catch (Exception ex)
        {
          agent.Logger.Write(ex);
          notSaved.Add(id);
        }
      }
      if (notSaved.Count > 0)
        notSaved.ForEach(item =>
        {
          EnqueueSentZdarzeniaToServerStatus(item);
        });
    }

    private void ProcessQueue_AktualizacjeStanuWysylkiAlarmow()
    {
      var notSaved = new List<long>();
      long id;
      while (sentAlarmyToServerStatus.TryDequeue(out id))
      {
        try
        {
          if (!agent.AgentDAL.AlarmStan_Save(id))
          {
            notSaved.Add(id);
          }
        }
        catch (Exception ex)
        {
          agent.Logger.Write(ex);
          notSaved.Add(id);
        }
      }
      if (notSaved.Count > 0)
        notSaved.ForEach(item =>
        {
          EnqueueSentAlarmyToServerStatus(item);
        });
    }

    /// <summary>
    /// Saves only Małże entries with IsChanged set and IndexKanalu above 0. Of entries (IsChanged,
    /// IndexKanalu) = (true, 2), (true, 0) and (false, 5), only the first is written. Nothing is
    /// queued for retry here: an exception is logged, and the next pass builds the array again from
    /// the current state.
    /// </summary>
    private void ProcessQueue_SaveSystemState()
    {
      try
      {
        agent.AgentDAL.StanMalzy_Save(
          agent.SystemState.Małże
            .Where(m => m.IsChanged && m.IndexKanalu > 0)
            .ToArray());
      }
      catch (Exception ex)
      {
        agent.Logger.Write(ex);
      }
    }
  }
}
