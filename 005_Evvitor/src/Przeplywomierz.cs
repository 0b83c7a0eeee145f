/*
 * Base for flow-meter readings. Subclasses supply the channel number and liters per impulse and
 * reload them in Refresh, and CalcLiters scales a raw impulse count by that factor.
 */
using Evvitor.Model;
using System;

namespace Evvitor
{
    public abstract class Przeplywomierz
    {
        public virtual byte? PrzepływomierzNumerKanału { get; }
        public virtual double? PrzepływomierzLitryNaImpuls { get; }

        public bool HasSettings => PrzepływomierzLitryNaImpuls.HasValue
                           && PrzepływomierzNumerKanału.HasValue;

        /// <summary>
        /// For example, 0.5 liters per impulse and 40 impulses give 20.0; the result is null unless
        /// both settings are present.
        /// </summary>
        public double? CalcLiters(int rawValue)
        {
            if (HasSettings)
            {
                var rf = Convert.ToDouble(rawValue);
                return PrzepływomierzLitryNaImpuls.Value * rf;
            }
            return null;
        }

        /// <summary>
        /// Zaktualizuj informacje z bazy danych.
        /// </summary>
        public abstract void Refresh();
    }
}
