/*
 * Base for temperature readings. Subclasses supply a two-point calibration, with a low and a high
 * point each given as degrees Celsius and as a raw value, plus the channel number, and reload them
 * in Refresh. CalcTemperature converts a raw reading by linear interpolation through those two
 * points.
 */
using Evvitor.Model;
using System;

namespace Evvitor
{
    public abstract class Temperatura
    {
        public virtual double? TemperaturaPunktNiskiStopnieCelsjusza { get; }
        public virtual double? TemperaturaPunktNiskiWartośćSurowa { get; }

        public virtual double? TemperaturaPunktWysokiStopnieCelsjusza { get; }
        public virtual double? TemperaturaPunktWysokiWartośćSurowa { get; }
        public virtual byte? TermometrNumerKanału { get; }

        public bool HasTemperatureSettings => TemperaturaPunktNiskiStopnieCelsjusza.HasValue
                           && TemperaturaPunktNiskiWartośćSurowa.HasValue
                           && TemperaturaPunktWysokiStopnieCelsjusza.HasValue
                           && TemperaturaPunktWysokiWartośćSurowa.HasValue
                           && TermometrNumerKanału.HasValue;

        /// <summary>
        /// All five settings are required, the channel number included even though the formula does
        /// not use it; otherwise the result is null.
        /// </summary>
        public double? CalcTemperature(int rawValue)
        {
            if (HasTemperatureSettings)
            {
                var y2_minus_y1 = TemperaturaPunktWysokiWartośćSurowa.Value - TemperaturaPunktNiskiWartośćSurowa.Value;
                var x2_minus_x1 = TemperaturaPunktWysokiStopnieCelsjusza.Value - TemperaturaPunktNiskiStopnieCelsjusza.Value;
                var inclineFactor = y2_minus_y1 / x2_minus_x1;

                var y_minus_y1 = Convert.ToDouble(rawValue) - TemperaturaPunktNiskiWartośćSurowa.Value;
                // Take a low point of 0 °C at raw 100 and a high point of 100 °C at raw 1100; that
                // gives 10 raw units per degree. Raw 600 then yields 500 / 10 + 0 = 50 °C.
                // Readings outside the two points extrapolate along the same line.
                return y_minus_y1 / inclineFactor + TemperaturaPunktNiskiStopnieCelsjusza.Value;
            }
            return null;
        }

        /// <summary>
        /// Zaktualizuj informacje z bazy danych.
        /// </summary>
        public abstract void Refresh();
    }
}
