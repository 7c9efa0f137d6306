/*
 * Reads and writes sectors of a partitioned hard disk image file. Each partition is addressed
 * linearly: a byte offset is the partition's Offset plus a zero-based sector index times
 * BytesPerSector. The constructors bind the inherited delegate fields to the private routines
 * here, including getMBR. The current field selects the partitionTable entry that every offset
 * uses. The open, next-sector and cluster-chain logic follows the floppy class, but consecutive
 * sectors are reached by advancing the stream rather than through a sector map.
 */
using System;
using System.IO;

namespace DOSLibrary
{
    /// <summary>
    /// Low level operationg for Hard disk
    /// </summary>
    public class HDBase : DOSBase
    {
        // Hard Disk attributes
        /// <summary>
        /// partition information
        /// </summary>
        protected PartitionInfo[] partitionTable;

        /// <summary>
        /// filename Set
        /// </summary>
        public string FileName { set { interName = value; } }

        /// <summary>
        /// Current partition number
        /// </summary>
        public int Current
        {
            get { return current; }
            set
            {
                // volume is refreshed only when the partition number actually changes, so setting
                // the same value again does not reload it.
                if (current != value)
                {
                    current = value;
                    volume = this.VolumeInfo;
                }
            }
        }

        // Vertial parts
        /// <summary>
        /// Current partition number
        /// </summary>
        protected int current;
        /// <summary>
        /// file name
        /// </summary>
        protected string interName = "";

        /// <summary>
        /// constructor
        /// </summary>
        public HDBase()
            : base()
        {
            // Assigns the inherited delegate fields, including getMBR, so that code working
            // through them reaches the hard-disk routines below.
            getMBR = new GetBuffer(GetMBR);
            getFAT = new GetBuffer(GetFAT);
            putFAT = new SetDiskIO(PutFAT);
            setTSS = new SetDiskIO(SetTSS);
            openRootDir = new SetDiskIO(OpenRootDir);
            openRead = new SetDiskIO(OpenRead);
            diskRead = new SetDiskIO(DiskRead);
            openWrite = new SetDiskIO(OpenWrite);
            diskWrite = new SetDiskIO(DiskWrite);
        }

