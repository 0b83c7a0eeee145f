/*
 * Maps notification settings for one alarm kind and level between the stored row, the shared
 * Evvitor model and the API view model. The Evvitor-model methods carry every field except Id in
 * both directions, and they convert Rodzaj and Stopien to bytes on the way out. The API view adds
 * Id and splits the stored lists back into separate entries. It leaves out CzyWysłanoDoChmury and
 * DataModyfikacji.
 */
using Evvitor.API.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;

namespace Evvitor.Agent.DAL.Model
{
    /// <summary>
    /// Notification settings for one alarm kind (Rodzaj) and level (Stopien); phone numbers and
    /// addresses are kept as one ';'-joined string.
    /// </summary>
    public class UstawieniaPowiadomień
    {
        /// <summary>
        /// Database key; only the API view model receives it, and the Evvitor model never does.
        /// </summary>
        [Key]
        public int Id { get; set; }

        public int Rodzaj { get; set; }

        public int Stopien { get; set; }

        public bool CzyPowiadomieniaSMS { get; set; }

        public bool CzyPowiadomieniaEmail { get; set; }

        public bool CzyWysłanoDoChmury { get; set; }

        public string? NumeryTelefonów { get; set; }

        public string? AdresyEmail { get; set; }

        [Required]
        public DateTime DataModyfikacji { get; set; }

        /// <summary>
        /// Id is not set here, so loading into an existing row keeps its key.
        /// </summary>
        public void FromEvvitorModel(Evvitor.Model.UstawieniaPowiadomień ustawieniaPowiadomień)
        {
            this.Rodzaj = ustawieniaPowiadomień.Rodzaj;
            this.Stopien = ustawieniaPowiadomień.Stopień;
            this.CzyPowiadomieniaSMS = ustawieniaPowiadomień.CzyPowiadomieniaSMS;
            this.CzyPowiadomieniaEmail = ustawieniaPowiadomień.CzyPowiadomieniaEmail;
            this.CzyWysłanoDoChmury = ustawieniaPowiadomień.CzyWysłanoDoChmury;
            this.NumeryTelefonów = ustawieniaPowiadomień.NumeryTelefonów;
            this.AdresyEmail = ustawieniaPowiadomień.AdresyEmail;
            this.DataModyfikacji = ustawieniaPowiadomień.DataModyfikacji;
        }

        public Evvitor.Model.UstawieniaPowiadomień ToEvvitorModel()
        {
            var obj = new Evvitor.Model.UstawieniaPowiadomień();
            // Both conversions throw OverflowException for values outside 0–255 instead of
            // wrapping; for example, Rodzaj 256 throws.
            obj.Rodzaj = Convert.ToByte(this.Rodzaj);
            obj.Stopień = Convert.ToByte(this.Stopien);
            obj.CzyPowiadomieniaSMS = this.CzyPowiadomieniaSMS;
            obj.CzyPowiadomieniaEmail = this.CzyPowiadomieniaEmail;
            obj.CzyWysłanoDoChmury = this.CzyWysłanoDoChmury;
            obj.NumeryTelefonów = this.NumeryTelefonów;
            obj.AdresyEmail = this.AdresyEmail;
            obj.DataModyfikacji = this.DataModyfikacji;
            return obj;
        }

        /// <summary>
        /// The ';'-joined lists are split back; a null string gives an empty list.
        /// </summary>
        public PowiadomieniaUstawieniaViewModel ToEvvitorAPIViewModel()
        {
            var obj = new PowiadomieniaUstawieniaViewModel();
            obj.Id = this.Id;
            obj.Rodzaj = Convert.ToByte(this.Rodzaj);
            obj.Stopien = Convert.ToByte(this.Stopien);
            obj.CzyPowiadomieniaSMS = this.CzyPowiadomieniaSMS;
            obj.CzyPowiadomieniaEmail = this.CzyPowiadomieniaEmail;
            // RemoveEmptyEntries drops gaps and a trailing separator, so "a;;b;" gives two
            // entries, "a" and "b". Entries are not trimmed, so "a; b" keeps the leading space in
            // " b".
            obj.NumeryTelefonow = (this.NumeryTelefonów ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
            obj.AdresyEmail = (this.AdresyEmail ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
            return obj;
        }
    }
}
