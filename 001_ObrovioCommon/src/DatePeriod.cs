/*
 * Byte-sized period units numbered as single bits from 1 for Milisecond to 128 for Quarter, with
 * Year as 255, the byte value with every bit set.
 */
namespace Obrovio.Common
{
    public enum DatePeriod : byte
    {
        Milisecond = 1,
        Second = 1 << 1,
        Minute = 1 << 2,
        Hour = 1 << 3,
        Day = 1 << 4,
        Week = 1 << 5,
        Month = 1 << 6,
        Quarter = 1 << 7,
        Year = 255
    }
}
