/*
 * Keeps the controller connection and pin settings in the same registry key as the agent settings.
 * They are the COM port name, device id, connect and read retry counts with their wait times,
 * Modbus pin numbers for the lamp, buzzer, pump and valve, and three flags that invert pin states.
 * Every getter falls back to a default when its value is missing, and every setter flushes right
 * away. Value names come from nameof, so renaming a property loses its stored value. InitDefaults
 * reopens the key with CreateSubKey and writes the numeric defaults, leaving the port and the
 * three flags unset.
 */
using Evvitor.Controller;
using Microsoft.Win32;
using System.Text.Json;

namespace Evvitor.Agent.Service.Config
{
    /// <summary>
    /// konfiguracja połączenia ze sterownikiem
    /// </summary>
    ///<remarks>
    /// PRZEDROSTEK W REJESTRZE: HKLM\SOFTWARE\Evvitor
    /// </remarks>
    public class SterownikConfig : ISterownikConfig, ISterownikPinsLogicConfig, IDisposable
    {
        private RegistryKey? agentKey;

        public SterownikConfig()
        {
            agentKey = Registry.LocalMachine.OpenSubKey(AgentConfig.AgentRegistryKey);
        }

        internal void InitDefaults()
        {
            agentKey?.Close();
            agentKey?.Dispose();
            agentKey = null;

            // CreateSubKey gives a writable handle, which the setters called next need.
            agentKey = Registry.LocalMachine.CreateSubKey(AgentConfig.AgentRegistryKey);

            BuzzerModBusPin = 11;
            ConnectRetryCountBeforeFailure = 10;
            ConnectWaitMs = 400;
            DeviceId = 1;
            LampModBusPin = 10;
            PumpModBusPin = 9;
            ReadRetryCountBeforeFailure = 3;
            ReadWaitMs = 400;
            ValveModBusPin = 8;
        }
        public string ComPort
        {
            // Returns an empty string until a port is saved, since InitDefaults writes none.
            get => (agentKey!.GetValue(nameof(ComPort)) ?? string.Empty).ToString()!;
            set
            {
                agentKey!.SetValue(nameof(ComPort), value);
                agentKey.Flush();
            }
        }

        /// <summary>
        /// ilość powtórzeń nieudanych zapytań
        /// </summary>
        public int ConnectRetryCountBeforeFailure
        {
            get => (int)(agentKey!.GetValue(nameof(ConnectRetryCountBeforeFailure)) ?? 10);
            set
            {
                // SetValue with no kind stores an int as REG_DWORD, the same as the setters that
                // name the kind, so the getter's int cast holds.
                agentKey!.SetValue(nameof(ConnectRetryCountBeforeFailure), value);
                agentKey.Flush();
            }
        }

        /// <summary>
        /// czas oczekiwania w milisekundach
        /// </summary>
        public int ConnectWaitMs
        {
            get => (int)(agentKey!.GetValue(nameof(ConnectWaitMs)) ?? 400);
            set
            {
                agentKey!.SetValue(nameof(ConnectWaitMs), value);
                agentKey.Flush();
            }
        }

        /// <summary>
        /// identyfikator urzadzenia
        /// </summary>
        public byte DeviceId
        {
            // Convert.ToByte accepts the boxed int from the registry but throws OverflowException
            // outside 0..255; a stored 300, for example, throws.
            get => Convert.ToByte(agentKey!.GetValue(nameof(DeviceId)) ?? 1);
            set
            {
                // The byte widens into a DWORD, so a value written through this setter always lies
                // in 0..255.
                agentKey!.SetValue(nameof(DeviceId), value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }

        /// <summary>
        /// ilość powtórzeń nieudanych zapytań
        /// </summary>
        public int ReadRetryCountBeforeFailure
        {
            get => (int)(agentKey!.GetValue(nameof(ReadRetryCountBeforeFailure)) ?? 3);
            set
            {
                agentKey!.SetValue(nameof(ReadRetryCountBeforeFailure), value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }

        /// <summary>
        /// czas oczekiwania w milisekundach
        /// </summary>
        public int ReadWaitMs
        {
            get => (int)(agentKey!.GetValue(nameof(ReadWaitMs)) ?? 400);
            set
            {
                agentKey!.SetValue(nameof(ReadWaitMs), value);
                agentKey.Flush();
            }
        }

        public int LampModBusPin
        {
            // These fallbacks match InitDefaults: lamp 10, buzzer 11, pump 9, valve 8.
            get => (int)(agentKey!.GetValue(nameof(LampModBusPin)) ?? 10);
            set
            {
                agentKey!.SetValue(nameof(LampModBusPin), value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }

        public int BuzzerModBusPin
        {
            get => (int)(agentKey!.GetValue(nameof(BuzzerModBusPin)) ?? 11);
            set
            {
                agentKey!.SetValue(nameof(BuzzerModBusPin), value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }
        public int PumpModBusPin
        {
            get => (int)(agentKey!.GetValue(nameof(PumpModBusPin)) ?? 9);
            set
            {
                agentKey!.SetValue(nameof(PumpModBusPin), value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }
        public int ValveModBusPin
        {
            get => (int)(agentKey!.GetValue(nameof(ValveModBusPin)) ?? 8);
            set
            {
                agentKey!.SetValue(nameof(ValveModBusPin), value, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }

        public bool ReversePumpPinState
        {
            get
            {
                // A missing value means not reversed. Any positive DWORD counts as true, while
                // zero, or a DWORD with the top bit set that reads back negative, counts as false.
                int rps = (int)(agentKey!.GetValue(nameof(ReversePumpPinState)) ?? 0);
                return rps > 0;
            }
            set
            {
                int v = value ? 1 : 0; // jeżeli ma być true, to zapisz 1, w przeciwnym razie zapisz 0
                agentKey!.SetValue(nameof(ReversePumpPinState), v, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }
        public bool ReverseFrontLidPinState
        {
            get
            {
                int rps = (int)(agentKey!.GetValue(nameof(ReverseFrontLidPinState)) ?? 0);
                return rps > 0;
            }
            set
            {
                int v = value ? 1 : 0; // jeżeli ma być true, to zapisz 1, w przeciwnym razie zapisz 0
                agentKey!.SetValue(nameof(ReverseFrontLidPinState), v, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }
        public bool ReverseBackLidPinState
        {
            get
            {
                int rps = (int)(agentKey!.GetValue(nameof(ReverseBackLidPinState)) ?? 0);
                return rps > 0;
            }
            set
            {
                int v = value ? 1 : 0; // jeżeli ma być true, to zapisz 1, w przeciwnym razie zapisz 0
                agentKey!.SetValue(nameof(ReverseBackLidPinState), v, RegistryValueKind.DWord);
                agentKey.Flush();
            }
        }

        /// <summary>
        /// After this, every property throws, since each one dereferences the handle with the !
        /// operator.
        /// </summary>
        public void Dispose()
        {
            if (agentKey != null)
            {
                agentKey.Dispose();
                agentKey = null;
            }
        }
    }
}
