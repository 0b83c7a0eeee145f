/*
 * Plain data holder for an agent: optional name and description, synchronisation and deletion
 * flags, and optional settings.
 */
namespace Evvitor.Model
{
    /// <summary>
    /// Akwizator
    /// </summary>
    public class Agent
    {
        public string? Nazwa { get; set; }
        public string? Opis { get; set; }

        public bool CzySynchronizowany { get; set; }

        public bool IsDeleted { get; set; }

        public UstawieniaAgenta? Ustawienia { get; set; }
    }
}
