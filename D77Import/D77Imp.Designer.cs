namespace D77Import {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class D77Imp {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal D77Imp() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("D77Import.D77Imp", typeof(D77Imp).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型付けされたこのリソース クラスを使用して、すべての resource lookup のスレッド カレント UI カルチャをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   d77file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string D77FileName {
            get {
                return ResourceManager.GetString("D77FileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [input-file] に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string InputFileName {
            get {
                return ResourceManager.GetString("InputFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Completed normally. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NormalEnd {
            get {
                return ResourceManager.GetString("NormalEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disk image number n in the D77 file (default 0) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Opt0 {
            get {
                return ResourceManager.GetString("Opt0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Import as raw binary without conversion に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OptB {
            get {
                return ResourceManager.GetString("OptB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (without /B, text or binary is detected automatically) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OptB2 {
            get {
                return ResourceManager.GetString("OptB2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Remove the extension from host file names に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OptE {
            get {
                return ResourceManager.GetString("OptE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   List the files on the disk image (wildcards allowed) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OptF {
            get {
                return ResourceManager.GetString("OptF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CP/M: binary files in Intel HEX format に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OptH {
            get {
                return ResourceManager.GetString("OptH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   List the disk images in the D77 file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OptL {
            get {
                return ResourceManager.GetString("OptL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Text files: /N adds, /-N removes line numbers ("n '") に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OptN {
            get {
                return ResourceManager.GetString("OptN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OS-9: binary files in Motorola S format に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OptS {
            get {
                return ResourceManager.GetString("OptS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Import every host file that matches input-file (wildcards allowed) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OptW {
            get {
                return ResourceManager.GetString("OptW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [file-in-image] に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OutputFileName {
            get {
                return ResourceManager.GetString("OutputFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Imports files into a D77 disk image (F-BASIC, OS-9, CP/M, FLEX, MS-DOS). に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OverView {
            get {
                return ResourceManager.GetString("OverView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Default options can be set with DefaultOptions in D77IMP.exe.config. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Supple {
            get {
                return ResourceManager.GetString("Supple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Syntax error (too many parameters). に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string SyntaxError {
            get {
                return ResourceManager.GetString("SyntaxError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The disk image is not formatted. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string UnformatDisk {
            get {
                return ResourceManager.GetString("UnformatDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unknown disk format. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string UnknownFormat {
            get {
                return ResourceManager.GetString("UnknownFormat", resourceCulture);
            }
        }
    }
}
