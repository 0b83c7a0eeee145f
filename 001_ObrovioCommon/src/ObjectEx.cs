/*
 * Extension helpers for any object: a ToString that tolerates null, and a check of whether a value
 * counts as numeric. The check tries the runtime type first, then the IConvertible type code, and
 * last the value's invariant-culture text.
 */
using System;
using System.Linq;

namespace Obrovio.Common {
public static class ObjectEx {
        /// <summary>
        /// Returns string.Empty for null instead of throwing, so it can be chained on values that
        /// may be missing.
        /// </summary>
        public static string ToStringSafe(this object thisObject) {
            if (thisObject != null)
                return thisObject.ToString();
            else
                return string.Empty;
        }

        public static bool IsNummeric(this object obj) {
            #region Check if the object is nummeric
            if (obj == null)
                return false;

            // Built-in numeric types return true here. A boxed bool also returns true at this
            // switch, so it never reaches the Boolean case further down, while DateTime returns
            // false.
            switch (obj) {
                case sbyte _:
                    return true;
                case byte _:
                    return true;
                case short _:
                    return true;
                case ushort _:
                    return true;
                case int _:
                    return true;
                case uint _:
                    return true;
                case long _:
                    return true;
                case ulong _:
                    return true;
                case float _:
                    return true;
                case double _:
                    return true;
                case decimal _:
                    return true;
                case DateTime _:
                    return false;
                case bool _:
                    return true;
                default:
                    break;
            }

            // Catches IConvertible types the first switch misses, such as enums, which report the
            // type code of their underlying integer; an int-based enum therefore returns true.
            // Strings report TypeCode.String and fall through to parsing.
            if (obj is System.IConvertible) {
                switch (((System.IConvertible)obj).GetTypeCode()) {
                    case System.TypeCode.SByte:
                    case System.TypeCode.Byte:
                    case System.TypeCode.Int16:
                    case System.TypeCode.UInt16:
                    case System.TypeCode.Int32:
                    case System.TypeCode.UInt32:
                    case System.TypeCode.Int64:
                    case System.TypeCode.UInt64:
                    case System.TypeCode.Single:
                    case System.TypeCode.Double:
                    case System.TypeCode.Decimal:
                        return true;
                    case System.TypeCode.Boolean:
                    case System.TypeCode.DateTime:
                        return false;
                    case System.TypeCode.Empty:
                        break;
                    default:
                        break;
                }
            }

            // Last resort: the invariant text must parse as a double under NumberStyles.Any, so
            // the string "1,234.5" gives true and "abc" gives false.
            string val = System.Convert.ToString(obj,
                System.Globalization.CultureInfo.InvariantCulture);
            return double.TryParse(val,
                System.Globalization.NumberStyles.Any,
                System.Globalization.NumberFormatInfo.InvariantInfo,
                out _);
            #endregion
        }
    }
}
