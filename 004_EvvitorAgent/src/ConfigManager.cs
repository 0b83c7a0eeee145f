/*
 * Keeps the agent's working settings in memory (agent, clam channel, notification and alarm
 * settings) and reconciles them between the local database, reached through Agent.AgentDAL, and
 * the cloud client. SyncWithCloud runs one cycle: agent settings, then alarm settings, then clam
 * settings. Each step seeds memory from the database and, when the cloud is asked, keeps the copy
 * picked by date comparison or the first-sync rule and saves cloud winners to the database. The
 * agent and alarm results set the cloud connection state, which is logged as an event when it
 * changes. Previous agent and alarm copies let controller channel types, lamp and sound follow the
 * difference.
 */
using Evvitor.Enums;
using Evvitor.Model;
using Evvitor.Agent.Alarms;
using Evvitor.Agent.Logging;
using Evvitor.Controller;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Obrovio.Common;

namespace Evvitor.Agent
{
    /// <summary>
    /// All database, controller, logger and queue access goes through the IAgent passed to the
    /// constructor.
    /// </summary>
    public class ConfigManager
    {
        private IAgent Agent;
        /// <summary>
        /// Cloud state left by the previous SyncWithCloud: 0 before the first call, then 1 after a
        /// fully successful cycle or -1 otherwise, since a result of 0 is stored as -1. Connection
        /// events are raised only when a new result differs from it.
        /// </summary>
        private int lastConnectionStatus;
        /// <summary>
        /// Comma-separated notes about settings missing from the database, gathered during one
        /// cycle by the sync methods, appended to the lost-connection message and cleared at the
        /// end of every SyncWithCloud.
        /// </summary>
        private string additionalMessage;
        /// <summary>
        /// Each of these three flags stops its note from being appended again; SyncWithCloud clears
        /// them only when the connection comes back after a -1 state.
        /// </summary>
        private bool noAgentsSettings;
        private bool noClamsSettings;
        private bool noAlarmsSettings;
        /// <summary>
        /// Holds the display name; a differing name in the cloud agent record overwrites it on each
        /// successful agent fetch.
        /// </summary>
        private IAgentConfig agentConfig;

        /// <summary>
        /// UstawieniaAgenta, UstawieniaAlarmów and both previous copies stay null here, and the
        /// first SyncWithCloud fills them from the database. Until then Update_UstawieniaAgenta and
        /// the alarm Update_ methods would throw, because lock rejects a null object.
        /// </summary>
        public ConfigManager(IAgent agent, IAgentConfig agentConfig)
        {
            this.Agent = agent;
            this.agentConfig = agentConfig;
            UstawieniaMałże = new UstawieniaAgentaMałżeSync();
            UstawieniaPowiadomien = new List<UstawieniaPowiadomień>();
            lastConnectionStatus = 0;
            additionalMessage = "";
            noAgentsSettings = false;
            noClamsSettings = false;
            noAlarmsSettings = false;
            StanPołączeniaCloud = false;
            SettingsWereSynchronizedAfterStart = false;
        }


        /// <summary>
        /// Agent settings in force before the latest replacement; every swap after the first load
        /// stores the old object here, and Update_TemperaturaPrzepływomierz_SetType reads it to see
        /// which channel numbers moved.
        /// </summary>
        private UstawieniaAgenta PoprzednieUstawieniaAgenta { get; set; }

        /// <summary>
        /// Becomes true after the first SyncWithCloud in which both agent and alarm sync return 1,
        /// and is never reset. While it is false and the database was created at this start, every
        /// sync asks the cloud and takes the cloud copy.
        /// </summary>
        public bool SettingsWereSynchronizedAfterStart { get; private set; }

        /// <summary>
        /// Set by SyncWithCloud when the connection state changes; it starts false, so cloud
        /// sending waits for a first cycle that returns 1.
        /// </summary>
        public bool StanPołączeniaCloud { get; private set; }

        /// <summary>
        /// True only when agent settings are loaded with cloud mode on and the last state change
        /// marked the connection as up; null settings give false. It is checked before each
        /// ApiSendQueue enqueue in the sync code.
        /// </summary>
        public bool KomunikacjaCloud => UstawieniaAgenta is { TrybPracyCloud: true } && StanPołączeniaCloud;

        public ISterownikPinsLogicConfig PinsLogicConfig => Agent.Sterownik.PinsLogicConfig;

        public string AgentDisplayName => agentConfig.AgentDisplayName;
        /// <summary>
        /// Null until the first agent sync loads it.
        /// </summary>
        public UstawieniaAgenta UstawieniaAgenta { get; private set; }

        /// <summary>
        /// Created empty in the constructor; its array of per-channel settings is swapped while a
        /// lock is held on this wrapper object.
        /// </summary>
        public UstawieniaAgentaMałżeSync UstawieniaMałże { get; private set; }

        public List<UstawieniaPowiadomień> UstawieniaPowiadomien { get; private set; }

        /// <summary>
        /// Null until the first alarm sync. Its three parts are replaced separately, each after its
        /// old value is copied into PoprzednieUstawieniaAlarmów.
        /// </summary>
        public UstawieniaAlarmów UstawieniaAlarmów { get; private set; }

        /// <summary>
        /// Separate object holding the parts that were in force before their last replacement;
        /// Update_LampaDzwiek compares it with the current settings level by level.
        /// </summary>
        public UstawieniaAlarmów PoprzednieUstawieniaAlarmów { get; private set; }

