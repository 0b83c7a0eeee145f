/*
 * List-row model of an agent with its client name and alarm summaries; both constructors start
 * Alarmy as an empty list, so callers can add to it without a null check.
 */
namespace Evvitor.API.ViewModels
{
    public class AgentForListViewModel
    {
        public int? Id { get; set; }
        public string Nazwa { get; set; }
        public string NazwaKlienta { get; set; }
        public List<AlarmBasicInfoViewModel> Alarmy { get; set; }
        public AgentForListViewModel()
        {
            Alarmy = new List<AlarmBasicInfoViewModel>();
        }

        public AgentForListViewModel(int? _id, string _nazwa, string _nazwaKlienta)
        {
            Id = _id;
            Nazwa = _nazwa;
            NazwaKlienta = _nazwaKlienta;
            Alarmy = new List<AlarmBasicInfoViewModel>();
        }
    }
}
