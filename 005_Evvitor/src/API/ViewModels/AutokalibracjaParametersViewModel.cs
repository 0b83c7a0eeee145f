/*
 * Names one channel of one agent for an autocalibration request.
 */
namespace Evvitor.API.ViewModels
{
   public class AutokalibracjaParametersViewModel
    {
        public int IdAgenta { get; set; }
        public int NumerKanalu { get; set; }
    }
}
