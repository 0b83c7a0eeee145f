/*
 * Flat API model for an agent's cloud and local settings; Id is nullable, while the day and hour
 * counts are plain ints that default to 0.
 */
namespace Evvitor.API.ViewModels
{
    public class AgentCloudAndLocalSettingsViewModel
    {
        public int? Id { get; set; }
        public int LiczbaDniLokalnieTrzymanejHistorii { get; set; }
        public bool TrybPracyCloud { get; set; }

        public string DaneAutoryzacyjne1 { get; set; }
        public string DaneAutoryzacyjne2 { get; set; }
        public int CzasTrwaniaAutokalibracjiWGodzinach { get; set; }
    }
}
