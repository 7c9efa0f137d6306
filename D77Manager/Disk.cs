/*
 * Keeps a list of opened image files (D77/D88, T77 or hard-disk) and one current index into that
 * list. Every instance property reads or writes the entry at that index. Add appends an entry and
 * makes it current, while Close removes the current entry and leaves the index unchanged. Commit
 * and RollBack save and restore the current index together with each entry's selected image or
 * partition, and named positions let a caller jump back to a stored file and image. Each Dos*
 * method sends its operation to the HDFM object for HDD entries, and otherwise to the D77 object
 * cast to D77Dos.
 */
using System.Collections.Generic;
using D77Library;
using DOSLibrary;

namespace D77Manager
{
    /// <summary>
    /// 読み込んだイメージファイル(D77/D88・T77・FM HDD)の一覧
    /// </summary>
    public class Disk
    {
        #region 公開クラス
        /// <summary>
        /// イメージファイルの種類 (Type の値)
        /// </summary>
        public static class DiskType
        {
            /// <summary>D77/D88ファイル</summary>
            public const int D77 = 0;
            /// <summary>T77ファイル</summary>
            public const int T77 = 1;
            /// <summary>FM HDDイメージ</summary>
            public const int HDD = 2;
            /// <summary>FM HDDイメージ (MS-DOS)</summary>
            public const int DOS = 2;
        }

        /// <summary>
        /// MS-DOSのファイル情報
        /// </summary>
        public class DosFileInfo
        {
            /// <summary>ファイルフルパス名</summary>
            public string FullFileName;
            /// <summary>ファイル名</summary>
            public string FileName;
            /// <summary>パス</summary>
            public string Path;
            /// <summary>ファイル属性</summary>
            public byte Attribute;
            /// <summary>更新日時</summary>
            public string UpdateDate;
            /// <summary>ファイルサイズ</summary>
            public int FileSize;
            /// <summary>ファイルのクラスタ情報</summary>
            public int[] Clusters;
        }
        #endregion

        #region 宣言
        /// <summary>
        /// イメージファイル一件分
        /// </summary>
        private class Image
        {
            /// <summary>
            /// Holds a DiskType value. Each public Add overload sets only the matching one of D77,
            /// T77 or DOS, so the other two stay null.
            /// </summary>
            public int Type;
            public D77Basic D77;
            public T77Basic T77;
            public HDFM DOS;
            public string FilePath;
            /// <summary>
            /// Starts as "", and only the HDD overload of Add sets it.
            /// </summary>
            public string TempPath = "";
            /// <summary>
            /// No Add overload sets this, so a new entry starts as false. It changes only through
            /// the Update property, and Clone copies it.
            /// </summary>
            public bool Update;
        }

        private List<Image> images = new List<Image>();
        /// <summary>
        /// Defaults to 0, so while the list is empty, every property that indexes images throws.
        /// </summary>
        private int current;

        // Commit() で記録した位置 (カレントのファイルと各ファイルのイメージ)
        private int commitCurrent;
        /// <summary>
        /// Starts empty, so calling RollBack before any Commit restores no images and sets current
        /// to commitCurrent's default of 0.
        /// </summary>
        private int[] commitImages = new int[0];

        // CreateCommit() で記録した名前付きの位置 (ファイル番号、イメージ番号)
        private Dictionary<string, int[]> commits = new Dictionary<string, int[]>();
        #endregion

        #region プロパティ
        /// <summary>
        /// カレントのファイル番号 (ツリーのルートノードの番号)
        /// </summary>
        public int Current
        {
            get { return current; }
            set { current = value; }
        }

        /// <summary>
        /// 読み込んだファイルの数
        /// </summary>
        public int Count
        {
            get { return images.Count; }
        }

        /// <summary>
        /// ファイルの種類 (0:D77/D88, 1:T77, 2:HDD)
        /// </summary>
        public int Type
        {
            get { return images[current].Type; }
        }

        /// <summary>
        /// ファイルのパス
        /// </summary>
        public string FilePath
        {
            get { return images[current].FilePath; }
            set { images[current].FilePath = value; }
        }

