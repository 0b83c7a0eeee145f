/*
 * Notification settings for one Rodzaj and Stopień pair, storing phone numbers and addresses as
 * single delimited strings.
 */
using Evvitor.API.ViewModels;

namespace Evvitor.Model
{
    public class UstawieniaPowiadomień
    {
        public byte Rodzaj { get; set; }
        public byte Stopień { get; set; }
        public bool CzyPowiadomieniaSMS { get; set; }
        public bool CzyPowiadomieniaEmail { get; set; }
        public bool CzyWysłanoDoChmury { get; set; } = false;
        public string? NumeryTelefonów { get; set; }
        public string? AdresyEmail { get; set; }
        public DateTime DataModyfikacji { get; set; }

        /// <summary>
        /// Copies fields from the view model; CzyWysłanoDoChmury and DataModyfikacji are left
        /// untouched and keep their current values.
        /// </summary>
        public void FromViewModel(PowiadomieniaUstawieniaViewModel viewModel)
        {
            Rodzaj = viewModel.Rodzaj;
            Stopień = viewModel.Stopien;
            CzyPowiadomieniaSMS = viewModel.CzyPowiadomieniaSMS;
            CzyPowiadomieniaEmail = viewModel.CzyPowiadomieniaEmail;
            // Joins the list with ";", so ["111","222"] becomes "111;222"; an empty list stores
            // null rather than an empty string.
            NumeryTelefonów = viewModel.NumeryTelefonow.Any() ? string.Join(";", viewModel.NumeryTelefonow) : null;
            AdresyEmail = viewModel.AdresyEmail.Any() ? string.Join(";", viewModel.AdresyEmail) : null;
        }
    }
}
