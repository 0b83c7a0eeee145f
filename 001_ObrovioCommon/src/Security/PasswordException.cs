/*
 * Exception carrying only a message, with no inner exception.
 */
using System;

namespace Obrovio.Common.Security
{
    public class PasswordException : Exception
    {
        public PasswordException(string message) : base(message) { }
    }
}
