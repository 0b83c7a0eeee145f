using System.ComponentModel.DataAnnotations;
using Evvitor.API.ViewModels;
using Evvitor.Enums;
using Evvitor.Model;

namespace Evvitor.Agent.DAL.Model;

/// <summary>
/// Klasa reprezentująca bazodanowy model obiektu typu Alarm
/// </summary>
public class AlarmWyliczony
{
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// Data i czas w którym wystąpił dany alarm
    /// </summary>
    [Required]
    public DateTime DataAlarmu { get; set; }

    /// <summary>
    /// Unikalny indentyfikator dla alarmów
    /// </summary>
    public Guid IdWystapienia { get; set; }

    /// <summary>
    /// Rodzaj/Typ alarmu
    /// </summary>
    public RodzajAlarmu RodzajAlarmu { get; set; }

    /// <summary>
    /// Stopień zaistniałego alarmu, obecnie dotyczy tylko alarmu stanu zasobnika
    /// </summary>
    public byte? StopienAlarmu { get; set; }

    /// <summary>
    /// Stan alarmu, jeżeli true oznacza to załączenie alarmu przeciwnym razem przyjmuje wartość false
    /// </summary>
    public bool StanAlarmu { get; set; }

    /// <summary>
    /// Czas i data w której wystąpił alarm
    /// </summary>
    public DateTime DataRozpoczęcia { get; set; }

    /// <summary>
    /// Czas i data w której zakończył się alarm
    /// </summary>
    public DateTime? DataZakończenia { get; set; }

    /// <summary>
    /// Stored on the alarm but not set by FromEvvitorModel, so a converted alarm keeps this flag's
    /// previous value.
    /// </summary>
    public bool IsSentToServer { get; set; }

    /// <summary>
    /// Konwertuje model Evvitor na model bazodanowy reprezentujący obiekt typu Alarm
    /// </summary>
    /// <param name="alarm"></param>
    public void FromEvvitorModel(Alarm alarm)
    {
        IdWystapienia = alarm.IdWystapienia;
        RodzajAlarmu = alarm.RodzajAlarmu;
        StopienAlarmu = alarm.StopienAlarmu;
        StanAlarmu = alarm.StanAlarmu;
        // DataZmianyStanu from the Evvitor model is stored in DataAlarmu, and ToEvvitorModel maps it
        // back the same way.
        DataAlarmu = alarm.DataZmianyStanu;
        DataRozpoczęcia = alarm.DataRozpoczęcia;
        DataZakończenia = alarm.DataZakończenia;
        // The key is copied from the source, so an alarm that already has an Id updates that row
        // instead of creating a new one.
        Id = alarm.Id;
    }

    /// <summary>
    /// Konwertuje model bazodanowy reprezentujący obiekt typu Alarm na model Evvitor
    /// </summary>
    /// <returns></returns>
    public Alarm ToEvvitorModel()
    {
        var alarm = new Alarm();
        alarm.IdWystapienia = IdWystapienia;
        alarm.RodzajAlarmu = RodzajAlarmu;
        alarm.StopienAlarmu = StopienAlarmu;
        alarm.StanAlarmu = StanAlarmu;
        // The sent flag goes out as CzyWysłanoDoChmury, which makes this conversion the way to
        // tell cloud state back to callers.
        alarm.CzyWysłanoDoChmury = IsSentToServer;
        alarm.Id = Id;
        alarm.DataRozpoczęcia = DataRozpoczęcia;
        alarm.DataZakończenia = DataZakończenia;
        alarm.DataZmianyStanu = DataAlarmu;

        return alarm;
    }

    /// <summary>
    /// Konwertuje model bazodanowy reprezentujący obiekt typu Alarm na model Evvitor
    /// </summary>
    /// <returns></returns>
    public AlarmViewModel ToEvvitorAPIViewModel()
    {
        var alarm = new AlarmViewModel();
        // A missing level is shown as 1, so alarms without a level look like level-1 alarms in the
        // API.
        alarm.Stopien = StopienAlarmu ?? 1;
        // The enum is cast to byte, so its underlying values must stay in byte range.
        alarm.Rodzaj = (byte)RodzajAlarmu;
        alarm.DataRozpoczecia = DataRozpoczęcia;
        alarm.DataZakonczenia = DataZakończenia;

        return alarm;
    }
}
