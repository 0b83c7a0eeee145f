/*
 * Controller type with a display name, stored number and config writer.
 */
namespace Evvitor.Config.Controllers
{
    interface IControllerType
    {
		string Name { get; }
		int Value { get; }
		void SetConfig(SterownikConfig config);
	}
}
