/*
 * Describes the first controller type: its SetConfig clears all three reverse-pin flags and stores
 * its Value, 0, as the controller type.
 */
namespace Evvitor.Config.Controllers
{
    class OldController : IControllerType
    {
		public string Name { get { return "Wersja 1"; } }

		public int Value { get { return 0; } }

		public void SetConfig(SterownikConfig config)
        {
			config.ReversePumpPinState = false;
			config.ReverseFrontLidPinState = false;
			config.ReverseBackLidPinState = false;
			config.ControllerType = Value;
		}

		public override string ToString()
		{
			return Name;
		}

		public static implicit operator int(OldController d)
		{
			return d.Value;
		}
	}
}
