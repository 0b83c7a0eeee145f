using System;
using System.Buffers.Binary;
using System.Xml.Serialization;

namespace Obrovio.Common.DAL
{
    //Identifies a row version. Uniqueness is guaranteed only for row that have the same RowVersion.ColumnMapping (columns returned)
    public struct RowVersion
    {
        //Creates an Empty version
        public static readonly RowVersion Empty = new RowVersion(0);

        /// <summary>
        /// A value of 0 is the same as Empty, so IsEmpty is also true for a version built from 0.
        /// </summary>
        public RowVersion(ulong value)
        {
            _value = value;
        }

        //Get RowVersion from binary value, ie as Timestamp (SQL)
        public RowVersion(byte[] binaryValue)
        {
            // Reads the first 8 bytes as big-endian, e.g. 00 00 00 00 00 00 07 D1 gives 2001.
            // Fewer than 8 bytes, or null, throws; extra bytes are ignored.
            _value = BinaryPrimitives.ReadUInt64BigEndian(binaryValue);
        }

        //Get RowVersion from binaryValue represented with base64 encoding
        //Can be used to create instance from web client
        public RowVersion(string base64StrVersion)
        {
            // Invalid base64 throws FormatException, and the decoded data must be at least 8
            // bytes.
            var binary = Convert.FromBase64String(base64StrVersion);
            _value = BinaryPrimitives.ReadUInt64BigEndian(binary);
        }

        //Creates a RowVersion from SQL value
        public RowVersion(object objSqlValue)
        {
            // Anything that is not a byte array, DBNull included, gives the Empty version instead
            // of throwing.
            if (objSqlValue is byte[])
            {
                var rowVersion = (byte[])objSqlValue;
                _value = BinaryPrimitives.ReadUInt64BigEndian(rowVersion);
            }
            else
                _value = 0;
        }


        private readonly ulong _value;

        // Exposes value stored in this object
        public ulong Value
        {
            get { return _value; }
        }

        //Exposes value as binary for SQL usage
        [XmlIgnore]
        public byte[] BinaryValue
        {
            get { return _value.ToBytesBigEndian(); }
        }

        //Gets whether is an empty version
        [XmlIgnore]
        public bool IsEmpty
        {
            get { return _value == 0; }
        }

        //Implicit cast to ulong to make easier for use
        public static implicit operator ulong(RowVersion ver)
        {
            return ver._value;
        }

        //Gets a String representing the version in decimal format
        public override string ToString()
        {
            // Prints the decimal value, e.g. "V:2001", not the base64 or binary form.
            return "V:" + _value;
        }

        //W override Equals and GetHashCode to make compatible with operators and descendants
        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        //W override Equals and GetHashCode to make compatible with operators
        public override bool Equals(object obj)
        {
            if (obj is RowVersion)
            {
                var other = (RowVersion)obj;
                return _value.Equals(other._value);
            }
            // A boxed ulong with the same value counts as equal, matching the implicit conversion.
            // Equality is not symmetric with ulong.Equals.
            if (obj is ulong)
                return _value.Equals((ulong)obj);

            return base.Equals(obj);
        }

        public static implicit operator RowVersion(ulong value)
        {
            return new RowVersion(value);
        }

        public static bool operator ==(RowVersion rv1, RowVersion rv2)
        {
            return rv1._value == rv2._value;
        }

        public static bool operator !=(RowVersion rv1, RowVersion rv2)
        {
            return rv1._value != rv2._value;
        }

        public static bool operator >(RowVersion rv1, RowVersion rv2)
        {
            // Ordering compares the numeric value, the same order as big-endian comparison of the
            // binary form.
            return rv1._value > rv2._value;
        }

        public static bool operator <(RowVersion rv1, RowVersion rv2)
        {
            return rv1._value < rv2._value;
        }

        public static bool operator >=(RowVersion rv1, RowVersion rv2)
        {
            return rv1._value >= rv2._value;
        }

        public static bool operator <=(RowVersion rv1, RowVersion rv2)
        {
            return rv1._value <= rv2._value;
        }
    }
}
