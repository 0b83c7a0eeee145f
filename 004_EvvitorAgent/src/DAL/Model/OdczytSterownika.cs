using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Evvitor.Agent.DAL.Model;
using Evvitor.Model;

namespace Evvitor.Agent.DAL.Model;

/// <summary>
/// Klasa reprezentująca bazodanowy model obiektu OdczytSterownika potrzebny również do eksportowania danych pomiarowych
/// </summary>
public class OdczytSterownika
{
    [Key] public long Id { get; set; }

    /// <summary>
    /// Data i czas pomiaru
    /// </summary>
    [Required]
    public long Data { get; set; }

    /// <summary>
    /// Not stored; derived from Data, which holds UTC ticks.
    /// </summary>
    [NotMapped]
    public DateTime DataOdczytu
    {
        get
        {
            // The stored ticks are read as UTC and shown in local time; the setter converts back
            // to UTC, so the column stays independent of the time zone.
            var date = new DateTime(Data, DateTimeKind.Utc);
            return date.ToLocalTime();
        }
        // A value of Unspecified kind is treated as local by ToUniversalTime and shifted before it
        // is stored.
        set { Data = value.ToUniversalTime().Ticks; }
    }

    /// <summary>
    /// Nativna wartość odczytu z ADC dla kanału 1
    /// </summary>
    public int? WartośćK1 { get; set; }

    /// <summary>
    /// Wartość odczytu z czujnika dla kanału 1, obliczona na bazie nativnej wartości oraz ustawionej kalibracji czujnika
    /// </summary>
    public short? ProcentK1 { get; set; }

    /// <summary>
    /// Nativna wartość odczytu z ADC dla kanału 2
    /// </summary>
    public int? WartośćK2 { get; set; }

    /// <summary>
    /// Wartość odczytu z czujnika dla kanału 2 obliczona na bazie nativnej wartości oraz ustawionej kalibracji czujnika
    /// </summary>
    public short? ProcentK2 { get; set; }

    /// <summary>
    /// Nativna wartość odczytu z ADC dla kanału 3
    /// </summary>
    public int? WartośćK3 { get; set; }

    /// <summary>
    /// Wartość odczytu z czujnika dla kanału 3 obliczona na bazie nativnej wartości oraz ustawionej kalibracji czujnika
    /// </summary>
    public short? ProcentK3 { get; set; }

    /// <summary>
    /// Nativna wartość odczytu z ADC dla kanału 4
    /// </summary>
    public int? WartośćK4 { get; set; }

    /// <summary>
    /// Wartość odczytu z czujnika dla kanału 4 obliczona na bazie nativnej wartości oraz ustawionej kalibracji czujnika
    /// </summary>
    public short? ProcentK4 { get; set; }

    /// <summary>
    /// Nativna wartość odczytu z ADC dla kanału 5
    /// </summary>
    public int? WartośćK5 { get; set; }

    /// <summary>
    /// Wartość odczytu z czujnika dla kanału 5 obliczona na bazie nativnej wartości oraz ustawionej kalibracji czujnika
    /// </summary>
    public short? ProcentK5 { get; set; }

    /// <summary>
    /// Nativna wartość odczytu z ADC dla kanału 6
    /// </summary>
    public int? WartośćK6 { get; set; }

    /// <summary>
    /// Wartość odczytu z czujnika dla kanału 6 obliczona na bazie nativnej wartości oraz ustawionej kalibracji czujnika
    /// </summary>
    public short? ProcentK6 { get; set; }

    /// <summary>
    /// Nativna wartość odczytu z ADC dla kanału 7
    /// </summary>
    public int? WartośćK7 { get; set; }

    /// <summary>
    /// Wartość odczytu z czujnika dla kanału 7 obliczona na bazie nativnej wartości oraz ustawionej kalibracji czujnika
    /// </summary>
    public short? ProcentK7 { get; set; }

    /// <summary>
    /// Nativna wartość odczytu z ADC dla kanału 8
    /// </summary>
    public int? WartośćK8 { get; set; }

    /// <summary>
    /// Wartość odczytu z czujnika dla kanału 8 obliczona na bazie nativnej wartości oraz ustawionej kalibracji czujnika
    /// </summary>
    public short? ProcentK8 { get; set; }

