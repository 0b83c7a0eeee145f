/*
 * An unsigned whole number of any size, kept as a string of decimal digits, with comparison and
 * arithmetic done digit by digit on those strings the way it is done by hand. Values come from
 * digit strings, uint or ulong, and convert back to uint, ulong or string. Modulo by a BigInteger
 * splits long numbers into chunks so that each step divides a number of limited size.
 */
using System;
using System.Numerics;

namespace Obrovio.Common.Validation
{
	
	internal struct BigUIntNumber 
	{
        /// <summary>
        /// Decimal digits with leading zeros stripped by the string constructor; the ordering
        /// operators compare lengths first and depend on that.
        /// </summary>
        private string _num;

        /// <summary>
        /// Null or empty gives "0", any non-digit character throws InvalidCastException, and
        /// leading zeros are removed, so "007" is stored as "7".
        /// </summary>
        internal BigUIntNumber(string number)
        {
            if (!string.IsNullOrEmpty(number))
            {
                foreach (var j in number)
                {
                    if (!Char.IsDigit(j))
                        throw new InvalidCastException();
                }

                _num = number;
                while (_num.StartsWith("0"))
                    _num = _num.Remove(0, 1);
            }
            else _num = "0";
        }


        internal BigUIntNumber(ulong number)
        {
            _num = number.ToString();
        }

        internal BigUIntNumber(uint number)
        {
            _num = number.ToString();
        }

        public static implicit operator BigUIntNumber(ulong number)
        {
            return new BigUIntNumber(number);
        }

        public static implicit operator BigUIntNumber(uint number)
        {
            return new BigUIntNumber(number);
        }

        /// <summary>
        /// uint.Parse throws OverflowException when the digits exceed the uint range; the ulong
        /// conversion below behaves the same for ulong.
        /// </summary>
        public static explicit operator uint(BigUIntNumber number)
        {
            return uint.Parse(number._num);
        }

        public static explicit operator ulong(BigUIntNumber number)
        {
            return ulong.Parse(number._num);
        }

        /// <summary>
        /// A value counts as true in a condition only when it equals 1; every other value, 0
        /// included, is false.
        /// </summary>
        public static bool operator true(BigUIntNumber number)
        {
            return number == new BigUIntNumber(1);
        }

        public static bool operator false(BigUIntNumber number)
        {
            return number != new BigUIntNumber(1);
        }

        public static implicit operator string(BigUIntNumber number)
        {
            return number._num;
        }

        /// <summary>
        /// A cast from an object that is not a BigUIntNumber throws and is caught, so such objects
        /// compare as unequal.
        /// </summary>
        public override bool Equals(object o)
        {
            try
            {
                return (this == (BigUIntNumber) o);
            }
            catch
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return _num;
        }

        public static bool operator ==(BigUIntNumber num1,
                                       BigUIntNumber num2)
        {
            return num1._num == num2._num;
        }

        public static bool operator !=(BigUIntNumber num1,
                                       BigUIntNumber num2)
        {
            return num1._num != num2._num;
        }

        /// <summary>
        /// A longer digit string is the larger number; for equal lengths the first differing digit
        /// from the left decides, e.g. 129 &gt; 128 at the last digit, and equal strings give
        /// false.
        /// </summary>
        public static bool operator >(BigUIntNumber num1,
                                       BigUIntNumber num2)
        {
            if (num1._num.Length == num2._num.Length)
            {
                int a, b;
                for (int i = 0; i < num2._num.Length; i++)
                {
                    a = System.Convert.ToInt32(num1._num[i]);
                    b = System.Convert.ToInt32(num2._num[i]);
                    if (a != b)
                        return a > b;
                }

                return false;
            }
            return num1._num.Length > num2._num.Length;
        }

