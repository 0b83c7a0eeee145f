using System;
using Evvitor.Model;

namespace Evvitor
{
    /// <summary>
    /// Helpers that turn raw sensor readings into clamped values, percentages and pin states.
    /// </summary>
    public static class OdczytyHelper
    {
        /// <summary>
        /// Pobiera wartość z value, która zawiera się w zadanym
        /// </summary>
        /// <param name="value"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static short? GetValueInRange(short? value, short min, short max)
        {
            // Clamps value into the range from min to max inclusive. Null passes through
            // unchanged. When min is greater than max, the max check wins first.
            if(value is null)
            {
                return null;
            }

            if (value > max)
            {
                return max;
            }
            if (value < min)
            {
                return min;
            }

            return value;
        }

        /// <summary>
        /// Calculates value in the range [value = range / 100]
        /// </summary>
        /// <param name="minValue">min value of range</param>
        /// <param name="maxValue">max value of range</param>
        /// <param name="value">value to compare</param>
        /// <returns></returns>
        public static short CalculateValueInRange(int minValue, int maxValue, int value, int offset, bool checkIfMinMaxAreSwapped = true)
        {
            // In order to change Min/Max:
            // 1. Min -> Max
            // 2. Max -> Min

            if (checkIfMinMaxAreSwapped && minValue < maxValue)
            {
                int tmp = minValue;
                minValue = maxValue;
                maxValue = tmp;
            }

            // The absolute value of value minus offset is taken before scaling. Equal bounds
            // divide by decimal zero and throw DivideByZeroException.
            decimal result = Math.Round(((Math.Abs(value - offset) - minValue) / (decimal)(maxValue - minValue)) * 100, MidpointRounding.AwayFromZero);

            // The result is clamped to the short range instead of letting Convert.ToInt16 throw an
            // overflow.
            if (result > short.MaxValue) { return short.MaxValue; }
            if (result < short.MinValue) { return short.MinValue; }

            return Convert.ToInt16(result);
        }

        /// <summary>
        /// Calculates value in the range [value = range / 100]
        /// </summary>
        /// <param name="minValue">min value of range</param>
        /// <param name="maxValue">max value of range</param>
        /// <param name="value">value to compare</param>
        /// <returns></returns>
        public static short? CalculateValueInRange(int? minValue, int? maxValue, int? value, int? offset)
        {
            // A missing bound or value gives null. A missing offset counts as 0.
            if (!minValue.HasValue || !maxValue.HasValue || !value.HasValue)
            {
                return null;
            }

            return CalculateValueInRange(minValue.Value, maxValue.Value, value.Value, offset ?? 0);
        }

        /// <summary>
        /// Zwraca obliczoną wartość procentową na podstawie wartości surowej, zakresu 0-100 procent oraz offset dla podanych ustawień.
        /// Jeżeli ustawienia nie są podane, to zwracana jest wartość procentowa otrzymana w modelu.
        /// Jeżeli wartość do przeliczenia jest pustą wartością, to zwracana wartość w modelu. 
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static short? GetPercentFromSettinsOrModel(UstawieniaAgentaMałże settings, int? value, short? percentFromModel)
        {
            // Falls back to the stored percent whenever the calibration points or the reading are
            // missing.
            if (settings is null) { return percentFromModel; }
            if (!settings.WartośćDlaZeraProcent.HasValue || !settings.WartośćDlaStuProcent.HasValue) { return percentFromModel; }
            if (!value.HasValue) { return percentFromModel; }

            return CalculateValueInRange(new int?(settings.WartośćDlaZeraProcent.Value), new int?(settings.WartośćDlaStuProcent.Value), new int?(value.Value), settings.Offset);
        }

        /// <summary>
        /// doReverse inverts the pin state for inputs wired with inverted logic.
        /// </summary>
        public static bool GetPinState(bool pinState, bool doReverse = false)
        {
            if(doReverse)
            {
                return !pinState;
            }

            return pinState;
        }

        public static bool? GetPinState(bool? pinState, bool doReverse = false)
        {
            if(pinState == null)
            {
                return null;
            }

            if(doReverse)
            {
                return !pinState.Value;
            }

            return pinState.Value;
        }
    }
}