        /// <summary>
        /// Returns 1 when the cloud answered; 0 when the cloud was skipped, or failed while a
        /// database row exists; -1 when it failed with no row or anything threw. Only the first
        /// call seeds memory here and reports it to SystemState.
        /// </summary>
        private async Task<int> SyncWithCloud_UstawieniaAgenta()
        {
            try
            {
                DAL.Model.UstawieniaAgenta ustawieniaAgentaDb = Agent.AgentDAL.UstawieniaAgenta_Get();
                // Starts as a default object, so a missing database row still yields settings, and
                // on first load memory gets these defaults.
                UstawieniaAgenta ustawieniaAgenta = new UstawieniaAgenta();
                if (ustawieniaAgentaDb != null)
                   ustawieniaAgenta.FromUstawieniaAgentaData(ustawieniaAgentaDb);
                // Memory is set from the database only on the first call; later calls leave the
                // choice to the branches below.
                if (UstawieniaAgenta == null)
                {
                    PoprzednieUstawieniaAgenta = null;
                    UstawieniaAgenta = ustawieniaAgenta;
                    Agent.SystemState.ProcessActiveSettingsChange(UstawieniaAgenta);
                }
                // Skips the cloud when the database row says cloud mode is off, unless the
                // database was created at this start and no cycle has returned 1 yet. A missing
                // row never skips, so an empty database always asks the cloud.
                if ((!Agent.AgentDAL.DatabaseCreatedAtStart || SettingsWereSynchronizedAfterStart) && ustawieniaAgentaDb is { TrybPracyCloud: false })
                    return 0;
                DateTime? archiwumDataModyfikacji = ustawieniaAgentaDb?.DataModyfikacji;
                // The request carries the entry assembly's folder, the process start time, this
                // assembly's version, the machine name, the controller COM port and the first
                // local IPv4 address.
                string sciezkaLokalna = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                EvvitorCloudClientResponse<Model.Agent> agent = await Agent.CloudClient.GetAgent(new DaneStartoweAgenta()
                {
                    Status = new StatusAgenta()
                    {
                        ŚcieżkaLokalna = sciezkaLokalna,
                        CzasStartu = Process.GetCurrentProcess().StartTime,
                        WersjaAgenta = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                        IdentyfikatorAgenta = Environment.MachineName,
                        PortKomunikacyjny = Agent.Sterownik.ComPort,
                        AdresIpLokalny = GetLocalIpAddress()
                    }
                });
                if (agent.Succeeded)
                {
                    // The log messages below treat a positive compare as the database copy being
                    // newer. Zero leaves memory as it is after the first cycle. With no stored
                    // date the result is -1, so the cloud copy wins. The ustawieniaAgenta check is
                    // always true, since the object was just created.
                    int cmpDates = archiwumDataModyfikacji.HasValue && ustawieniaAgenta != null ? Helper.CompareDatesOnTimeSpan(archiwumDataModyfikacji.Value, agent.Result.Ustawienia.DataModyfikacji) : -1;
                    // The database wins only on a positive compare, and only after the first
                    // successful cycle or when the database was not created at this start. On a
                    // database created at this start, the first successful fetch takes the cloud
                    // copy whatever the dates, saves it and logs it.
                    if ((Agent.AgentDAL.DatabaseCreatedAtStart == false || SettingsWereSynchronizedAfterStart) && cmpDates > 0)
                    {
                        lock (UstawieniaAgenta)
                        {
                            if (PoprzednieUstawieniaAgenta != null)
                            {
                                lock (PoprzednieUstawieniaAgenta)
                                {
                                    PoprzednieUstawieniaAgenta = UstawieniaAgenta;
                                }
                            }
                            else
                                PoprzednieUstawieniaAgenta = UstawieniaAgenta;
                            // Memory takes the database row again even if it already held the same
                            // data. The old object goes to PoprzednieUstawieniaAgenta first, so
                            // the channel check below has something to compare against.
                            UstawieniaAgenta = ustawieniaAgentaDb.ToEvvitorModel();
                        }
                        // Must follow the swap, because it compares the previous and new
                        // thermometer and flowmeter channel numbers.
                        Update_TemperaturaPrzepływomierz_SetType();
                        Agent.Logger.Write(LogEventLevel.Information, $"Nowsza konfiguracja systemu w DB: {archiwumDataModyfikacji.GetValueOrDefault()} vs serwer: {agent.Result.Ustawienia.DataModyfikacji}.");
                    }   
                    else if((Agent.AgentDAL.DatabaseCreatedAtStart == true && SettingsWereSynchronizedAfterStart == false) || cmpDates < 0)
                    {
                        lock (UstawieniaAgenta)
                        {
                            if (PoprzednieUstawieniaAgenta != null)
                            {
                                lock (PoprzednieUstawieniaAgenta)
                                {
                                    PoprzednieUstawieniaAgenta = UstawieniaAgenta;
                                }
                            }
                            else
                                PoprzednieUstawieniaAgenta = UstawieniaAgenta;
                            UstawieniaAgenta = agent.Result.Ustawienia;
                        }
                        Update_TemperaturaPrzepływomierz_SetType();
                        // A failed save is only logged and memory keeps the cloud copy, so memory
                        // and database can differ until a later save.
                        if(!Agent.AgentDAL.UstawieniaAgenta_Save(UstawieniaAgenta))
                        {
                            Agent.Logger.Write(LogEventLevel.Error, "Błąd podczas zapisu ustawień Agenta do bazy.");
                        }
                        Agent.Logger.Write(LogEventLevel.Information, $"Nowsza konfiguracja z serwera: {agent.Result.Ustawienia.DataModyfikacji} vs DB: {archiwumDataModyfikacji.GetValueOrDefault()}.");
                    }

                    // The cloud record's name replaces the configured display name whenever the
                    // two differ.
                    if (agentConfig.AgentDisplayName != agent.Result.Nazwa)
                    {
                        agentConfig.AgentDisplayName = agent.Result.Nazwa;
                    }

                    // The connection state here is the one left by the previous cycle, so the
                    // settings are not sent in the cycle that first brings the connection up.
                    if (KomunikacjaCloud)
                    {
                        // Stamps the current controller connection status onto the settings object
                        // in place before it is queued.
                        UstawieniaAgenta.AgentControllerConnectionStatus = Singleton<AgentConnectionStatusManager>.Instance.AgentControllerConnectionStatus;
                        Agent.ApiSendQueue.Enqueue(UstawieniaAgenta);
                    }

                    // Returned whenever the fetch succeeded, even if neither branch changed
                    // anything.
                    return 1;
                }
                // On a cloud failure the result is -1 only when the database has no agent row,
                // which also adds its note once. Otherwise it is 0, and memory keeps the copy it
                // already has.
                Agent.Logger.Write(LogEventLevel.Warning, "Błąd poczas pobierania ustawień Agenta z chmury.");
                if(ustawieniaAgentaDb == null)
                {
                    if (noAgentsSettings == false)
                    {
                        if (additionalMessage.Length > 0)
                            additionalMessage += ", ";
                        additionalMessage += "brak konfiguracji Agenta w DB";
                        noAgentsSettings = true;
                    }
                    return -1;
                }
                return 0;
            }
            catch(Exception ex)
            {
                // Any exception counts as -1, which marks the connection as lost for this cycle.
                Agent.Logger.Write(ex);
                return -1;
            }
        }

