/*
 * Maps header names to values in a serializable string dictionary. The indexer keyed by
 * HttpRequestHeader uses the enum member name, so ContentType is stored under "ContentType", not
 * "Content-Type".
 */
using System;
using System.Net;
using Obrovio.Common.Communication.Messaging;

namespace Obrovio.Common.Communication.WebCalls
{
    [Serializable]
    public class WebHeadersCollection : SerializableDictionary<string, string>
    {
        public string this[HttpRequestHeader header]
        {
            get { return base[header.ToString()]; }
            set { base[header.ToString()] = value; }
        }
    }
}
