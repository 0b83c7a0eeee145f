/*
 * Task body for autokalibracja: execution records Autokalibracja_OK as the result code and returns
 * it as a short, without reading the context or the parameters.
 */
using Obrovio.Common.DAL.Paging;
using Obrovio.Common.Tasks;

namespace Evvitor.Tasks.Autokalibracja
{
    /// <summary>
    /// Klasa odpowiadająca za zadania autokalibracji
    /// </summary>
    public class AutokalibracjaTask : TaskBase<AutokalibracjaParameters, AutokalibracjaResults, DefaultStringDescriptor>
    {
        protected override int ExecuteTaskInternal(TaskExecutionContext context)
        {
            resultCode = AutokalibracjaCodes.Autokalibracja_OK;

            return (short)resultCode;
        }

        private AutokalibracjaCodes? resultCode;
    }
}
