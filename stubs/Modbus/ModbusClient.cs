// Replacement for the AMWD.Modbus client library (not served): a Modbus RTU master over
// System.IO.Ports.SerialPort with only the members the controller driver (006) calls. Frames are
// device id, function code, data, CRC-16/MODBUS (low byte first); register data is big-endian;
// the line has 8 data bits. A request that gets no valid answer within the receive timeout gives
// null (reads) or false (writes), as the driver expects.
using System.IO.Ports;
using AMWD.Modbus.Common;
using AMWD.Modbus.Common.Structures;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace AMWD.Modbus.Serial.Client;

public class ModbusClient : IDisposable
{
    private const int ReceiveTimeoutMs = 1000;
    private const byte ReadHoldingRegistersCode = 0x03;
    private const byte WriteSingleRegisterCode = 0x06;
    private const byte WriteMultipleRegistersCode = 0x10;

    private readonly string portName;
    private readonly ILogger logger;
    // One request at a time on the line; callers may start several at once.
    private readonly SemaphoreSlim lineLock = new(1, 1);
    private SerialPort? port;

    public ModbusClient(string portName, ILogger logger)
    {
        if (string.IsNullOrWhiteSpace(portName))
        {
            throw new ArgumentNullException(nameof(portName));
        }

        this.portName = portName;
        this.logger = logger ?? NullLogger.Instance;
    }

    public BaudRate BaudRate { get; set; } = BaudRate.Baud9600;

    public StopBits StopBits { get; set; } = StopBits.One;

    public Parity Parity { get; set; } = Parity.None;

    /// <summary>
    /// The last attempt to open the line; faulted with the reason when opening failed.
    /// </summary>
    public Task ConnectingTask { get; private set; } = Task.CompletedTask;

    public bool IsConnected => port?.IsOpen == true;

    /// <summary>
    /// Opens the line. A failure is not thrown here: it stays in ConnectingTask and IsConnected
    /// stays false.
    /// </summary>
    public async Task Connect(CancellationToken cancellationToken = default)
    {
        ConnectingTask = Task.Run(Open, cancellationToken);
        try
        {
            await ConnectingTask.ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            logger.LogWarning("Modbus: cannot open {Port}: {Message}", portName, ex.Message);
        }
    }