    /// <summary>
    /// Nativna wartość odczytu z ADC dla temperatury
    /// </summary>
    public int? WartośćTemperatury { get; set; }

    /// <summary>
    /// Wartość odczytu z czujnika temperatury obliczona na bazie nativnej wartości
    /// </summary>
    public double? Temperatura { get; set; }

    /// <summary>
    /// Nativna wartość odczytu z ADC z przepływomierza
    /// </summary>
    public int? WartośćPrzepływomierza { get; set; }

    /// <summary>
    /// Wartość odczytu z czujnika przepływomierza obliczona na bazie nativnej wartości
    /// </summary>
    public double? LitryPrzepływomierza { get; set; }

    /// <summary>
    /// Stan czujnika otwarcia pokrywy vitovalu
    /// </summary>
    public bool? CzujnikOtwarciaPokrywyPrzód { get; set; }

    /// <summary>
    /// Stan czujnika otwarcia pokrywy vitovalu
    /// </summary>
    public bool? CzujnikOtwarciaPokrywyTył { get; set; }

    /// <summary>
    /// Stan pompy cyrkulacyjnej
    /// </summary>
    public bool? StanPompy { get; set; }

    /// <summary>
    /// Flaga ustawiona w przypadku wysłania odczytu do chmury
    /// </summary>
    [Required]
    public bool IsSentToServer { get; set; }

    /// <summary>
    /// Metoda konwertuje odczyt z serwera na model bazodanowy reprezentujący obiekt typu odczyt sterownika
    /// </summary>
    /// <param name="odczytSterownika">Odczyt z serwera</param>
    public void FromOdczytSterownika(Evvitor.Model.OdczytSterownika odczytSterownika)
    {
        FromOdczytSterownika_Others(odczytSterownika);
        FromOdczytSterownika_Values(odczytSterownika, false);
    }

    /// <summary>
    /// Same as FromOdczytSterownika, but negative raw channel values are stored as their magnitude.
    /// </summary>
    public void FromOdczytSterownikaWithAbsValues(Evvitor.Model.OdczytSterownika odczytSterownika)
    {
        FromOdczytSterownika_Others(odczytSterownika);
        FromOdczytSterownika_Values(odczytSterownika, true);
    }

    private void FromOdczytSterownika_Values(Evvitor.Model.OdczytSterownika odczytSterownika, bool doAbs)
    {
        // Only the raw ADC values of channels 1 to 8 go through Abs; percentages, temperature and
        // flow are copied as they are. Math.Abs throws on int.MinValue.
        WartośćK1 = doAbs && odczytSterownika.WartośćK1 != null ? Math.Abs(odczytSterownika.WartośćK1!.Value) : odczytSterownika.WartośćK1;
        ProcentK1 = odczytSterownika.ProcentK1;

        WartośćK2 = doAbs && odczytSterownika.WartośćK2 != null ? Math.Abs(odczytSterownika.WartośćK2!.Value) : odczytSterownika.WartośćK2;
        ProcentK2 = odczytSterownika.ProcentK2;

        WartośćK3 = doAbs && odczytSterownika.WartośćK3 != null ? Math.Abs(odczytSterownika.WartośćK3!.Value) : odczytSterownika.WartośćK3;
        ProcentK3 = odczytSterownika.ProcentK3;

        WartośćK4 = doAbs && odczytSterownika.WartośćK4 != null ? Math.Abs(odczytSterownika.WartośćK4!.Value) : odczytSterownika.WartośćK4;
        ProcentK4 = odczytSterownika.ProcentK4;

        WartośćK5 = doAbs && odczytSterownika.WartośćK5 != null ? Math.Abs(odczytSterownika.WartośćK5!.Value) : odczytSterownika.WartośćK5;
        ProcentK5 = odczytSterownika.ProcentK5;

        WartośćK6 = doAbs && odczytSterownika.WartośćK6 != null ? Math.Abs(odczytSterownika.WartośćK6!.Value) : odczytSterownika.WartośćK6;
        ProcentK6 = odczytSterownika.ProcentK6;

        WartośćK7 = doAbs && odczytSterownika.WartośćK7 != null ? Math.Abs(odczytSterownika.WartośćK7!.Value) : odczytSterownika.WartośćK7;
        ProcentK7 = odczytSterownika.ProcentK7;

        WartośćK8 = doAbs && odczytSterownika.WartośćK8 != null ? Math.Abs(odczytSterownika.WartośćK8!.Value) : odczytSterownika.WartośćK8;
        ProcentK8 = odczytSterownika.ProcentK8;
    }

