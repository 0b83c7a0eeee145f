/*
 * Byte kinds numbered explicitly from 1 to 9, so 0, the value of an unset field, matches no
 * member.
 */
namespace Evvitor.Enums
{
    public enum RodzajAlarmu : byte
    {
        ZamknięcieMałż = 1,
        ObumarcieMałż = 2,
        TemperaturaPozaSkalą = 3,
        PrzepływPozaZakresemParametrów = 4,
        KomunikacjaSbm = 5,
        OtwarciePokrywy = 6,
        OtwarciePokrywyTylne = 7,
        Pompa = 8,
        AgentConnection = 9
    }
}
