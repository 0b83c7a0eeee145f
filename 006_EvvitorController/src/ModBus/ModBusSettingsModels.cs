using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common;

namespace Evvitor.Controller.ModBus;

/// <summary>
/// Eight setting registers, with the packed type word at index 7.
/// </summary>
public class Nastawy
{

  #region index

  private const int Index_P1MAX = 0;
  private const int Index_P1MIN = 1;
  private const int Index_P2MAX = 2;
  private const int Index_P2MIN = 3;
  private const int Index_ZMAXIMUM = 4;
  private const int Index_ZMINIMUM = 5;
  private const int Index_OFFSET = 6;
  private const int Index_FLA = 7;

  #endregion

  #region rejestry

  private ushort[] values;

  #endregion rejestry

  #region konstruktor

  internal Nastawy(IEnumerable<UInt16> values)
  {
    // Needs at least eight values.
    this.values = values.ToArray();
    // TypPomiaru works on its own copy. ToArray writes it back.
    _typpom = new TypPomiaru(this.values[Index_FLA]);
  }
  internal Nastawy()
  {
    // A blank set of settings is all zeros.
    values = new UInt16[8];
    _typpom = new TypPomiaru(values[Index_FLA]);
  }

  #endregion

  #region publiczne właściwości

  /// <summary>
  /// Reg34 – Próg1 przy wyprowadzanym trybie pracy pojedynczego progu alarmowego (wyrażony w procentach progu wychylenia). 
  /// Próg P1 jest zawsze ustawiony na pojedynczy próg alarmowy.
  /// Próg P2 może być ustawiony również na pojedynczy próg alarmowy lub na wyprowadzony stan wychylenia średniej paska 
  /// substancji wzorcowej. Zakres 1 100%, wyrażone w %
  /// </summary>
  public byte P1MAX
  {
    // Convert.ToByte throws OverflowException above 255.
    get => Convert.ToByte(values[Index_P1MAX]);
    set
    {
      // Only 1 to 99 are accepted.
      if (value < 100 && value > 0) values[Index_P1MAX] = Convert.ToUInt16(value);
      else throw new ArgumentOutOfRangeException(nameof(P1MAX), value, "P1MAX poza zakresem");
    }
  }

  /// <summary>
  /// Reg35 – Próg2 przy wyprowadzanym trybie pracy pojedynczego progu alarmowego (wyrażony w procentach progu wychylenia). 
  /// Próg P1 jest zawsze ustawiony na pojedynczy próg alarmowy.
  /// Próg P2 może być ustawiony również na pojedynczy próg alarmowy lub na wyprowadzony stan wychylenia średniej paska 
  /// substancji wzorcowej. Zakres 1 100%, wyrażone w %
  /// </summary>
  public byte P1MIN
  {
    get => Convert.ToByte(values[Index_P1MIN]);
    set
    {
      // Same 1 to 99 check.
      if (value < 100 && value > 0) values[Index_P1MIN] = Convert.ToUInt16(value);
      else throw new ArgumentOutOfRangeException(nameof(P1MIN), value, "P1MAX poza zakresem");
    }
  }

  /// <summary>
  /// Reg36 – Próg1 wyrażony w procentach progu wychylenia.
  /// Próg2 może być ustawiony w dwóch trybach pracy: pojedynczy próg alarmowy lub wyprowadzony stan 
  /// wychylenia średniej wyrażony w procentach wysokości wychylenia średniej.
  /// </summary>
  public byte P2MAX
  {
    get => Convert.ToByte(values[Index_P2MAX]);
    set
    {
      // Same 1 to 99 check.
      if (value < 100 && value > 0) values[Index_P2MAX] = Convert.ToUInt16(value);
      else throw new ArgumentOutOfRangeException(nameof(P1MAX), value, "P1MAX poza zakresem");
    }
  }

  /// <summary>
  /// Reg37 – Próg2 wyrażony w procentach progu wychylenia.
  /// Próg2 może być ustawiony w dwóch trybach pracy: pojedynczy próg alarmowy lub wyprowadzony stan 
  /// wychylenia średniej wyrażony w procentach wysokości wychylenia średniej.
  /// </summary>
  public byte P2MIN
  {
    get => Convert.ToByte(values[Index_P2MIN]);
    set
    {
      // Same 1 to 99 check.
      if (value < 100 && value > 0) values[Index_P2MIN] = Convert.ToUInt16(value);
      else throw new ArgumentOutOfRangeException(nameof(P1MIN), value, "P1MAX poza zakresem");
    }
  }

  /// <summary>
  /// Reg38 – Ustawienie progu dolnego - górnego współczynnika inwersji. 
  /// Uwaga: pomiary wyrażane we współczynniku inwersji (6-0,15s) Zakres -32767 32767
  /// </summary>
  public UInt16 MAXIMUM
  {
    // Unsigned storage. A negative device value reads as 65536 + n, so -1 reads as 65535.
    get => values[Index_ZMAXIMUM];
    set => values[Index_ZMAXIMUM] = value;
  }

  /// <summary>
  /// Reg39 – Ustawienie progu dolnego - dolnego współczynnika inwersji. Uwaga: pomiary wyrażane we współczynniku 
  /// inwersji (6-0,15s)
  /// </summary>
  public UInt16 MINIMUM
  {
    get => values[Index_ZMINIMUM];
    set => values[Index_ZMINIMUM] = value;
  }

