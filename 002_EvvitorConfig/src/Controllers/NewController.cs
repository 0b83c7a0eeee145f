namespace Evvitor.Config.Controllers
{
	/// <summary>
	/// Controller version with stored value 1. It differs from version 1 only in reversing the back
	/// lid pin.
	/// </summary>
	class NewController : IControllerType
	{
		public string Name { get { return "Wersja 2"; } }

		public int Value { get { return 1; } }

		public void SetConfig(SterownikConfig config)
		{
			config.ReversePumpPinState = false;
			config.ReverseFrontLidPinState = false;
			//  It was changed in Evvitor sterownik 2 to drive rear lid 
			//  into the opposite state
			config.ReverseBackLidPinState = true;
			// This is written last, after the pin flags that belong to this version.
			config.ControllerType = Value;
		}

		public override string ToString()
		{
			return Name;
		}

		public static implicit operator int(NewController d)
		{
			return d.Value;
		}
	}
}
