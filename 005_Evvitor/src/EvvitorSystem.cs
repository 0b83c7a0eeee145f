/*
 * Program-wide constants. Because they are const fields, their values are copied into each
 * assembly that uses them, so changing one means rebuilding those assemblies.
 */
namespace Evvitor
{
    public static class EvvitorSystem
    {
        public const int IloscKanalowMalzy = 8;
        public const int IloscStopniAlarmuZamkniecia = 4;
        public const int IloscStopniAlarmuObumarcia = 4;
        public const short ProgZamkniecia = 0;
        public const short ProgOtwarcia = 100;
        public const int DatabaseVersion = 3;

        public const string CloudUrl = "https://cloud.example";
    }
}
