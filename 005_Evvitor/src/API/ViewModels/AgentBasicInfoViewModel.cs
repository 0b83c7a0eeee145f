/*
 * Carries just an agent's numeric Id and its Nazwa.
 */
namespace Evvitor.API.ViewModels
{
    public class AgentBasicInfoViewModel
    {
        public int Id { get; set; }
        public string Nazwa { get; set; }
    }
}
