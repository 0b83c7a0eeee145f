/*
 * Describes the current user with names, role, client id, and an array of AgentForUserViewModel
 * entries held in Zaklady.
 */
namespace Evvitor.API.ViewModels
{
    public class CurrentUserViewModel
    {
        public int? UserId { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Username { get; set; }
        public string Role { get; set; }
        public int ClientId { get; set; }
        public AgentForUserViewModel[] Zaklady { get; set; }
    }
}
