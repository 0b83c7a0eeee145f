/*
 * Byte types 1 to 3, so a zero value matches no member.
 */
namespace Evvitor.Enums
{
    public enum TypZdarzenia : byte
    {
        Informacja = 1,
        Ostrzeżenie = 2,
        Błąd = 3,
    }
}
