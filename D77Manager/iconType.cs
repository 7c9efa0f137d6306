namespace D77Manager
{
    /// <summary>
    /// イメージリストのアイコン番号
    /// </summary>
    public enum iconType
    {
        /// <summary>
        /// Values are image list indexes and must match the icon order there.
        /// </summary>
        Folder = 6,         // フォルダー
        ParentFolder = 7,   // 親フォルダー (..)
        TextFile = 10,      // テキスト
        BasicBin = 13,
        BasicAsc = 14,
        Ascii = 15,
        Machine = 16
    }
}
