/*
 * Runs the agent. The constructor builds the logger, the config manager, the save and send queues,
 * the SQLite-backed DALs, the system state, the controller driver and the cloud client, and logs
 * paths before rethrowing any failure. Start loads the clamp channel and cloud settings, starts
 * the 100 ms dispatch loop, both queue threads and a Kestrel web API, then records an agent start
 * event. Each tick reads the controller at most once per second and checks autocalibration after
 * more than five minutes. It also schedules cloud config refreshes and re-enqueuing of unsent data
 * on pool threads. Stop disables the loop, waits two ticks, then stops the queues and the web
 * host.
 */
using Microsoft.AspNetCore.Hosting;
using Evvitor.Agent.Alarms;
using Evvitor.Agent.DAL;
using Evvitor.Agent.DAL.Model;
using Evvitor.Agent.Logging;
using Evvitor.Agent.Queues;
using Evvitor.Agent.State;
using Evvitor.Agent.Tasks.ApiEnqueueUnsent;
using Evvitor.Agent.Tasks.ApiEnqueueUnsentAlarmy;
using Evvitor.Agent.Tasks.ApiEnqueueUnsentZdarzenia;
using Evvitor.Controller;
using Evvitor.Controller.ShortAutokalibracja;
using Evvitor.Controller.ShortAutokalibracja.ModBus.Odczyty;
using Evvitor.Enums;
using Evvitor.Model;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Obrovio.Common;
using Zdarzenie = Evvitor.Model.Zdarzenie;

namespace Evvitor.Agent
{
    public class AgentInstance : IAgent, IDisposable
    {
        /// <summary>
        /// This is the tick period of the dispatch loop. Stop sleeps twice this value (200 ms)
        /// after disabling the loop.
        /// </summary>
        private readonly TimeSpan mainThreadInterval = new TimeSpan(0, 0, 0, 0, 100);
        /// <summary>
        /// Written by the constructor and Stop while MainLoop reads it on the worker thread. While
        /// it is false, every tick does nothing.
        /// </summary>
        private volatile bool isMainThreadEnabled;
        private ThreadWorker mainThread;

        public Evvitor.Controller.ShortAutokalibracja.Sterownik Sterownik { get; private set; }

        public AgentDbDAL AgentDAL { get; private set; }

        public OdczytyDbDAL OdczytyDAL { get; private set; }

        public DbSaveQueue DbSaveQueue { get; private set; }

        public ApiSendQueue ApiSendQueue { get; private set; }

        public ConfigManager ConfigManager { get; private set; }

        public SystemState SystemState { get; private set; }

        public EvvitorCloudClient CloudClient { get; private set; }

        public Logger Logger { get; private set; }

        /// <summary>
        /// Requires cloud mode in the agent settings and no service mode. Turning service mode on
        /// switches this off without changing TrybPracyCloud.
        /// </summary>
        public bool EnableCloudConnection => ConfigManager.UstawieniaAgenta.TrybPracyCloud && !TrybSerwisowy;

        /// <summary>
        /// The setter changes only the in-memory agent settings and logs a warning for both
        /// directions. While service mode is on, MainLoop_Odczyty skips state changes, alarms and
        /// queuing of readings.
        /// </summary>
        public bool TrybSerwisowy
        {
            get => ConfigManager.UstawieniaAgenta.TrybSerwisowy;
            set
            {
                ConfigManager.UstawieniaAgenta.TrybSerwisowy = value;
                Logger.Write(LogEventLevel.Warning, value ? "System został przełączony w tryb serwisowy." : "System powrócił do trybu pracy.");
            }
        }

        /// <summary>
        /// Compares the readings waiting in the API send queue with the configured limit. For
        /// example, a limit of 100 with 100 queued readings gives true, and new readings are then
        /// saved locally but not sent.
        /// </summary>
        public bool IsOdczytyQueueFull => ApiSendQueue.OdczytyQueueCount >= agentConfig.UnsentEnqueueLength;

        /// <summary>
        /// Armed by each valid reading and cleared when the first failed reading emits a
        /// lost-connection event, so one outage gives one event instead of one per second. It
        /// starts false, so failures before the first valid reading emit no event.
        /// </summary>
        private bool MakeZdarzenieAboutOdczytFailure { get; set; }

