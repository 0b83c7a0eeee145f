using System.ComponentModel.DataAnnotations;

namespace Evvitor.Agent.DAL.Model;

/// <summary>
/// Klasa reprezentująca stan wystąpienia alarmu, wykorzystywany przez moduł alarmowy wewnątrz programu
/// </summary>
public class StanAlarmu
{
    /// <summary>
    /// Identyfkator alarmu
    /// </summary>
    [Key]
    public int Id { get; set; }

    /// <summary>
    /// Rodzaj/Typ alarmu
    /// </summary>
    public byte RodzajAlarmu { get; set; }

    /// <summary>
    /// Stopień zaistniałego alarmu, obecnie dotyczy tylko alarmu stanu zasobnika
    /// </summary>
    public byte AlarmLevel { get; set; }

    /// <summary>
    /// Stan alarmu, jeżeli true oznacza to załączenie alarmu przeciwnym razem przyjmuje wartość false
    /// </summary>
    public bool IsAlarm { get; set; }

    /// <summary>
    /// Data i czas w którym nastąpiła zmiana stanu alarmu
    /// </summary>
    public DateTime DateAlarmStateChanged { get; set; }
}
