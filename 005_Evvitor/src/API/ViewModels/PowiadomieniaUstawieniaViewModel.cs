/*
 * Notification settings for a client or user: phone number and email address lists, alarm kind and
 * degree, and SMS and email switches.
 */
using System.Collections.Generic;

namespace Evvitor.API.ViewModels
{
  public class PowiadomieniaUstawieniaViewModel
    {
        /// <summary>
        /// Both lists start empty, so callers can add entries without a null check.
        /// </summary>
        public PowiadomieniaUstawieniaViewModel()
        {
            this.NumeryTelefonow = new List<string>();
            this.AdresyEmail = new List<string>();
        }

        /// <summary>
        /// Stores the list references it is given and does not replace null with empty lists, so
        /// NumeryTelefonow or AdresyEmail may end up null.
        /// </summary>
        public PowiadomieniaUstawieniaViewModel(int? _id, int _idKlienta, int? _userId,
              List<string> _numeryTelefonow, List<string> _adresyEmail, byte _rodzaj, byte _stopien, bool _czyPowiadomieniaSMS, bool _czyPowiadomieniaEmail)
        {
            this.Id = _id;
            this.IdKlienta = _idKlienta;
            this.UserId = _userId;
            this.NumeryTelefonow = _numeryTelefonow;
            this.AdresyEmail = _adresyEmail;
            this.Rodzaj = _rodzaj;
            this.Stopien = _stopien;
            this.CzyPowiadomieniaSMS = _czyPowiadomieniaSMS;
            this.CzyPowiadomieniaEmail = _czyPowiadomieniaEmail;
        }

        public int? Id { get; set; }
        /// <summary>
        /// IdKlienta is nullable even though the constructor only accepts a non-null int.
        /// </summary>
        public int? IdKlienta { get; set; }
        public int? UserId { get; set; }
        public List<string> NumeryTelefonow { get; set; }
        public List<string> AdresyEmail { get; set; }
        public byte Rodzaj { get; set; }
        public byte Stopien { get; set; }
        public bool CzyPowiadomieniaSMS { get; set; }
        public bool CzyPowiadomieniaEmail { get; set; }
    }
}
