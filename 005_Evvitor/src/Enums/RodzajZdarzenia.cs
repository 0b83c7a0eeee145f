/*
 * Only the first member is numbered. It is 1, and each later member adds one, ending at 23 for the
 * last member. Inserting a member in the middle would shift every value after it.
 */
namespace Evvitor.Enums
{
    public enum RodzajZdarzenia : byte
    {
        UtrataŁącznościZKontrolerem = 1,
        UtrataŁącznościZChmurą,
        OtwarcieMałży,
        ZamknięcieMałży,
        WymianaOsobnika,
        Alarmy,
        PoczątekAutokalibracji,
        KoniecAutokalibracji,
        WłączenieAgenta,
        WyłączenieAgenta,
        OtwarcieObudowy,
        ZamknięcieObudowy,
        WyłączenieKanału,
        NawiązaniePołączeniaZChmurą,
        TemperaturaPozaSkalą,
        TemperaturaWNormie,
        PrzepływPozaSkalą,
        PrzepływWNormie,
        WłączeniePompy,
        WyłączeniePompy,
        WłączenieKanału,
        PrzekroczenieProguOdpięcia,
        NawiązaniePołączeniaZKontrolerem
    }
}
