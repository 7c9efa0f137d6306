/*
 * Gives each disk operating system a byte code; the listed codes vary only in their upper four
 * bits.
 */
namespace D77Library
{
    /// <summary>
    /// ディスクのOS (FormatType の上位4ビット)
    /// </summary>
    public enum OS : byte
    {
        FBASIC = 0x00,
        OS9 = 0x10,
        CPM = 0x20,
        FLEX = 0x30,
        MSDOS = 0x40,
        UNKNOWN = 0x80,
        /// <summary>
        /// 0xFF also sets the lower four bits, unlike every other code here.
        /// </summary>
        UNFORMAT = 0xFF
    }
}