        public static bool operator <(BigUIntNumber num1,
                                       BigUIntNumber num2)
        {
            if (num1._num.Length == num2._num.Length)
            {
                int a, b;
                for (int i = 0; i < num2._num.Length; i++)
                {
                    a = System.Convert.ToInt32(num1._num[i]);
                    b = System.Convert.ToInt32(num2._num[i]);
                    if (a != b)
                        return a < b;
                }

                return false;
            }
            return num1._num.Length < num2._num.Length;
        }

        public static bool operator >=(BigUIntNumber num1,
                                       BigUIntNumber num2)
        {
            if (num1._num.Length == num2._num.Length)
            {
                int a, b;
                for (int i = 0; i < num2._num.Length; i++)
                {
                    a = System.Convert.ToInt32(num1._num[i]);
                    b = System.Convert.ToInt32(num2._num[i]);
                    if (a != b)
                        return a > b;
                }
                return num1 == num2;
            }
            return num1._num.Length > num2._num.Length;
        }

        public static bool operator <=(BigUIntNumber num1,
                                        BigUIntNumber num2)
        {
            if (num1._num.Length == num2._num.Length)
            {
                int a, b;
                for (int i = 0; i < num2._num.Length; i++)
                {
                    a = System.Convert.ToInt32(num1._num[i]);
                    b = System.Convert.ToInt32(num2._num[i]);
                    if (a != b)
                        return a < b;
                }
                return num1 == num2;
            }
            return num1._num.Length < num2._num.Length;
        }

        /// <summary>
        /// Adds from the rightmost digits with a carry. Example 95 + 7: 5+7=12 writes 2 and carries
        /// 1, then 9+0+1=10 writes 0 and carries 1, and the final carry is put in front, giving
        /// 102.
        /// </summary>
        public static BigUIntNumber operator +(BigUIntNumber num1,
                                                BigUIntNumber num2)
        {
            int a, b, num, plus;
            string max, min;

            if (num1._num.Length >= num2._num.Length)
            {
                max = num1._num;
                min = num2._num;
            }
            else
            {
                max = num2._num;
                min = num1._num;
            }

            plus = 0;
            string result = string.Empty;
            for (a = max.Length - 1; a >= 0; a--)
            {
                // Subtracting '0' from a char gives its digit value, e.g. '7' gives 7.
                b = max[a] - '0';
                // Position in the shorter string that lines up with position a of the longer one
                // when both are aligned on the right; a negative index means the shorter number
                // has no digit there, so 0 is used.
                if (min.Length - 1 - (max.Length - 1 - a) >= 0)
                    num = min[min.Length - 1 - (max.Length - 1 - a)] - '0';
                else
                    num = 0;
                int s = b + num + plus;
                int snum;
                if (s > 9)
                {
                    snum = s%10;
                    s = (s - snum)/10;
                }
                else
                {
                snum = s;
                    s = 0;
                }

                result = result.Insert(0, snum.ToString());
                plus = s;
            }
            if (plus > 0) result = result.Insert(0, plus.ToString());
            return new BigUIntNumber(result);
        }


        /// <summary>
        /// Subtracts with borrowing. If num1 has fewer digits than num2 the answer is 0, and a
        /// borrow left after the last digit also gives 0, so differences below zero come out as
        /// zero. Example 100 - 1: 0-1 writes 9 and borrows, 0-0-1 writes 9 and borrows, 1-1 writes
        /// 0, and the string 099 is stored as 99.
        /// </summary>
        public static BigUIntNumber operator -(BigUIntNumber num1,
                                                BigUIntNumber num2)
        {
            int a, b, num, plus;
            string max, min;

            if (num1._num.Length >= num2._num.Length)
            {
                max = num1._num;
                min = num2._num;
            }
            else
            {
                return new BigUIntNumber(0);
            }

            plus = 0;
            string result = string.Empty;
            for (a = max.Length - 1; a >= 0; a--)
            {
                b = max[a] - '0';
                if (min.Length - 1 - (max.Length - 1 - a) >= 0)
                    num = min[min.Length - 1 - (max.Length - 1 - a)] - '0';
                else
                    num = 0;
                int s = b - plus - num;
                int snum;
                if (s < 0)
                {
                    snum = 10 + s;
                    plus = 1;
                }
                else
                {
                    snum = s;
                    plus = 0;
                }

                result = result.Insert(0, snum.ToString());
            }
            if (plus > 0) return new BigUIntNumber(0);
            return new BigUIntNumber(result);
        }


