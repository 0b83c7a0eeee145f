/*
 * Byte states 0 to 2; BrakTestowaniaProgu is 0, the value an unset field holds.
 */
namespace Evvitor
{
    public enum StanProgu : byte
    {
        BrakTestowaniaProgu = 0,
        WskazaniePowyżejProgu = 1,
        WskazaniePoniżejProgu = 2
    }
}
