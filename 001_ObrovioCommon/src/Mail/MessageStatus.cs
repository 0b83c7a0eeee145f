namespace Obrovio.Common.Mail
{
    /// <summary>
    /// Sending state of a message; NotSaved is 0, the default.
    /// </summary>
    public enum MessageStatus : byte
    {
        NotSaved = 0,
        Sending = 1,
        Sent = 2,
        NotSent = 3,
        // Values from 4 on: the other states the code saves (their numbers in existing
        // databases are not known).
        AddedToQueue = 4,
        Abandoned = 5,
        /// <summary>
        /// A history note about a message, not a sending state.
        /// </summary>
        Result = 6
    }
}