  /// <summary>
  /// Reg040 – D700 BIS Ustawienie OFFSET (o100). Uwaga: pomiary wyrażane we współczynniku inwersji (6-0,15s) Zakres +-20%
  /// </summary>
  public UInt16 OFFSET
  {
    get => values[Index_OFFSET];
    set
    {
      values[Index_OFFSET] = value;
    }
  }

  /// <summary>
  /// Reads the same register as MINIMUM.
  /// </summary>
  public UInt16 ZMIN => values[Index_ZMINIMUM];

  /// <summary>
  /// Reads the same register as MAXIMUM.
  /// </summary>
  public UInt16 ZMAX => values[Index_ZMAXIMUM];

  /// <summary>
  /// Typ pomiaru
  /// </summary>
  private TypPomiaru _typpom;
  public TypPomiaru TypPomiaru => _typpom;

  #endregion

  #region overrides 

  /// <summary>
  /// Writes the type word into index 7 before copying, so changes to the type are sent. Returns a
  /// copy.
  /// </summary>
  public UInt16[] ToArray()
  {
    values[Index_FLA] = _typpom.ToUShort();
    return values.ToArray();
  }

  public override string ToString()
  {
    return base.ToString();
  }

  #endregion


}

/// <summary>
/// A parameter block read by fixed index. It must reach index 11.
/// </summary>
public class Parametry
{
  #region index pozostale

  private const int Index_TLCP1 = 4;
  private const int Index_TLCP2 = 5;
  private const int Index_LMin1 = 6;
  private const int Index_LMin2 = 7;
  /// <summary>
  /// Binary 01011 is 11.
  /// </summary>
  private const int Index_AdresMBus = 0b01011;

  #endregion

  #region rejestry

  private ushort[] values;

  #endregion rejestry

  #region konstruktor

  internal Parametry(IEnumerable<UInt16> values)
  {
    this.values = values.ToArray();
  }

  #endregion

  #region właściwości pozostale

  /// <summary>
  /// Czas trwania impulsów alarmowych – wyrażone w minutach, gdzie 0 oznacza tryb pracy w sygnałach ciągłych, wartość do 60 min
  /// </summary>
  public UInt16 TImp1 { get => values[Index_TLCP1]; set => values[Index_TLCP1] = value; }

  /// <summary>
  /// Czas trwania impulsów alarmowych – wyrażone w minutach, gdzie 0 oznacza tryb pracy w sygnałach ciągłych, wartość do 60 min
  /// </summary>
  public UInt16 TImp2 { get => values[Index_TLCP2]; set => values[Index_TLCP2] = value; }

  /// <summary>
  /// maksymalna dopuszczalna wielkość BP dla paska 1 
  /// </summary>
  public UInt16 MaxBP1 { get => values[Index_LMin1]; set => values[Index_LMin1] = value; }

  /// <summary>
  /// maksymalna dopuszczalna wielkość BP dla paska 2 
  /// </summary>
  public UInt16 MaxBP2 { get => values[Index_LMin2]; set => values[Index_LMin2] = value; }

  /// <summary>
  /// Reg011 – D180 MBUS Adres sterownika Możliwość zmiany wartości tego parametru tylko przez włączenie sterownika w tryb kalibracji fabrycznej.  Ustawienia fabryczne: 1 Zakres 0-255
  /// </summary>
  public UInt16 AdresMBus { get => values[Index_AdresMBus]; set => values[Index_AdresMBus] = value; }

  #endregion

}

/// <summary>
/// The low byte holds the channel type and the high byte holds the flag bits.
/// </summary>
public class TypPomiaru
{
  #region indexy pozostałe

  private const int Index_CzyAktywny = 7;
  private const int Index_TestowanyP1 = 6;
  private const int Index_TestowanyP2 = 5;
  private bool[] bits;
  private byte[] values;
  private UInt16 val;

  #endregion

  #region konstruktor

  internal TypPomiaru(ushort value)
  {
    val = value;
    // The byte order is the platform's. On little-endian systems values[1] is the high byte.
    values = BitConverter.GetBytes(value);
    bits = values[1].ToBitArray().ToArray();
  }

  #endregion

  #region właściwości pozostałe

  /// <summary>
  /// Czy kanał jest załączony
  /// </summary>
  public bool IsActive { get => bits[Index_CzyAktywny]; set => bits[Index_CzyAktywny] =value; }
  /// <summary>
  /// Flag setters change the bits array, which ToUShort packs back into the high byte.
  /// </summary>
  public bool TestP1 { get => bits[Index_TestowanyP1]; set => bits[Index_TestowanyP1] = value; }
  public bool TestP2 { get => bits[Index_TestowanyP2]; set => bits[Index_TestowanyP2] = value; }

  /// <summary>
  /// Typ pomiaru dla kanału
  /// </summary>
  public TypKanalow Typ { get => (TypKanalow)values[0]; set => values[0] = (byte)value; }

  internal UInt16 ToUShort()
  {
    values[1] = bits.ToByte();
    return BitConverter.ToUInt16(values, 0);
  }
  internal Int16 ToShort()
  {
    values[1] = bits.ToByte();
    return BitConverter.ToInt16(values, 0);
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

  internal Wersja(IEnumerable<UInt16> values)
  {
    // Reverses each register's bytes so the high byte comes first.
    var bytes = values.SelectMany(v => BitConverter.GetBytes(v).Reverse()).ToArray();
    if (bytes != null && bytes.Any())
    {
      var s = System.Text.Encoding.ASCII.GetString(bytes);
      // Trailing NULs and whitespace are removed.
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
