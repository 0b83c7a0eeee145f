// Plain stand-in for the controller device that the agent drives over Modbus RTU (006
// ShortAutokalibracja/Sterownik.cs). It is not the device: it answers FC03, FC06 and FC16 for
// its device id from a bank of 529 holding registers laid out as the driver reads them, and keeps
// what is written; it measures nothing. Tests can host it in-process on one end of a pty pair and
// change registers through the indexer, or write them over the line.
//   0       average raw value      1..16  channel raw values (1..8 mussels, 9 thermometer, 10 flowmeter)
//   17      average percent (never 255, or the agent drops the reading)
//   18..33  channel percents (255 = channel off)
//   34..49  channel status words
//   51      inputs: bit n-1 = lid sensor on channel n (1 = open)
//   52      outputs W (valve 8, pump 9, lamp 10, buzzer 11; valve, lamp and buzzer are on at 0):
//           stored as written, read back with its two bytes swapped
//   256+8k  channel k settings: P1MAX, P1MIN, P2MAX, P2MIN, ZMAX, ZMIN, OFFSET, type word
//           (low byte: 0 mussel, 1 temperature, 3 flow, 4 other; high byte bit 7: active)
//   392     parameters (403 = Modbus address)
//   512..528 version text, two ASCII characters per register, high byte first
using System.IO.Ports;
using AMWD.Modbus.Serial.Client;

namespace Stubs.Controller;

public sealed class ControllerStandIn : IDisposable
{
    public const int RegisterCount = 529;
    public const int OutputsRegister = 52;
    public const int SettingsStart = 256;
    public const int ParametersStart = 392;
    public const int VersionStart = 512;

    private readonly ushort[] registers = new ushort[RegisterCount];
    private readonly SerialPort port;
    private readonly byte deviceId;
    private Thread? thread;
    private volatile bool stopping;