        /// <summary>
        /// HDDイメージの作業ファイルのパス (直接編集時は "")
        /// </summary>
        public string TempPath
        {
            get { return images[current].TempPath; }
        }

        /// <summary>
        /// 未保存の変更があるか
        /// </summary>
        public bool Update
        {
            get { return images[current].Update; }
            set { images[current].Update = value; }
        }

        /// <summary>
        /// D77/D88イメージ
        /// </summary>
        public D77Basic D77
        {
            get { return images[current].D77; }
            set { images[current].D77 = value; }
        }

        /// <summary>
        /// T77イメージ
        /// </summary>
        public T77Basic T77
        {
            get { return images[current].T77; }
        }

        /// <summary>
        /// HDDイメージ
        /// </summary>
        public HDFM DOS
        {
            get { return images[current].DOS; }
            set { images[current].DOS = value; }
        }

        /// <summary>
        /// MS-DOSのカレント (D77はディスク番号、HDDはパーティション番号)
        /// </summary>
        public int DosCurrent
        {
            // For a D77 entry this is the image number, for HDD the partition number, and for T77
            // it is always 0; setting it on a T77 entry does nothing.
            get { return GetImage(images[current]); }
            set { SetImage(images[current], value); }
        }

        /// <summary>
        /// MS-DOSのボリューム情報
        /// </summary>
        public DosInfo VolumeInfo
        {
            get
            {
                // For HDD, the HDFM object's own VolumeInfo is returned. Otherwise the D77Dos
                // fields are copied one by one into a DOSLibrary DosInfo, so both types answer
                // with the same class. The cast throws InvalidCastException if D77 is not a
                // D77Dos.
                if (Type == DiskType.HDD) return DOS.VolumeInfo;
                D77Dos.DosInfo v = ((D77Dos)D77).VolumeInfo;
                return new DosInfo() {
                    BytesPerSector = v.BytesPerSector, SectorsPerCluster = v.SectorsPerCluster,
                    BootSectors = v.BootSectors, Fats = v.Fats, RootDirEntries = v.RootDirEntries,
                    RootDirSectors = v.RootDirSectors, TotalSectors = v.TotalSectors, TotalClusters = v.TotalClusters,
                    MediaType = v.MediaType, SectorsPerFat = v.SectorsPerFat, SectorsPerTrack = v.SectorsPerTrack,
                    Headers = v.Headers };
            }
        }
        #endregion

        #region ファイルの追加・削除
        /// <summary>
        /// D77ファイルを追加してカレントにする
        /// </summary>
        public void Add(D77Basic d77, string path)
        {
            Add(new Image() { Type = DiskType.D77, D77 = d77, FilePath = path });
        }

        /// <summary>
        /// T77ファイルを追加してカレントにする
        /// </summary>
        public void Add(T77Basic t77, string path)
        {
            Add(new Image() { Type = DiskType.T77, T77 = t77, FilePath = path });
        }

        /// <summary>
        /// HDDイメージを追加してカレントにする
        /// </summary>
        /// <param name="tempFile">作業ファイル (直接編集時は "")</param>
        public void Add(HDFM dos, string path, string tempFile)
        {
            Add(new Image() { Type = DiskType.HDD, DOS = dos, FilePath = path, TempPath = tempFile });
        }

        private void Add(Image image)
        {
            images.Add(image);
            // The new entry is always the last one: with two files loaded, adding a third sets
            // current to 2.
            current = images.Count - 1;
        }

        /// <summary>
        /// カレントのファイルを閉じる (Current の値はそのまま)
        /// </summary>
        public void Close()
        {
            // With three files and current 2, closing leaves Count 2 and current still 2, which is
            // outside the list until Current is set again.
            images.RemoveAt(current);
        }

        /// <summary>
        /// 複製 (イメージも複製する)
        /// </summary>
        public Disk Clone()
        {
            // Only the entries and current are carried over. commitCurrent, commitImages and the
            // named positions start empty in the copy.
            Disk disk = new Disk();
            foreach (Image i in images)
            {
                // Each non-null image is copied through its own Clone and cast back to its type.
                disk.images.Add(new Image() {
                    Type = i.Type, FilePath = i.FilePath, TempPath = i.TempPath, Update = i.Update,
                    D77 = i.D77 == null ? null : (D77Basic)i.D77.Clone(),
                    T77 = i.T77 == null ? null : (T77Basic)i.T77.Clone(),
                    DOS = i.DOS == null ? null : (HDFM)i.DOS.Clone() });
            }
            disk.current = current;
            return disk;
        }
        #endregion

