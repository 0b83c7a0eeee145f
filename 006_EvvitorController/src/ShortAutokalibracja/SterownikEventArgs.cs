/*
 * Carries the message text for Sterownik's OnLogDebug and OnLogTrace events.
 */
namespace Evvitor.Controller.ShortAutokalibracja;

public class SterownikEventArgs : EventArgs
{
    public string? Message { get; set; }
}
