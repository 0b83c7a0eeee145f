/*
 * Query: alarm flag, alarm type and an optional degree.
 */
namespace Evvitor.API.ViewModels
{
    public class GetAgentsByAlarmsParametersViewModel
    {
        public bool IsAlarm { get; set; }
        public byte Typ { get; set; }
        public byte? Stopien { get; set; }
    }
}
