namespace D77Library
{
    /// <summary>
    /// F-BASIC のファイルタイプ (0:BASIC, 1:データ, 2:機械語)
    /// </summary>
    public enum FileType : byte
    {
        /// <summary>
        /// The byte value is the type code itself, so casting a raw byte yields the member.
        /// </summary>
        BSC = 0x00,
        ASC = 0x01,
        BIN = 0x02
    }

    /// <summary>
    /// アスキー/バイナリ区別 (0x00:バイナリ, 0xFF:アスキー)
    /// </summary>
    public enum BinaryType : byte
    {
        NOR = 0x00
    }

    /// <summary>
    /// テープのファイルモード
    /// </summary>
    public enum FileMode : byte
    {
        NOR = 0x00
    }
}
