namespace D77Manager
{
    /// <summary>
    /// イメージリストのアイコン番号
    /// </summary>
    public enum iconType
    {
        DOS_TextFile = 6,   // フォルダー
        SearchFolder = 7,   // 親フォルダー (..)
        HHD_TextFile = 10,  // テキスト
        BasicBin = 13,
        BasicAsc = 14,
        Ascii = 15,
        Machine = 16
    }
}