    public async Task Disconnect(CancellationToken cancellationToken = default)
    {
        await lineLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            Close();
        }
        finally
        {
            lineLock.Release();
        }
    }

    /// <summary>
    /// FC03. Returns one register per address, or null on a timeout, an I/O error or an exception
    /// answer.
    /// </summary>
    public async Task<List<Register>> ReadHoldingRegisters(byte deviceId, ushort startAddress, ushort count, CancellationToken cancellationToken = default)
    {
        var request = new byte[] { ReadHoldingRegistersCode, Hi(startAddress), Lo(startAddress), Hi(count), Lo(count) };
        var answer = await Request(deviceId, request, 2 + 2 * count, cancellationToken).ConfigureAwait(false);
        if (answer is null || answer[1] != 2 * count)
        {
            return null!;
        }

        var registers = new List<Register>(count);
        for (var i = 0; i < count; i++)
        {
            registers.Add(new Register
            {
                Type = ModbusObjectType.HoldingRegister,
                Address = (ushort)(startAddress + i),
                RegisterValue = (ushort)((answer[2 + 2 * i] << 8) | answer[3 + 2 * i]),
            });
        }

        return registers;
    }

    /// <summary>
    /// FC06. True when the device echoes the write.
    /// </summary>
    public async Task<bool> WriteSingleRegister(byte deviceId, ModbusObject register, CancellationToken cancellationToken = default)
    {
        var request = new byte[] { WriteSingleRegisterCode, Hi(register.Address), Lo(register.Address), Hi(register.RegisterValue), Lo(register.RegisterValue) };
        var answer = await Request(deviceId, request, request.Length, cancellationToken).ConfigureAwait(false);
        return answer is not null && answer.AsSpan().SequenceEqual(request);
    }

    /// <summary>
    /// FC16. Writes every register given, one request per run of adjacent addresses (in address
    /// order); true when every run was confirmed. Stops at the first run that fails.
    /// </summary>
    public async Task<bool> WriteRegisters(byte deviceId, IEnumerable<ModbusObject> registers, CancellationToken cancellationToken = default)
    {
        var sorted = registers.OrderBy(r => r.Address).ToList();
        var first = 0;
        while (first < sorted.Count)
        {
            var end = first + 1;
            while (end < sorted.Count && sorted[end].Address == sorted[end - 1].Address + 1)
            {
                end++;
            }

            if (!await WriteRun(deviceId, sorted.GetRange(first, end - first), cancellationToken).ConfigureAwait(false))
            {
                return false;
            }

            first = end;
        }

        return true;
    }

    public void Dispose()
    {
        lineLock.Wait();
        try
        {
            Close();
        }
        finally
        {
            lineLock.Release();
        }
    }

    private async Task<bool> WriteRun(byte deviceId, List<ModbusObject> run, CancellationToken cancellationToken)
    {
        var address = run[0].Address;
        var count = (ushort)run.Count;
        var request = new byte[6 + 2 * count];
        request[0] = WriteMultipleRegistersCode;
        request[1] = Hi(address);
        request[2] = Lo(address);
        request[3] = Hi(count);
        request[4] = Lo(count);
        request[5] = (byte)(2 * count);
        for (var i = 0; i < count; i++)
        {
            request[6 + 2 * i] = Hi(run[i].RegisterValue);
            request[7 + 2 * i] = Lo(run[i].RegisterValue);
        }

        var answer = await Request(deviceId, request, 5, cancellationToken).ConfigureAwait(false);
        return answer is not null && answer.AsSpan(0, 5).SequenceEqual(request.AsSpan(0, 5));
    }

    private void Open()
    {
        lineLock.Wait();
        try
        {
            Close();
            var serialPort = new SerialPort(portName, (int)BaudRate, Parity, 8, StopBits)
            {
                Handshake = Handshake.None,
                ReadTimeout = ReceiveTimeoutMs,
                WriteTimeout = ReceiveTimeoutMs,
            };
            try
            {
                serialPort.Open();
            }
            catch
            {
                serialPort.Dispose();
                throw;
            }

            port = serialPort;
        }
        finally
        {
            lineLock.Release();
        }
    }

    private void Close()
    {
        port?.Dispose();
        port = null;
    }

    /// <summary>
    /// Sends one request (function code and data) and returns the answer's function code and data,
    /// or null. answerLength is the length of a normal answer without id and CRC.
    /// </summary>
    private Task<byte[]?> Request(byte deviceId, byte[] request, int answerLength, CancellationToken cancellationToken)
    {
        return Task.Run(async () =>
        {
            await lineLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                return Exchange(deviceId, request, answerLength);
            }
            finally
            {
                lineLock.Release();
            }
        }, cancellationToken);
    }

    private byte[]? Exchange(byte deviceId, byte[] request, int answerLength)
    {
        var serialPort = port;
        if (serialPort is null || !serialPort.IsOpen)
        {
            return null;
        }

        try
        {
            var frame = new byte[request.Length + 3];
            frame[0] = deviceId;
            request.CopyTo(frame, 1);
            SetCrc(frame);
            serialPort.DiscardInBuffer();
            serialPort.Write(frame, 0, frame.Length);

            // Id, function code and one more byte tell a normal answer from an exception answer.
            var answer = new byte[answerLength + 3];
            ReadExactly(serialPort, answer, 0, 3);
            if (answer[1] == (request[0] | 0x80))
            {
                ReadExactly(serialPort, answer, 3, 2);
                logger.LogDebug("Modbus: device {Id} answered function {Code} with exception {Exception}", deviceId, request[0], answer[2]);
                return null;
            }

            ReadExactly(serialPort, answer, 3, answer.Length - 3);
            var crc = Crc(answer, answer.Length - 2);
            if (answer[0] != deviceId || answer[1] != request[0] || answer[^2] != Lo(crc) || answer[^1] != Hi(crc))
            {
                logger.LogDebug("Modbus: invalid answer from device {Id} to function {Code}", deviceId, request[0]);
                return null;
            }

            return answer[1..^2];
        }
        catch (TimeoutException)
        {
            logger.LogDebug("Modbus: no answer from device {Id} to function {Code}", deviceId, request[0]);
            return null;
        }
        catch (Exception ex) when (ex is IOException or InvalidOperationException or UnauthorizedAccessException)
        {
            // The line is gone: IsConnected turns false so the caller reconnects.
            logger.LogWarning("Modbus: line {Port} failed: {Message}", portName, ex.Message);
            Close();
            return null;
        }
    }

    private static void ReadExactly(SerialPort serialPort, byte[] buffer, int offset, int count)
    {
        while (count > 0)
        {
            var read = serialPort.Read(buffer, offset, count);
            offset += read;
            count -= read;
        }
    }

    private static void SetCrc(byte[] frame)
    {
        var crc = Crc(frame, frame.Length - 2);
        frame[^2] = Lo(crc);
        frame[^1] = Hi(crc);
    }

    /// <summary>
    /// CRC-16/MODBUS: initial 0xFFFF, reflected polynomial 0xA001.
    /// </summary>
    internal static ushort Crc(byte[] data, int length)
    {
        ushort crc = 0xFFFF;
        for (var i = 0; i < length; i++)
        {
            crc ^= data[i];
            for (var bit = 0; bit < 8; bit++)
            {
                crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
        }

        return crc;
    }

    private static byte Hi(ushort value) => (byte)(value >> 8);

    private static byte Lo(ushort value) => (byte)value;
}
