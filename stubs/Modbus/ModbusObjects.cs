// Replacement for the AMWD.Modbus client library (not served): the object types that the
// controller driver (006) hands to and gets from ModbusClient.
namespace AMWD.Modbus.Common
{
    /// <summary>
    /// The kind of Modbus object; the driver only uses holding registers.
    /// </summary>
    public enum ModbusObjectType
    {
        HoldingRegister,
    }
}

namespace AMWD.Modbus.Common.Structures
{
    /// <summary>
    /// One Modbus object at an address; a register's 16-bit value travels big-endian on the wire.
    /// </summary>
    public class ModbusObject
    {
        public AMWD.Modbus.Common.ModbusObjectType Type { get; set; }

        public ushort Address { get; set; }

        public ushort RegisterValue { get; set; }
    }

    /// <summary>
    /// A register as a read returns it.
    /// </summary>
    public class Register : ModbusObject
    {
    }
}

namespace AMWD.Modbus.Serial
{
    /// <summary>
    /// Line speed; the value is the baud rate.
    /// </summary>
    public enum BaudRate
    {
        Baud9600 = 9600,
    }
}
