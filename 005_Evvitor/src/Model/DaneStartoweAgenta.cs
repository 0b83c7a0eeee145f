namespace Evvitor.Model
{
    /// <summary>
    /// Dane startowe do programu z bazy danych.
    /// </summary>
    public class DaneStartoweAgenta
    {
        /// <summary>
        /// Status may be null when startup data has none.
        /// </summary>
        public StatusAgenta? Status { get; set; }
    }
}