        #region 位置の記録と復元
        /// <summary>
        /// 現在の位置 (カレントのファイルと各ファイルのイメージ) を記録する
        /// </summary>
        public void Commit()
        {
            commitCurrent = current;
            // The array is sized to the current number of files, so any file added later has no
            // recorded position.
            commitImages = new int[images.Count];
            for (int i = 0; i < images.Count; i++)
                commitImages[i] = GetImage(images[i]);
        }

        /// <summary>
        /// Commit() で記録した位置に戻す
        /// </summary>
        public void RollBack()
        {
            // The loop stops at the shorter of the two lengths. For example, after a Commit with 2
            // files and then adding a third, only the first two are restored, and the third keeps
            // its image.
            for (int i = 0; i < images.Count && i < commitImages.Length; i++)
                SetImage(images[i], commitImages[i]);
            current = commitCurrent;
        }

        /// <summary>
        /// 名前付きの位置をすべて消去する
        /// </summary>
        public void ClearCommits()
        {
            commits.Clear();
        }

        /// <summary>
        /// 現在の位置に名前を付けて記録する
        /// </summary>
        public void CreateCommit(string path)
        {
            // Records the current file together with the image or partition currently selected in
            // it.
            CreateCommit(path, current, GetImage(images[current]));
        }

        /// <summary>
        /// ファイルとイメージ(パーティション)の位置に名前を付けて記録する
        /// </summary>
        public void CreateCommit(string path, int fileNo, int imageNo)
        {
            // Assigning through the indexer replaces an existing name instead of throwing.
            commits[path] = new int[] { fileNo, imageNo };
        }

        /// <summary>
        /// 名前を付けた位置に移動する
        /// </summary>
        /// <returns>その位置に移動した自分自身</returns>
        public Disk RollBack(string path)
        {
            // An unknown name throws KeyNotFoundException from the indexer before anything
            // changes.
            int[] commit = commits[path];
            current = commit[0];
            // Only the target file's image is set; every other file keeps its own selection.
            SetImage(images[current], commit[1]);
            // Returning this lets a call chain on directly, as in RollBack(name).DosDir(...).
            return this;
        }

        private static int GetImage(Image image)
        {
            // A T77 entry has no sub-image, so it falls through to 0.
            if (image.Type == DiskType.D77) return image.D77.CurrentImage;
            if (image.Type == DiskType.HDD) return image.DOS.Current;
            return 0;
        }

        private static void SetImage(Image image, int imageNo)
        {
            // A T77 entry matches neither test, so the value is ignored.
            if (image.Type == DiskType.D77) image.D77.CurrentImage = imageNo;
            if (image.Type == DiskType.HDD) image.DOS.Current = imageNo;
        }
        #endregion

        #region MS-DOS (D77のMS-DOSディスク、またはHDDのカレントパーティション)
        /// <summary>
        /// ファイル一覧
        /// </summary>
        public DosFileInfo[] DosDir(string path, int mode, bool getSubDir)
        {
            List<DosFileInfo> list = new List<DosFileInfo>();
            // Each library record is converted into DosFileInfo so callers see one type for both
            // sources. Clusters is assigned as a reference to the same array, not copied.
            if (Type == DiskType.HDD)
            {
                foreach (FileInfo f in DOS.Dir(path, mode, getSubDir))
                    list.Add(new DosFileInfo() { FullFileName = f.FullFileName, FileName = f.FileName, Path = f.Path,
                        Attribute = f.Attribute, UpdateDate = f.UpdateDate, FileSize = f.FileSize, Clusters = f.Clusters });
            }
            else
            {
                // Every type other than HDD, including T77, takes this branch and needs D77 to be
                // a D77Dos.
                foreach (D77Dos.FileInfo f in ((D77Dos)D77).Dir(path, mode, getSubDir))
                    list.Add(new DosFileInfo() { FullFileName = f.FullFileName, FileName = f.FileName, Path = f.Path,
                        Attribute = f.Attribute, UpdateDate = f.UpdateDate, FileSize = f.FileSize, Clusters = f.Clusters });
            }
            return list.ToArray();
        }

