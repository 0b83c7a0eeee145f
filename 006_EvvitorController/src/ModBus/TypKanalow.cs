namespace Evvitor.Controller.ModBus;

/// <summary>
/// The measurement type of a channel.
/// </summary>
public enum TypKanalow : byte {
  /// <summary>
  /// Zero is the first value and the default of an uninitialised TypKanalow field.
  /// </summary>
  Małż = 0,

  /// <summary>
  /// Temperatura
  /// </summary>
  Temperatura = 1,

  /// <summary>
  /// Ciśnienie
  /// </summary>
  Ciśnienie = 2,

  /// <summary>
  /// Przepływ
  /// </summary>
  Przepływ = 3,

  /// <summary>
  /// Inny typ kanału
  /// </summary>
  Inne = 4,
}
