namespace Evvitor.Controller.Driver;

using AMWD.Modbus.Common.Structures;
using Evvitor.Controller.ModBus;

public interface IModBusDriver {
  public System.Threading.Tasks.Task ConnectingTask { get; }

  public bool IsConnected { get; }

  /// <summary>
  /// Connecting is asynchronous; ConnectingTask exposes the attempt in progress so callers can
  /// await it instead of starting another.
  /// </summary>
  public System.Threading.Tasks.Task Connect(
    System.Threading.CancellationToken cancellationToken = default
  );

  public System.Threading.Tasks.Task Disconnect(
    System.Threading.CancellationToken cancellationToken = default
  );

  public void Dispose();

  /// <summary>
  /// Reads count consecutive holding registers from startAddress on the device with deviceId,
  /// returning one Register per address.
  /// </summary>
  public System.Threading.Tasks.Task<
    System.Collections.Generic.List<Register>
  > ReadHoldingRegisters(
    byte deviceId,
    ushort startAddress,
    ushort count,
    System.Threading.CancellationToken cancellationToken = default
  );

  /// <summary>
  /// The Function Code 06 (Write Single Register) writes a single holding register in a remote device.
  /// </summary>
  /// <returns>Returns a value <see langword="True"/> if write was successful, otherwise <see langword="False"/>.</returns>
  public System.Threading.Tasks.Task<bool> WriteHoldingRegister(
    byte deviceId,
    ushort address,
    ushort valueToWrite,
    System.Threading.CancellationToken cancellationToken = default
  );

  /// <summary>
  /// The Function Code 16 (Write Multiple Registers) writes block consisting of contiguous registers in a remote device.
  /// </summary>
  /// <returns>Returns a value <see langword="True"/> if write was successful, otherwise <see langword="False"/>.</returns>
  public System.Threading.Tasks.Task<bool> WriteRegisters(
    byte deviceId,
    System.Collections.Generic.IEnumerable<ModbusObject> registers,
    System.Threading.CancellationToken cancellationToken = default
  );
}
