/*
 * Agent record with name, description, client id, optional user id and a synchronisation flag.
 */
namespace Evvitor.API.ViewModels
{

    public class AgentViewModel
    {
        public int? Id { get; set; }
        public string Nazwa { get; set; }
        public string Opis { get; set; }
        public int IdKlienta { get; set; }
        public int? UserId { get; set; }
        public bool CzySynchronizowany { get; set; }

    }
}
