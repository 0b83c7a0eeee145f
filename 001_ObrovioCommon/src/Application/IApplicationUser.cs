/*
 * Describes the current caller: user id and name, client IP as text and as an int, and the request
 * URL.
 */
namespace Obrovio.Common.Application
{
    public interface IApplicationUser
    {
        int UserId { get; }

        string UserName { get; }

        string ClientIp { get; }

        int ClientIpv4 { get; }

        string RequestUrl { get; }
    }
}
