/*
 * Alarm summary joined with its agent's id and name. The parameterless constructor leaves every
 * property at its default, 0 or null, and the other sets all five at once.
 */
namespace Evvitor.API.ViewModels
{
   public class AlarmInfoWithAgentInfoViewModel
    {
        public AlarmInfoWithAgentInfoViewModel()
        {

        }

        /// <summary>
        /// Stopien and Rodzaj are bytes, so values above 255 must be narrowed before the call.
        /// </summary>
        public AlarmInfoWithAgentInfoViewModel(int _id, byte _stopien, byte _rodzaj, int _idAgenta, string _nazwaAgenta)
        {
            this.Id = _id;
            this.Stopien = _stopien;
            this.Rodzaj = _rodzaj;
            this.IdAgenta = _idAgenta;
            this.NazwaAgenta = _nazwaAgenta;
        }

        public int Id { get; set; }
        public byte Stopien { get; set; }
        public byte Rodzaj { get; set; }
        public int IdAgenta { get; set; }
        public string NazwaAgenta { get; set; }
    }
}