    private void FromOdczytSterownika_Others(Evvitor.Model.OdczytSterownika odczytSterownika)
    {
        // The date goes through DataOdczytu so it is stored as UTC ticks.
        DataOdczytu = odczytSterownika.DataOdczytu;

        // The incoming Id is kept, so a reading that has already been saved keeps its key.
        Id = odczytSterownika.Id;
        IsSentToServer = odczytSterownika.IsSentToCloud;
        LitryPrzepływomierza = odczytSterownika.LitryPrzepływomierza;
        Temperatura = odczytSterownika.Temperatura;

        WartośćPrzepływomierza = odczytSterownika.WartośćPrzepływomierza;
        WartośćTemperatury = odczytSterownika.WartośćTemperatury;

        CzujnikOtwarciaPokrywyPrzód = odczytSterownika.CzujnikOtwarciaPokrywyPrzód;
        CzujnikOtwarciaPokrywyTył = odczytSterownika.CzujnikOtwarciaPokrywyTył;
        StanPompy = odczytSterownika.StanPompy;
    }

    /// <summary>
    /// Konwertuje model bazodanowy reprezentujący obiekt typu odczyt sterownika na model z serwera
    /// </summary>
    /// <returns>Model pomiaru z serwera</returns>
    public OdczytHistoria ToEvvitorModelOdczytHistoria()
    {
        // Only the percentages, temperature and pump state go out; raw ADC values, flow, lid
        // sensors and the sent flag are left behind.
        var tmp = new OdczytHistoria();

        tmp.Data = DataOdczytu;
        tmp.M01 = ProcentK1;
        tmp.M02 = ProcentK2;
        tmp.M03 = ProcentK3;
        tmp.M04 = ProcentK4;
        tmp.M05 = ProcentK5;
        tmp.M06 = ProcentK6;
        tmp.M07 = ProcentK7;
        tmp.M08 = ProcentK8;
        tmp.Temperatura = Temperatura;
        tmp.Pompa = StanPompy;
        return tmp;
    }

    /// <summary>
    /// Dla wskazanego kanału zwraca wartość nativną odczytu z ADC oraz wartość obliczoną na bazie nativnej, kalibracji i skalibrowanego czujnika
    /// </summary>
    /// <param name="channel">Kanał dla którego chcemy pobrać wartości</param>
    /// <param name="value">Nativna wartość odczytu z ADC dla wskazanego kanału </param>
    /// <param name="percentage">Wartość odczytu z czujnika dla wskazanego kanału obliczona na bazie nativnej wartości oraz ustawionej kalibracji czujnika</param>
    public void GetValuesForChannel(int channel, out int? value, out short? percentage)
    {
        // Channels run from 1 to 8; any other number gives nulls for both outputs instead of an
        // error.
        switch (channel)
        {
            case 1:
                value = WartośćK1;
                percentage = ProcentK1;
                return;

            case 2:
                value = WartośćK2;
                percentage = ProcentK2;
                return;

            case 3:
                value = WartośćK3;
                percentage = ProcentK3;
                return;

            case 4:
                value = WartośćK4;
                percentage = ProcentK4;
                return;

            case 5:
                value = WartośćK5;
                percentage = ProcentK5;
                return;

            case 6:
                value = WartośćK6;
                percentage = ProcentK6;
                return;

            case 7:
                value = WartośćK7;
                percentage = ProcentK7;
                return;

            case 8:
                value = WartośćK8;
                percentage = ProcentK8;
                return;
        }

        value = null;
        percentage = null;
    }

