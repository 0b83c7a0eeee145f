/*
 * API model pairing an agent's Id and Nazwa with its client's Id and name.
 */
namespace Evvitor.API.ViewModels
{
    public class AgentForUserViewModel
    {
        public int Id { get; set; }
        public string Nazwa { get; set; }
        public int IdKlienta { get; set; }
        public string NazwaKlienta { get; set; }
    }
}
