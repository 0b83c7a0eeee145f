/*
 * Wraps a serial Modbus client from AMWD.Modbus behind IModBusDriver. The line settings are fixed
 * when the object is constructed, and connection, read and write calls go straight through to the
 * one client it owns. A caller builds it with a port name and a logger, then connects and reads or
 * writes holding registers by device id. Disposing it releases the client.
 */
using AMWD.Modbus.Common;
using AMWD.Modbus.Common.Structures;
using AMWD.Modbus.Serial;
using AMWD.Modbus.Serial.Client;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace Evvitor.Controller.Driver;

internal class ModBusDriver : IModBusDriver, IDisposable
{
  #region fields
  /// <summary>
  /// The owned client: every member forwards to it, and Dispose releases it and sets it to null.
  /// </summary>
  private ModbusClient modbusClient;

  #endregion

  #region constructor

  /// <summary>
  /// Konstruktor ModbusClient
  /// </summary>
  public ModBusDriver(string comPort, ILogger logger)
  {
    var baudRate = BaudRate.Baud9600;
    var stopBits = StopBits.One;
    var parity = Parity.None;
    // The port name and logger go to the client constructor. Baud 9600, one stop bit and no parity
    // are then set on the client, before any call to Connect can run.
    modbusClient = new ModbusClient(comPort, logger);
    modbusClient.BaudRate = baudRate;
    modbusClient.StopBits = stopBits;
    modbusClient.Parity = parity;
  }

  #endregion

  #region implementation of IModBusDriver

  /// <inheritdoc />
  public Task ConnectingTask => modbusClient.ConnectingTask;

  /// <inheritdoc />
  public bool IsConnected => modbusClient.IsConnected;

  /// <inheritdoc />
  public Task Connect(CancellationToken cancellationToken = default) => modbusClient.Connect(cancellationToken);

  /// <inheritdoc />
  public Task Disconnect(CancellationToken cancellationToken = default) => modbusClient.Disconnect(cancellationToken);

  /// <inheritdoc />
  public Task<List<Register>> ReadHoldingRegisters(byte deviceId, ushort startAddress, ushort count, CancellationToken cancellationToken = default)
    => modbusClient.ReadHoldingRegisters(deviceId, startAddress, count, cancellationToken);

  /// <inheritdoc />
  public Task<bool> WriteHoldingRegister(byte deviceId, ushort address, ushort valueToWrite, CancellationToken cancellationToken = default)
  {
    // WriteSingleRegister takes a ModbusObject rather than a bare address and value, so the pair
    // is wrapped here with type HoldingRegister.
    var reg = new ModbusObject()
    {
      Address = address,
      Type = ModbusObjectType.HoldingRegister,
      RegisterValue = valueToWrite,
    };
    return modbusClient.WriteSingleRegister(deviceId, reg, cancellationToken);
  }

  /// <inheritdoc />
  public Task<bool> WriteRegisters(byte deviceId, IEnumerable<ModbusObject> registers, CancellationToken cancellationToken = default)
  {
    return modbusClient.WriteRegisters(deviceId, registers, cancellationToken);
  }

  #endregion

  #region IDisposable Support

  public void Dispose()
  {
    // The null check and the reset below make a second Dispose call do nothing.
    if (modbusClient != null)
    {
      modbusClient.Dispose();
      modbusClient = null;
    }
  }

  #endregion
}
