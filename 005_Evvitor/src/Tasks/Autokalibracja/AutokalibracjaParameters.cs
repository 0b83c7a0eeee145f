using System;
using Obrovio.Common;
using Obrovio.Common.Tasks;

namespace Evvitor.Tasks.Autokalibracja
{
    /// <summary>
    /// Klasa odpowiadająca za parametry do uruchomienia autokalibracji
    /// </summary>
    public class AutokalibracjaParameters : ITaskDescriptor
    {
        /// <summary>
        /// ID Agenta, na którym ma zostać przeprowadzona autokalibracja
        /// </summary>
        public int IdAgenta { get; set; }

        /// <summary>
        /// Nazwa kanału, na którym ma zostać przeprowadzona autokalibracja
        /// </summary>
        public string NazwaKanalu { get; set; }

        /// <summary>
        /// Data rozpoczęcia autokalibracji
        /// </summary>
        public DateTime DataRozpoczenia { get; set; }

        /// <summary>
        /// Data zakończenia autokalibracji
        /// </summary>
        public DateTime DataZakonczenia { get; set; }

        /// <summary>
        /// Always valid, so any deserialized parameter set is accepted without checking the dates
        /// or the channel.
        /// </summary>
        public bool IsValid => true;

        /// <summary>
        /// The JSON string produced here is what AutokalibracjaParameters_Get reads back through
        /// the factory.
        /// </summary>
        public string SerializeToString()
        {
            return JSONHelper.Serialize(this);
        }

        internal static AutokalibracjaParameters AutokalibracjaParameters_Get(string json)
        {
            return JSONHelper.Deserialize<AutokalibracjaParameters>(json);
        }
    }
}
