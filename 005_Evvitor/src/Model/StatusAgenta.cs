/*
 * Runtime status reported for an agent, with its start time as a nullable DateTime.
 */
namespace Evvitor.Model
{
    public class StatusAgenta
    {
        public string ŚcieżkaLokalna { get; set; }
        public string PortKomunikacyjny { get; set; }
        public string AdresIpLokalny { get; set; }
        public string AdresIpPubliczny { get; set; }
        public string IdentyfikatorAgenta { get; set; }
        public string WersjaAgenta { get; set; }
        public DateTime? CzasStartu { get; set; }
        /// <summary>
        /// Empty means only that CzasStartu is null; the string fields are not checked.
        /// </summary>
        public bool IsEmpty()
        {
            return CzasStartu == null;
        }
    }
}
