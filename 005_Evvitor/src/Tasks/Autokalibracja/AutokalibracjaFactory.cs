/*
 * Task factory for autokalibracja. GetTask hands out a fresh AutokalibracjaTask on each call. The
 * parameter and result descriptors are rebuilt from their JSON text through the internal static
 * getters, while the total result stays a plain string descriptor. GetTaskName builds a display
 * name from the agent id and the channel name.
 */
using Evvitor.Tasks.Autokalibracja;
using Obrovio.Common.Tasks;

namespace Evvitor.Tasks.Autokalibracja
{
    /// <summary>
    /// Fabryka generująca zmienne dla klasy AutokalibracjaTask
    /// </summary>
    public class AutokalibracjaFactory : ITaskFactory
    {
        /// <summary>
        /// Metoda pobierająca klasę AutokalibracjaTask
        /// </summary>
        /// <param name="executionContext"></param>
        /// <returns></returns>
        public ITask GetTask(TaskExecutionContext executionContext)
        {
            return new AutokalibracjaTask();
        }

        public ITaskDescriptor GetTaskParametersDescriptor(string taskDescriptionStr)
        {
            return AutokalibracjaParameters.AutokalibracjaParameters_Get(taskDescriptionStr);
        }

        public ITaskDescriptor GetTaskResultDescriptor(string taskDescriptionStr)
        {
            return AutokalibracjaResults.AutokalibracjaResults_Get(taskDescriptionStr);
        }

        public ITaskDescriptor GetTotalTaskResultDescriptor(string taskDescriptionStr)
        {
            return new DefaultStringDescriptor(taskDescriptionStr);
        }

        public static string GetTaskName(AutokalibracjaParameters parameters)
        {
            // Null parameters still produce a name, with both placeholders left empty.
            return $"Autokalibracja Agenta:{parameters?.IdAgenta}, Kanalu:{parameters?.NazwaKanalu}";
        }
    }
}