    public ControllerStandIn(string portName, byte deviceId)
    {
        this.deviceId = deviceId;
        // A pause of this length ends a partly received frame.
        port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 50 };
        SetStartingValues();
    }

    /// <summary>
    /// A register as stored; the outputs register holds W as written.
    /// </summary>
    public ushort this[int address]
    {
        get { lock (registers) { return registers[address]; } }
        set { lock (registers) { registers[address] = value; } }
    }

    /// <summary>
    /// False once the line is gone (the other end closed) or the stand-in is disposed.
    /// </summary>
    public bool Serving => thread?.IsAlive == true;

    public void Start()
    {
        port.Open();
        thread = new Thread(Serve) { IsBackground = true, Name = "Controller stand-in" };
        thread.Start();
    }

    public void Dispose()
    {
        stopping = true;
        thread?.Join();
        port.Dispose();
    }

    /// <summary>
    /// Eight mussel channels at 50..85 %, a thermometer on channel 9, a flowmeter on channel 10,
    /// channels 11..16 off, lids closed, all outputs off.
    /// </summary>
    private void SetStartingValues()
    {
        for (var k = 1; k <= 8; k++)
        {
            registers[k] = (ushort)(500 + 40 * (k - 1));
            registers[17 + k] = (ushort)(50 + 5 * (k - 1));
            SetChannelSettings(k, zmax: 900, zmin: 100, type: 0x8000);
        }

        registers[0] = 640;
        registers[17] = 67;
        registers[9] = 200;
        SetChannelSettings(9, zmax: 1000, zmin: 0, type: 0x8001);
        registers[10] = 50;
        SetChannelSettings(10, zmax: 1000, zmin: 0, type: 0x8003);
        for (var k = 11; k <= 16; k++)
        {
            registers[17 + k] = 255;
            SetChannelSettings(k, zmax: 0, zmin: 0, type: 0x0004);
        }

        SetChannelSettings(0, zmax: 900, zmin: 100, type: 0x8000);
        registers[OutputsRegister] = (1 << 8) | (1 << 10) | (1 << 11);
        registers[ParametersStart + 11] = deviceId;
        var version = "STAND-IN 1.0";
        for (var i = 0; i < version.Length; i++)
        {
            registers[VersionStart + i / 2] |= (ushort)(version[i] << (i % 2 == 0 ? 8 : 0));
        }
    }

    private void SetChannelSettings(int channel, ushort zmax, ushort zmin, ushort type)
    {
        var start = SettingsStart + 8 * channel;
        registers[start] = 80;
        registers[start + 1] = 20;
        registers[start + 2] = 90;
        registers[start + 3] = 10;
        registers[start + 4] = zmax;
        registers[start + 5] = zmin;
        registers[start + 6] = 0;
        registers[start + 7] = type;
    }

    private void Serve()
    {
        var frame = new List<byte>();
        try
        {
            while (!stopping)
            {
                int next;
                try
                {
                    next = port.ReadByte();
                }
                catch (TimeoutException)
                {
                    frame.Clear();
                    continue;
                }

                frame.Add((byte)next);
                var length = FrameLength(frame);
                if (length < 0)
                {
                    frame.Clear();
                    port.DiscardInBuffer();
                }
                else if (frame.Count == length)
                {
                    var answer = Answer(frame.ToArray());
                    frame.Clear();
                    if (answer is not null)
                    {
                        port.Write(answer, 0, answer.Length);
                    }
                }
            }
        }
        catch (Exception ex) when (!stopping)
        {
            Console.Error.WriteLine($"Controller stand-in: line {port.PortName} lost: {ex.Message}");
        }
    }

    /// <summary>
    /// The whole request's length once its header tells it, 0 while not yet known, -1 for a
    /// function this stand-in does not know.
    /// </summary>
    private static int FrameLength(List<byte> frame)
    {
        if (frame.Count < 2)
        {
            return 0;
        }

        return frame[1] switch
        {
            0x03 or 0x06 => 8,
            0x10 => frame.Count < 7 ? 0 : 9 + frame[6],
            _ => -1,
        };
    }

    /// <summary>
    /// The answer frame, or null where the device stays silent (another id, a bad CRC).
    /// </summary>
    private byte[]? Answer(byte[] request)
    {
        if (request[0] != deviceId || ModbusClient.Crc(request, request.Length - 2) != (request[^2] | (request[^1] << 8)))
        {
            return null;
        }

        var function = request[1];
        var address = (request[2] << 8) | request[3];
        var value = (request[4] << 8) | request[5];
        List<byte> answer = [deviceId, function];
        lock (registers)
        {
            switch (function)
            {
                case 0x03:
                    if (value < 1 || value > 125)
                    {
                        return Exception(function, 3);
                    }

                    if (address + value > RegisterCount)
                    {
                        return Exception(function, 2);
                    }

                    answer.Add((byte)(2 * value));
                    for (var a = address; a < address + value; a++)
                    {
                        var register = registers[a];
                        if (a == OutputsRegister)
                        {
                            register = (ushort)((register << 8) | (register >> 8));
                        }

                        answer.Add((byte)(register >> 8));
                        answer.Add((byte)register);
                    }

                    break;
                case 0x06:
                    if (address >= RegisterCount)
                    {
                        return Exception(function, 2);
                    }

                    registers[address] = (ushort)value;
                    answer.AddRange(request[2..6]);
                    break;
                default:
                    if (value < 1 || value > 123 || request[6] != 2 * value)
                    {
                        return Exception(function, 3);
                    }

                    if (address + value > RegisterCount)
                    {
                        return Exception(function, 2);
                    }

                    for (var i = 0; i < value; i++)
                    {
                        registers[address + i] = (ushort)((request[7 + 2 * i] << 8) | request[8 + 2 * i]);
                    }

                    answer.AddRange(request[2..6]);
                    break;
            }
        }

        return WithCrc(answer);
    }

    private byte[] Exception(byte function, byte code) => WithCrc([deviceId, (byte)(function | 0x80), code]);

    private static byte[] WithCrc(List<byte> frame)
    {
        var crc = ModbusClient.Crc(frame.ToArray(), frame.Count);
        frame.Add((byte)crc);
        frame.Add((byte)(crc >> 8));
        return frame.ToArray();
    }
}
