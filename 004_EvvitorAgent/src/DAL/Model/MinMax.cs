namespace Evvitor.Agent.DAL.Model
{
    /// <summary>
    /// Klasa reprezentująca bazodanowy model obiektu MinMax z minimalnymi i maksymalnymi wartościami wygenerowanymi na bazie danych
    /// </summary>
    public class MinMax
    {
        public int? Min { get; set; }

        public int? Max { get; set; }
    }
}