        /// <summary>
        /// Object Cloning
        /// </summary>
        /// <returns>copied HDBase object</returns>
        new public Object Clone()
        {
            // Declared with new, so this version runs only when the call is made through an HDBase
            // reference.
            return new HDBase(this);
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="other">source HDBase object</param>
        protected HDBase(HDBase other)
            : base()
        {
            getMBR = new GetBuffer(GetMBR);
            getFAT = new GetBuffer(GetFAT);
            putFAT = new SetDiskIO(PutFAT);
            setTSS = new SetDiskIO(SetTSS);
            openRootDir = new SetDiskIO(OpenRootDir);
            openRead = new SetDiskIO(OpenRead);
            diskRead = new SetDiskIO(DiskRead);
            openWrite = new SetDiskIO(OpenWrite);
            diskWrite = new SetDiskIO(DiskWrite);
            // The partition table array is shared with the source object rather than copied.
            interName = other.interName;
            partitionTable = other.partitionTable;
            current = other.current;
            volume = other.volume;
        }

        /// <summary>
        /// 絶対セクタから読み込み
        /// </summary>
        /// <param name="sector">byte position</param>
        /// <returns>Read Data</returns>
        public byte[] Diskin(int sector)
        {
            byte[] retBuf = new byte[volume.BytesPerSector];
            using (DOSBase.DiskIO myDiskIO = new DiskIO())
            {
                // Sector numbers are 1-based within the current partition. For example, sector 3
                // with 512-byte sectors and a partition Offset of 1024 reads at byte 1024 + 2 ×
                // 512 = 2048.
                myDiskIO.Offset = partitionTable[current].Offset + (sector - 1) * volume.BytesPerSector;
                DiskRead(myDiskIO);
                Buffer.BlockCopy(myDiskIO.Buffer, 0, retBuf, 0, volume.BytesPerSector);
            }
            return retBuf;
        }

        /// <summary>
        /// 絶対セクタへ書き込み
        /// </summary>
        /// <param name="sector">byte position</param>
        /// <param name="buf">Write Data</param>
        public void Diskout(int sector, byte[] buf)
        {
            using (DOSBase.DiskIO myDiskIO = new DiskIO())
            {
                myDiskIO.Offset = partitionTable[current].Offset + (sector - 1) * volume.BytesPerSector;
                myDiskIO.Buffer = new byte[volume.BytesPerSector];
                // Only the first BytesPerSector bytes of buf are written, so buf must be at least
                // one sector long.
                Buffer.BlockCopy(buf, 0, myDiskIO.Buffer, 0, volume.BytesPerSector);
                DiskWrite(myDiskIO);
            }
        }

        /// <summary>
        /// Sector get
        /// </summary>
        /// <param name="sector">sector</param>
        /// <returns>absolute sector position</returns>
        public int GetSectorAddr(int sector)
        {
            // Uses the same 1-based formula as Diskin, so it returns the byte position in the
            // image that Diskin would read for this sector.
            return (sector - 1) * volume.BytesPerSector + partitionTable[current].Offset;
        }

        /// <summary>
        /// Next Sector Write
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        private void NextSectorWrite(DiskIO d)
        {
            // Does not seek. It relies on the stream position having advanced past the previous
            // sector, which holds because the sectors of a cluster are contiguous. Offset is
            // updated to keep track of the new position.
            if (--d.Sectors > 0)
            {       // 次セクタあり
                d.Fs.Write(d.Buffer, 0, volume.BytesPerSector);
                d.Offset += volume.BytesPerSector;
                d.Clear();
                d.Position = 0;
            }
            else
            {    // 次セクタがない
                d.Fs.Write(d.Buffer, 0, volume.BytesPerSector);

                // コミット
                int newCluster = FAT[d.Cluster];
                if (newCluster > volume.TotalClusters)
                {
                    d.Eof = true;
                    d.Position = 0;
                    return;
                }
                d.Cluster = newCluster;
                SetTSS(d);
                d.Fs.Seek(d.Offset, SeekOrigin.Begin);
                d.Sectors = volume.SectorsPerCluster;
                d.Clear();
                d.Position = 0;
            }
        }

        /// <summary>
        /// DiskIO Object Write
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        private void DiskWrite(DiskIO d)
        {
            if (d.Fs == null)
            {
                d.Fs = new FileStream(interName, FileMode.Open, FileAccess.ReadWrite);
            }
            else if (d.Fs.CanWrite == false)
            {         // 書き込みモードに変更
                d.Fs.Close();
                d.Fs.Dispose();
                d.Fs = new FileStream(interName, FileMode.Open, FileAccess.ReadWrite);
            }
            // d.Offset must already hold a byte position in the image, because no mapping is done
            // here.
            d.Fs.Seek(d.Offset, SeekOrigin.Begin);
            d.Fs.Write(d.Buffer, 0, volume.BytesPerSector);
        }

        /// <summary>
        /// Open for Write
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        private void OpenWrite(DiskIO d)
        {
            if (d.Fs == null)
            {
                d.Fs = new FileStream(interName, FileMode.Open, FileAccess.ReadWrite);
            }
            else if (d.Fs.CanWrite == false)
            {        // 書き込みモードに変更
                d.Fs.Close();
                d.Fs.Dispose();
                d.Fs = new FileStream(interName, FileMode.Open, FileAccess.ReadWrite);
            }
            // The caller must set d.Cluster first, because SetTSS turns it into the starting byte
            // offset.
            SetTSS(d);
            d.Fs.Seek(d.Offset, SeekOrigin.Begin);
            d.Sectors = volume.SectorsPerCluster;
            d.CallBack = new BufferOverFlow(NextSectorWrite);
            d.Buffer = new byte[volume.BytesPerSector];
            d.Clear();
            d.Position = 0;
            d.Eof = false;
        }

        /// <summary>
        /// NextSectorRead
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        private void NextSectorRead(DiskIO d)
        {
            if (--d.Sectors > 0)
            {       // 次セクタあり
                // Reads sequentially from the current stream position. That position matches
                // Offset only because the previous read ended exactly one sector earlier.
                d.Offset += volume.BytesPerSector;
                d.Fs.Read(d.Buffer, 0, volume.BytesPerSector);
                d.Position = 0;
            }
            else
            {    // 次セクタがない
                int newCluster = FAT[d.Cluster];
                if (newCluster > volume.TotalClusters)
                {
                    d.Eof = true;
                    d.Position = 0;
                    return;
                }
                d.Cluster = newCluster;
                SetTSS(d);
                DiskRead(d);
                d.Sectors = volume.SectorsPerCluster;
            }
        }

        /// <summary>
        /// DiskIO Object Read
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        private void DiskRead(DiskIO d)
        {
            // A fresh buffer is allocated on every call, and the stream is reopened read-only when
            // the DiskIO holds a stream that cannot read.
            d.Buffer = new byte[volume.BytesPerSector];
            d.Position = 0;
            if (d.Fs == null)
            {
                d.Fs = new FileStream(interName, FileMode.Open, FileAccess.Read);
            }
            else if (d.Fs.CanRead == false)
            {         // 読み取りモードに変更
                d.Fs.Close();
                d.Fs.Dispose();
                d.Fs = new FileStream(interName, FileMode.Open, FileAccess.Read);
            }
            d.Fs.Seek(d.Offset, SeekOrigin.Begin);
            d.Fs.Read(d.Buffer, 0, volume.BytesPerSector);
        }

        /// <summary>
        /// Open for Read
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        private void OpenRead(DiskIO d)
        {
            // Starts reading at d.Cluster. The first sector is loaded immediately, and the
            // following sectors arrive through NextSectorRead.
            SetTSS(d);
            d.Sectors = volume.SectorsPerCluster;
            d.CallBack = new BufferOverFlow(NextSectorRead);
            d.Eof = false;
            DiskRead(d);
        }

        /// <summary>
        /// Open RootDir
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        private void OpenRootDir(DiskIO d)
        {
            d.Cluster = 0;
            // The root directory begins after the boot sectors and all FAT copies. For example,
            // with BootSectors 1, SectorsPerFat 2, Fats 2, 512-byte sectors and a partition Offset
            // of 1024, it starts at byte 5 × 512 + 1024 = 3584.
            d.Offset = ((volume.BootSectors + (volume.SectorsPerFat * volume.Fats)) * volume.BytesPerSector) + partitionTable[current].Offset;
            d.Sectors = volume.RootDirSectors;
            d.CallBack = new BufferOverFlow(NextSectorRead);
            d.Eof = false;
            DiskRead(d);
        }

        /// <summary>
        /// MBR get from image
        /// </summary>
        /// <returns>MBR data</returns>
        private byte[] GetMBR()
        {
            // Always reads a fixed 256 bytes from the start of the current partition, regardless
            // of BytesPerSector.
            byte[] tmpBuf = new byte[256];
            using (FileStream fs = new FileStream(interName, FileMode.Open, FileAccess.Read))
            {
                fs.Seek(partitionTable[current].Offset, SeekOrigin.Begin);
                fs.Read(tmpBuf, 0, 256);
            }
            return tmpBuf;
        }

        /// <summary>
        /// FAT get from image
        /// </summary>
        /// <returns>FAT data</returns>
        private byte[] GetFAT()
        {
            // The FAT is contiguous in the image, so the first copy is read in one call directly
            // after the boot sectors.
            int totalLen = volume.SectorsPerFat * volume.BytesPerSector;
            byte[] tmpBuf = new byte[totalLen];
            using (FileStream fs = new FileStream(interName, FileMode.Open, FileAccess.Read))
            {
                fs.Seek(partitionTable[current].Offset + (volume.BootSectors * volume.BytesPerSector), SeekOrigin.Begin);
                fs.Read(tmpBuf, 0, totalLen);
            }
            return tmpBuf;
        }

        /// <summary>
        /// FAT put to image
        /// </summary>
        /// <param name="d"></param>
        private void PutFAT(DiskIO d)
        {
            // Writes the buffer twice in a row. The second write starts right after the first, so
            // the buffer length decides where the second copy lands.
            using (FileStream fs = new FileStream(interName, FileMode.Open, FileAccess.Write))
            {
                fs.Seek(partitionTable[current].Offset + (volume.BootSectors * volume.BytesPerSector), SeekOrigin.Begin);
                fs.Write(d.Buffer, 0, d.Buffer.Length);
                fs.Write(d.Buffer, 0, d.Buffer.Length);
            }
        }


        /// <summary>
        /// track and sector setting
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        private void SetTSS(DiskIO d)
        {
            // Only Offset is set. Track, Side and Sector are not used for hard disks. For example,
            // cluster 4 with SectorsPerCluster 2, a data area starting at 8 sectors and 512-byte
            // sectors lies at 8 × 512 + 4 × 512 bytes past the partition Offset.
            int dataStart = (volume.BootSectors + (volume.SectorsPerFat * volume.Fats) + volume.RootDirSectors) * volume.BytesPerSector;
            d.Offset = dataStart + (((d.Cluster - 2) * volume.SectorsPerCluster) * volume.BytesPerSector) + partitionTable[current].Offset;
        }

        /// <summary>
        /// Class: Partition information
        /// </summary>
        public class PartitionInfo
        {
            /// <summary>
            /// Partition number  ie. Current
            /// </summary>
            public int PartitionNo;
            /// <summary>
            /// Format Name
            /// </summary>
            public string FormatName;
            /// <summary>
            /// 0x10	Parition Format
            /// </summary>
            public byte Boot;
            /// <summary>
            /// 0x0000	IPL Offset
            /// </summary>
            public int Offset;
            /// <summary>
            /// 0x0010	Parition bytes
            /// </summary>
            public int Bytes;
        }
    }
}
