/*
 * Produces random values of the built-in numeric types by filling a byte array from one shared
 * cryptographic generator and reinterpreting the bytes with BitConverter. Because every byte is
 * non-zero, zero and other patterns that need a zero byte never appear.
 */
using System;
using System.Security.Cryptography;

namespace Obrovio.Common {
public static class RandomNumberGenerator {
        /// <summary>
        /// Created once and used by every method below.
        /// </summary>
        private static readonly System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create();

        /// <summary>
        /// GetNonZeroBytes fills each byte with a value from 1 to 255. A 2-byte result can
        /// therefore never be 0, and values such as 0x0100, which need a zero byte, never occur.
        /// </summary>
        private static byte[] GetRandomNonZeroBytes(int length) {
            byte[] array = new byte[length];
            random.GetNonZeroBytes(array);
            return array;
        }

        public static short GetInt16() {
            byte[] array = GetRandomNonZeroBytes(2);
            return BitConverter.ToInt16(array, 0);
        }

        public static ushort GetUInt16() {
            byte[] array = GetRandomNonZeroBytes(2);
            return BitConverter.ToUInt16(array, 0);
        }

        public static short GetNegativeInt16() {
            byte[] array = GetRandomNonZeroBytes(2);
            short data = BitConverter.ToInt16(array, 0);
            // The value is never zero, so only positive values are flipped and the result is
            // always negative. short.MinValue has no positive counterpart and is returned
            // unchanged; the Int32 and Int64 variants below follow the same rule.
            if (data > 0) return (short)(-1 * data);
            return data;
        }

        public static int GetInt32() {
            byte[] array = GetRandomNonZeroBytes(4);
            return BitConverter.ToInt32(array, 0);
        }

        public static uint GetUInt32() {
            byte[] array = GetRandomNonZeroBytes(4);
            return BitConverter.ToUInt32(array, 0);
        }

        public static int GetNegativeInt32() {
            byte[] array = GetRandomNonZeroBytes(4);
            int data = BitConverter.ToInt32(array, 0);
            if (data > 0) return -1 * data;
            return data;
        }

        public static long GetInt64() {
            byte[] array = GetRandomNonZeroBytes(8);
            return BitConverter.ToInt64(array, 0);
        }

        public static ulong GetUInt64() {
            byte[] array = GetRandomNonZeroBytes(8);
            return BitConverter.ToUInt64(array, 0);
        }

        public static long GetNegativeInt64() {
            byte[] array = GetRandomNonZeroBytes(8);
            long data = BitConverter.ToInt64(array, 0);
            if (data > 0) return -1 * data;
            return data;
        }

        public static float GetFloat() {
            byte[] array = GetRandomNonZeroBytes(4);
            // The four bytes are read as IEEE single-precision bits, so results range over every
            // magnitude and may be NaN or infinity, not a value in a fixed interval.
            return BitConverter.ToSingle(array, 0);
        }

        public static double GetDouble() {
            byte[] array = GetRandomNonZeroBytes(8);
            return BitConverter.ToDouble(array, 0);
        }

        public static decimal GetDecimal() {
            byte[] array = GetRandomNonZeroBytes(16);
            // Hands sixteen non-zero bytes to the ToDecimal extension, starting at offset 0.
            return array.ToDecimal(0);
        }
    }
}
