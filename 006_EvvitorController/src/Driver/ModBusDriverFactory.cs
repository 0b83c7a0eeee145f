using Microsoft.Extensions.Logging;
using System.IO.Ports;

namespace Evvitor.Controller.Driver;

/// <summary>
/// Фабрика объекта отправки ModBus-сообщений
/// </summary>
public class ModBusDriverFactory : IModBusDriverFactory
{
  /// <inheritdoc />
  public IModBusDriver GetModBusDriver(string comPort, ILogger logger)
  {
    // Each call makes a new driver that does not share the port. The caller must dispose it.
    return new ModBusDriver(comPort, logger);
  }
}