        /// <summary>
        /// Returns 1, 0 or -1 by the same rules as the agent sync, but SyncWithCloud ignores this
        /// result. Only the missing-data note it may add reaches the connection message. Channels
        /// are matched by NazwaKanału.
        /// </summary>
        private async Task<int> SyncWithCloud_UstawieniaMalze()
        {
            try
            {
                DAL.Model.UstawieniaMałże[] ustawieniaMalzeDb = Agent.AgentDAL.UstawieniaMałże_Get();
                if(UstawieniaMałże == null)
                {
                    UstawieniaMałże = new UstawieniaAgentaMałżeSync();
                }
                // Memory is reloaded from the database only when it is empty or holds fewer
                // channels than the database. For example, 3 channels in memory and 4 rows gives a
                // reload, while 4 and 4 keeps the memory entries.
                if (UstawieniaMałże.UstawieniaAgentaMałże == null || UstawieniaMałże.UstawieniaAgentaMałże.Length == 0 || UstawieniaMałże.UstawieniaAgentaMałże.Length < ustawieniaMalzeDb.Length)
                {
                    lock (UstawieniaMałże)
                        UstawieniaMałże.UstawieniaAgentaMałże = ustawieniaMalzeDb.Select(m=>m.ToEvvitorModel()).ToArray();
                }
                // Unlike the agent sync, the cloud-mode test reads the settings in memory, and
                // when no agent settings are loaded it never skips.
                if ((!Agent.AgentDAL.DatabaseCreatedAtStart || SettingsWereSynchronizedAfterStart) && UstawieniaAgenta is { TrybPracyCloud: false })
                    return 0;
                EvvitorCloudClientResponse<List<UstawieniaAgentaMałże>> clamChannelsCloud = await Agent.CloudClient.GetUstawieniaMalze();
                int uMalzeCmpRes = 0;
                // Working list seeded from memory. Each cloud channel either adds to it or
                // replaces the entry with the same name, and the result becomes the new memory
                // array.
                List<UstawieniaAgentaMałże> toSaveInDb = UstawieniaMałże.UstawieniaAgentaMałże.ToList();
                if (clamChannelsCloud.Succeeded)
                {
                    if (clamChannelsCloud.Result != null && clamChannelsCloud.Result.Any())
                    {
                        for(int i = 0; i < clamChannelsCloud.Result.Count; i++)
                        {
                            var ustawienieCloud = clamChannelsCloud.Result[i];
                            var ustawienieDBToSave = Agent.AgentDAL.UstawieniaMałże_GetByNazwaKanału(ustawienieCloud.NazwaKanału);
                            // The compare only runs when both a cloud entry and a database row
                            // exist; the result 0 for any other case is never used, because a
                            // missing row takes the branch below.
                            uMalzeCmpRes = ustawienieCloud != null && ustawienieDBToSave != null ? Helper.CompareDatesOnTimeSpan(ustawienieDBToSave.DataModyfikacji, ustawienieCloud.DataModyfikacji) : 0;
                            // A channel new to the database is appended to memory and saved
                            // exactly as the cloud sent it.
                            if (ustawienieDBToSave == null)
                            {
                                toSaveInDb.Add(ustawienieCloud);
                                Agent.AgentDAL.UstawieniaMałże_Save(ustawienieCloud);

                            }
                            else
                            {
                                // The same choice as for agent settings. The database row wins on
                                // a positive compare after the first cycle. The cloud wins on a
                                // negative compare, or on the first cycle of a database created at
                                // this start, and is written back. Equal dates after the first
                                // cycle change nothing.
                                if ((Agent.AgentDAL.DatabaseCreatedAtStart == false || SettingsWereSynchronizedAfterStart) && uMalzeCmpRes > 0)
                                {
                                    var indexInCurrent = toSaveInDb.FindIndex(u => u.NazwaKanału == ustawienieCloud.NazwaKanału);
                                    toSaveInDb[indexInCurrent] = ustawienieDBToSave.ToEvvitorModel();
                                    Agent.Logger.Write(LogEventLevel.Information, $"Nowsza konfiguracja małży {ustawienieDBToSave.NazwaKanału} w DB: {ustawienieDBToSave.DataModyfikacji} vs serwer: {ustawienieCloud.DataModyfikacji}.");
                                }
                                else if ((Agent.AgentDAL.DatabaseCreatedAtStart == true && SettingsWereSynchronizedAfterStart == false) || uMalzeCmpRes < 0)
                                {
                                    var indexInCurrent = toSaveInDb.FindIndex(u => u.NazwaKanału == ustawienieCloud.NazwaKanału);
                                    toSaveInDb[indexInCurrent] = ustawienieCloud;
                                    Agent.AgentDAL.UstawieniaMałże_Save(ustawienieCloud);
                                }
                            }
                        }
                    }
                    // Memory is replaced even when the cloud list was empty, in which case it
                    // receives the same entries back.
                    lock (UstawieniaMałże)
                    {
                        UstawieniaMałże.UstawieniaAgentaMałże = toSaveInDb.ToArray();
                    }
                    if (KomunikacjaCloud)
                    {
                        Agent.ApiSendQueue.Enqueue(UstawieniaMałże);
                    }
                    return 1;
                }
                else
                {
                    // On a cloud failure the result is -1, with a one-time note, when the database
                    // has no clam rows; otherwise it is 0.
                    if (ustawieniaMalzeDb == null || !ustawieniaMalzeDb.Any())
                    {
                        if (noClamsSettings == false)
                        {
                            if (additionalMessage.Length > 0)
                                additionalMessage += ", ";
                            additionalMessage += "brak ustawień małży w DB";
                            noClamsSettings = true;
                        }
                        return -1;
                    }
                    return 0;
                }                
            }
            catch (Exception ex)
            {
                Agent.Logger.Write(ex);
                return -1;
            }
        }
        /// <summary>
        /// Returns the first IPv4 address in this host's DNS entry, null when it has none, and an
        /// empty string if the lookup throws.
        /// </summary>
        public string GetLocalIpAddress()
        {
            try
            {
                return Dns.GetHostEntry(Dns.GetHostName()).AddressList
                    .Where(a=> a.AddressFamily == AddressFamily.InterNetwork).Select(a=>a.ToString()).FirstOrDefault();
            }
            catch(Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reconciles the single UstawieniaAlarmówInnych object. The cloud copy is taken and saved
        /// when the database has none. The database copy is kept when the cloud has none, or when
        /// it is newer after the first cycle. Otherwise the cloud copy is taken and saved on a
        /// negative compare or on the first cycle of a new database. Only that last branch copies
        /// the old value into the previous copy.
        /// </summary>
        private void SyncWithCloud_UstawieniaAlarmowInne(EvvitorCloudClientResponse<UstawieniaAlarmów>? ustawieniaAlarmowCloud, DAL.Model.UstawieniaAlarmówInnych ustawienieInneDB)
        {
            try
            {
                // Result is used without a check; the only caller passes a response that has
                // already succeeded.
                var ustawienieInneCloud = ustawieniaAlarmowCloud.Result.UstawieniaAlarmówInnych;
                int uAlarmInneCmpRes = ustawienieInneCloud != null && ustawienieInneDB != null ? Helper.CompareDatesOnTimeSpan(ustawienieInneDB.DataModyfikacji, ustawienieInneCloud.DateModified) : 0;
                if (ustawienieInneDB == null)
                {
                    lock (UstawieniaAlarmów)
                    {
                        UstawieniaAlarmów.UstawieniaAlarmówInnych = ustawienieInneCloud;
                    }
                    Agent.AgentDAL.UstawieniaAlarmówInnych_Save(ustawienieInneCloud);
                }
                else if (ustawienieInneCloud == null || ((Agent.AgentDAL.DatabaseCreatedAtStart == false || SettingsWereSynchronizedAfterStart) && uAlarmInneCmpRes > 0))
                {
                    lock (UstawieniaAlarmów)
                    {
                        UstawieniaAlarmów.UstawieniaAlarmówInnych = ustawienieInneDB?.ToEvvitorModel();
                    }
                    Agent.Logger.Write(LogEventLevel.Information, $"Nowsza konfiguracja alarmów w DB: {ustawienieInneDB?.DataModyfikacji} vs serwer: {ustawienieInneCloud?.DateModified}.");
                }
                else if ((Agent.AgentDAL.DatabaseCreatedAtStart == true && SettingsWereSynchronizedAfterStart == false) || uAlarmInneCmpRes < 0)
                {
                    lock (UstawieniaAlarmów)
                    {
                        lock (PoprzednieUstawieniaAlarmów)
                        {
                            PoprzednieUstawieniaAlarmów.UstawieniaAlarmówInnych = UstawieniaAlarmów.UstawieniaAlarmówInnych;
                        }
                        UstawieniaAlarmów.UstawieniaAlarmówInnych = ustawienieInneCloud;
                    }
                    Agent.AgentDAL.UstawieniaAlarmówInnych_Save(ustawienieInneCloud);
                    Agent.Logger.Write(LogEventLevel.Information, $"Nowsza konfiguracja alarmów z serwera: {ustawienieInneCloud.DateModified} vs DB: {ustawienieInneDB?.DataModyfikacji}.");
                }
            }
            catch (Exception ex)
            {
                Agent.Logger.Write(ex);
            }
        }
        /// <summary>
        /// Reconciles the UstawieniaAlarmówObumarcia levels against the cloud copy, matching them
        /// by Stopień. Cloud levels missing from the database are appended and saved, and existing
        /// ones follow the same date and first-cycle rule as agent settings. Only levels that
        /// replaced an existing row with the cloud copy go into toNotify, so brand-new levels never
        /// change the lamp or sound.
        /// </summary>
        private void SyncWithCloud_UstawieniaAlarmowObumarcia(EvvitorCloudClientResponse<UstawieniaAlarmów>? ustawieniaAlarmowCloud, DAL.Model.UstawieniaAlarmówObumarcia[] ustawieniaAlarmowDb)
        {
            try
            {
                var ustawieniaAlarmowObumarciaCloud = ustawieniaAlarmowCloud.Result.UstawieniaAlarmówObumarcia;
                // The working list starts from memory, which the caller has already refreshed with
                // any newer database rows.
                List<UstawieniaAlarmówObumarcia> toSaveInDb = UstawieniaAlarmów.UstawieniaAlarmówObumarcia.ToList();
                int uAlarmObumarciaCmpRes = 0;
                List<byte> toNotify = new List<byte>();
                // An empty or missing cloud array leaves memory, the previous copy and the outputs
                // unchanged.
                if (ustawieniaAlarmowObumarciaCloud != null && ustawieniaAlarmowObumarciaCloud.Any())
                {

                    for (int i = 0; i < ustawieniaAlarmowObumarciaCloud.Length; i++)
                    {
                        var ustawienieCloud = ustawieniaAlarmowObumarciaCloud[i];
                        var ustawienieDB = ustawieniaAlarmowDb.FirstOrDefault(u => u.Stopien == ustawienieCloud.Stopień);
                        uAlarmObumarciaCmpRes = ustawienieCloud != null && ustawienieDB != null ? Helper.CompareDatesOnTimeSpan(ustawienieDB.DataModyfikacji, ustawienieCloud.DataModyfikacji) : 0;
                        if (ustawienieDB == null)
                        {
                            toSaveInDb.Add(ustawienieCloud);
                            Agent.AgentDAL.UstawieniaAlarmówObumarcia_SaveByStopien(ustawienieCloud);

                        }
                        else
                        {
                            if ((Agent.AgentDAL.DatabaseCreatedAtStart == false || SettingsWereSynchronizedAfterStart) && uAlarmObumarciaCmpRes > 0)
                            {
                                Agent.Logger.Write(LogEventLevel.Information, $"Nowsza konfiguracja alarmów w DB: {ustawienieDB.DataModyfikacji} vs serwer: {ustawienieCloud.DataModyfikacji}.");
                                var indexInCurrent = toSaveInDb.FindIndex(u => u.Stopień == ustawienieDB.Stopien);
                                toSaveInDb[indexInCurrent] = ustawienieDB.ToEvvitorModel();
                            }
                            else if ((Agent.AgentDAL.DatabaseCreatedAtStart == true && SettingsWereSynchronizedAfterStart == false) || uAlarmObumarciaCmpRes < 0)
                            {
                                // Cloud winners replace the memory entry of the same level, are
                                // saved by level and are listed for the lamp and sound update.
                                var indexInCurrent = toSaveInDb.FindIndex(u => u.Stopień == ustawienieCloud.Stopień);
                                toSaveInDb[indexInCurrent] = ustawienieCloud;
                                Agent.AgentDAL.UstawieniaAlarmówObumarcia_SaveByStopien(ustawienieCloud);
                                toNotify.Add(ustawienieCloud.Stopień);
                            }
                        }
                    }
                    // The whole old array becomes the previous copy and a new array becomes
                    // current, so the two are distinct objects for Update_LampaDzwiek to compare.
                    lock (UstawieniaAlarmów)
                    {
                        lock (PoprzednieUstawieniaAlarmów)
                        {
                            PoprzednieUstawieniaAlarmów.UstawieniaAlarmówObumarcia = UstawieniaAlarmów.UstawieniaAlarmówObumarcia;
                        }
                        UstawieniaAlarmów.UstawieniaAlarmówObumarcia = toSaveInDb.ToArray();
                    }
                    // Called after the swap, so it reads new flags from the current settings and
                    // old ones from the previous copy.
                    Update_LampaDzwiek(RodzajAlarmu.ObumarcieMałż, toNotify);
                }
            }
            catch (Exception ex)
            {
                Agent.Logger.Write(ex);
            }
        }
        /// <summary>
        /// Same steps as the UstawieniaAlarmówObumarcia sync, applied to
        /// UstawieniaAlarmówZamknięcia and notifying with RodzajAlarmu.ZamknięcieMałż.
        /// </summary>
        private void SyncWithCloud_UstawieniaAlarmowZamkniecia(EvvitorCloudClientResponse<UstawieniaAlarmów>? ustawieniaAlarmowCloud, DAL.Model.UstawieniaAlarmówZamknięcia[] ustawieniaAlarmowDb)
        {
            try
            {
                var ustawieniaAlarmowZamknieciaCloud = ustawieniaAlarmowCloud.Result.UstawieniaAlarmówZamknięcia;
                List<UstawieniaAlarmówZamknięcia> toSaveInDb = UstawieniaAlarmów.UstawieniaAlarmówZamknięcia.ToList();
                int uAlarmZamknieciaCmpRes = 0;
                List<byte> toNotify = new List<byte>();
                if (ustawieniaAlarmowZamknieciaCloud != null && ustawieniaAlarmowZamknieciaCloud.Any())
                {
                    for (int i = 0; i < ustawieniaAlarmowZamknieciaCloud.Length; i++)
                    {
                        var ustawienieCloud = ustawieniaAlarmowZamknieciaCloud[i];
                        var ustawienieDB = ustawieniaAlarmowDb.FirstOrDefault(u => u.Stopien == ustawienieCloud.Stopień);
                        uAlarmZamknieciaCmpRes = ustawienieCloud != null && ustawienieDB != null ? Helper.CompareDatesOnTimeSpan(ustawienieDB.DataModyfikacji, ustawienieCloud.DataModyfikacji) : 0;
                        if (ustawienieDB == null)
                        {
                            toSaveInDb.Add(ustawienieCloud);
                            Agent.AgentDAL.UstawieniaAlarmówZamknięcia_SaveByStopien(ustawienieCloud);
                        }
                        else
                        {
                            if ((Agent.AgentDAL.DatabaseCreatedAtStart == false ||SettingsWereSynchronizedAfterStart ) && uAlarmZamknieciaCmpRes > 0)
                            {
                                Agent.Logger.Write(LogEventLevel.Information, $"Nowsza konfiguracja alarmów w DB: {ustawienieDB.DataModyfikacji} vs serwer: {ustawienieCloud.DataModyfikacji}.");
                                var indexInCurrent = toSaveInDb.FindIndex(u => u.Stopień == ustawienieDB.Stopien);
                                toSaveInDb[indexInCurrent] = ustawienieDB.ToEvvitorModel();
                            }
                            else if ((Agent.AgentDAL.DatabaseCreatedAtStart == true && SettingsWereSynchronizedAfterStart == false) || uAlarmZamknieciaCmpRes < 0)
                            {
                                var indexInCurrent = toSaveInDb.FindIndex(u => u.Stopień == ustawienieCloud.Stopień);
                                toSaveInDb[indexInCurrent] = ustawienieCloud;
                                Agent.AgentDAL.UstawieniaAlarmówZamknięcia_SaveByStopien(ustawienieCloud);
                                toNotify.Add(ustawienieCloud.Stopień);
                            }
                        }
                    }
                    lock (UstawieniaAlarmów)
                    {
                        lock (PoprzednieUstawieniaAlarmów)
                        {
                            PoprzednieUstawieniaAlarmów.UstawieniaAlarmówZamknięcia = UstawieniaAlarmów.UstawieniaAlarmówZamknięcia;
                        }
                        UstawieniaAlarmów.UstawieniaAlarmówZamknięcia = toSaveInDb.ToArray();
                    }
                    Update_LampaDzwiek(RodzajAlarmu.ZamknięcieMałż, toNotify);
                }
            }
            catch (Exception ex)
            {
                Agent.Logger.Write(ex);
            }
        }
        /// <summary>
        /// First brings alarm memory up to date with the database. Then, unless cloud mode is off
        /// after the first cycle, it fetches the cloud copy and runs the three part syncs against
        /// the database rows read at the start. Returns 1 on a cloud answer, 0 when skipped or
        /// failed with some database data, and -1 when failed with none or on an exception.
        /// </summary>
        private async Task<int> SyncWithCloud_UstawieniaAlarmow()
        {
            try
            {
                DAL.Model.UstawieniaAlarmówInnych ustawieniaAlarmówInnychDb = Agent.AgentDAL.UstawieniaAlarmówInnych_Get();
                DAL.Model.UstawieniaAlarmówObumarcia[] ustawieniaAlarmówObumarciaDb = Agent.AgentDAL.UstawieniaAlarmówObumarcia_Get();
                DAL.Model.UstawieniaAlarmówZamknięcia[] ustawieniaAlarmówZamknięciaDb = Agent.AgentDAL.UstawieniaAlarmówZamknięcia_Get();
                // On the first call an empty previous copy is created and the current settings are
                // built straight from the database, with no comparison.
                if(UstawieniaAlarmów == null)
                {
                    PoprzednieUstawieniaAlarmów = new UstawieniaAlarmów();
                    UstawieniaAlarmów = new UstawieniaAlarmów()
                    {
                        UstawieniaAlarmówInnych = ustawieniaAlarmówInnychDb?.ToEvvitorModel(),
                        UstawieniaAlarmówObumarcia = ustawieniaAlarmówObumarciaDb.Select(dbm=>dbm.ToEvvitorModel()).ToArray(),
                        UstawieniaAlarmówZamknięcia = ustawieniaAlarmówZamknięciaDb.Select(dbm => dbm.ToEvvitorModel()).ToArray()
                    };
                }
                else
                {
                    // A missing DB row leaves the settings in memory as they are.
                    if(ustawieniaAlarmówInnychDb != null && (UstawieniaAlarmów.UstawieniaAlarmówInnych == null || Helper.CompareDatesOnTimeSpan(UstawieniaAlarmów.UstawieniaAlarmówInnych.DateModified, ustawieniaAlarmówInnychDb.DataModyfikacji) < 0))
                    {
                        Update_UstawieniaAlarmówInnych(ustawieniaAlarmówInnychDb.ToEvvitorModel());
                    }
                    // On later calls each level already in memory is replaced by its database row
                    // only when the row is newer by the compare, and the old entry is kept at the
                    // same index of the previous copy. Levels present only in the database are not
                    // added by this loop.
                    if(UstawieniaAlarmów.UstawieniaAlarmówObumarcia != null && UstawieniaAlarmów.UstawieniaAlarmówObumarcia.Any())
                    {
                        for (int i = 0; i < UstawieniaAlarmów.UstawieniaAlarmówObumarcia.Length; i++)
                        {
                            var ustawieniaAlarmówObumarcia = ustawieniaAlarmówObumarciaDb.FirstOrDefault(u => u.Stopien == UstawieniaAlarmów.UstawieniaAlarmówObumarcia[i].Stopień);
                            if (ustawieniaAlarmówObumarcia != null && Helper.CompareDatesOnTimeSpan(UstawieniaAlarmów.UstawieniaAlarmówObumarcia[i].DataModyfikacji, ustawieniaAlarmówObumarcia.DataModyfikacji) < 0)
                            {
                                // The snapshot array is sized to the current array, so index i
                                // lines up with the current entry. A snapshot taken before a level
                                // was added is lengthened, keeping its entries.
                                if (PoprzednieUstawieniaAlarmów.UstawieniaAlarmówObumarcia == null || PoprzednieUstawieniaAlarmów.UstawieniaAlarmówObumarcia.Length <= i)
                                {
                                    var poprzednie = PoprzednieUstawieniaAlarmów.UstawieniaAlarmówObumarcia;
                                    Array.Resize(ref poprzednie, UstawieniaAlarmów.UstawieniaAlarmówObumarcia.Length);
                                    PoprzednieUstawieniaAlarmów.UstawieniaAlarmówObumarcia = poprzednie;
                                }
                                lock (UstawieniaAlarmów)
                                {
                                    lock (PoprzednieUstawieniaAlarmów)
                                    {
                                        PoprzednieUstawieniaAlarmów.UstawieniaAlarmówObumarcia[i] = UstawieniaAlarmów.UstawieniaAlarmówObumarcia[i];
                                    }
                                    UstawieniaAlarmów.UstawieniaAlarmówObumarcia[i] = ustawieniaAlarmówObumarcia.ToEvvitorModel();
                                }
                            }
                        }
                    }
                    else
                    {
                        // An empty memory array is simply reloaded from the database, and the
                        // previous copy is left alone.
                        UstawieniaAlarmów.UstawieniaAlarmówObumarcia = ustawieniaAlarmówObumarciaDb.Select(dbm => dbm.ToEvvitorModel()).ToArray();
                    }
                    if (UstawieniaAlarmów.UstawieniaAlarmówZamknięcia != null && UstawieniaAlarmów.UstawieniaAlarmówZamknięcia.Any())
                    {
                        for (int i = 0; i < UstawieniaAlarmów.UstawieniaAlarmówZamknięcia.Length; i++)
                        {
                            var ustawieniaAlarmówZamknięcia = ustawieniaAlarmówZamknięciaDb.FirstOrDefault(u => u.Stopien == UstawieniaAlarmów.UstawieniaAlarmówZamknięcia[i].Stopień);
                            if (ustawieniaAlarmówZamknięcia != null && Helper.CompareDatesOnTimeSpan(UstawieniaAlarmów.UstawieniaAlarmówZamknięcia[i].DataModyfikacji, ustawieniaAlarmówZamknięcia.DataModyfikacji) < 0)
                            {
                                if (PoprzednieUstawieniaAlarmów.UstawieniaAlarmówZamknięcia == null || PoprzednieUstawieniaAlarmów.UstawieniaAlarmówZamknięcia.Length <= i)
                                {
                                    var poprzednie = PoprzednieUstawieniaAlarmów.UstawieniaAlarmówZamknięcia;
                                    Array.Resize(ref poprzednie, UstawieniaAlarmów.UstawieniaAlarmówZamknięcia.Length);
                                    PoprzednieUstawieniaAlarmów.UstawieniaAlarmówZamknięcia = poprzednie;
                                }
                                lock (UstawieniaAlarmów)
                                {
                                    lock (PoprzednieUstawieniaAlarmów)
                                    {
                                        PoprzednieUstawieniaAlarmów.UstawieniaAlarmówZamknięcia[i] = UstawieniaAlarmów.UstawieniaAlarmówZamknięcia[i];
                                    }
                                    UstawieniaAlarmów.UstawieniaAlarmówZamknięcia[i] = ustawieniaAlarmówZamknięcia.ToEvvitorModel();
                                }
                            }
                        }
                    }
                    else
                    {
                        UstawieniaAlarmów.UstawieniaAlarmówZamknięcia = ustawieniaAlarmówZamknięciaDb.Select(dbm=>dbm.ToEvvitorModel()).ToArray();
                    }
                }
                // Same skip rule as the clam sync, reading cloud mode from memory.
                if ((!Agent.AgentDAL.DatabaseCreatedAtStart || SettingsWereSynchronizedAfterStart) && UstawieniaAgenta is { TrybPracyCloud: false })
                    return 0;
                EvvitorCloudClientResponse <Model.UstawieniaAlarmów>? ustawieniaAlarmowCloud = await Agent.CloudClient.GetUstawieniaAlarmów();
                if (ustawieniaAlarmowCloud.Succeeded)
                {
                    // The parts are reconciled in the order UstawieniaAlarmówZamknięcia,
                    // UstawieniaAlarmówObumarcia, UstawieniaAlarmówInnych. Each part catches and
                    // logs its own exceptions, so one failure leaves the others running and this
                    // method still returns 1.
                    SyncWithCloud_UstawieniaAlarmowZamkniecia(ustawieniaAlarmowCloud, ustawieniaAlarmówZamknięciaDb);
                    SyncWithCloud_UstawieniaAlarmowObumarcia(ustawieniaAlarmowCloud, ustawieniaAlarmówObumarciaDb);
                    SyncWithCloud_UstawieniaAlarmowInne(ustawieniaAlarmowCloud, ustawieniaAlarmówInnychDb);
                    
                    if (KomunikacjaCloud)
                    {
                        Agent.ApiSendQueue.Enqueue(UstawieniaAlarmów);
                    }
                    return 1;
                }
                else
                {
                    // Returns -1 with a one-time note only when all three database parts are
                    // empty.
                    if (ustawieniaAlarmówInnychDb == null && ustawieniaAlarmówObumarciaDb.Length == 0 && ustawieniaAlarmówZamknięciaDb.Length == 0)
                    {
                        if (noAlarmsSettings == false)
                        {
                            if (additionalMessage.Length > 0)
                                additionalMessage += ", ";
                            additionalMessage += "brak ustawień alarmów w DB";
                            noAlarmsSettings = true;
                        }
                        return -1;
                    }
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Agent.Logger.Write(ex);
                return -1;
            }
        }

        /// <summary>
        /// Runs one sync cycle. It awaits the three syncs in turn, combines the agent and alarm
        /// results and updates the connection state. Returns true when the combined result is 0 or
        /// 1, and false when it is -1 or anything threw.
        /// </summary>
        internal async Task<bool> SyncWithCloud()
        {
            try
            {
                Agent.Logger.Write(LogEventLevel.Information, $"DatabaseCreatedAtStart: {Agent.AgentDAL.DatabaseCreatedAtStart}, SettingsWereSynchronizedAfterStart: {SettingsWereSynchronizedAfterStart}");
                int ustAgentaResult = await SyncWithCloud_UstawieniaAgenta();
                int ustAlarmowResult = await SyncWithCloud_UstawieniaAlarmow();
                await SyncWithCloud_UstawieniaMalze();
                // The worst result wins. For example, agent 1 and alarms 0 give 0; either -1 gives
                // -1; only 1 and 1 give 1.
                int connectionResult = 1;
                if (ustAgentaResult == -1 || ustAlarmowResult == -1)
                    connectionResult = -1;
                else if (ustAgentaResult == 0 || ustAlarmowResult == 0)
                    connectionResult = 0;
                // The lost-connection event is raised when the result is 0 or -1 and the stored
                // state is not -1. Because 0 is stored as -1, a run of failing cycles logs only
                // once.
                if (connectionResult < 1 && lastConnectionStatus != -1)
                {
                    StanPołączeniaCloud = false;
                    // For example, with no agent row and no alarm data the text becomes "Brak
                    // połączenia z serwerem (brak konfiguracji Agenta w DB, brak ustawień alarmów
                    // w DB)."
                    string message = "Brak połączenia z serwerem" + (additionalMessage.Length > 0 ? $" ({additionalMessage})." : ".");
                    Agent.Logger.Write(LogEventLevel.Error, message);
                    Zdarzenie zdarzenie = new Zdarzenie()
                    {
                        DataZdarzenia = DateTime.Now,
                        RodzajZdarzenia = RodzajZdarzenia.UtrataŁącznościZChmurą,
                        TypZdarzenia = TypZdarzenia.Błąd,
                        Opis = message
                    };
                    // The event is always queued for the database; it goes to the API queue only
                    // when cloud communication is on.
                    Agent.DbSaveQueue.Enqueue(zdarzenie);
                    if (Agent.ConfigManager.KomunikacjaCloud)
                    {
                        Agent.ApiSendQueue.Enqueue(zdarzenie);
                    }
                }
                else if (connectionResult > 0 && lastConnectionStatus != 1)
                {
                    // Only a recovery from -1 clears the missing-data flags, so each note can be
                    // reported again after a later loss.
                    if (lastConnectionStatus == -1)
                    {
                        noAgentsSettings = false;
                        noClamsSettings = false;
                        noAlarmsSettings = false;
                    }
                    StanPołączeniaCloud = true;
                    string message = $"Nawiązano połączenie z serwerem.";

                    Agent.Logger.Write(LogEventLevel.Information, message);
                    Zdarzenie zdarzenie = new Zdarzenie()
                    {
                        DataZdarzenia = DateTime.Now,
                        RodzajZdarzenia = RodzajZdarzenia.NawiązaniePołączeniaZChmurą,
                        TypZdarzenia = TypZdarzenia.Informacja,
                        Opis = message
                    };
                    Agent.DbSaveQueue.Enqueue(zdarzenie);
                    if (Agent.ConfigManager.KomunikacjaCloud)
                    {
                        Agent.ApiSendQueue.Enqueue(zdarzenie);
                    }
                }
                // The shared connection-status manager is given the state on every cycle, even
                // when the state did not change.
                Singleton<AgentConnectionStatusManager>.Instance.SetCloudConnectionState(StanPołączeniaCloud);
                // A cycle that skipped the cloud returns 0, which is stored as -1, so it counts as
                // not connected for the next comparison.
                lastConnectionStatus = connectionResult > 0 ? 1 : -1;
                // Latches: once a cycle returns 1 the flag stays true, which turns on date-based
                // choices and the cloud-mode skip in later cycles.
                if (!SettingsWereSynchronizedAfterStart)
                {
                    SettingsWereSynchronizedAfterStart = connectionResult > 0;
                }
                // Cleared so that the next cycle's message lists only the notes that cycle adds.
                additionalMessage = "";
                return connectionResult > -1;
            }
            catch (Exception ex)
            {
                Agent.Logger.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes controller-reported values for clam channels into the database. Each config maps
        /// to the name "M0" plus its index, so index 3 gives M03, and a missing channel is created
        /// with both dates set to now. Memory is not touched; Update_UstawieniaMalze reloads it
        /// from the database. Returns false on the first failed save, with earlier saves kept, or
        /// on an exception.
        /// </summary>
        internal bool UpdateClamChannelConfigs(IEnumerable<ClamChannelConfig> clamChannelConfigs)
        {
            try
            {
                UstawieniaAgentaMałże[] ustawieniaClamChannels = Agent.AgentDAL.UstawieniaMałże_Get().Select(a => a.ToEvvitorModel()).ToArray();
                List<UstawieniaAgentaMałże> toSave = new List<UstawieniaAgentaMałże>(ustawieniaClamChannels.Length);
                foreach (var cfg in clamChannelConfigs)
                {
                    // Null configs and indexes outside 1 to 8 are skipped.
                    if (cfg != null && cfg.ClamIndex > 0 && cfg.ClamIndex < 9)
                    {
                        string channelName = "M0" + cfg.ClamIndex;
                        bool isCreado = false;
                        var ustawienieCurr = ustawieniaClamChannels.FirstOrDefault(a => channelName == a.NazwaKanału);
                        if (ustawienieCurr == null)
                        {
                            isCreado = true;
                            var curr = DateTime.Now;
                            ustawienieCurr = new UstawieniaAgentaMałże()
                            {
                                DataUtworzenia = curr,
                                DataModyfikacji = curr,
                                NazwaKanału = channelName
                            };
                        }
                        // A channel under auto-calibration keeps its stored values. Otherwise, a
                        // new channel or any change in WartośćDlaZeraProcent, WartośćDlaStuProcent
                        // or Offset gets a new modification date and is queued for saving.
                        // Unchanged channels keep their date, so later cloud comparisons are not
                        // affected.
                        if (!ustawienieCurr.CzyTrwaAutokalibracja)
                        {
                            if (isCreado || ustawienieCurr.WartośćDlaZeraProcent != cfg.ZMinValue || ustawienieCurr.WartośćDlaStuProcent != cfg.ZMaxValue || ustawienieCurr.Offset != cfg.Offset)
                            {
                                ustawienieCurr.WartośćDlaZeraProcent = cfg.ZMinValue;
                                ustawienieCurr.WartośćDlaStuProcent = cfg.ZMaxValue;
                                ustawienieCurr.Offset = cfg.Offset;
                                ustawienieCurr.DataModyfikacji = DateTime.Now;
                                toSave.Add(ustawienieCurr);
                            }
                        }
                    }
                }
                if (toSave.Count > 0)
                {
                    foreach (var ustawienieToSave in toSave)
                    {
                        if (!Agent.AgentDAL.UstawieniaMałże_Save(ustawienieToSave))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Agent.Logger.Write(ex);
                return false;
            }

        }
        /// <summary>
        /// Replaces agent settings with the given object, or with the database row when none is
        /// passed, and the old object becomes PoprzednieUstawieniaAgenta. Unlike the sync path, it
        /// does not adjust the thermometer or flowmeter channel types and does not notify
        /// SystemState.
        /// </summary>
        public void Update_UstawieniaAgenta(UstawieniaAgenta? ustawieniaAgenta = null)
        {
            if (ustawieniaAgenta == null)
            {
                ustawieniaAgenta = Agent.AgentDAL.UstawieniaAgenta_Get().ToEvvitorModel();
            }
            lock (UstawieniaAgenta)
            {
                if (PoprzednieUstawieniaAgenta != null)
                {
                    lock (PoprzednieUstawieniaAgenta)
                    {
                        PoprzednieUstawieniaAgenta = UstawieniaAgenta;
                    }
                }
                else
                    PoprzednieUstawieniaAgenta = UstawieniaAgenta;
                UstawieniaAgenta = ustawieniaAgenta;
            }
        }

        /// <summary>
        /// Rebuilds the notification list from the database, replacing the list object rather than
        /// editing it.
        /// </summary>
        public void Update_UstawieniaPowiadomien()
        {
            lock (UstawieniaPowiadomien)
            {
                UstawieniaPowiadomien = Agent.AgentDAL.UstawieniaPowiadomień_Get().Select(u=>u.ToEvvitorModel()).ToList();
            }
        }
        /// <summary>
        /// Replaces the clam array inside the existing wrapper with fresh database rows, with no
        /// date comparison.
        /// </summary>
        public void Update_UstawieniaMalze()
        {
            lock (UstawieniaMałże)
            {
                UstawieniaMałże.UstawieniaAgentaMałże = Agent.AgentDAL.UstawieniaMałże_Get().Select(u=>u.ToEvvitorModel()).ToArray();
            }
        }

        /// <summary>
        /// Replaces the UstawieniaAlarmówInnych part with the given object or the database row,
        /// after copying the old part into the previous copy.
        /// </summary>
        public void Update_UstawieniaAlarmówInnych(UstawieniaAlarmówInnych? ustawieniaAlarmówInnych = null)
        {
            if (ustawieniaAlarmówInnych == null)
            {
                ustawieniaAlarmówInnych = Agent.AgentDAL.UstawieniaAlarmówInnych_Get().ToEvvitorModel();
            }
            lock (UstawieniaAlarmów)
            {
                if (PoprzednieUstawieniaAlarmów != null)
                {
                    lock (PoprzednieUstawieniaAlarmów)
                    {
                        PoprzednieUstawieniaAlarmów.UstawieniaAlarmówInnych = UstawieniaAlarmów.UstawieniaAlarmówInnych;
                    }
                }
                else
                    PoprzednieUstawieniaAlarmów = UstawieniaAlarmów;
                UstawieniaAlarmów.UstawieniaAlarmówInnych = ustawieniaAlarmówInnych;
            }
        }
        /// <summary>
        /// Reloads every UstawieniaAlarmówObumarcia level from the database after keeping the old
        /// array as previous. Unlike the sync path, it makes no lamp or sound update.
        /// </summary>
        public void Update_UstawieniaAlarmówObumarcia()
        {
            lock (UstawieniaAlarmów)
            {
                if (PoprzednieUstawieniaAlarmów != null)
                {
                    lock (PoprzednieUstawieniaAlarmów)
                    {
                        PoprzednieUstawieniaAlarmów.UstawieniaAlarmówObumarcia = UstawieniaAlarmów.UstawieniaAlarmówObumarcia;
                    }
                }
                else
                    PoprzednieUstawieniaAlarmów = UstawieniaAlarmów;
                UstawieniaAlarmów.UstawieniaAlarmówObumarcia = Agent.AgentDAL.UstawieniaAlarmówObumarcia_Get().Select(u => u.ToEvvitorModel()).ToArray();
            }
        }
        /// <summary>
        /// Same as the UstawieniaAlarmówObumarcia reload, for UstawieniaAlarmówZamknięcia.
        /// </summary>
        public void Update_UstawieniaAlarmówZamknięcia()
        {
            lock (UstawieniaAlarmów)
            {
                if (PoprzednieUstawieniaAlarmów != null)
                {
                    lock (PoprzednieUstawieniaAlarmów)
                    {
                        PoprzednieUstawieniaAlarmów.UstawieniaAlarmówZamknięcia = UstawieniaAlarmów.UstawieniaAlarmówZamknięcia;
                    }
                }
                else
                    PoprzednieUstawieniaAlarmów = UstawieniaAlarmów;
                UstawieniaAlarmów.UstawieniaAlarmówZamknięcia = Agent.AgentDAL.UstawieniaAlarmówZamknięcia_Get().Select(u => u.ToEvvitorModel()).ToArray();
            }
        }
        /// <summary>
        /// Reconfigures the controller only when the thermometer or flowmeter channel moves from
        /// none, or from a channel of 8 or below, to a channel above 8. Other moves, such as 9 to
        /// 10 or 10 to 4, make no call. PoprzednieUstawieniaAgenta must be set, and exceptions,
        /// including those from the controller, are logged.
        /// </summary>
        public void Update_TemperaturaPrzepływomierz_SetType()
        {
            try
            {
                if (PoprzednieUstawieniaAgenta.TermometrNumerKanału != UstawieniaAgenta.TermometrNumerKanału)
                {
                    if ((UstawieniaAgenta.TermometrNumerKanału > 8) && ((PoprzednieUstawieniaAgenta?.TermometrNumerKanału == null || PoprzednieUstawieniaAgenta.TermometrNumerKanału <= 8)))
                    {
                        int? a = PoprzednieUstawieniaAgenta.TermometrNumerKanału;
                        int? b = UstawieniaAgenta.PrzepływomierzNumerKanału;
                        // The old channel is passed only when the flowmeter is not on it now. For
                        // example, moving the thermometer from 3 to 10 with the flowmeter on 5
                        // calls Termometr_SetType(10, 3); with the flowmeter on 3 it calls
                        // Termometr_SetType(10, null).
                        if (a != b)
                        {
                            // An unset previous channel goes as null, so no pin is released.
                            Agent.Sterownik.Termometr_SetType((ushort)UstawieniaAgenta.TermometrNumerKanału, (ushort?)PoprzednieUstawieniaAgenta.TermometrNumerKanału);
                        }
                        else
                        {
                            Agent.Sterownik.Termometr_SetType((ushort)UstawieniaAgenta.TermometrNumerKanału, null);
                        }
                    }
                }
                // The same rule applies to the flowmeter, checked against the new thermometer
                // channel; it runs after the thermometer step has been handled.
                if (PoprzednieUstawieniaAgenta.PrzepływomierzNumerKanału != UstawieniaAgenta.PrzepływomierzNumerKanału)
                {
                    if ((UstawieniaAgenta.PrzepływomierzNumerKanału > 8) && ((PoprzednieUstawieniaAgenta?.PrzepływomierzNumerKanału == null || PoprzednieUstawieniaAgenta.PrzepływomierzNumerKanału <= 8)))
                    {
                        int? a = PoprzednieUstawieniaAgenta.PrzepływomierzNumerKanału;
                        int? b = UstawieniaAgenta.TermometrNumerKanału;
                        if (a != b)
                        {
                            Agent.Sterownik.Przepływomierz_SetType((ushort)UstawieniaAgenta.PrzepływomierzNumerKanału, (ushort?)PoprzednieUstawieniaAgenta.PrzepływomierzNumerKanału);
                        }
                        else
                        {
                            Agent.Sterownik.Przepływomierz_SetType((ushort)UstawieniaAgenta.PrzepływomierzNumerKanału, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Agent.Logger.Write(LogEventLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// For each listed alarm level, changes the controller lamp or sound only when that level's
        /// alarm is active and its lamp or sound flag differs between the previous and current
        /// settings. A level missing from the current settings, or an alarm kind other than these
        /// two, ends the whole call and skips any remaining levels.
        /// </summary>
        public void Update_LampaDzwiek(RodzajAlarmu rodzajAlarmu, List<byte> stopnieAlarmu)
        {
            try
            {
                if(stopnieAlarmu is { Count: > 0 })
                {
                    for(int i = 0; i < stopnieAlarmu.Count; i++)
                    {
                        byte stopieńAlarmu = stopnieAlarmu[i];
                        bool newLampa = false, prevLampa = false, newDzwiek = false, prevDzwiek = false;
                        if (rodzajAlarmu == RodzajAlarmu.ObumarcieMałż)
                        {
                            var u = UstawieniaAlarmów.UstawieniaAlarmówObumarcia.FirstOrDefault(u => u.Stopień == stopieńAlarmu);
                            if (u == null)
                                return;
                            newLampa = u.CzySygnalizacjaLampa;
                            newDzwiek = u.CzySygnalizacjaDźwięk;
                            var p = PoprzednieUstawieniaAlarmów.UstawieniaAlarmówObumarcia.FirstOrDefault(u => u.Stopień == stopieńAlarmu);
                            // A level absent from the previous copy counts as having both flags
                            // off, so a new level with a flag on reads as switched on.
                            prevLampa = p?.CzySygnalizacjaLampa ?? false;
                            prevDzwiek = p?.CzySygnalizacjaDźwięk ?? false;
                        }
                        else if (rodzajAlarmu == RodzajAlarmu.ZamknięcieMałż)
                        {
                            var u = UstawieniaAlarmów.UstawieniaAlarmówZamknięcia.FirstOrDefault(u => u.Stopień == stopieńAlarmu);
                            if (u == null)
                                return;
                            newLampa = u.CzySygnalizacjaLampa;
                            newDzwiek = u.CzySygnalizacjaDźwięk;
                            var p = PoprzednieUstawieniaAlarmów.UstawieniaAlarmówZamknięcia.FirstOrDefault(u => u.Stopień == stopieńAlarmu);
                            prevLampa = p?.CzySygnalizacjaLampa ?? false;
                            prevDzwiek = p?.CzySygnalizacjaDźwięk ?? false;
                        }
                        else
                            return;
                        // Levels with no active alarm, or with no entry in Alarmy, change nothing.
                        if(Agent.SystemState.Alarmy[rodzajAlarmu, stopieńAlarmu]?.IsAlarm ?? false)
                        {
                            bool lampaChanged = newLampa != prevLampa;
                            bool dzwiekChanged = newDzwiek != prevDzwiek;
                            // True when a flag changed and at least one other clam alarm of either
                            // kind is active. The count includes this alarm, so two active alarms
                            // give 2 - 1 = 1 > 0.
                            bool alarminglLampDzwiekDisabled = (dzwiekChanged || lampaChanged) && (Agent.SystemState.Alarmy.Count(a => a.IsAlarm && (a.RodzajAlarmu == RodzajAlarmu.ObumarcieMałż || a.RodzajAlarmu == RodzajAlarmu.ZamknięcieMałż)) - 1 > 0);
                            if(lampaChanged)
                            {
                                if(newLampa == false)
                                {
                                    if (alarminglLampDzwiekDisabled)
                                    {
                                        // When a flag is switched off while other alarms are
                                        // active, the lamp goes off only if no level of either
                                        // kind still has the lamp flag. The count covers all
                                        // configured levels, not only active ones. Switching a
                                        // flag on always sets the output.
                                        if(!(UstawieniaAlarmów.UstawieniaAlarmówZamknięcia.Count(a=>a.CzySygnalizacjaLampa) + UstawieniaAlarmów.UstawieniaAlarmówObumarcia.Count(a => a.CzySygnalizacjaLampa) > 0))
                                            Agent.Sterownik.Lampa_Set(false);
                                    }
                                    else
                                        Agent.Sterownik.Lampa_Set(false);
                                }
                                else
                                    Agent.Sterownik.Lampa_Set(true);
                            }
                            // Sound follows the same rule, using the sound flags.
                            if(dzwiekChanged)
                            {
                                if(newDzwiek == false)
                                {
                                    if (alarminglLampDzwiekDisabled)
                                    {
                                        if (!(UstawieniaAlarmów.UstawieniaAlarmówZamknięcia.Count(a => a.CzySygnalizacjaDźwięk) + UstawieniaAlarmów.UstawieniaAlarmówObumarcia.Count(a => a.CzySygnalizacjaDźwięk) > 0))
                                            Agent.Sterownik.Dzwiek_Set(false);
                                    }
                                    else
                                        Agent.Sterownik.Dzwiek_Set(false);
                                }
                                else
                                    Agent.Sterownik.Dzwiek_Set(true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Agent.Logger.Write(LogEventLevel.Error, ex.ToString());
            }
        }

    }

}
