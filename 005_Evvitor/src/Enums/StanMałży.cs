/*
 * Byte states with explicit values 0 to 3; 0 is Wyłączony, which an unset field holds.
 */
namespace Evvitor.Enums
{
    public enum StanMałży : byte
    {
        Wyłączony = 0,
        Zamknięty = 1,
        Normalny = 2,
        Otwarty = 3
    }
}
