/*
 * Keeps controller connection and pin settings as values under the HKLM Evvitor Agent key, shared
 * with LoggerConfig, and flushes the key after every write. Each getter reads the value fresh and
 * falls back to a built-in default when it is absent; InitDefaults writes those same defaults,
 * except ComPort, which reads as empty when absent but is set to COM5. The reverse-pin flags and
 * ControllerType are not set by InitDefaults; an IControllerType's SetConfig writes them.
 */
using Microsoft.Win32;
using System;

namespace Evvitor.Config
{
    public class SterownikConfig : IDisposable
    {
        private RegistryKey agentKey;

        public SterownikConfig()
        {
			agentKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evvitor\Agent");
        }

        /// <summary>
        /// Reopens the key, then writes ten settings, each setter flushing as it goes; like the
        /// constructor, this needs write access to HKLM.
        /// </summary>
        internal void InitDefaults()
        {
            if (agentKey != null)
            {
                agentKey.Close();
                agentKey.Dispose();
                agentKey = null;
            }

            agentKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evvitor\Agent");
            ComPort = "COM5";
            ConnectRetryCountBeforeFailure = 10;
            ConnectWaitMs = 400;
            DeviceId = 1;
            ReadRetryCountBeforeFailure = 3;
            ReadWaitMs = 400;
            LampModBusPin = 10;
            PumpModBusPin = 9;
            BuzzerModBusPin = 11;
            ValveModBusPin = 8;
        }

        public string ComPort
        {
            get
            {
                object value = agentKey.GetValue("ComPort");
                return (value ?? string.Empty).ToString();
            }
            set
            {
                agentKey.SetValue("ComPort", value);
                agentKey.Flush();
            }
        }

        public int ConnectRetryCountBeforeFailure
        {
            get
            {
                Object value = agentKey.GetValue("ConnectRetryCountBeforeFailure");
                // The stored value must be a DWORD, since the cast unboxes an int; a value of
                // another registry kind throws InvalidCastException.
                return (int)(value ?? 10);
            }
            set
            {
                // An int without an explicit kind is written as a DWORD, matching what the getter
                // unboxes.
                agentKey.SetValue("ConnectRetryCountBeforeFailure", value);
                agentKey.Flush();
            }
        }

        public int ConnectWaitMs
        {
            get
            {
                Object value = agentKey.GetValue("ConnectWaitMs");
                return (int)(value ?? 400);
            }
            set
            {
                agentKey.SetValue("ConnectWaitMs", value);
                agentKey.Flush();
            }
        }

		public byte DeviceId
		{
			get
			{
				Object value = agentKey.GetValue("DeviceId");
				// Convert.ToByte turns the stored DWORD into a byte, so a stored number above 255
				// throws OverflowException.
				return Convert.ToByte(value ?? 1);
			}
			set
			{
				// Stored as a DWORD although the property is a byte; e.g. DeviceId = 1 writes the
				// DWORD 1.
				agentKey.SetValue("DeviceId", value, RegistryValueKind.DWord);
				agentKey.Flush();
			}
		}

		public int ReadRetryCountBeforeFailure
		{
			get
			{
				Object value = agentKey.GetValue("ReadRetryCountBeforeFailure");
				return (int)(value ?? 3);
			}
			set
			{
				agentKey.SetValue("ReadRetryCountBeforeFailure", value, RegistryValueKind.DWord);
				agentKey.Flush();
			}
		}

		public int ReadWaitMs
		{
			get
			{
				Object value = agentKey.GetValue("ReadWaitMs");
				return (int)(value ?? 400);
			}
			set
			{
				agentKey.SetValue("ReadWaitMs", value);
				agentKey.Flush();
			}
		}

		public int LampModBusPin
		{
			get
			{
				Object value = agentKey.GetValue("LampModBusPin");
				// Default 10 here matches the LampModBusPin value InitDefaults writes.
				return (int)(value ?? 10);
			}
			set
			{
				agentKey.SetValue("LampModBusPin", value, RegistryValueKind.DWord);
				agentKey.Flush();
			}
		}
		public int BuzzerModBusPin
		{
			get
			{
				Object value = agentKey.GetValue("BuzzerModBusPin");
				return (int)(value ?? 11);
			}
			set
			{
				agentKey.SetValue("BuzzerModBusPin", value, RegistryValueKind.DWord);
				agentKey.Flush();
			}
		}

		public int PumpModBusPin
		{
			get
			{
				Object value = agentKey.GetValue("PumpModBusPin");
				return (int)(value ?? 9);
			}
			set
			{
				agentKey.SetValue("PumpModBusPin", value, RegistryValueKind.DWord);
				agentKey.Flush();
			}
		}

		public int ValveModBusPin
		{
			get
			{
				Object value = agentKey.GetValue("ValveModBusPin");
				return (int)(value ?? 8);
			}
			set
			{
				agentKey.SetValue("ValveModBusPin", value, RegistryValueKind.DWord);
				agentKey.Flush();
			}
		}

		public bool ReversePumpPinState
		{
			get
			{
				// Any positive stored number reads as true; zero, a negative number or an absent
				// value read as false.
				var value = (int)(agentKey.GetValue("ReversePumpPinState") ?? 0);
				if (value > 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				// Written as 1 or 0 so the getter's positive test maps it back, e.g. true -> 1 ->
				// true.
				int value_to_set = value ? 1 : 0;
				agentKey.SetValue("ReversePumpPinState", value_to_set, RegistryValueKind.DWord);
				agentKey.Flush();
			}
		}

		public bool ReverseFrontLidPinState
		{
			get
			{
				var value = (int)(agentKey.GetValue("ReverseFrontLidPinState") ?? 0);
				if (value > 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				int value_to_set = value ? 1 : 0;
				agentKey.SetValue("ReverseFrontLidPinState", value_to_set, RegistryValueKind.DWord);
				agentKey.Flush();
			}
		}

		public bool ReverseBackLidPinState
		{
			get
			{
				var value = (int)(agentKey.GetValue("ReverseBackLidPinState") ?? 0);
				if (value > 0)
				{
					return true;
				}
				return false;
			}
			set
			{
				int value_to_set = value ? 1 : 0;
				agentKey.SetValue("ReverseBackLidPinState", value_to_set, RegistryValueKind.DWord);
				agentKey.Flush();
			}
		}

        public int ControllerType
		{
			get
			{
				Object value = agentKey.GetValue("ControllerType");
				// Absent reads as 0, the number OldController stores; NewController stores 1.
				return (int)(value ?? 0);
			}
			set
			{
				agentKey.SetValue("ControllerType", value, RegistryValueKind.DWord);
				agentKey.Flush();
			}
		}

		public void Dispose()
        {
            if (agentKey != null)
            {
                // After this the key is null, so no property may be used again.
                agentKey.Dispose();
                agentKey = null;
            }
        }
    }
}
