/*
 * Attribute carrying one boolean flag, set in its constructor and exposed as Value.
 */
using System;

namespace Obrovio.Common.Mail
{
    public class EncodeHtmlAttribute : Attribute
    {
        public bool Value { get; set; }
        public EncodeHtmlAttribute(bool value)
        {
            Value = value;
        }
    }
}
