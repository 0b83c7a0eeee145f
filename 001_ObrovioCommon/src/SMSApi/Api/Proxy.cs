/*
 * Sends form data to a URI and returns the response as a stream, optionally with one file stream
 * or several named file streams.
 */
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;


namespace SMSApi.Api
{
    public interface Proxy
    {
        Stream Execute(string uri, NameValueCollection data);
        Stream Execute(string uri, NameValueCollection data, Stream file);
        Stream Execute(string uri, NameValueCollection data, Dictionary<string, Stream> files);
    }
}
