/*
 * Result descriptor for the autokalibracja task that holds no data. It serializes itself through
 * JSONHelper, always reports IsValid, and the factory rebuilds it from JSON text through the
 * internal getter.
 */
using Obrovio.Common;
using Obrovio.Common.Tasks;

namespace Evvitor.Tasks.Autokalibracja
{
    /// <summary>
    /// Klasa odpowiadająca za wyniki autokalibracji
    /// </summary>
    public class AutokalibracjaResults : ITaskDescriptor
    {
        public bool IsValid => true;

        public string SerializeToString()
        {
            return JSONHelper.Serialize(this);
        }

        internal static AutokalibracjaResults AutokalibracjaResults_Get(string json)
        {
            return JSONHelper.Deserialize<AutokalibracjaResults>(json);
        }
    }
}
