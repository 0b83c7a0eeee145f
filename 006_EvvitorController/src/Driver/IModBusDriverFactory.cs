/*
 * Declares a factory that supplies an IModBusDriver for a given comPort and logger.
 */
namespace Evvitor.Controller.Driver;


public interface IModBusDriverFactory {
  public IModBusDriver GetModBusDriver(
    string comPort,
    Microsoft.Extensions.Logging.ILogger logger
  );
}
