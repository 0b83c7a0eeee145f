namespace Evvitor.Controller;


/// <summary>
/// Each flag marks a pin whose LOW level, rather than HIGH, switches its device on or open.
/// </summary>
public interface ISterownikPinsLogicConfig
{
    /// <summary>
    /// Poziom LOW uruchamia pompę.
    /// </summary>
    public bool ReversePumpPinState { get; set; }

    /// <summary>
    /// Poziom LOW otwiera przednią klapę.
    /// </summary>
    public bool ReverseFrontLidPinState { get; set; }

    /// <summary>
    /// Poziom LOW otwiera tylną klapę.
    /// </summary>
    public bool ReverseBackLidPinState { get; set; }
}
