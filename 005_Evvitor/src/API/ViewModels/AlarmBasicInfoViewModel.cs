/*
 * Minimal alarm summary: a nullable Id plus Rodzaj and Stopien bytes.
 */
namespace Evvitor.API.ViewModels
{
    public class AlarmBasicInfoViewModel
    {
        public int? Id { get; set; }
        public byte Rodzaj { get; set; }
        public byte Stopien { get; set; }

        public AlarmBasicInfoViewModel() { }

        /// <summary>
        /// Id comes last and defaults to null, so an alarm can be built from Rodzaj and Stopien
        /// alone.
        /// </summary>
        public AlarmBasicInfoViewModel(byte _rodzaj, byte _stopien, int? _id = null)
        {
            Id = _id;
            Rodzaj = _rodzaj;
            Stopien = _stopien;
        }
    }
}
