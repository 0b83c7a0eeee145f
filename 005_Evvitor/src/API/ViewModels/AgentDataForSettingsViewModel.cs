/*
 * Settings-view model of an agent's status, held entirely as strings; StatusAgenta keeps
 * CzasStartu as DateTime?, so any date is formatted before it lands here.
 */
namespace Evvitor.API.ViewModels
{
    public class AgentDataForSettingsViewModel
    {
        public string SciezkaLokalna { get; set; }
        public string PortKomunikacyjny { get; set; }
        public string AdresIpLokalny { get; set; }
        public string AdresIpPubliczny { get; set; }
        public string IdentyfikatorAgenta { get; set; }
        public string WersjaAgenta { get; set; }
        public string DataUtworzeniaAgenta { get; set; }
        public string CzasStartu { get; set; }
    }
}
