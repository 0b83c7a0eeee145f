/*
 * Static helpers shared across the agent: date comparison at a chosen precision or with a 100 ms
 * tolerance, SHA-256 hex hashing, tick arithmetic, a JSON deep copy, and text for alarm and event
 * kinds. The kind helpers work in pairs. The EnumToString methods produce lowercase labels for
 * display. CheckAndChangeIfFilterIsString later takes such labels back from paging filters and,
 * through the private StringToEnum parsers, rewrites each matching filter value into a numeric
 * code string. Label matching ignores case, so the lowercase display labels and the capitalised
 * parser strings still meet.
 */
using Newtonsoft.Json;
using Evvitor.Model;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Obrovio.Common.DAL.Paging;
using DateComparisonLevel = Evvitor.Enums.DateComparisonLevel;
using RodzajAlarmu = Evvitor.Enums.RodzajAlarmu;
using RodzajZdarzenia = Evvitor.Enums.RodzajZdarzenia;

namespace Evvitor
{
    public static class Helper
    {
        /// <summary>
        /// Porównuje dwie daty zgodnie z wybranym poziomem szczgółowości.
        /// </summary>
        /// <param name="d1">Data 1</param>
        /// <param name="d2">Data 2</param>
        /// <param name="dateComparisonLevel"></param>
        /// <returns>-1 -> data 1 jest starsza niż data 2, 0 -> data 1 i data 2 są równe, 1 -> data 1 jest nowsza niż data 2</returns>
        public static int CompareDates(DateTime d1, DateTime d2, DateComparisonLevel dateComparisonLevel = DateComparisonLevel.UpToSecond)
        {
            DateTime date1;
            DateTime date2;

            // Each level rebuilds both dates from their components down to the chosen unit, so
            // everything finer is zeroed before comparing. For example, 10:15:01 and 10:15:59 on
            // the same day give 0 at UpToMinute but -1 at UpToSecond.
            switch (dateComparisonLevel)
            {
                case DateComparisonLevel.UpToYear:
                    date1 = new DateTime(d1.Year, 1, 1);
                    date2 = new DateTime(d2.Year, 1, 1);
                    break;
                case DateComparisonLevel.UpToMonth:
                    date1 = new DateTime(d1.Year, d1.Month, 1);
                    date2 = new DateTime(d2.Year, d2.Month, 1);
                    break;
                case DateComparisonLevel.UpToDay:
                    date1 = new DateTime(d1.Year, d1.Month, d1.Day);
                    date2 = new DateTime(d2.Year, d2.Month, d2.Day);
                    break;
                case DateComparisonLevel.UpToHour:
                    date1 = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, 0, 0);
                    date2 = new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, 0, 0);
                    break;
                case DateComparisonLevel.UpToMinute:
                    date1 = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, d1.Minute, 0);
                    date2 = new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, d2.Minute, 0);
                    break;
                case DateComparisonLevel.UpToSecond:
                    date1 = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, d1.Minute, d1.Second);
                    date2 = new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, d2.Minute, d2.Second);
                    break;
                // Even this level drops sub-millisecond ticks, because the DateTime constructor
                // has no component finer than milliseconds.
                case DateComparisonLevel.UpToMillisecond:
                    date1 = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, d1.Minute, d1.Second, d1.Millisecond);
                    date2 = new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, d2.Minute, d2.Second, d2.Millisecond);
                    break;
                // For a level not covered above, the inputs are ignored and two separate reads of
                // DateTime.Now are compared instead.
                default:
                    date1 = DateTime.Now;
                    date2 = DateTime.Now;
                    break;
            }

            // DateTime.Compare looks only at ticks, so the Kind of the inputs has no effect; the
            // rebuilt dates carry Unspecified kind in any case.
            return DateTime.Compare(date1, date2);
        }

        /// <summary>
        /// Porównuje dwie daty różnicą ich czasowych
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        public static int CompareDatesOnTimeSpan(DateTime d1, DateTime d2)
        {
            // The difference is d1 minus d2, so a positive value means d1 is later. Two dates 99
            // ms apart either way give 0. At 100 ms apart they give 1 or -1, because the tolerance
            // check is strict. If d1 is 150 ms before d2 the result is -1.
            var diff = d1.Subtract(d2);

            // Uznajemy daty za "równe":
            // napotkano problemy porównywaniu danych odczytanych wstecznie np. podczas szukania daty końcowej dla danego alarmu.
            // Daty w dużej liczbie przypadków się nie pokrywały. Wprowadzone porównywanie dat z limitem D1-D2 < 100ms
            if (Math.Abs(diff.TotalMilliseconds) < 100)
            {
                return 0;
            }
            // jeżeli D1 jest starsza niż D2
            else if (diff.TotalMilliseconds < 0)
            {
                return -1;
            }
            // D1 jest nowsza niż D2,
            else 
            {
                return 1;
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input with SHA-256 and returns 64 lowercase hex
        /// characters, two for each byte of the 32-byte digest; a null input throws from
        /// Encoding.GetBytes.
        /// </summary>
        public static string Hash256ToHexadecimalFormat(string input)
        {
            using SHA256 sha256Hash = SHA256.Create();
            // ComputeHash - returns byte array  
            byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Convert byte array to a string   
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                // The "x2" format pads to two lowercase digits, so a byte of 10 becomes "0a"
                // rather than "a" and the output length stays fixed.
                builder.Append(bytes[i].ToString("x2"));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Rewrites in place the value of every filter whose field equals fieldName. Alarm and
        /// event kinds go through the label parsers below, and any other type goes through
        /// Enum.Parse. Filters on other fields are left untouched. A filter with a null value
        /// throws on ToString.
        /// </summary>
        public static void CheckAndChangeIfFilterIsString(PageRequestParameters parameters, string fieldName, Type typeOf)
        {
            foreach (FilterDescription filter in parameters.GetAllFilters().Where(f => f.field == fieldName))
            {
                if (typeOf == typeof(RodzajAlarmu))
                {
                    // A label unknown to the parser becomes "0" here rather than throwing, so the
                    // filter stays in place with that code.
                    filter.value = ChangeRodzajAlarmuStringToEnum(filter.value.ToString());
                }
                else if (typeOf == typeof(RodzajZdarzenia))
                {
                    filter.value = ChangeRodzajZdarzeniaStringToEnum(filter.value.ToString());
                }
                else
                {
                    // Enum.Parse is case-sensitive here, accepts a member name or a numeric
                    // string, and throws ArgumentException on anything else. The boxed result is
                    // unboxed straight to byte, so typeOf must be an enum whose underlying type is
                    // byte, or the cast throws InvalidCastException.
                    filter.value = ((byte)Enum.Parse(typeOf, filter.value.ToString())).ToString();
                }
            }
        }

        /// <summary>
        /// Returns 15 seconds expressed in ticks.
        /// </summary>
        public static long FifteenSecondsInTicks => 15 * TimeSpan.TicksPerSecond;

        /// <summary>
        /// Returns d1 minus d2 in 100 ns ticks, positive when d1 is later and ignoring Kind. For
        /// example, d1 two seconds after d2 gives 20,000,000, which can be set against
        /// FifteenSecondsInTicks (15 × 10,000,000 = 150,000,000).
        /// </summary>
        public static long GetDifferenceBetweenDatesInTicks(DateTime d1, DateTime d2)
        {
            long ticksDiff = d1.Ticks - d2.Ticks;
            return ticksDiff;
        }

        /// <summary>
        /// Maps an alarm kind to its user-facing Polish message; a kind not listed gives an empty
        /// string rather than an error.
        /// </summary>
        public static string GetAlarmNotificationMessage(RodzajAlarmu alarmType)
        {
            switch (alarmType)
            {
                case RodzajAlarmu.PrzepływPozaZakresemParametrów:
                    return "Przepływ poza zakresem!";
                case RodzajAlarmu.KomunikacjaSbm:
                    return "Błąd komunikacji SBM!";
                case RodzajAlarmu.ObumarcieMałż:
                    return "Obumarcie małży!";
                case RodzajAlarmu.ZamknięcieMałż:
                    return "Zamknięcie małży!";
                case RodzajAlarmu.TemperaturaPozaSkalą:
                    return "Temperatura poza skalą!";
                case RodzajAlarmu.Pompa:
                    return "Pompa nie działa prawidłowo!";
                case RodzajAlarmu.OtwarciePokrywy:
                    return "Otwarto przednią pokrywę!";
                case RodzajAlarmu.OtwarciePokrywyTylne:
                    return "Otwarto tylną pokrywę!";
                case RodzajAlarmu.AgentConnection:
                    return "Utracono połączenie Agent-Chmura!";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Each of these labels is accepted by ChangeRodzajAlarmuStringToEnum when sent back as a
        /// filter.
        /// </summary>
        public static string ChangeRodzajAlarmuEnumToString(RodzajAlarmu rodzajAlarmu)
        {
            switch (rodzajAlarmu)
            {
                case RodzajAlarmu.ZamknięcieMałż: return "zamknięcie małży";
                case RodzajAlarmu.ObumarcieMałż: return "obumarcie małży";
                case RodzajAlarmu.TemperaturaPozaSkalą: return "temperatura poza skalą";
                case RodzajAlarmu.PrzepływPozaZakresemParametrów: return "przepływ poza zakresem parametrów";
                case RodzajAlarmu.KomunikacjaSbm: return "brak połączenia ze sterownikiem";
                case RodzajAlarmu.OtwarciePokrywy: return "otwarcie pokrywy (przód)";
                case RodzajAlarmu.OtwarciePokrywyTylne: return "otwarcie pokrywy (tył)";
                case RodzajAlarmu.Pompa: return "pompa przepływomierza";
                case RodzajAlarmu.AgentConnection: return "połączenie Agent-Chmura";
                // An unlisted kind gives an empty string, which the parser does not recognise and
                // turns into "0".
                default: return "";
            }
        }

        /// <summary>
        /// The Alarmy label here is plural; the filter parser accepts it as well as "Alarm", so
        /// this label round-trips through the filter.
        /// </summary>
        public static string ChangeRodzajZdarzeniaEnumToString(RodzajZdarzenia rodzajZdarzenia)
        {
            // Every label is lowercase and is matched back case-insensitively; for example,
            // "włączenie agenta" meets the parser's "Włączenie Agenta" and yields "9".
            switch (rodzajZdarzenia)
            {
                case RodzajZdarzenia.UtrataŁącznościZKontrolerem: return "utrata łączności z kontrolerem";
                case RodzajZdarzenia.UtrataŁącznościZChmurą:return "utrata łączności z chmurą";
                case RodzajZdarzenia.OtwarcieMałży: return "otwarcie małży";
                case RodzajZdarzenia.ZamknięcieMałży: return "zamknięcie małży";
                case RodzajZdarzenia.WymianaOsobnika: return "wymiana osobnika";
                case RodzajZdarzenia.Alarmy: return "alarmy";
                case RodzajZdarzenia.PoczątekAutokalibracji: return "początek autokalibracji";
                case RodzajZdarzenia.KoniecAutokalibracji: return "koniec autokalibracji";
                case RodzajZdarzenia.WłączenieAgenta: return "włączenie agenta";
                case RodzajZdarzenia.WyłączenieAgenta: return "wyłączenie agenta";
                case RodzajZdarzenia.OtwarcieObudowy: return "otwarcie obudowy";
                case RodzajZdarzenia.ZamknięcieObudowy: return "zamknięcie obudowy";
                case RodzajZdarzenia.WyłączenieKanału: return "wyłączenie kanału";
                case RodzajZdarzenia.NawiązaniePołączeniaZChmurą: return "nawiązanie połączenia z chmurą";
                case RodzajZdarzenia.TemperaturaPozaSkalą: return "temperatura poza skalą";
                case RodzajZdarzenia.TemperaturaWNormie: return "temperatura w normie";
                case RodzajZdarzenia.PrzepływPozaSkalą: return "przepływ poza skalą";
                case RodzajZdarzenia.PrzepływWNormie: return "przepływ w normie";
                case RodzajZdarzenia.WłączeniePompy: return "włączenie pompy";
                case RodzajZdarzenia.WyłączeniePompy: return "wyłączenie pompy";
                case RodzajZdarzenia.WłączenieKanału: return "włączenie kanału";
                case RodzajZdarzenia.PrzekroczenieProguOdpięcia: return "przekroczenie progu odpięcia";
                case RodzajZdarzenia.NawiązaniePołączeniaZKontrolerem: return "nawiązanie połączenia z kontrolerem";
                // An unlisted kind gives an empty string, which the parser turns into "0".
                default: return "";
            }
        }

        /// <summary>
        /// Turns an alarm label into a numeric code string using ordinal, case-insensitive
        /// comparison against fixed labels, tested in order so the first match wins. Unmatched
        /// input, including null or empty, returns "0". The result is a string because it replaces
        /// filter.value directly.
        /// </summary>
        private static string ChangeRodzajAlarmuStringToEnum(string filterFieldValue)
        {
            if (string.Equals(filterFieldValue, "Zamknięcie małży", StringComparison.OrdinalIgnoreCase))
            {
                return "1";
            }
            else if (string.Equals(filterFieldValue, "Obumarcie małży", StringComparison.OrdinalIgnoreCase))
            {
                return "2";
            }
            else if (string.Equals(filterFieldValue, "Temperatura poza skalą", StringComparison.OrdinalIgnoreCase))
            {
                return "3";
            }
            else if (string.Equals(filterFieldValue, "Przepływ poza zakresem parametrów", StringComparison.OrdinalIgnoreCase))
            {
                return "4";
            }
            else if (string.Equals(filterFieldValue, "Brak połączenia", StringComparison.OrdinalIgnoreCase)
                || string.Equals(filterFieldValue, "Brak połączenia ze sterownikiem", StringComparison.OrdinalIgnoreCase))
            {
                // Both the short form and the full label produced by
                // ChangeRodzajAlarmuEnumToString give "5", so either text selects the same code.
                return "5";
            }
            else if (string.Equals(filterFieldValue, "Otwarcie pokrywy (przód)", StringComparison.OrdinalIgnoreCase))
            {
                return "6";
            }
            else if (string.Equals(filterFieldValue, "Otwarcie pokrywy (tył)", StringComparison.OrdinalIgnoreCase))
            {
                return "7";
            }
            else if (string.Equals(filterFieldValue, "Pompa", StringComparison.OrdinalIgnoreCase)
                || string.Equals(filterFieldValue, "Pompa przepływomierza", StringComparison.OrdinalIgnoreCase))
            {
                // Likewise, both the short "Pompa" and the full label give "8".
                return "8";
            }
            else if (string.Equals(filterFieldValue, "Połączenie Agent-Chmura", StringComparison.OrdinalIgnoreCase))
            {
                return "9";
            }
            else
            {
                // Fallback for text that matches none of the labels; the filter keeps working but
                // carries code "0".
                return "0";
            }
        }

        /// <summary>
        /// Follows the same scheme as the alarm parser, for event labels with codes "1" to "23".
        /// Some labels exist in both parsers with different codes: "Zamknięcie małży" is "1" as an
        /// alarm but "4" as an event, and "Temperatura poza skalą" is "3" versus "15". So the Type
        /// passed to CheckAndChangeIfFilterIsString decides the result.
        /// </summary>
        private static string ChangeRodzajZdarzeniaStringToEnum(string filterFieldValue)
        {
            if (string.Equals(filterFieldValue, "Utrata łączności z kontrolerem", StringComparison.OrdinalIgnoreCase))
            {
                return "1";
            }
            else if (string.Equals(filterFieldValue, "Utrata łączności z chmurą", StringComparison.OrdinalIgnoreCase))
            {
                return "2";
            }
            else if (string.Equals(filterFieldValue, "Otwarcie małży", StringComparison.OrdinalIgnoreCase))
            {
                return "3";
            }
            else if (string.Equals(filterFieldValue, "Zamknięcie małży", StringComparison.OrdinalIgnoreCase))
            {
                return "4";
            }
            else if (string.Equals(filterFieldValue, "Wymiana osobnika", StringComparison.OrdinalIgnoreCase))
            {
                return "5";
            }
            else if (string.Equals(filterFieldValue, "Alarm", StringComparison.OrdinalIgnoreCase)
                || string.Equals(filterFieldValue, "Alarmy", StringComparison.OrdinalIgnoreCase))
            {
                return "6";
            }
            else if (string.Equals(filterFieldValue, "Początek autokalibracji", StringComparison.OrdinalIgnoreCase))
            {
                return "7";
            }
            else if (string.Equals(filterFieldValue, "Koniec autokalibracji", StringComparison.OrdinalIgnoreCase))
            {
                return "8";
            }
            else if (string.Equals(filterFieldValue, "Włączenie Agenta", StringComparison.OrdinalIgnoreCase))
            {
                return "9";
            }
            else if (string.Equals(filterFieldValue, "Wyłączenie Agenta", StringComparison.OrdinalIgnoreCase))
            {
                return "10";
            }
            else if (string.Equals(filterFieldValue, "Otwarcie obudowy", StringComparison.OrdinalIgnoreCase))
            {
                return "11";
            }
            else if (string.Equals(filterFieldValue, "Zamknięcie obudowy", StringComparison.OrdinalIgnoreCase))
            {
                return "12";
            }
            else if (string.Equals(filterFieldValue, "Wyłączenie kanału", StringComparison.OrdinalIgnoreCase))
            {
                return "13";
            }
            else if (string.Equals(filterFieldValue, "Nawiązanie połączenia z chmurą", StringComparison.OrdinalIgnoreCase))
            {
                return "14";
            }
            else if (string.Equals(filterFieldValue, "Temperatura poza skalą", StringComparison.OrdinalIgnoreCase))
            {
                return "15";
            }
            else if (string.Equals(filterFieldValue, "Temperatura w normie", StringComparison.OrdinalIgnoreCase))
            {
                return "16";
            }
            else if (string.Equals(filterFieldValue, "Przepływ poza skalą", StringComparison.OrdinalIgnoreCase))
            {
                return "17";
            }
            else if (string.Equals(filterFieldValue, "Przepływ w normie", StringComparison.OrdinalIgnoreCase))
            {
                return "18";
            }
            else if (string.Equals(filterFieldValue, "Włączenie pompy", StringComparison.OrdinalIgnoreCase))
            {
                return "19";
            }
            else if (string.Equals(filterFieldValue, "Wyłączenie pompy", StringComparison.OrdinalIgnoreCase))
            {
                return "20";
            }
            else if (string.Equals(filterFieldValue, "Włączenie kanału", StringComparison.OrdinalIgnoreCase))
            {
                return "21";
            }
            else if (string.Equals(filterFieldValue, "Przekroczenie progu odpięcia", StringComparison.OrdinalIgnoreCase))
            {
                return "22";
            }
            else if (string.Equals(filterFieldValue, "Nawiązanie połączenia z kontrolerem", StringComparison.OrdinalIgnoreCase))
            {
                return "23";
            }
            else
            {
                // Unmatched text gives "0", as in the alarm parser.
                return "0";
            }
        }

        /// <summary>
        /// Copies by serializing to JSON with Newtonsoft.Json and reading it back, so the copy's
        /// members are new objects rather than shared references. Members the serializer skips come
        /// back at their defaults. A null self serializes to "null" and returns default(T).
        /// </summary>
        public static T DeepCopy<T>(this T self)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(self));
        }
    }
}
