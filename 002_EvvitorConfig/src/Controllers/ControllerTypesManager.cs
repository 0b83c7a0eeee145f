/*
 * Holds the shared list of controller types, one OldController and one NewController, built on
 * first read and reused by every later caller.
 */
namespace Evvitor.Config.Controllers
{
    static class ControllerTypesManager
    {
        static IControllerType[] _allSupportedControllers;
        internal static IControllerType[] AllSupportedControllers {
            get
            {
                if(_allSupportedControllers == null)
                {
                    _allSupportedControllers = new IControllerType[] { new OldController(), new NewController() };
                }
                return _allSupportedControllers;
            }
        }
    }
}
