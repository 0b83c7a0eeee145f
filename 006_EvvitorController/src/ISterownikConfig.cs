namespace Evvitor.Controller;

/// <summary>
/// Serial line and Modbus settings for one controller.
/// </summary>
public interface ISterownikConfig : ISterownikPinsLogicConfig
{
  /// <summary>
  /// Имя порта, к которому подключен контроллер
  /// </summary>
  string ComPort { get; set; }

  /// <summary>
  /// Количество повторных соединений с устройством, перед сообщением об ошибке
  /// </summary>
  int ConnectRetryCountBeforeFailure { get; set; }

  /// <summary>
  /// Время ожидания соединения с устройством, в мс
  /// </summary>
  int ConnectWaitMs { get; set; }

  /// <summary>
  /// ModBus-адрес устройства
  /// </summary>
  byte DeviceId { get; set; }

  /// <summary>
  /// Количество повторных попыток считывания ответа от ModBus-устройства, перед сообщением об ошибке
  /// </summary>
  int ReadRetryCountBeforeFailure { get; set; }

  /// <summary>
  /// Время ожидания ответа от ModBus-устройства, в мс
  /// </summary>
  int ReadWaitMs { get; set; }
  /// <summary>
  /// These pin numbers are read only through the pin logic.
  /// </summary>
  int LampModBusPin { get; set; }
  int BuzzerModBusPin { get; set; }
  int PumpModBusPin { get; set; }
  int ValveModBusPin { get; set; }
}