        /// <summary>
        /// Turns an alarm state change into an Alarm model, updates the matching stored alarm state
        /// row if there is one, then queues the model for the database and, with cloud
        /// communication, for the API.
        /// </summary>
        public void RaiseChangeAlarmState(AlarmStateBase alarm)
        {
            var m = new Alarm();
            m.FromAlarmStateBase(alarm);

            // When an alarm switches off, the Id of the latest active alarm of the same kind and
            // degree is copied onto the model. If there is none, the Id stays as
            // FromAlarmStateBase set it.
            if (m.StanAlarmu == false)
            {
                var alarmDBModel = AgentDAL.Alarm_GetLatestActiveByRodzajAndStopień(m.RodzajAlarmu, m.StopienAlarmu);
                if (alarmDBModel != null)
                {
                    m.Id = alarmDBModel.Id;
                }
            }

            // A missing degree is looked up as 0. When no state row matches, nothing is updated
            // here, but the alarm is still queued below.
            var stanAlarmu = this.AgentDAL.StanAlarmu_GetByRodzajAndStopień((byte)m.RodzajAlarmu, m.StopienAlarmu.GetValueOrDefault());
            if(stanAlarmu != null)
            {
                stanAlarmu.IsAlarm = m.StanAlarmu;
                stanAlarmu.DateAlarmStateChanged = m.DataZmianyStanu;
                this.AgentDAL.StanAlarmu_Save(stanAlarmu);
            }

            this.DbSaveQueue.Enqueue(m);
            if (this.ConfigManager.KomunikacjaCloud)
            {
                this.ApiSendQueue.Enqueue(m);
            }
        }

        /// <summary>
        /// The logger is created outside the try so each catch can log the configured database
        /// paths and the exception before rethrowing. Any failure aborts construction before the
        /// dispatch worker exists.
        /// </summary>
        public AgentInstance(IAgentConfig agentConfig, ISterownikConfig sterownikConfig, ILoggerConfig loggerConfig)
        {
            isMainThreadEnabled = false;

            this.agentConfig = agentConfig;
            this.sterownikConfig = sterownikConfig;

            Logger = new Logger(loggerConfig);

            // 0 means no cloud config refresh is running. MainLoop_ConfigRefresh claims it by
            // changing it to 1.
            isConfigRefreshing = 0;
            try
            {
                ConfigManager = new ConfigManager(this, this.agentConfig);

                DbSaveQueue = new DbSaveQueueThread(this);

                AgentDAL = new AgentDbDAL(this.agentConfig.AgentDbFilePath);
                OdczytyDAL = new OdczytyDbDAL(this.agentConfig.OdczytyDbFilePath);
                // The audit database sits in the same directory as the agent database, under a
                // fixed file name.
                AuditManager.DbFilePath = Path.Combine(Path.GetDirectoryName(this.agentConfig.AgentDbFilePath), "Evvitor_Audits.db");

                SystemState = new SystemState(this);

                Sterownik = new Sterownik(this.sterownikConfig, Logger);
                // Controller debug and trace messages go to the agent log at Debug and Verbose
                // level.
                Sterownik.OnLogDebug += LogDebug;
                Sterownik.OnLogTrace += LogTrace;

                ApiSendQueue = new ApiSendQueueThread(this);
                CloudClient = new EvvitorCloudClient(this.agentConfig.CloudClientId, this.agentConfig.CloudClientSecret, this.agentConfig.CloudUrl, Logger);
                temperatura = new Temperatura(this);
                przeplywomierz = new Przeplywomierz(this);
            }
            catch (FileLoadException fileLoadEx)
            {
                // FileLoadException is logged with its file name and fusion log. All three
                // handlers log the configured database paths first.
                Logger.Write(LogEventLevel.Verbose, $@"AgentDbFilePath = {this.agentConfig.AgentDbFilePath}; OdczytyDbFilePath = {this.agentConfig.OdczytyDbFilePath}");
                Logger.Write(LogEventLevel.Verbose, $@"FileLoadException: FileName='{fileLoadEx.FileName}', FusionLog: {fileLoadEx.FusionLog}");
                Logger.Write(fileLoadEx);
                throw fileLoadEx;
            }
            catch (Microsoft.Data.Sqlite.SqliteException ex)
            {
                Logger.Write(LogEventLevel.Verbose, $@"AgentDbFilePath = {this.agentConfig.AgentDbFilePath}; OdczytyDbFilePath = {this.agentConfig.OdczytyDbFilePath}");
                Logger.Write(LogEventLevel.Verbose, $@"SqliteException: ErrorCode={ex.SqliteErrorCode}, ExtendedErrorCode={ex.SqliteExtendedErrorCode}, {ex.Message}.");
                Logger.Write(ex);
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Verbose, $@"AgentDbFilePath = {this.agentConfig.AgentDbFilePath}; OdczytyDbFilePath = {this.agentConfig.OdczytyDbFilePath}");
                Logger.Write(ex);
                throw ex;
            }

