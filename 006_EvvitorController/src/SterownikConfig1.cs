/*
 * Holds the settings Sterownik reads: the serial port, device id, retry counts and waits for
 * connecting and for register operations, and the register-52 pin numbers of the lamp, buzzer,
 * pump and valve outputs.
 */
namespace Evvitor.Controller
{
    public class SterownikConfig1 : ISterownikConfig, ISterownikPinsLogicConfig
    {
        public string ComPort { get; set; }
        public byte DeviceId { get; set; }
        public int ConnectRetryCountBeforeFailure { get; set; }
        public int ConnectWaitMs { get; set; }
        public int ReadRetryCountBeforeFailure { get; set; }
        public int ReadWaitMs { get; set; }
        public int LampModBusPin { get; set; }
        public int BuzzerModBusPin { get; set; }
        public int PumpModBusPin { get; set; }
        public int ValveModBusPin { get; set; }
        public bool ReversePumpPinState { get; set; }
        public bool ReverseFrontLidPinState { get; set; }
        public bool ReverseBackLidPinState { get; set; }
    }
}