        /// <summary>
        /// 属性と更新日時を設定する
        /// </summary>
        public void DosAttr(string fileName, DosFileInfo info)
        {
            // Only Attribute and UpdateDate are filled in on the record passed to the library.
            if (Type == DiskType.HDD)
                DOS.Attr(fileName, new FileInfo() { Attribute = info.Attribute, UpdateDate = info.UpdateDate });
            else
                ((D77Dos)D77).Attr(fileName, new D77Dos.FileInfo() { Attribute = info.Attribute, UpdateDate = info.UpdateDate });
        }

        /// <summary>
        /// バイナリファイルを読み込む
        /// </summary>
        public byte[] DosReadBinary(string fileName)
        {
            // This overload returns the file's contents; the next one writes them to a host file
            // instead.
            return Type == DiskType.HDD ? DOS.ReadBinary(fileName) : ((D77Dos)D77).ReadBinary(fileName);
        }

        /// <summary>
        /// バイナリファイルを読み込んでファイルに保存する
        /// </summary>
        public void DosReadBinary(string fileName, string binaryFile)
        {
            if (Type == DiskType.HDD) DOS.ReadBinary(fileName, binaryFile);
            else ((D77Dos)D77).ReadBinary(fileName, binaryFile);
        }

        /// <summary>
        /// テキストファイルを読み込んでファイルに保存する
        /// </summary>
        public void DosReadText(string fileName, string textFile)
        {
            if (Type == DiskType.HDD) DOS.ReadText(fileName, textFile);
            else ((D77Dos)D77).ReadText(fileName, textFile);
        }

        /// <summary>
        /// バイナリファイルを書き込む
        /// </summary>
        public void DosWriteBinary(string fileName, byte[] binary)
        {
            // Writes a byte array held in memory, where the next overload reads a host file by its
            // path.
            if (Type == DiskType.HDD) DOS.WriteBinary(fileName, binary);
            else ((D77Dos)D77).WriteBinary(fileName, binary);
        }

        /// <summary>
        /// ファイルをバイナリファイルとして書き込む
        /// </summary>
        public void DosWriteBinary(string fileName, string binaryFile)
        {
            if (Type == DiskType.HDD) DOS.WriteBinary(fileName, binaryFile);
            else ((D77Dos)D77).WriteBinary(fileName, binaryFile);
        }

        /// <summary>
        /// ファイルをテキストファイルとして書き込む
        /// </summary>
        public void DosWriteText(string fileName, string textFile)
        {
            // Same dispatch as the other Dos* methods, but the host file is passed to the text
            // writer.
            if (Type == DiskType.HDD) DOS.WriteText(fileName, textFile);
            else ((D77Dos)D77).WriteText(fileName, textFile);
        }

        /// <summary>
        /// ファイルを削除する
        /// </summary>
        public void DosDel(string fileName)
        {
            // As with every Dos* method, which object receives the call depends only on the
            // current entry's Type.
            if (Type == DiskType.HDD) DOS.Del(fileName);
            else ((D77Dos)D77).Del(fileName);
        }

        /// <summary>
        /// ディレクトリを作成する
        /// </summary>
        public void DosMkDir(string fileName)
        {
            if (Type == DiskType.HDD) DOS.MkDir(fileName);
            else ((D77Dos)D77).MkDir(fileName);
        }

        /// <summary>
        /// ディレクトリを削除する
        /// </summary>
        public void DosRmDir(string fileName)
        {
            if (Type == DiskType.HDD) DOS.RmDir(fileName);
            else ((D77Dos)D77).RmDir(fileName);
        }

        /// <summary>
        /// ファイル名を変更する
        /// </summary>
        public void DosRen(string oldName, string newName)
        {
            // Renaming goes to the same object chosen by the current entry's type as the other
            // operations.
            if (Type == DiskType.HDD) DOS.Ren(oldName, newName);
            else ((D77Dos)D77).Ren(oldName, newName);
        }
        #endregion
    }
}
