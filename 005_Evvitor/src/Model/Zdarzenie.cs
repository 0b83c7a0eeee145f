/*
 * One logged event with TypZdarzenia and RodzajZdarzenia enums and a description;
 * CzyWysłanoDoChmury starts false on each new instance.
 */
using Evvitor.Enums;

namespace Evvitor.Model
{
    public class Zdarzenie
    {
        public long Id { get; set; }
        public DateTime DataZdarzenia { get; set; }
        public TypZdarzenia TypZdarzenia { get; set; }
        public RodzajZdarzenia RodzajZdarzenia { get; set; }
        public string Opis { get; set; } 
        public bool CzyWysłanoDoChmury { get; set; } = false;
    }
}
