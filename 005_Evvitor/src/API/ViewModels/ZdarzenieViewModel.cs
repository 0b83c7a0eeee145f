/*
 * Data object for one event tied to an agent: two byte codes, a timestamp, and optional location
 * and description text. The empty constructor lets a serializer create it, and the full one sets
 * every field.
 */
using System;

namespace Evvitor.API.ViewModels
{
    public class ZdarzenieViewModel
    {
        public int? Id { get; set; }
        public int IdAgenta { get; set; }
        /// <summary>
        /// Stored as raw bytes rather than enum types, so any byte value is accepted.
        /// </summary>
        public byte TypZdarzenia { get; set; }
        public byte RodzajZdarzenia { get; set; }
        public DateTime DataZdarzenia { get; set; }
        public string? Lokalizacja { get; set; }
        public string? Opis { get; set; }

        public ZdarzenieViewModel() { }

        public ZdarzenieViewModel(int? _id, int _idAgenta, byte _typZdarzenia, byte _rodzajZdarzenia, DateTime _dataZdarzenia, string? _lokalizacja, string? _opis)
        {
            Id = _id;
            IdAgenta = _idAgenta;
            TypZdarzenia = _typZdarzenia;
            RodzajZdarzenia = _rodzajZdarzenia;
            DataZdarzenia = _dataZdarzenia;
            Lokalizacja = _lokalizacja;
            Opis = _opis;
        }
    }
}