            // The worker is created but not started here; Start starts it. isMainThreadEnabled
            // turns true only after every component has been built.
            mainThread = new ThreadWorker(mainThreadInterval, ThreadPriority.Normal, MainLoop, true, false)
            {
                Name = "MainDispatchLoop"
            };
            // The unsent-enqueue task factory receives this agent before any tick can run.
            Evvitor.Agent.Tasks.ApiEnqueueUnsent.ApiEnqueueUnsentTaskFactory.SetAgent(this);

            isMainThreadEnabled = true;
            Logger.Write(LogEventLevel.Information, $@"{nameof(AgentInstance)} wystartował");
            Logger.Write(LogEventLevel.Information, $@"Sterownik Type: {Sterownik.GetType().FullName}");
        }

        /// <summary>
        /// Call it to start the whole stuff
        /// </summary>
        public void Start()
        {
            // Clamp channel settings are read from the controller (a channel that gives no answer
            // is skipped) and the cloud sync runs before anything else. If storing the settings or
            // the sync fails, the process exits with -1 instead of running with incomplete
            // configuration.
            if (Config_Init() == false)
            {
                Environment.Exit(-1);
            }

            // The dispatch loop starts before the queue threads and the web API.
            mainThread.Start();

            (ApiSendQueue as ApiSendQueueThread).Start();
            (DbSaveQueue as DbSaveQueueThread).Start();

            // Przekazuje obiekt agenta do kontrollerów API.
            API.Startup.Agent = this;

            // Tworzę serwer WEB API, który będzie komunikował się z tym agentem.
            var appBuilder = new WebHostBuilder();
            // The web API listens on the configured base URL. Its controllers reach this agent
            // through API.Startup.Agent, set just above.
            appBuilder.UseUrls(this.agentConfig.ApiServerBaseUrl);
            apiServer = appBuilder
                .UseKestrel()
                .UseStartup<API.Startup>()
                .Build();
            // Start returns once the web host listens; Stop shuts it down.
            apiServer.Start();

            // Informuję cloud o włączeniu agenta.
            var event1 = new Zdarzenie
            {
                DataZdarzenia = DateTime.Now,
                Opis = "Włączenie agenta.",
                RodzajZdarzenia = RodzajZdarzenia.WłączenieAgenta,
                TypZdarzenia = TypZdarzenia.Informacja
            };
            // The start event is always stored locally, and sent to the cloud only when cloud
            // communication is on, the same pattern as for alarms and readings.
            DbSaveQueue.Enqueue(event1);
            if (this.ConfigManager.KomunikacjaCloud)
            {
                ApiSendQueue.Enqueue(event1);
            }
        }

        /// <summary>
        /// Stops at the first failing step, so a rejected clamp configuration skips the cloud sync
        /// entirely.
        /// </summary>
        private bool Config_Init()
        {
            if (Config_RefreshSterownikClamConfiguration() == false) return false;
            if (Config_RefreshFromServer() == false) return false;

            return true;
        }

        private bool Config_RefreshSterownikClamConfiguration()
        {
            // Channels 1 to 8 are queried in order, one controller call each, and the whole array
            // goes to the config manager. Its result decides whether startup continues.
            var clamConfigs = Enumerable.Range(1, 8).Select(i => this.Sterownik.GetClamChannelConfig(i)).ToArray();
            return ConfigManager.UpdateClamChannelConfigs(clamConfigs);
        }

        private bool Config_RefreshFromServer()
        {
            // Blocks the calling thread until the async cloud sync ends. At startup that is the
            // caller of Start; later it is a pool thread started by MainLoop_ConfigRefresh.
            var result = this.ConfigManager.SyncWithCloud().GetAwaiter().GetResult();

            if (result)
            {
                // Only a successful sync moves the timestamp. After a failure the interval still
                // counts as elapsed, so the next tick after the flag is released tries again.
                this.dtLastConfigRefresh = DateTime.Now;
            }

            return result;
        }

        /// <summary>
        /// These timestamps start at DateTime.MinValue, so every periodic job whose conditions hold
        /// runs on the first tick.
        /// </summary>
        private DateTime dtLastConfigRefresh;
        private DateTime dtLastEnqueueUnsent;
        private DateTime dtLastEnqueueUnsentZdarzenia;
        private DateTime dtLastEnqueueUnsentAlarmy;
        private DateTime dtLastRead;
        private DateTime dtLastAutocalibrationCheck;
        /// <summary>
        /// Null while controller communication is configured. Otherwise it holds the time the
        /// disabled-communication warning was last logged.
        /// </summary>
        private DateTime? dtLastNoCommunicationReport;
        private IAgentConfig agentConfig;
        private ISterownikConfig sterownikConfig;
        /// <summary>
        /// Holds 0 or 1 and is switched only with Interlocked, so at most one cloud config refresh
        /// runs at a time.
        /// </summary>
        private int isConfigRefreshing;

