/*
 * Data model for one alarm record. Id carries the data layer's PrimaryKey attribute, IdWystapienia
 * is a Guid, and DataZakończenia is the only date that may be null.
 */
using System;
using Obrovio.Common.DAL.DAO.Attributes;
using RodzajAlarmu = Evvitor.Enums.RodzajAlarmu;

namespace Evvitor.Model
{
    /// <summary>
    /// Alarmy
    /// </summary>
    public class Alarm
    {
        [PrimaryKey]
        public long Id { get; set; }
        public Guid IdWystapienia { get; set; }
        public RodzajAlarmu RodzajAlarmu { get; set; }
        public byte? StopienAlarmu { get; set; }
        public DateTime DataZmianyStanu { get; set; }
        public bool StanAlarmu { get; set; }
        public bool CzyWysłanoDoChmury { get; set; }
        public DateTime DataRozpoczęcia { get; set; }
        public DateTime? DataZakończenia { get; set; }
    }
}
