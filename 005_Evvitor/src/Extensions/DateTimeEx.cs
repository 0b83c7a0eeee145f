namespace Evvitor.Extensions
{
    public static class DateTimeEx
    {
        /// <summary>
        /// Metoda, która zwraca stringa w formacie polskim
        /// </summary>
        public static string ToPolishFormatDateString(this DateTime dt)
        {
            return $"{dt.Day:00}.{dt.Month:00}.{dt.Year}";
        }

        /// <summary>
        /// Converts only Utc values. Local and Unspecified are returned unchanged, so an
        /// Unspecified UTC value is never shifted.
        /// </summary>
        public static DateTime GetLocalTime(this DateTime dt)
        {
            return dt.Kind == DateTimeKind.Utc ? dt.ToLocalTime() : dt;
        }
    }
}
