/*
 * Int-backed roles with explicit values 1002 to 1004; no member equals 0.
 */
namespace Evvitor.Enums
{
    public enum RoleEnum
    {
        Klient = 1002,
        Serwis = 1003,
        Agent = 1004,
    }
}
