namespace D77Manager {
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
    public class D77Man {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal D77Man() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("D77Manager.D77Man", typeof(D77Man).Assembly);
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
        ///   Add disk に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string AddDisk {
            get {
                return ResourceManager.GetString("AddDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   All files に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string AllFiles {
            get {
                return ResourceManager.GetString("AllFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ASCII data に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string AsciiData {
            get {
                return ResourceManager.GetString("AsciiData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Attributes に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Attributes {
            get {
                return ResourceManager.GetString("Attributes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   BASIC (ASCII) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BasicAscii {
            get {
                return ResourceManager.GetString("BasicAscii", resourceCulture);
            }
        }
        
        /// <summary>
        ///   BASIC (binary) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BasicBinary {
            get {
                return ResourceManager.GetString("BasicBinary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Binary dump に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BinaryDump {
            get {
                return ResourceManager.GetString("BinaryDump", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Binary file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BinaryFile {
            get {
                return ResourceManager.GetString("BinaryFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [Broken] に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Broken {
            get {
                return ResourceManager.GetString("Broken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Broken file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BrokenFile {
            get {
                return ResourceManager.GetString("BrokenFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   bytes に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Bytes {
            get {
                return ResourceManager.GetString("Bytes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   cluster に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Cluster {
            get {
                return ResourceManager.GetString("Cluster", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Clusters に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Clusters {
            get {
                return ResourceManager.GetString("Clusters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Command file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CommandFile {
            get {
                return ResourceManager.GetString("CommandFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Convert {0} to a machine language file? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ConfirmConvert {
            get {
                return ResourceManager.GetString("ConfirmConvert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete {0}? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ConfirmDelete {
            get {
                return ResourceManager.GetString("ConfirmDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete these {0} items? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ConfirmDeleteFiles {
            get {
                return ResourceManager.GetString("ConfirmDeleteFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Format {0}? All data on the disk will be lost. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ConfirmFormat {
            get {
                return ResourceManager.GetString("ConfirmFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} already exists. Overwrite it? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ConfirmOverwrite {
            get {
                return ResourceManager.GetString("ConfirmOverwrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} has been changed. Save the changes? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ConfirmSave {
            get {
                return ResourceManager.GetString("ConfirmSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Convert file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ConvertFile {
            get {
                return ResourceManager.GetString("ConvertFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   copy に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy disk に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CopyDisk {
            get {
                return ResourceManager.GetString("CopyDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (End) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CopyEnd {
            get {
                return ResourceManager.GetString("CopyEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy files に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CopyFiles {
            get {
                return ResourceManager.GetString("CopyFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Copy to: に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CopyTo {
            get {
                return ResourceManager.GetString("CopyTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Created に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CreatedDate {
            get {
                return ResourceManager.GetString("CreatedDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete disk に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DeleteDisk {
            get {
                return ResourceManager.GetString("DeleteDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Delete files に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DeleteFiles {
            get {
                return ResourceManager.GetString("DeleteFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Directories に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Directories {
            get {
                return ResourceManager.GetString("Directories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Directory に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Directory {
            get {
                return ResourceManager.GetString("Directory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   disk に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Disk {
            get {
                return ResourceManager.GetString("Disk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Disk name に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DiskName {
            get {
                return ResourceManager.GetString("DiskName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   disks に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Disks {
            get {
                return ResourceManager.GetString("Disks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Text view に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DisplayText {
            get {
                return ResourceManager.GetString("DisplayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Select the system disk image to copy the F-BASIC V3 system from. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string EmptySysSource {
            get {
                return ResourceManager.GetString("EmptySysSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   End に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }
        
        /// <summary>
        ///   End address に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string EndAddress {
            get {
                return ResourceManager.GetString("EndAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Entry に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Entry {
            get {
                return ResourceManager.GetString("Entry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Entry address に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string EntryAddress {
            get {
                return ResourceManager.GetString("EntryAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cannot {0} to the same location. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrorSameLocation {
            get {
                return ResourceManager.GetString("ErrorSameLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cannot {0} a directory into its own subdirectory. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrorSubDirectory {
            get {
                return ResourceManager.GetString("ErrorSubDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Executable file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ExecutableFile {
            get {
                return ResourceManager.GetString("ExecutableFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Export files に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ExportFiles {
            get {
                return ResourceManager.GetString("ExportFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Extents に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Extents {
            get {
                return ResourceManager.GetString("Extents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        /// <summary>
        ///   {0} is already open and has been changed. Discard the changes and open it again? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FileAlreadyOpen {
            get {
                return ResourceManager.GetString("FileAlreadyOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   File name に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   File properties に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FileProperty {
            get {
                return ResourceManager.GetString("FileProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Files に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Files {
            get {
                return ResourceManager.GetString("Files", resourceCulture);
            }
        }
        
        /// <summary>
        ///   files に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Files2 {
            get {
                return ResourceManager.GetString("Files2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Format に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Format disk に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FormatDisk {
            get {
                return ResourceManager.GetString("FormatDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   free cluster に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FreeCluster {
            get {
                return ResourceManager.GetString("FreeCluster", resourceCulture);
            }
        }
        
        /// <summary>
        ///   free clusters に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FreeClusters {
            get {
                return ResourceManager.GetString("FreeClusters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   free sector に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FreeSector {
            get {
                return ResourceManager.GetString("FreeSector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   free sectors に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FreeSectors {
            get {
                return ResourceManager.GetString("FreeSectors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Import CoCo disk に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ImportCoco {
            get {
                return ResourceManager.GetString("ImportCoco", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Import disk に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ImportDisk {
            get {
                return ResourceManager.GetString("ImportDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Import files に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ImportFiles {
            get {
                return ResourceManager.GetString("ImportFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Machine language に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MachineLanguage {
            get {
                return ResourceManager.GetString("MachineLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Make directory に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MakeDirectory {
            get {
                return ResourceManager.GetString("MakeDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Media に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Media {
            get {
                return ResourceManager.GetString("Media", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Modified に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ModifiedDate {
            get {
                return ResourceManager.GetString("ModifiedDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   move に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Move {
            get {
                return ResourceManager.GetString("Move", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Move disk に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MoveDisk {
            get {
                return ResourceManager.GetString("MoveDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (End) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MoveEnd {
            get {
                return ResourceManager.GetString("MoveEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Move files に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MoveFiles {
            get {
                return ResourceManager.GetString("MoveFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Move to: に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MoveTo {
            get {
                return ResourceManager.GetString("MoveTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   No external editor is set. Set one in the settings. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NoEditor {
            get {
                return ResourceManager.GetString("NoEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Finished. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NormalEnd {
            get {
                return ResourceManager.GetString("NormalEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The disk is not an F-BASIC system disk. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NotSystemDisk {
            get {
                return ResourceManager.GetString("NotSystemDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Open file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string OpenFile {
            get {
                return ResourceManager.GetString("OpenFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   No. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Order {
            get {
                return ResourceManager.GetString("Order", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Owner に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Owner {
            get {
                return ResourceManager.GetString("Owner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   partition に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Partition {
            get {
                return ResourceManager.GetString("Partition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   partitions に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Partitions {
            get {
                return ResourceManager.GetString("Partitions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Path に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Path {
            get {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Property に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Property {
            get {
                return ResourceManager.GetString("Property", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Random access file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string RandomFile {
            get {
                return ResourceManager.GetString("RandomFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Open image に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ReadD77 {
            get {
                return ResourceManager.GetString("ReadD77", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Read only に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ReadOnly {
            get {
                return ResourceManager.GetString("ReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Records に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Records {
            get {
                return ResourceManager.GetString("Records", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Rename disk に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string RenameDisk {
            get {
                return ResourceManager.GetString("RenameDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Rename file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string RenameFile {
            get {
                return ResourceManager.GetString("RenameFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Rename partition に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string RenamePartition {
            get {
                return ResourceManager.GetString("RenamePartition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Save file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string SaveFile {
            get {
                return ResourceManager.GetString("SaveFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   sector に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Sector {
            get {
                return ResourceManager.GetString("Sector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sectors に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Sectors {
            get {
                return ResourceManager.GetString("Sectors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Size に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Start に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Start address に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string StartAddress {
            get {
                return ResourceManager.GetString("StartAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Start cluster に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string StartCluster {
            get {
                return ResourceManager.GetString("StartCluster", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Start sector に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string StartSector {
            get {
                return ResourceManager.GetString("StartSector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string System {
            get {
                return ResourceManager.GetString("System", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Text file に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TextFile {
            get {
                return ResourceManager.GetString("TextFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Type に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unformatted に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Unformatted {
            get {
                return ResourceManager.GetString("Unformatted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unknown に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Untitled( に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Untitled {
            get {
                return ResourceManager.GetString("Untitled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (updated) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Updated {
            get {
                return ResourceManager.GetString("Updated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   User に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Value に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Write protect に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string WriteProtect {
            get {
                return ResourceManager.GetString("WriteProtect", resourceCulture);
            }
        }
    }
}
