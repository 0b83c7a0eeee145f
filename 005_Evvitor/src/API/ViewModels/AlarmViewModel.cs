/*
 * Carries one alarm with its agent id, degree, kind, location, a start time and an optional end
 * time, plus an Id that may be null.
 */
using System;

namespace Evvitor.API.ViewModels
{
    public class AlarmViewModel
    {
        public AlarmViewModel()
        {

        }

        /// <summary>
        /// Parameter _dataRozpoczenia is spelled differently from the property DataRozpoczecia it
        /// fills, so named arguments must use the parameter spelling.
        /// </summary>
        public AlarmViewModel(int? _id, int _idAgenta, byte _stopien, DateTime _dataRozpoczenia, DateTime? _dataZakonczenia, string _lokalizacja, byte _rodzaj)
        {
            this.Id = _id;
            this.IdAgenta = _idAgenta;
            this.Stopien = _stopien;
            this.DataRozpoczecia = _dataRozpoczenia;
            this.DataZakonczenia = _dataZakonczenia;
            this.Lokalizacja = _lokalizacja;
            this.Rodzaj = _rodzaj;
        }

        public int? Id { get; set; }
        public int IdAgenta { get; set; }
        public byte Stopien { get; set; }
        public DateTime DataRozpoczecia { get; set; }
        /// <summary>
        /// Only the end date may be null; the start date always holds a value.
        /// </summary>
        public DateTime? DataZakonczenia { get; set; }
        public string Lokalizacja { get; set; }
        public byte Rodzaj { get; set; }
    }
}