    /// <summary>
    /// Ustawia zakres wartości nativnych odczytu z ADC
    /// </summary>
    public void SetRangeOfValues()
    {
        if (WartośćK1 != null)
        {
            // Values above 32767 are read as 16-bit two's complement, for example 65535 becomes -1
            // and 40000 becomes -25536. Bits above the low 16 are dropped.
            if (WartośćK1 > 32767)
            {
                WartośćK1 = (short)WartośćK1;
            }
        }

        if (WartośćK2 != null)
        {
            if (WartośćK2 > 32767)
            {
                WartośćK2 = (short)WartośćK2;
            }
        }

        if (WartośćK3 != null)
        {
            if (WartośćK3 > 32767)
            {
                WartośćK3 = (short)WartośćK3;
            }
        }

        if (WartośćK4 != null)
        {
            if (WartośćK4 > 32767)
            {
                WartośćK4 = (short)WartośćK4;
            }
        }

        if (WartośćK5 != null)
        {
            if (WartośćK5 > 32767)
            {
                WartośćK5 = (short)WartośćK5;
            }
        }

        if (WartośćK6 != null)
        {
            if (WartośćK6 > 32767)
            {
                WartośćK6 = (short)WartośćK6;
            }
        }

        if (WartośćK7 != null)
        {
            if (WartośćK7 > 32767)
            {
                WartośćK7 = (short)WartośćK7;
            }
        }

        if (WartośćK8 != null)
        {
            if (WartośćK8 > 32767)
            {
                WartośćK8 = (short)WartośćK8;
            }
        }
    }

    /// <summary>
    /// Every channel value is cut to its low 16 bits, read as signed, and then made positive, for
    /// example 65535 gives 1 and 40000 gives 25536. Unlike SetRangeOfValues, this applies to values
    /// of any size.
    /// </summary>
    public void SetRangeAndAbsValues()
    {
        if (WartośćK1 != null)
            WartośćK1 = Math.Abs((int)(short)WartośćK1);

        if (WartośćK2 != null)
            WartośćK2 = Math.Abs((int)(short)WartośćK2);

        if (WartośćK3 != null)
            WartośćK3 = Math.Abs((int)(short)WartośćK3);

        if (WartośćK4 != null)
            WartośćK4 = Math.Abs((int)(short)WartośćK4);

        if (WartośćK5 != null)
            WartośćK5 = Math.Abs((int)(short)WartośćK5);

        if (WartośćK6 != null)
            WartośćK6 = Math.Abs((int)(short)WartośćK6);

        if (WartośćK7 != null)
            WartośćK7 = Math.Abs((int)(short)WartośćK7);

        if (WartośćK8 != null)
            WartośćK8 = Math.Abs((int)(short)WartośćK8);
    }

    /// <summary>
    /// Math.Abs throws OverflowException for int.MinValue.
    /// </summary>
    public void SetAbsValues()
    {
        if (WartośćK1 != null)
            WartośćK1 = Math.Abs(WartośćK1.Value);

        if (WartośćK2 != null)
            WartośćK2 = Math.Abs(WartośćK2.Value);

        if (WartośćK3 != null)
            WartośćK3 = Math.Abs(WartośćK3.Value);

        if (WartośćK4 != null)
            WartośćK4 = Math.Abs(WartośćK4.Value);

        if (WartośćK5 != null)
            WartośćK5 = Math.Abs(WartośćK5.Value);

        if (WartośćK6 != null)
            WartośćK6 = Math.Abs(WartośćK6.Value);

        if (WartośćK7 != null)
            WartośćK7 = Math.Abs(WartośćK7.Value);

        if (WartośćK8 != null)
            WartośćK8 = Math.Abs(WartośćK8.Value);
    }

    /// <summary>
    /// Order is channels 1 to 8, then temperature, then flow, ten items that line up one to one
    /// with GetPercentageValues.
    /// </summary>
    internal int?[] GetValues()
    {
        return new int?[] { WartośćK1, WartośćK2, WartośćK3, WartośćK4, WartośćK5, WartośćK6, WartośćK7, WartośćK8, WartośćTemperatury, WartośćPrzepływomierza };
    }

    internal short?[] GetPercentageValues()
    {
        // Temperature and flow litres are rounded to short by Convert.ToInt16, and values outside
        // the short range throw OverflowException.
        return new short?[]
        {
            ProcentK1, ProcentK2, ProcentK3, ProcentK4, ProcentK5, ProcentK6, ProcentK7, ProcentK8,
            Temperatura == null ? null : Convert.ToInt16(Temperatura.Value),
            LitryPrzepływomierza == null ? null : Convert.ToInt16(LitryPrzepływomierza.Value)
        };
    }
}
