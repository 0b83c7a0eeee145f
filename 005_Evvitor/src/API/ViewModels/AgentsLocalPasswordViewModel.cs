/*
 * Request model for changing an agent's local password.
 */
namespace Evvitor.API.ViewModels
{
    public class AgentsLocalPasswordViewModel
    {
        public int? IdAgenta { get; set; }
        public string Password { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmationPassword { get; set; }

        /// <summary>
        /// True only when NewPassword is non-empty and equals ConfirmationPassword by ordinal,
        /// case-sensitive comparison; a null or empty NewPassword yields false.
        /// </summary>
        public bool CheckIfPasswordsAreEqualOrNull()
        {
            if (!string.IsNullOrEmpty(NewPassword) && NewPassword == ConfirmationPassword)
            {
                return true;
            }

            return false;
        }
    }
}
