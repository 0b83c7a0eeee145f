/*
 * HTTP request methods, with NotSet = 0 as the value of an unassigned field and the methods
 * numbered 1 to 9.
 */
namespace Obrovio.Common.Enums
{
    public enum HttpMethod
    {
        NotSet = 0,
        GET = 1,
        HEAD = 2,
        POST = 3,
        OPTIONS = 4,
        PUT = 5,
        DELETE = 6,
        TRACE = 7,
        CONNECT = 8,
        PATCH = 9
    }
}
