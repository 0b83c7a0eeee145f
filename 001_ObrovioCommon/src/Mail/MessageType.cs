/*
 * Message channels: e-mail 1, SMS 2, ObrovioSMS 3.
 */
namespace Obrovio.Common.Mail
{
    public enum MessageType
    {
        Mail = 1,
        SMS = 2,
        ObrovioSMS = 3
    }
}
