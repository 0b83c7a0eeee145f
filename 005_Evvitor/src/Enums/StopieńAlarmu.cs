namespace Evvitor.Enums
{
    public enum StopieńAlarmu : byte
    {
        /// <summary>
        /// Four members starting at 1, matching the four degrees counted in EvvitorSystem.
        /// </summary>
        Czerwony = 1,
        Pomarańczowy = 2,
        Żółty = 3,
        Niebieski = 4
    }
}
