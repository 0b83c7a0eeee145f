/*
 * Agent general settings model; Klienci is typed object, so whoever fills it decides its shape.
 */
namespace Evvitor.API.ViewModels
{
    public class AgentOverallSettingsViewModel
    {
        public int Id { get; set; }
        public string Nazwa { get; set; }
        public string Opis { get; set; }
        public int IdKlienta { get; set; }
        public object Klienci { get; set; }
    }
}
