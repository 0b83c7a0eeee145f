/*
 * Plain per-channel record holding ClamIndex, a Z minimum and maximum, and an offset.
 */
namespace Evvitor.Model
{
    public class ClamChannelConfig
    {
        public int ClamIndex { get; set; }
        public short ZMinValue { get; set; }
        public short ZMaxValue { get; set; }
        public short Offset { get; set; }
    }
}
