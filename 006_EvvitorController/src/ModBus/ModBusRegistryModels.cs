using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common;

namespace Evvitor.Controller.ModBus;

/// <summary>
/// Unsigned version of the reading block. The layout is the same: 0 is the average, 1 to 16 are
/// channels, and index + 17 holds the percentage.
/// </summary>
public class Odczyt
{
  #region indexy

  private const int WskazanieOffset = 0;
  private const int PomiarOffset = 17;

  #endregion

  #region rejestry

  private ushort[] values;
  private Kanal[] kanaly;

  #endregion rejestry

  #region konstruktor

  internal Odczyt(IEnumerable<UInt16> values)
  {
    this.values = values.ToArray();
    Avarage = new Kanal(this, 0);
    // The indexer is zero-based, so kanaly[0] is register 1.
    kanaly = Enumerable.Range(1, 16).Select(i => new Kanal(this, i)).ToArray();
  }

  #endregion

  #region publiczne właściwości

  /// <summary>
  /// Centralne wskazanie
  /// </summary>
  public Kanal Avarage { get; private set; }

  public Kanal this[int index]
  {
    get
    {
      // An index outside 0 to 15 returns null.
      if (index < 0 || index >= 16)
        return null;
      else
        return kanaly[index];
    }
  }

  #endregion

  #region Subclass

  /// <summary>
  /// opis kanału
  /// </summary>
  public class Kanal
  {
    private int index;
    private Odczyt odczyt;

    #region konstruktor

    internal Kanal(Odczyt odczyt, int index)
    {
      this.odczyt = odczyt;
      this.index = index;
    }

    #endregion

    #region publiczne właściwości

    /// <summary>
    /// The value 255 in the percentage register, or a block too short to hold it, marks the channel
    /// as disabled.
    /// </summary>
    public bool IsEnabled => odczyt.values != null && odczyt.values.Length > PomiarOffset + index && odczyt.values[PomiarOffset + index] != 255;

    /// <summary>
    /// Raw values from 32768 to 65535 are clamped to 32767 instead of making Convert.ToInt16
    /// overflow.
    /// </summary>
    public short Procent => odczyt.values[PomiarOffset + index] > 32767 ? (short)32767 : Convert.ToInt16(odczyt.values[PomiarOffset + index]);

    public UInt16 Value => odczyt.values[index];

    #endregion

    #region overrides 

    public override string ToString()
    {
      // Value and Procent are read only for enabled channels, so they are never read past the end.
      return IsEnabled ? $"K{index}: {Value}-{Procent}%" : $"K{index}";
    }

    #endregion
  }

  #endregion

  #region overrides 

  public override string ToString()
  {
    var result = Avarage.ToString();
    for (var i = 0; i < 16; i++) result += $"; {kanaly[i]}";
    return result;
  }
  #endregion
}

/// <summary>
/// Status words: index 0 is the average, then 15 channels.
/// </summary>
public class StatusKanalow : System.Collections.Generic.IEnumerable<StatusKanalu>
{
  private UInt16[] values;
  private StatusKanalu[] kanaly;

  internal StatusKanalow(IEnumerable<UInt16> values)
  {
    if (values != null) this.values = values.ToArray();
    else this.values = new UInt16[0];
    if (this.values.Length != 0)
    {
      Avarage = new StatusSredniej(this.values[0]);
      // A non-empty input must have at least 16 values.
      kanaly = Enumerable.Range(1, 15).Select(i => new StatusKanalu(this.values[i])).ToArray();
    }
    else
    {
      // With no data, there are no alarm flags and no channels.
      Avarage = new StatusSredniej(0);
      kanaly = new StatusKanalu[0];
    }
  }

  public StatusSredniej Avarage { get; private set; }

  public StatusKanalu this[int index]
  {
    get
    {
      if (index < 0 || index >= kanaly.Length)
        return null;
      else
        return kanaly[index];
    }
  }

  public int Count => kanaly.Length;

  #region IEnumerable 

  public System.Collections.Generic.IEnumerator<StatusKanalu> GetEnumerator()
  {
    return ((System.Collections.Generic.IEnumerable<StatusKanalu>)kanaly).GetEnumerator();
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  #endregion

}

public class StatusKanalu
{
  private UInt16 value;
  private const UInt16 MaskaStanKanału = 0b0100000001100000;
  private const UInt16 MaskaAlarm = 0b0001000000000000;

  internal StatusKanalu(UInt16 value)
  {
    this.value = value;
    // Masks bits 5, 6 and 14. A word with bit 6 set does not map to a named state.
    var stan = (UInt16)(value & MaskaStanKanału);
    this.Stan = (StanKanału)stan;

    // The unsigned shift takes bits 8 and 9 as 0 to 3. For example, 0x0300 gives 3. The (UInt16)
    // cast drops the bits shifted past 16.
    var p1 = (UInt16)((UInt16)(value << 6) >> 14);
    this.P1 = (StanProgu)p1;

    // Bits 10 and 11, 0 to 3. For example, 0x0C00 gives 3.
    var p2 = (UInt16)((UInt16)(value << 4) >> 14);
    this.P2 = (StanProgu)(p2);

    // Bit 12 marks the channel alarm.
    this.Alarm = (value & MaskaAlarm) == MaskaAlarm;
  }

  public enum StanKanału : UInt16 { Działa = 0, Wyłączony = 0b0000000000100000, Kalibracja = 0b0100000000000000 }

  public StanKanału Stan { get; private set; }

