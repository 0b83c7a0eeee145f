using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Evvitor.Enums;

namespace Evvitor.Agent.DAL.Model;

/// <summary>
/// Klasa reprezentująca bazodanowy model obiektu StanMalzy
/// </summary>
public class StanMalzy
{
    /// <summary>
    /// Indeks przypisanego kanału
    /// </summary>
    [Key]
    public int IndexKanalu { get; set; }

    /// <summary>
    /// Data i czas w którym nastąpiła zmiana stanu wybranego kanału
    /// </summary>
    public DateTime DataZmianyStanu { get; set; }

    /// <summary>
    /// Aktualny stan szpuli
    /// </summary>
    public byte AktualnyStan { get; set; }

    /// <summary>
    /// Nativna wartość z ADC
    /// </summary>
    public int Wartosc { get; set; }

    /// <summary>
    /// Wartość obliczona na Nativnej wartości z ADC, kalibracji oraz skalibrowanego czujnika
    /// </summary>
    public short WartoscProcentowa { get; set; }
}
