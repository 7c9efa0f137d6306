/*
 * Bit masks for enabling menu, context-menu and toolbar items. Each item gets the bit for its
 * position counting from 1, with separators skipped. A value that combines several bits covers a
 * group of neighbouring items in one mask.
 */
namespace D77Manager
{
    /// <summary>
    /// メニュー・コンテキストメニュー・ツールバーの有効ビット
    /// (区切り線を除いた項目の並び順に 1, 2, 4, ...)
    /// </summary>
    public static class GUI
    {
        public static class Menu
        {
            public static class File
            {
                public const int New = 1;
                public const int Open = 2;
                /// <summary>
                /// 64 and 128 are the seventh and eighth bits, so by the position rule Recent and
                /// Exit are the seventh and eighth File items.
                /// </summary>
                public const int Recent = 64;
                public const int Exit = 128;
            }

            public static class Edit
            {
                /// <summary>
                /// 7 = 1 + 2 + 4, the first three Edit items enabled or disabled together.
                /// </summary>
                public const int CopyMoveDel = 7;
                public const int Rename = 8;
                public const int MkDir = 16;
                public const int CnvFBas = 32;
                public const int ChgAddr = 64;
                public const int SelAll = 128;
            }

            public static class View
            {
                public const int Layout = 1;
                public const int Sort = 2;
                /// <summary>
                /// 8 is the fourth bit, so Dump is the fourth View item.
                /// </summary>
                public const int Dump = 8;
                public const int Property = 16;
            }

            public static class Disk
            {
                public const int Add = 1;
                public const int Format = 2;
                public const int Protect = 4;
                public const int Up = 8;
                public const int Down = 16;
            }

            public static class Tool
            {
                public const int Text = 1;
                public const int Binary = 2;
                public const int Disk = 4;
            }

            public static class Import
            {
                public const int Disk = 1;
                public const int File = 2;
            }

            public static class Export
            {
                public const int Disk = 1;
                public const int File = 2;
            }
        }

        public static class Context
        {
            public static class Disk
            {
                public const int Add = 1;
                /// <summary>
                /// 14 = 2 + 4 + 8, the three items that follow Add.
                /// </summary>
                public const int CopyMoveDel = 14;
                public const int Rename = 16;
                /// <summary>
                /// 128 and 256 are the eighth and ninth bits, so Up and Down are the eighth and
                /// ninth items of this context menu.
                /// </summary>
                public const int Up = 128;
                public const int Down = 256;
                public const int Close = 512;
                public const int Property = 1024;
            }

            public static class File
            {
                public const int Open = 1;
                /// <summary>
                /// The same 14 = 2 + 4 + 8, here the three items after Open.
                /// </summary>
                public const int CopyMoveDel = 14;
                public const int Rename = 16;
                public const int Format = 32;
                public const int MkDir = 64;
                public const int Property = 128;
            }
        }

        public static class Tool
        {
            public const int New = 1;
            public const int Open = 2;
            public const int Reload = 4;
            public const int Save = 8;
            /// <summary>
            /// 15 = 1 + 2 + 4 + 8, which is New, Open, Reload and Save combined.
            /// </summary>
            public const int NewOpenReloadSave = 15;
            /// <summary>
            /// 112 = 16 + 32 + 64, the three toolbar bits that follow Save.
            /// </summary>
            public const int CopyMoveDel = 112;
            public const int TextView = 128;
            public const int DumpView = 256;
            public const int DiskImp = 512;
            public const int FileImp = 1024;
            public const int DiskExp = 2048;
            /// <summary>
            /// 4096 is the thirteenth bit, the last toolbar item with a constant here.
            /// </summary>
            public const int FileExp = 4096;
        }
    }
}
