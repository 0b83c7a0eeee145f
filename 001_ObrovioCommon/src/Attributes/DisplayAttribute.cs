/*
 * Attribute that carries a settable integer Order, which is 0 unless set.
 */
using System;

namespace Obrovio.Common.Attributes
{
    public class DisplayAttribute : Attribute
    {
        public DisplayAttribute()
        {

        }

        public Int32 Order { get; set; }
    }
}
