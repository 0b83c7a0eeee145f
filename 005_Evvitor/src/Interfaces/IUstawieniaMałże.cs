/*
 * Contract for per-channel settings: an optional name, optional dates and integers, an in-progress
 * flag, and two non-nullable timestamps that default to DateTime.MinValue unless set.
 */
using System;

namespace Evvitor.Interfaces
{
    public interface IUstawieniaMałże
    {
        String? NazwaKanału { get; set; }
        DateTime? DataOstatniejWymianyOsobnika { get; set; }
        DateTime? DataZakończeniaOstatniejAutokalibracji { get; set; }
        int? WartośćDlaZeraProcent { get; set; }
        int? WartośćDlaStuProcent { get; set; }
        bool CzyTrwaAutokalibracja { get; set; }
        int? Offset { get; set; }
        DateTime DataUtworzenia { get; set; }
        DateTime DataModyfikacji { get; set; }
    }
}