        /// <summary>
        /// Controller communication counts as on when a controller config with a non-empty COM port
        /// exists. It is checked on every tick.
        /// </summary>
        private bool KomunikacjaKontroler => this.sterownikConfig != null && !string.IsNullOrEmpty(this.sterownikConfig.ComPort);

        private void MainLoop()
        {
            if (isMainThreadEnabled)
            {
                try
                {
                    // Truncating to whole seconds makes a read run whenever the current second
                    // differs from the last read's second. After a read at 12:00:00.900, a tick at
                    // 12:00:01.000 gives 1 s and reads. After a read at 12:00:01.000, a tick at
                    // 12:00:01.050 gives 0 and waits.
                    var dtLastRead_rounded = new DateTime(dtLastRead.Year, dtLastRead.Month, dtLastRead.Day, dtLastRead.Hour, dtLastRead.Minute, dtLastRead.Second);
                    var dtLastAutocalibrationCheck_rounded = new DateTime(dtLastAutocalibrationCheck.Year, dtLastAutocalibrationCheck.Month, dtLastAutocalibrationCheck.Day, dtLastAutocalibrationCheck.Hour, dtLastAutocalibrationCheck.Minute, dtLastAutocalibrationCheck.Second);
                    var dtNow_rounded = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

                    if (KomunikacjaKontroler)
                    {
                        dtLastNoCommunicationReport = null;
                        if ((dtNow_rounded - dtLastRead_rounded).TotalSeconds > 0)
                        {
                            MainLoop_Odczyty();
                        }

                        // Compares whole seconds and needs more than 300 s. A check at 12:00:00 is
                        // next repeated at 12:05:01 or later.
                        if ((dtNow_rounded - dtLastAutocalibrationCheck_rounded).TotalMinutes > 5) // Sprawdzenie autokalibracji co 5 minut
                        {
                            this.MainLoop_Autokalibracja();
                        }
                    }
                    else
                    {
                        // Without controller communication, the warning is logged about once a
                        // minute instead of on every 100 ms tick.
                        if (dtLastNoCommunicationReport == null ||
                            (DateTime.Now.Subtract((DateTime)dtLastNoCommunicationReport).TotalSeconds > 60))
                        {
                            Logger.Write(LogEventLevel.Warning, "Komunikacja z kontroler jest wyłączona.");
                            dtLastNoCommunicationReport = DateTime.Now;
                        }
                    }

                    // A null settings object also leads to the refresh check, not only an enabled
                    // cloud mode.
                    if ((this.ConfigManager.UstawieniaAgenta == null) ||
                        this.ConfigManager.UstawieniaAgenta.TrybPracyCloud)
                    {
                        MainLoop_ConfigRefresh();
                    }

                    // The three unsent-data jobs are scheduled independently, each with its own
                    // timestamp and semaphore.
                    if (this.ConfigManager.KomunikacjaCloud)
                    {
                        MainLoop_EnqueueUnsent();
                        MainLoop_EnqueueUnsentZdarzenia();
                        MainLoop_EnqueueUnsentAlarmy();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(LogEventLevel.Error, ex.ToString());
                }
            }
        }

        private void MainLoop_ConfigRefresh()
        {
            try
            {
                // The interval test is evaluated first, so the flag is claimed only when a refresh
                // is due. CompareExchange changes 0 to 1 and fails while a refresh is running, so
                // no second work item is queued.
                if ((DateTime.Now.Subtract(dtLastConfigRefresh).TotalSeconds > this.agentConfig.ConfigRefreshInterval) && (Interlocked.CompareExchange(ref isConfigRefreshing, 1, 0) == 0))
                {
                    // The sync blocks on a pool thread, so a slow cloud call does not delay
                    // controller reads in the loop.
                    ThreadPool.QueueUserWorkItem(MainLoop_ConfigRefresh_InitCfgRefreshFromServer);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Error, ex.ToString());
            }
        }

        private void MainLoop_ConfigRefresh_InitCfgRefreshFromServer(object state)
        {
            try
            {
                Config_RefreshFromServer();
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Error, ex.ToString());
            }
            finally
            {
                // Reset in finally, so a failing or throwing sync cannot leave the flag at 1 and
                // block every later refresh.
                Interlocked.Exchange(ref isConfigRefreshing, 0);
            }
        }

        /// <summary>
        /// Each has one permit. The loop acquires it and the work item releases it, so at most one
        /// run of each job type is active at a time.
        /// </summary>
        private SemaphoreSlim enqueueUnsentSemaphore = new SemaphoreSlim(1, 1);
        private SemaphoreSlim enqueueUnsentZdarzeniaSemaphore = new SemaphoreSlim(1, 1);
        private SemaphoreSlim enqueueUnsentAlarmySemaphore = new SemaphoreSlim(1, 1);

