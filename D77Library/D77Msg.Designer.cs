namespace D77Library {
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
    public class D77Msg {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal D77Msg() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("D77Library.D77Msg", typeof(D77Msg).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型付けされたこのリソース クラスを使用して、すべての resource lookup のスレッド カレント UI カルチャをオーバーライドします。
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
        ///   Checksum error occurred. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BadCheckSum {
            get {
                return ResourceManager.GetString("BadCheckSum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unsupport disk type. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BadDiskType {
            get {
                return ResourceManager.GetString("BadDiskType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Bad file descriptor {0} に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BadFileDescriptor {
            get {
                return ResourceManager.GetString("BadFileDescriptor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Bad format found on {0} に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BadFileFormat {
            get {
                return ResourceManager.GetString("BadFileFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Not open for read or write. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BadFileMode {
            get {
                return ResourceManager.GetString("BadFileMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Bad file structure, repack file ? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BadFileStructure {
            get {
                return ResourceManager.GetString("BadFileStructure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Bad format type に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BadFormatType {
            get {
                return ResourceManager.GetString("BadFormatType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Bad volume descriptor {0} に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BadVolumeDescriptor {
            get {
                return ResourceManager.GetString("BadVolumeDescriptor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Drive not ready, open door ? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DeviceIOError {
            get {
                return ResourceManager.GetString("DeviceIOError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Directory full に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DirectoryFull {
            get {
                return ResourceManager.GetString("DirectoryFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unbelievable, directory not full に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DirectoryNotFull {
            get {
                return ResourceManager.GetString("DirectoryNotFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Inconsistency on directory, file size unmatch. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DirectoryUnmatch {
            get {
                return ResourceManager.GetString("DirectoryUnmatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disk full に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DiskFull {
            get {
                return ResourceManager.GetString("DiskFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   File {0} already exists に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FileAlreadyExists {
            get {
                return ResourceManager.GetString("FileAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   File extent overflow に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FileExtentOverFlow {
            get {
                return ResourceManager.GetString("FileExtentOverFlow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   File {0} not found に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unsupported disk type. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string IllegalDiskType {
            get {
                return ResourceManager.GetString("IllegalDiskType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wrong type found on file allocation table. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string IllegalFat {
            get {
                return ResourceManager.GetString("IllegalFat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Illegal image number. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string IllegalImageNum {
            get {
                return ResourceManager.GetString("IllegalImageNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Illegal track or sector. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string IllegalTrackOrSector {
            get {
                return ResourceManager.GetString("IllegalTrackOrSector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Too large image number. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ImageNumTooLarge {
            get {
                return ResourceManager.GetString("ImageNumTooLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   D77 file must have 1-4 image or 125 image. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NotDelOnlyOneImage {
            get {
                return ResourceManager.GetString("NotDelOnlyOneImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Directory {0} not found に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PathNotFound {
            get {
                return ResourceManager.GetString("PathNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pathname must start with a separator. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string StartWithoutSeparator {
            get {
                return ResourceManager.GetString("StartWithoutSeparator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unsupport disk format (16 sector 128 bytes or 12 sector 256 bytes per track only). に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string UnsupportableFormat {
            get {
                return ResourceManager.GetString("UnsupportableFormat", resourceCulture);
            }
        }
    }
}
