using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common;

namespace Evvitor.Controller.ShortAutokalibracja.ModBus;

/// <summary>
/// Wraps the two digital registers, in read order; the first decodes into Wejścia and the second
/// into WejściaWyjścia.
/// </summary>
public class RejestryCyfrowe
{
  #region rejestry

  private short[] values;
  private bool[] r51, r52;

  #endregion rejestry

  #region konstruktor

  internal RejestryCyfrowe(IEnumerable<short> values)
  {
    // Reads the sequence once. Any non-empty input needs at least two values, or the second index
    // throws.
    this.values = values.ToArray();
    if (this.values.Any())
    {

      r51 = this.values[0].ToBitArray().ToArray();
      r52 = this.values[1].ToBitArray().ToArray();

    }
    else
    {
      // An empty read leaves both bit arrays null, so the properties and ToggleRegister52Bytes
      // must handle null.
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
  /// Swaps the two 8-bit halves of the second register's bits. For a 16-bit array, the output is
  /// bits 8-15 followed by bits 0-7.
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

public class Wersja
{
  #region autoproperties

  /// <summary>
  /// wersja sterownika - nazwa parsowana z rejestrów
  /// </summary>
  public string WersjaSterownika { get; private set; }

  #endregion

  #region konstruktor

  internal Wersja(IEnumerable<short> values)
  {
    // Each register's two bytes are reversed, so the high byte comes first and the text reads in
    // register order.
    var bytes = values.SelectMany(v => BitConverter.GetBytes(v).Reverse()).ToArray();
    if (bytes != null && bytes.Any())
    {
      var s = System.Text.Encoding.ASCII.GetString(bytes);
      // Trailing NUL padding and whitespace are removed from the version text.
      WersjaSterownika = s.Trim('\0').Trim();
    }
    else WersjaSterownika = string.Empty;
  }

  #endregion

  #region overrides 

  public override string ToString()
  {
    return WersjaSterownika;
  }

  #endregion
}