        private void MainLoop_EnqueueUnsent()
        {
            try
            {
                // Wait(100) is reached only when the interval has passed. It can hold the loop up
                // to 100 ms while a previous run keeps the permit, and the job is then skipped for
                // this tick.
                if (((DateTime.Now.Subtract(dtLastEnqueueUnsent).TotalSeconds > agentConfig.UnsentEnqueueInterval)) &&
                    (enqueueUnsentSemaphore.Wait(100)))
                {
                    ThreadPool.QueueUserWorkItem(MainLoop_EnqueueUnsent_InitEnqueuing);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Error, ex.ToString());
            }
        }

        private void MainLoop_EnqueueUnsent_InitEnqueuing(object state)
        {
            try
            {
                EnqueueUnsent();
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Error, ex.ToString());
            }
            finally
            {
                // Released on the pool thread, not the thread that acquired it. SemaphoreSlim
                // allows this, and without the release the job would never be scheduled again.
                enqueueUnsentSemaphore.Release();
            }
        }

        private void EnqueueUnsent()
        {
            // Each pass queues unsent readings in batches of 10 until none are left or the send
            // queue is full. Result blocks this pool thread until the task finishes.
            var enqueued = new ApiEnqueueUnsentTask(this)
                                                      .ExecuteTask(new ApiEnqueueUnsentParameters() { BatchSize = 10 });

            // The timestamp moves only when the task reports success. A failed pass is retried as
            // soon as the permit is free, without waiting out the interval.
            if (enqueued.Result)
            {
                dtLastEnqueueUnsent = DateTime.Now;
            }

            Logger.Write(LogEventLevel.Verbose, $"Kończę EnqueueUnsent: {DateTime.Now}");
        }

        private void MainLoop_EnqueueUnsentZdarzenia()
        {
            try
            {
                if (((DateTime.Now.Subtract(dtLastEnqueueUnsentZdarzenia).TotalSeconds > agentConfig.UnsentEnqueueInterval)) &&
                    (enqueueUnsentZdarzeniaSemaphore.Wait(100)))
                {
                    ThreadPool.QueueUserWorkItem(MainLoop_EnqueueUnsentZdarzenia_InitEnqueuing);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Error, ex.ToString());
            }
        }

        private void MainLoop_EnqueueUnsentZdarzenia_InitEnqueuing(object state)
        {
            try
            {
                EnqueueUnsentZdarzenia();
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Error, ex.ToString());
            }
            finally
            {
                enqueueUnsentZdarzeniaSemaphore.Release();
            }
        }

        private void EnqueueUnsentZdarzenia()
        {
            // Same scheme as EnqueueUnsent, for stored events: batches of 10, blocking on Result,
            // and a timestamp moved only on success.
            var enqueued = new ApiEnqueueUnsentZdarzeniaTask(this)
                                    .ExecuteTask(new ApiEnqueueUnsentParameters() { BatchSize = 10 });

            if (enqueued.Result)
            {
                dtLastEnqueueUnsentZdarzenia = DateTime.Now;
            }

            Logger.Write(LogEventLevel.Verbose, $"Kończę EnqueueUnsentZdarzenia: {DateTime.Now}");
        }

        private void MainLoop_EnqueueUnsentAlarmy()
        {
            try
            {
                if (((DateTime.Now.Subtract(dtLastEnqueueUnsentAlarmy).TotalSeconds > agentConfig.UnsentEnqueueInterval)) &&
                    (enqueueUnsentAlarmySemaphore.Wait(100)))
                {
                    ThreadPool.QueueUserWorkItem(MainLoop_EnqueueUnsentAlarmy_InitEnqueuing);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Error, ex.ToString());
            }
        }

        private void MainLoop_EnqueueUnsentAlarmy_InitEnqueuing(object state)
        {
            try
            {
                EnqueueUnsentAlarmy();
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Error, ex.ToString());
            }
            finally
            {
                enqueueUnsentAlarmySemaphore.Release();
            }
        }

        private void EnqueueUnsentAlarmy()
        {
            // Same scheme for stored alarms: batches of 10, and a timestamp moved only when the
            // task reports success.
            var enqueued = new ApiEnqueueUnsentAlarmyTask(this)
                                                            .ExecuteTask(new ApiEnqueueUnsentParameters() { BatchSize = 10 });

            if (enqueued.Result)
            {
                dtLastEnqueueUnsentAlarmy = DateTime.Now;
            }

            Logger.Write(LogEventLevel.Verbose, $"Kończę EnqueueUnsentAlarmy: {DateTime.Now}");
        }

        /// <summary>
        /// Finishes autocalibration for channels whose end date has passed. The channel's lowest
        /// and highest readings over the calibration window become the 100% and 0% values, which
        /// are written to the controller and then to the database.
        /// </summary>
        private void MainLoop_Autokalibracja()
        {
            try
            {
                Logger.Write(LogEventLevel.Verbose, $"Rozpoczynam MainLoop_Autokalibracja: {DateTime.Now}");

                foreach (var ustawieniaMałży in this.ConfigManager.UstawieniaMałże.UstawieniaAgentaMałże)
                {
                    // Channels that are not calibrating, or whose end date is null or still in the
                    // future, are skipped. A null end date compares as false.
                    if (ustawieniaMałży.CzyTrwaAutokalibracja == true &&
                        ustawieniaMałży.DataZakończeniaKalibracji <= DateTime.Now)
                    {
                        Logger.Write(LogEventLevel.Verbose, $"Na kanale {ustawieniaMałży.NazwaKanału} kończę autokalibrację ({ustawieniaMałży.DataZakończeniaKalibracji})...");

                        // Both bounds are converted to UTC ticks before the query. The readings
                        // store is searched by UTC tick values, and local times would shift the
                        // window by the UTC offset. Without a start date no window is read, and the
                        // branch for no readings below handles the channel.
                        var odczytDlaMałżyWPeriodzie = ustawieniaMałży.DataRozpoczęciaKalibracji == null ? [] :
                                this.OdczytyDAL.Odczyty_GetFromPeriod(ustawieniaMałży.DataRozpoczęciaKalibracji.Value.ToUniversalTime().Ticks,
                                                                      ustawieniaMałży.DataZakończeniaKalibracji.Value.ToUniversalTime().Ticks);

                        if (odczytDlaMałżyWPeriodzie.Length > 0)
                        {
                            // Minimum and maximum are taken for this channel only, from readings
                            // of all channels in the window.
                            var minMax = odczytDlaMałżyWPeriodzie.GetMinMaxFromPeriodForChannel(ustawieniaMałży.NazwaKanału);
                            Logger.Write(LogEventLevel.Verbose, $"Przeanalizowano {odczytDlaMałżyWPeriodzie.Length} odczytów. Min: {minMax.Min}, Max: {minMax.Max}.");

                            short? minValue = null;
                            short? maxValue = null;
                            if (minMax.Min.HasValue)
                            {
                                minValue = (short)minMax.Min.Value;
                            }

                            if (minMax.Max.HasValue)
                            {
                                maxValue = (short)minMax.Max.Value;
                            }

                            // The mapping is inverted: the highest reading becomes the 0% value
                            // and the lowest the 100% value. Readings from 120 to 870 give 0% =
                            // 870 and 100% = 120.
                            ustawieniaMałży.WartośćDlaZeraProcent = (maxValue != null ? (int?)maxValue : null);
                            ustawieniaMałży.WartośćDlaStuProcent = (minValue != null ? (int?)minValue : null);

                            Logger.Write(LogEventLevel.Information, $"Rozpoczynam zapisywanie ustawień dla {ustawieniaMałży.NazwaKanału}. Wartość dla 0%={maxValue ?? 0}, Wartość dla 100%={minValue ?? 0}.");

                            // Missing values are sent as 0. The short-to-ushort cast keeps the
                            // bits, so a value of -1 would be sent as 65535.
                            var minus0 = (ushort)(maxValue ?? 0);
                            var plus100 = (ushort)(minValue ?? 0);

                            // The controller call takes the 100% value before the 0% value.
                            if (Sterownik.Autocalibration_SetMinMaxValues(ustawieniaMałży.NazwaKanału, plus100, minus0) == true)
                            {
                                // The flag is cleared only once the controller has accepted the
                                // values. A rejected write leaves the channel to the next check.
                                ustawieniaMałży.CzyTrwaAutokalibracja = false;
                                ustawieniaMałży.DataModyfikacji = DateTime.Now;
                                ustawieniaMałży.DataZakończeniaOstatniejAutokalibracji = ustawieniaMałży.DataModyfikacji;

                                // A failed database save is only logged. The in-memory settings
                                // already show the calibration as finished.
                                if (this.AgentDAL.UstawieniaMałże_Save(ustawieniaMałży) == false)
                                {
                                    Logger.Write(LogEventLevel.Warning, $"Nie udało się zapisać danych autokalibracji w bazie danych dla kanału: {ustawieniaMałży.NazwaKanału}.");
                                }
                                else
                                {
                                    Logger.Write(LogEventLevel.Information, $"Dane autokalibracji dla kanału {ustawieniaMałży.NazwaKanału} zostały zapisane.");
                                }
                            }
                            else
                            {
                                Logger.Write(LogEventLevel.Warning, $"Nie udało się zapisać danych autokalibracji na sterowniku dla kanału: {ustawieniaMałży.NazwaKanału}.");
                            }
                        }
                        else
                        {
                            // With no readings in the window, the end date is pushed back by the
                            // configured duration, so a later check sees a longer window. An end
                            // of 08:00 with a 24-hour duration becomes 08:00 the next day.
                            Logger.Write(LogEventLevel.Verbose, "W bazie brakuje odczytów, aby zapisać autokalibrację.");

                            if (ustawieniaMałży.DataRozpoczęciaKalibracji != null)
                            {
                                if (ustawieniaMałży.DataZakończeniaKalibracji != null)
                                {
                                    ustawieniaMałży.DataZakończeniaKalibracji = ustawieniaMałży.DataZakończeniaKalibracji.Value.AddHours(this.ConfigManager.UstawieniaAgenta.CzasTrwaniaAutokalibracjiWGodzinach);
                                }
                                else
                                {
                                    ustawieniaMałży.DataZakończeniaKalibracji = ustawieniaMałży.DataRozpoczęciaKalibracji.Value.AddHours(this.ConfigManager.UstawieniaAgenta.CzasTrwaniaAutokalibracjiWGodzinach);
                                }

                                Logger.Write(LogEventLevel.Verbose, $"Nowa data zakończenia autokalibracji: {ustawieniaMałży.DataZakończeniaKalibracji}");
                            }
                            else
                            {
                                // Without a start date the channel stays marked as calibrating, so
                                // this warning repeats on each check until calibration is started
                                // again.
                                Logger.Write(LogEventLevel.Warning, $"Autokalibracja nie może być zakończona. Należy uruchomić proces na nowo.");
                            }
                        }
                    }
                }

                Logger.Write(LogEventLevel.Verbose, $"Kończę MainLoop_Autokalibracja");

                // Set even when some channels failed, so the next check waits the five-minute gap.
                // An exception before this line leaves the timestamp unchanged, so the check
                // repeats on the next tick.
                this.dtLastAutocalibrationCheck = DateTime.Now; // Update time
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Reads the measured values and the digital registers in two separate controller calls.
        /// Each failure is logged and becomes null. A valid reading is then processed, saved and
        /// sent; otherwise the failure is handled.
        /// </summary>
        private void MainLoop_Odczyty()
        {
            try
            {
                Logger.Write(LogEventLevel.Verbose, $"Rozpoczynam MainLoop_Odczyty: {DateTime.Now}");

                Odczyt odczyt = null;
                {
                    try
                    {
                        odczyt = Sterownik.Odczyt_Get();
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogEventLevel.Error, ex.ToString());
                    }

                    if (odczyt != null)
                    {
                        Logger.Write(LogEventLevel.Verbose, odczyt.ToString());
                    }
                    else
                    {
                        Logger.Write(LogEventLevel.Verbose, $"MainLoop_Odczyty: odczyt = null");
                    }
                }

                Evvitor.Controller.ShortAutokalibracja.ModBus.RejestryCyfrowe rejCyfr = null;
                {
                    try
                    {
                        rejCyfr = Sterownik.GetRejestryCyfrowe();
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogEventLevel.Error, ex.ToString());
                    }

                    if (rejCyfr != null)
                    {
                        Logger.Write(LogEventLevel.Verbose, rejCyfr.ToString());
                    }
                    else
                    {
                        Logger.Write(LogEventLevel.Verbose, $"MainLoop_Odczyty: rejCyfr = null");
                    }
                }

                Evvitor.Model.OdczytSterownika o = null;
                // A reading counts only when the controller returned one and its Avarage.IsEnabled
                // is true. Anything else is handled as a failed read.
                if ((odczyt != null) &&
                    (odczyt.Avarage.IsEnabled == true))
                {
                    MakeZdarzenieAboutOdczytFailure = true;

                    o = new Evvitor.Model.OdczytSterownika();
                    // The digital registers may be null here and are passed as read.
                    o.FillFromSterownikData(odczyt, rejCyfr, this.temperatura, this.przeplywomierz, this.ConfigManager);

                    Logger.Write(LogEventLevel.Verbose, $"Temperatura: {o.Temperatura} st. C ({o.WartośćTemperatury})");
                    Logger.Write(LogEventLevel.Verbose, $"Przepływomierz: {o.LitryPrzepływomierza} l ({o.WartośćPrzepływomierza})");

                    // Channel opening states are worked out on a deep copy of the agent settings.
                    // The copy replaces the live settings only when the method returns true.
                    if (ConfigManager.UstawieniaAgenta.PrógOdpięciaKanałówMałżowych.HasValue)
                    {
                        var ua = ConfigManager.UstawieniaAgenta.DeepCopy();
                        var r = SystemState.ProcessChannelsOpeningStates(o, ua);
                        if (r) ConfigManager.Update_UstawieniaAgenta(ua);
                    }

                    SystemState.ProcessActiveSettingsChange(ConfigManager.UstawieniaAgenta);
                    SystemState.ProcessOdczyty(o);
                    // In service mode the reading still passes through active-settings and reading
                    // processing, but it drives no state change or alarm and is neither saved nor
                    // sent.
                    if (!TrybSerwisowy)
                    {
                        SystemState.ProcessStateChange(o);

                        SystemState.Alarmy.NowyOdczyt(o, ConfigManager.UstawieniaAgenta, ConfigManager.UstawieniaAlarmów);

                        DbSaveQueue.Enqueue(o);
                        // While the send queue is full, readings are left out of the cloud path
                        // but not the database. Channel min/max and offset configs are attached
                        // only to readings that will be sent.
                        if (this.ConfigManager.KomunikacjaCloud && (!this.IsOdczytyQueueFull))
                        {
                            o.SetMinMaxAndOffsetChannelConfigs(this.ConfigManager.UstawieniaMałże.UstawieniaAgentaMałże);
                            ApiSendQueue.Enqueue(o);
                        }
                    }
                }
                else
                {
                    Logger.Write(LogEventLevel.Verbose, $"Odczyt: {odczyt?.GetDiagnostics()}");
                    Logger.Write(LogEventLevel.Error, $"Błąd odczytu lub kontroler nie jest włączony.");

                    if (!TrybSerwisowy)
                    {
                        // On a failed read the alarm module receives null as the reading.
                        SystemState.Alarmy.NowyOdczyt(o, ConfigManager.UstawieniaAgenta, ConfigManager.UstawieniaAlarmów);
                    }

                    // wyślij zdarzenie o braku odczytu z kontrolera
                    if (MakeZdarzenieAboutOdczytFailure)
                    {
                        MakeZdarzenieAboutOdczytFailure = false;

                        var zdarzenie = new Zdarzenie()
                        {
                            DataZdarzenia = DateTime.Now,
                            RodzajZdarzenia = RodzajZdarzenia.UtrataŁącznościZKontrolerem,
                            TypZdarzenia = TypZdarzenia.Błąd,
                            Opis = "Utrata łączności z kontrolerem."
                        };
                        DbSaveQueue.Enqueue(zdarzenie);
                        if (this.ConfigManager.KomunikacjaCloud)
                        {
                            ApiSendQueue.Enqueue(zdarzenie);
                        }
                    }
                }
                Logger.Write(LogEventLevel.Verbose, $"Kończę MainLoop_Odczyty");

                // Updated after failed reads too, so a failing controller is retried once per
                // second, not on every tick. An exception caught below leaves it unchanged.
                dtLastRead = DateTime.Now; // Update time
            }
            catch (Exception ex)
            {
                Logger.Write(LogEventLevel.Error, ex.ToString());
            }
        }

        private void LogDebug(object sender, SterownikEventArgs e)
        {
            Logger.Write(LogEventLevel.Debug, e.Message);
        }

        private void LogTrace(object sender, SterownikEventArgs e)
        {
            Logger.Write(LogEventLevel.Verbose, e.Message);
        }

        /// <summary>
        /// Dispose the agent instance
        /// </summary>
        public void Dispose()
        {
            // Disposes the agent config and the controller. The loop, the queues and the web host
            // are stopped by Stop.
            agentConfig?.Dispose();
            Sterownik?.Dispose();
        }

        public void Stop()
        {
            // With the flag cleared, later ticks do nothing. The sleep of two tick periods (200
            // ms) comes before the queues stop.
            isMainThreadEnabled = false;
            Thread.Sleep(2 * Convert.ToInt32(mainThreadInterval.TotalMilliseconds));

            (ApiSendQueue as ApiSendQueueThread).Stop();
            (DbSaveQueue as DbSaveQueueThread).Stop();

            // StopAsync is waited on synchronously, so the web host has finished stopping before
            // it is disposed.
            apiServer?.StopAsync().GetAwaiter().GetResult();
            apiServer?.Dispose();
            mainThread?.Abort();
        }

        private IWebHost apiServer;
        /// <summary>
        /// Both are built in the constructor with this agent and passed into every OdczytSterownika
        /// fill in MainLoop_Odczyty.
        /// </summary>
        private Temperatura temperatura;
        private Przeplywomierz przeplywomierz;
    }
}
