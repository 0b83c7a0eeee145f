/*
 * Turns raw signed 16-bit Modbus register blocks into readings and status flags for an average and
 * its channels. Odczyt holds one register array that all of its Kanal views share: slots 0–16 give
 * the average and channel values, and slots 17–33 give their percentages. StatusKanalow splits a
 * status block into a StatusSredniej for word 0 and a StatusKanalu for each of words 1–15. Each of
 * these decodes its word with bit masks and shifts. All types are built once from the given
 * registers and offer no setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvitor.Controller.ShortAutokalibracja.ModBus.Odczyty;

public class Odczyt
{
  #region indexy

  private const int WskazanieOffset = 0;
  private const int PomiarOffset = 17;

  #endregion

  #region rejestry

  private short[] values;
  private Kanal[] kanaly;

  #endregion rejestry

  #region konstruktor

  internal Odczyt(IEnumerable<short> values)
  {
    this.values = values.ToArray();
    Avarage = new Kanal(this, 0);
    // Channels get register indices 1–16 while the indexer is zero-based, so this[0] is the Kanal
    // reading values[1] and values[18].
    kanaly = Enumerable.Range(1, 16).Select(i => new Kanal(this, i)).ToArray();
  }

  #endregion

  #region publiczne właściwości

  public Kanal Avarage { get; private set; }

  public Kanal this[int index]
  {
    get
    {
      // Indices outside 0–15 return null instead of throwing.
      if (index < 0 || index >= 16)
        return null;
      else
        return kanaly[index];
    }
  }

  #endregion

  #region Subclasses 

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
    /// A channel is enabled only if the array reaches its percentage slot and that slot is not 255.
    /// For example, with 20 registers, index 3 needs slot 20, which does not exist, so it is
    /// disabled.
    /// </summary>
    public bool IsEnabled => odczyt.values != null && odczyt.values.Length > PomiarOffset + index && odczyt.values[PomiarOffset + index] != 255;

    public short Procent => odczyt.values[PomiarOffset + index] > 32767 ? (short)32767 : Convert.ToInt16(odczyt.values[PomiarOffset + index]);

    public short Value => odczyt.values[index];

    #endregion

    #region overrides 

    public override string ToString()
    {
      // Example: index 3 with value 120 and percentage 45 gives "K3: 120-45%", and a disabled
      // channel gives only "K3".
      return IsEnabled ? $"K{index}: {Value}-{Procent}%" : $"K{index}";
    }

    #endregion
  }

  #endregion

  #region overrides 

  public override string ToString()
  {
    var result = Avarage.ToString();
    // Gives the average followed by the 16 channels in order, separated by "; ".
    for (var i = 0; i < 16; i++) result += $"; {kanaly[i]}";
    return result;
  }

  public string GetDiagnostics()
  {
    // Gives the register count and the raw values, such as "[3]: 5,-1,0", or "values=null".
    return
      values != null
      ? $"[{values.Length}]: " + string.Join(",", values.Select(x => x.ToString()))
      : "values=null";
  }
  #endregion

}

public class StatusKanalow : System.Collections.Generic.IEnumerable<StatusKanalu>
{
  private short[] values;
  private StatusKanalu[] kanaly;

  internal StatusKanalow(IEnumerable<short> values)
  {
    if (values != null) this.values = values.ToArray();
    else this.values = new short[0];
    if (this.values.Length != 0)
    {
      Avarage = new StatusSredniej(this.values[0]);
      // A non-empty block maps word 0 to the average and words 1–15 to 15 channel statuses. Count
      // is therefore 15 here and 0 for an empty or null block.
      kanaly = Enumerable.Range(1, 15).Select(i => new StatusKanalu(this.values[i])).ToArray();
    }
    else
    {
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
  private short value;
  private const ushort MaskaStanKanału = 0b0100000001100000;
  private const ushort MaskaAlarm = 0b0001000000000000;

  /// <summary>
  /// Example: 0x1300 has bits 12, 9 and 8 set, which gives Stan Działa, P1 3, P2 0 and Alarm true.
  /// </summary>
  internal StatusKanalu(short value)
  {
    this.value = value;
    // The mask keeps bits 5, 6 and 14, but only 0, bit 5 alone and bit 14 alone have enum names.
    // Bit 6, or any mix of bits, gives an unnamed StanKanału.
    var stan = (short)(value & MaskaStanKanału);
    this.Stan = (StanKanału)(ushort)stan;

    // Shifting left 6 then right 14 takes bits 8 and 9. The right shift works on an unsigned
    // value, so bit 9 set gives 2 or 3.
    var p1 = (short)((ushort)(value << 6) >> 14);
    this.P1 = (StanProgu)(byte)p1;

    // Takes bits 10 and 11 in the same way.
    var p2 = (short)((ushort)(value << 4) >> 14);
    this.P2 = (StanProgu)(byte)(p2);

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

public class StatusSredniej
{
  /// <summary>
  /// Pasek substancji wzorcowej - alarm progu 1
  /// </summary>
  private const ushort Maska_AlarmP1 = 0b0100_0000_0000_0000;
  /// <summary>
  /// Pasek substancji wzorcowej - alarm progu 2
  /// </summary>
  private const ushort Maska_AlarmP2 = 0b1000_0000_0000_0000;
  /// <summary>
  /// Wychylenie wartości średniej pomiarów spoza ustalonych wartości - alarm minimum lub
  /// maksimum
  /// </summary>
  private const ushort Maska_AlarmWychyleniaŚredniej = 0b0001_0000_0000_0000;
  /// <summary>
  /// Alarm zbiorczy
  /// </summary>
  private const ushort Maska_AlarmZbiorczy = 0b0000_0000_1000_0000;
  /// <summary>
  /// Alarm podtrzymany
  /// </summary>
  private const ushort Maska_AlarmPodtrzymany = 0b0000_0000_0000_0100;

  private short value;

  /// <summary>
  /// The raw word is stored, and each flag property tests its mask when read. A negative value has
  /// bit 15 set, and the masked result is cast back to 16 bits before the comparison, so AlarmP2
  /// reads true for it.
  /// </summary>
  public StatusSredniej(short value)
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