        /// <summary>
        /// Long multiplication: each digit of the shorter number times the whole longer number
        /// gives a partial product, shifted left by appending zeros for its position, and the
        /// partial products are then summed with +. Example 12 * 3 yields one partial product, 36.
        /// </summary>
        public static BigUIntNumber operator *(BigUIntNumber num1,
                                                BigUIntNumber num2)
        {
            int a, b, num, snum, plus;
            string max, min;

            if (num1._num.Length >= num2._num.Length)
            {
                max = num1._num;
                min = num2._num;
            }
            else
            {
                max = num2._num;
                min = num1._num;
            }

            plus = 0;
            string result;
            BigUIntNumber year;
            BigUIntNumber[] otherresult = new BigUIntNumber[min.Length];
            int i;
            for (a = min.Length - 1; a >= 0; a--)
            {
                // Digits are read as values here as well, e.g. '3' becomes 3.
                b = num = min[a] - '0';
                plus = 0;
                result = string.Empty;
                for (i = max.Length - 1; i >= 0; i--)
                {
                    b = max[i] - '0';
                    snum = num*b + plus;
                    if (snum > 9)
                    {
                        int j = snum%10;
                        plus = (snum - j)/10;
                        snum = j;
                    }
                    else
                        plus = 0;
                    result = result.Insert(0, snum.ToString());
                }
                if (plus > 0) result = result.Insert(0, plus.ToString());
                // Appends one zero for each place the digit sits from the right end, e.g. the tens
                // digit of min gets one zero.
                for (i = 0; i < min.Length - 1 - a; i++)
                    result += "0";

                otherresult[a] = new BigUIntNumber(result);
            }

            year = new BigUIntNumber(0);

            for (a = 0; a < otherresult.Length; a++)
                year += otherresult[a];

            return year;
        }


        /// <summary>
        /// Remainder of num1 divided by num2; a num2 of zero makes BigInteger throw
        /// DivideByZeroException.
        /// </summary>
        public static BigUIntNumber operator %(BigUIntNumber num1,
                                                System.Numerics.BigInteger num2)
        {
            System.Numerics.BigInteger num, mod;
            string nst, mst;
            int j, l;

            // Chunk size: the digit count of ulong.MaxValue, 20, minus the digits of num2. A
            // carried remainder is smaller than num2, so remainder plus chunk stays near 20
            // digits; numbers shorter than 20 digits fit in a ulong and are reduced in one step
            // below.
            int max = (UInt64.MaxValue.ToString().Length) - num2.ToString().Length;

            if (num1._num.Length < UInt64.MaxValue.ToString().Length)
            {
                num = (ulong) num1;
                mod = (num%num2);
                return new BigUIntNumber(mod.ToString());
            }

            j = 0;
            mst = string.Empty;

            while (true)
            {
                if ((j + max) < num1._num.Length)
                    l = j + max;
                else
                    l = num1._num.Length;

                // Puts the remainder from the previous chunk in front of the next digits, as in
                // long division. Example: 25 digits with num2 = 7 uses chunks of 19; the first 19
                // digits give remainder r, then r followed by the last 6 digits gives the answer.
                nst = mst + num1._num.Substring(j, l - j);

                j += max;

                num = System.Numerics.BigInteger.Parse(nst);

                mod = (num%num2);

                // A zero remainder adds nothing in front of the next chunk.
                if (mod > 0)
                    mst = mod.ToString();
                else
                    mst = string.Empty;

                // Stops once the chunk start has moved past the end of the digits and returns the
                // last remainder.
                if (j > num1._num.Length)
                    return new BigUIntNumber(mod.ToString());
            }
        }
    }
}
