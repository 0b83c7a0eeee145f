/*
 * Defines an exception type derived from ApplicationException with the standard constructors,
 * which forward a message, an inner exception or serialization data to the base class.
 */
using System;

namespace Obrovio.Common.Security
{
    public class SaltParseException : System.ApplicationException
    {

        public SaltParseException() { }
        public SaltParseException(string message) : base(message) { }
        public SaltParseException(string message, Exception inner) : base(message, inner) { }
        protected SaltParseException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

    }
}
