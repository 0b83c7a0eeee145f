/*
 * Client record with name, address, postcode, city, NIP and description, plus IsEnabled and
 * HasAgents flags.
 */
namespace Evvitor.API.ViewModels
{
    public class KlientViewModel
    {
        public KlientViewModel()
        {

        }

        /// <summary>
        /// Fills all nine properties in parameter order; _id may be null, and the strings are
        /// stored as given with no checks.
        /// </summary>
        public KlientViewModel(int? _id, string _nazwa, string _adres, string _kodPocztowy, string _miasto, string _nip, string _opis, bool _isEnabled, bool _hasAgents)
        {
            this.Id = _id;
            this.Nazwa = _nazwa;
            this.Adres = _adres;
            this.KodPocztowy = _kodPocztowy;
            this.Miasto = _miasto;
            this.NIP = _nip;
            this.Opis = _opis;
            this.IsEnabled = _isEnabled;
            this.HasAgents = _hasAgents;
        }

        public int? Id { get; set; }
        public string Nazwa { get; set; }
        public string Adres { get; set; }
        public string KodPocztowy { get; set; }
        public string Miasto { get; set; }
        public string NIP { get; set; }
        public string Opis { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// HasAgents holds only what was passed in, because nothing here recomputes it.
        /// </summary>
        public bool HasAgents { get; set; }
    }
}
