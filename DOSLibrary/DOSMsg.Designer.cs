namespace DOSLibrary {
    using System;
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder により自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して ResGen を実行し直すか、
    // Visual Studio でプロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class DOSMsg {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DOSMsg() {
        }
        
        /// <summary>
        ///   このクラスで使用されるキャッシュ済みの ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DOSLibrary.DOSMsg", typeof(DOSMsg).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドし、
        ///   すべてリソース ケースにこの厳密に型指定されたリソース クラスを使用して検索の
        ///   リソース ルックアップします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   チェックサムエラーが見つかりました に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string BadCheckSum {
            get {
                return ResourceManager.GetString("BadCheckSum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定されたイメージの記録形式と一致しません に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string BadDiskType {
            get {
                return ResourceManager.GetString("BadDiskType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定されたハンドルが間違っています に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string BadFileDescriptor {
            get {
                return ResourceManager.GetString("BadFileDescriptor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルの記録形式が不正です に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string BadFileFormat {
            get {
                return ResourceManager.GetString("BadFileFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルのアクセスモードが不正です に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string BadFileMode {
            get {
                return ResourceManager.GetString("BadFileMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   管理情報または分割情報が壊れています に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string BadFileStructure {
            get {
                return ResourceManager.GetString("BadFileStructure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォーマット形式が不正です に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string BadFormatType {
            get {
                return ResourceManager.GetString("BadFormatType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   管理ファイル名が不正です に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string BadVolumeDescriptor {
            get {
                return ResourceManager.GetString("BadVolumeDescriptor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   デバイスI/Oエラー に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string DeviceIOError {
            get {
                return ResourceManager.GetString("DeviceIOError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ルートディレクトリが満杯です に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string DirectoryFull {
            get {
                return ResourceManager.GetString("DirectoryFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイル数が多すぎます に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string DirectoryNotFull {
            get {
                return ResourceManager.GetString("DirectoryNotFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   すでにディレクトリのエントリが存在しています に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string DirectoryUnmatch {
            get {
                return ResourceManager.GetString("DirectoryUnmatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   媒体の空き領域がありません に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string DiskFull {
            get {
                return ResourceManager.GetString("DiskFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルがすでに登録されています に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string FileAlreadyExists {
            get {
                return ResourceManager.GetString("FileAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   1つのファイルが320ページを超えています に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string FileExtentOverFlow {
            get {
                return ResourceManager.GetString("FileExtentOverFlow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルが見つからない に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無効なディスク形式 に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string IllegalDiskType {
            get {
                return ResourceManager.GetString("IllegalDiskType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FATの値が不正です に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string IllegalFat {
            get {
                return ResourceManager.GetString("IllegalFat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定されたイメージ番号は無効です に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string IllegalImageNum {
            get {
                return ResourceManager.GetString("IllegalImageNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定済みのトラックまたはセクタ番号が間違っています に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string IllegalTrackOrSector {
            get {
                return ResourceManager.GetString("IllegalTrackOrSector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   イメージ番号が大きすぎます に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string ImageNumTooLarge {
            get {
                return ResourceManager.GetString("ImageNumTooLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   RDの成功はイメージ数１ のときのみできます に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string NotDelOnlyOneImage {
            get {
                return ResourceManager.GetString("NotDelOnlyOneImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パスが見つからない に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string PathNotFound {
            get {
                return ResourceManager.GetString("PathNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   StartWithoutSeparator の型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string StartWithoutSeparator {
            get {
                return ResourceManager.GetString("StartWithoutSeparator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サポートされた媒体ではありません に類似した型 System.String のローカライズされた文字列を検索します。
        /// </summary>
        public static string UnsupportableFormat {
            get {
                return ResourceManager.GetString("UnsupportableFormat", resourceCulture);
            }
        }
    }
}
