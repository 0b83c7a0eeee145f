/*
 * Mutable data object carrying one user's id, names, contact details and approval flag. The empty
 * constructor lets a serializer create it, and the full constructor sets every property in one
 * step.
 */
namespace Evvitor.API.ViewModels
{
    public class UserForServiceViewModel
    {
        public int? Id { get; set; }
        public string? Nazwa { get; set; }
        public string? NazwaKlienta { get; set; }
        public string? Imie { get; set; }
        public string? Nazwisko { get; set; }
        public string? Email { get; set; }
        public string? Telefon { get; set; }
        public bool IsApproved { get; set; }

        public UserForServiceViewModel() { }

        /// <summary>
        /// Copies each argument into the matching property without checks, so null strings stay
        /// null.
        /// </summary>
        public UserForServiceViewModel(int? _id, string? _nazwa, string? _nazwaKlienta, string? _imie, string? _nazwisko, string? _email, string? _telefon, bool _isApproved)
        {
            Id = _id;
            Nazwa = _nazwa;
            NazwaKlienta = _nazwaKlienta;
            Imie = _imie;
            Nazwisko = _nazwisko;
            Email = _email;
            Telefon = _telefon;
            IsApproved = _isApproved;
        }
    }
}