  public StanProgu P1 { get; private set; }

  public StanProgu P2 { get; private set; }

  public bool Alarm { get; private set; }

  public override string ToString()
  {
    return $"({value}) - {Stan}; P1={P1}; P2={P2}; Alarm={Alarm}";
  }


}

/// <summary>
/// Alarm flags of the average status word: bits 15, 14, 12, 7 and 2.
/// </summary>
public class StatusSredniej
{
  /// <summary>
  /// Pasek substancji wzorcowej - alarm progu 1
  /// </summary>
  private const ushort Maska_AlarmP1 =          0b0100_0000_0000_0000;
  /// <summary>
  /// Pasek substancji wzorcowej - alarm progu 2
  /// </summary>
  private const ushort Maska_AlarmP2 =          0b1000_0000_0000_0000;
  /// <summary>
  /// Wychylenie wartości średniej pomiarów spoza ustalonych wartości - alarm minimum lub
  /// maksimum
  /// </summary>
  private const ushort Maska_AlarmWychyleniaŚredniej = 0b0001_0000_0000_0000;
  /// <summary>
  /// Alarm zbiorczy
  /// </summary>
  private const ushort Maska_AlarmZbiorczy =    0b0000_0000_1000_0000;
  /// <summary>
  /// Alarm podtrzymany
  /// </summary>
  private const ushort Maska_AlarmPodtrzymany = 0b0000_0000_0000_0100;


  private UInt16 value;

  public StatusSredniej(UInt16 value)
  {
    this.value = value;
  }

  /// <summary>
  /// Pasek substancji wzorcowej - alarm progu 1
  /// </summary>
  public bool AlarmP1 => ((UInt16)(value & Maska_AlarmP1)) == Maska_AlarmP1;
  /// <summary>
  /// Pasek substancji wzorcowej - alarm progu 2
  /// </summary>
  public bool AlarmP2 => ((UInt16)(value & Maska_AlarmP2)) == Maska_AlarmP2;
  /// <summary>
  /// Wychylenie wartości średniej pomiarów spoza ustalonych wartości - alarm minimum lub
  /// maksimum
  /// </summary>
  public bool AlarmWychyleniaŚredniej => ((UInt16)(value & Maska_AlarmWychyleniaŚredniej)) == Maska_AlarmWychyleniaŚredniej;
  /// <summary>
  /// Alarm zbiorczy
  /// </summary>
  public bool AlarmZbiorczy => ((UInt16)(value & Maska_AlarmZbiorczy)) == Maska_AlarmZbiorczy;
  /// <summary>
  /// Alarm podtrzymany
  /// </summary>
  public bool AlarmPodtrzymany => ((UInt16)(value & Maska_AlarmPodtrzymany)) == Maska_AlarmPodtrzymany;

}

/// <summary>
/// Unsigned version of the two digital registers.
/// </summary>
public class RejestryCyfrowe
{
  #region rejestry

  private UInt16[] values;
  private bool[] r51, r52;

  #endregion rejestry

  #region konstruktor

  internal RejestryCyfrowe(IEnumerable<UInt16> values)
  {
    // Any non-empty input needs at least two values.
    this.values = values.ToArray();
    if (this.values.Any())
    {

      r51 = this.values[0].ToBitArray().ToArray();
      r52 = this.values[1].ToBitArray().ToArray();

    }
    else
    {
      // An empty read leaves null bit arrays. ToggleRegister52Bytes would then throw.
      r51 = null;
      r52 = null;
    }
  }

  #endregion

  #region publiczne właściwości

  /// <summary>
  /// 0 - Tryb testowy 
  /// 8 - Praca ciągły ON/OFF 
  /// 12 - Praca impulsowa ON/OFF 
  /// 13 - Wykrycie zewnętrznego źródła światła przez sterownik
  /// </summary>
  public bool[] Wejścia => r51;

  /// <summary>
  /// 0 - Praca ciągła ON/OFF (WE/WY)
  /// 1 - Praca impulsowa ON/OFF (WE/WY)
  /// 2 - Komunikat impulsowy (WE/WY)
  /// 3 - Centralny alarm (WE/WY)
  /// 4 - Alarm kanału 1 - P1 (WE/WY)
  /// 5 - Alarm kanału 1 - P2 (WE/WY)
  /// 6 - Alarm kanału 2 - P1 (WE/WY)
  /// 7 - Alarm kanału 2 - P2 (WE/WY)
  /// 8-15 Odwrócone połówki R52:0-7 - przydatne do odczytu w pojedynczym bajcie, tak by odczytując jeden bajt
  /// ModBusa, móc odczytać stany modułu wyjść cyfrowych
  /// </summary>
  public bool[] WejściaWyjścia => r52;

  #endregion 

  #region publiczne metody

  /// <summary>
  /// Returns bits 8-15 followed by bits 0-7 of the second register.
  /// </summary>
  public bool[] ToggleRegister52Bytes()
  {
    var tmp = r52.Take(8).ToArray();
    return r52.Skip(8).ToArray().Concat(tmp).ToArray();
  }

  #endregion

  #region overrides 

  public override string ToString()
  {
    return
      $"R51: {(r51 != null ? string.Join(string.Empty, r51.Select(b => b ? "1" : "0")) : "NULL")} R52: {(r52 != null ? string.Join(string.Empty, r52.Select(b => b ? "1" : "0")) : "NULL")} ({(values != null ? string.Join(",", values.Select(v => v.ToString())) : "NULL")})";
  }

  #endregion

}
