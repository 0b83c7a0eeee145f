/*
 * Upper-cases an HTTP method name invariantly and parses it into HttpMethod; when the parse fails,
 * TryParse leaves the enum's zero value.
 */
namespace Obrovio.Common.Enums
{
    public struct HttpMethodUtils
    {

        public static HttpMethod GetHttpMethod(string method)
        {
            HttpMethod httpMethod = HttpMethod.NotSet;
            System.Enum.TryParse(method.ToUpperInvariant(), out httpMethod);

            return httpMethod;
        }
    }
}
