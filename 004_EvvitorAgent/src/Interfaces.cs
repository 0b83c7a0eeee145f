using Evvitor.Agent.Alarms;
using Evvitor.Agent.DAL;
using Evvitor.Agent.Logging;
using Evvitor.Agent.Queues;
using Evvitor.Agent.State;
using Evvitor.Controller.ShortAutokalibracja;

namespace Evvitor.Agent
{
    /// <summary>
    /// Services shared by the alarm states and the agent components.
    /// </summary>
    public interface IAgent
    {
        Sterownik Sterownik { get; }
        AgentDbDAL AgentDAL { get; }
        OdczytyDbDAL OdczytyDAL { get; }
        DbSaveQueue DbSaveQueue { get; }
        ApiSendQueue ApiSendQueue { get; }
        ConfigManager ConfigManager { get; }
        SystemState SystemState { get; }
        Logger Logger { get; }
        EvvitorCloudClient CloudClient { get; }

        void RaiseChangeAlarmState(AlarmStateBase alarm);
        /// <summary>
        /// Lets producers check the readings queue before adding to it.
        /// </summary>
        bool IsOdczytyQueueFull { get; }
    }

    /// <summary>
    /// Start-up settings for the agent. Times are in seconds and limits count readings.
    /// </summary>
    public interface IAgentConfig : IDisposable
    {
        /// <summary>
        /// Ścieżka systemowa do pliku bazy danych systemu Agent
        /// </summary>
        string AgentDbFilePath { get; set; }

        /// <summary>
        /// Ścieżka systemowa do pliku bazy danych odczytów systemu Agent
        /// </summary>
        string OdczytyDbFilePath { get; set; }

        /// <summary>
        /// Czas pomiędzy sprawdzeniem zmian w konfiguracji, w sekundach
        /// </summary>
        int ConfigRefreshInterval { get; set; }

        /// <summary>
        /// Identyfikator klienta chmury evvitor
        /// </summary>
        string CloudClientId { get; set; }

        /// <summary>
        /// Klucz tajny klienta chmury evvitor
        /// </summary>
        string CloudClientSecret { get; set; }

        /// <summary>
        /// Bazowy adres Web API serwera Evvitor
        /// </summary>
        string ApiServerBaseUrl { get; set; }

        /// <summary>
        /// Czas pomiędzy sprawdzeniem nieprzesłanych pomiarów do serwera evvitor, w sekundach
        /// </summary>
        int UnsentEnqueueInterval { get; set; }

        /// <summary>
        /// Limit pomiarów ładowanych do kolejki do wysłania do serwera z bazy danych jednorazowo
        /// </summary>
        int UnsentEnqueueLength { get; set; }

        /// <summary>
        /// Nazwa wyświetlana agenta
        /// </summary>
        string AgentDisplayName { get; set; }

        /// <summary>
        /// Bazowy adres chmury evvitor
        /// </summary>
        string CloudUrl { get; set; }
    }
}

namespace Evvitor.Agent.Logging
{
    public interface ILoggerConfig
    {
        string FilePath { get; }
        LogEventLevel MinimumLevel { get; }
        bool OutputToConsole { get; }
    }

    /// <summary>
    /// Logging thresholds in order of severity. A higher number means a more severe event.
    /// </summary>
    public enum LogEventLevel
    {
        /// <summary>
        /// Off takes the lowest value.
        /// </summary>
        Off = 0,
        Verbose = 1,
        Debug = 2,
        Information = 3,
        Warning = 4,
        Error = 5,
        Fatal = 6
    }
}
