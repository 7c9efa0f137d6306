/*
 * Reads and writes sectors of a floppy disk image file. SectorMap translates a 1-based (track,
 * side, sector) address into the byte offset held in its table, and map must be filled before any
 * I/O. The constructors bind the inherited delegate fields to the private routines here. OpenRead,
 * OpenWrite and OpenRootDir prepare a DiskIO with its first sector's position, a count of
 * remaining sectors and a CallBack. NextSectorRead and NextSectorWrite advance sector by sector,
 * and at the end of a cluster they follow the FAT to the next cluster or set Eof. SetTSS converts
 * a cluster number into a track, side and sector address.
 */
using System;
using System.IO;

namespace DOSLibrary
{
    /// <summary>
    /// Low level operationg for Floppy diskette
    /// </summary>
    public class FDBase : DOSBase
    {
        // Floppy Disk attributes
        /// <summary>
        /// Track-Sector Map
        /// </summary>
        protected SectorMap map;

        /// <summary>
        /// filename Set
        /// </summary>
        public string FileName { set { interName = value; } }

        // Vertial parts
        /// <summary>
        /// file name
        /// </summary>
        protected string interName = "";

        /// <summary>
        /// constructor
        /// </summary>
        public FDBase()
            : base()
        {
            // Assigns the inherited delegate fields so that code working through them reaches the
            // floppy-specific routines below.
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
        /// <returns>copied FDBase Object</returns>
        new public Object Clone()
        {
            // Declared with new, so this version runs only when the call is made through an FDBase
            // reference. The copy shares map with the source.
            return new FDBase(this);
        }
        
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="other">source FDBase Object</param>
        protected FDBase(FDBase other)
            : base()
        {
            getFAT = new GetBuffer(GetFAT);
            putFAT = new SetDiskIO(PutFAT);
            setTSS = new SetDiskIO(SetTSS);
            openRootDir = new SetDiskIO(OpenRootDir);
            openRead = new SetDiskIO(OpenRead);
            diskRead = new SetDiskIO(DiskRead);
            openWrite = new SetDiskIO(OpenWrite);
            diskWrite = new SetDiskIO(DiskWrite);
            // The image name, volume data and sector map are taken from the source object. The map
            // is the same SectorMap instance, so changes to its table affect both objects.
            interName = other.interName;
            volume = other.volume;
            map = other.map;
        }

        /// <summary>
        /// Track-Sector-指定 Read
        /// </summary>
        /// <param name="track">track</param>
        /// <param name="side">side</param>
        /// <param name="sector">sector</param>
        /// <returns>Read Data</returns>
        public byte[] Diskin(int track, int side, int sector)
        {
            // Reads exactly one sector of BytesPerSector bytes. DiskRead opens the image stream on
            // demand, and the DiskIO is disposed at the end of the block.
            byte[] retBuf = new byte[volume.BytesPerSector];
            using (DOSBase.DiskIO myDiskIO = new DiskIO())
            {
                myDiskIO.Track = track;
                myDiskIO.Side = side;
                myDiskIO.Sector = sector;
                DiskRead(myDiskIO);
                Buffer.BlockCopy(myDiskIO.Buffer, 0, retBuf, 0, volume.BytesPerSector);
            }
            return retBuf;
        }

        /// <summary>
        /// Track-Sector-指定 Write
        /// </summary>
        /// <param name="track">track</param>
        /// <param name="side">side</param>
        /// <param name="sector">sector</param>
        /// <param name="buf">Write data</param>
        public void Diskout(int track, int side, int sector, byte[] buf)
        {
            using (DOSBase.DiskIO myDiskIO = new DiskIO())
            {
                myDiskIO.Track = track;
                myDiskIO.Side = side;
                myDiskIO.Sector = sector;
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
        /// <param name="track">track</param>
        /// <param name="side">side</param>
        /// <param name="sector">sector</param>
        /// <returns>absolute sector position</returns>
        public int GetSectorAddr(int track, int side, int sector)
        {
            // The indexer subtracts one from the sector, so sector numbers start at 1.
            return map[track,side,sector];
        }

        /// <summary>
        /// Next Sector Write
        /// </summary>
        /// <param name="d"></param>
        private void NextSectorWrite(DiskIO d)
        {
            // Sectors counts the sectors left in the current cluster, including the one in the
            // buffer. With SectorsPerCluster = 2, the first call decrements 2 to 1 and moves to
            // the next sector. The second call decrements 1 to 0, writes the last sector and moves
            // to the next cluster.
            if (--d.Sectors > 0)
            {
                d.Fs.Seek(d.Offset, SeekOrigin.Begin);
                d.Fs.Write(d.Buffer, 0, volume.BytesPerSector);
                d.Sector++;
                // The sector number is incremented first, and AdjustGet then wraps it onto the
                // next side or track when it passes SectorsPerTrack.
                d.Offset = map.AdjustGet(ref d.Track, ref d.Side, ref d.Sector);
                d.Clear();
                d.Position = 0;
            }
            else
            {
                d.Fs.Seek(d.Offset, SeekOrigin.Begin);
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
            // Reopens the stream with read-write access when the DiskIO arrived holding a
            // read-only stream, then writes one sector at the mapped offset of Track/Side/Sector.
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
            d.Offset = map[d.Track, d.Side, d.Sector];
            d.Fs.Seek(d.Offset, SeekOrigin.Begin);
            d.Fs.Write(d.Buffer, 0, volume.BytesPerSector);
        }

        /// <summary>
        /// Open for Write
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        private void OpenWrite(DiskIO d)
        {
            // The caller must set d.Cluster before this call, because SetTSS derives the starting
            // track, side, sector and offset from it. The buffer starts empty at Position 0 with
            // Eof cleared.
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
        /// Next Sector Read
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        /// <exception cref="DOSLibrary.DOSException">Have occured in read failure</exception>
        private void NextSectorRead(DiskIO d)
        {
            // Counts down Sectors the same way as NextSectorWrite. Each sector inside the cluster
            // is addressed through AdjustGet and read into the existing buffer.
            if (--d.Sectors > 0)
            {       // 次セクタあり
                d.Sector++;
                d.Offset = map.AdjustGet(ref d.Track, ref d.Side, ref d.Sector);
                d.Fs.Seek(d.Offset, SeekOrigin.Begin);
                d.Fs.Read(d.Buffer, 0, volume.BytesPerSector);
                d.Position = 0;
            }
            else
            {    // 次セクタがない
                int newCluster = FAT[d.Cluster];
                // A zero entry marks a free cluster in the FAT. Finding one while following a
                // file's chain means the chain is broken, so a device I/O error is thrown.
                if (newCluster == 0)
                {
                    throw new DOSException(DOSMsg.DeviceIOError);
                }
                if (newCluster > volume.TotalClusters)
                {
                    d.Eof = true;
                    d.Position = 0;
                    return;
                }
                d.Cluster = newCluster;
                SetTSS(d);
                // After SetTSS positions d at the new cluster, DiskRead loads that cluster's first
                // sector. Sectors is then reset to the full cluster size.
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
            // A fresh buffer is allocated on every call, so a caller keeping a reference to the
            // previous buffer does not see it overwritten.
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
            d.Offset = map[d.Track, d.Side, d.Sector];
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
            // remaining sectors of the chain arrive through NextSectorRead.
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
            // The root directory sits directly after the boot sectors and all FAT copies and is
            // read from its own sector count. Cluster 0 marks it as not being a data cluster. For
            // example, with BootSectors 1, Fats 2 and SectorsPerFat 2, the 1-based sector is 1 + 4
            // + 1 = 6 on track 0, side 0.
            d.Cluster = 0;
            d.Track = 0;
            d.Side = 0;
            d.Sector = volume.BootSectors + (volume.Fats * volume.SectorsPerFat) + 1;
            d.Offset = map.AdjustGet(ref d.Track, ref d.Side, ref d.Sector);
            d.Sectors = volume.RootDirSectors;
            d.CallBack = new BufferOverFlow(NextSectorRead);
            d.Eof = false;
            DiskRead(d);
        }

        /// <summary>
        /// FAT get from image
        /// </summary>
        /// <returns>FAT data</returns>
        private byte[] GetFAT()
        {
            // Reads only the first FAT copy, one sector at a time, starting at the sector after
            // the boot sectors. Reading through AdjustGet lets the FAT run across a track or side
            // boundary.
            int totalLen = volume.SectorsPerFat * volume.BytesPerSector;
            byte[] tmpBuf = new byte[totalLen];

            using (FileStream fs = new FileStream(interName, FileMode.Open, FileAccess.Read))
            {
                int trk = 0, side = 0, sct = volume.BootSectors + 1;
                for (int lp = 0; lp < volume.SectorsPerFat; lp++)
                {
                    fs.Seek(map.AdjustGet(ref trk, ref side, ref sct), SeekOrigin.Begin);
                    fs.Read(tmpBuf, lp * volume.BytesPerSector, volume.BytesPerSector);
                    // AdjustGet may already have lowered sct and moved trk or side by reference,
                    // so incrementing here continues from the adjusted address.
                    sct++;
                }
            }
            return tmpBuf;
        }

        /// <summary>
        /// FAT put to image
        /// </summary>
        /// <param name="d"></param>
        private void PutFAT(DiskIO d)
        {
            // Writes the same buffer into every FAT copy in turn. The track, side and sector
            // address carries on across copies, so each copy starts right after the previous one.
            // d.Buffer must hold at least SectorsPerFat × BytesPerSector bytes.
            using (FileStream fs = new FileStream(interName, FileMode.Open, FileAccess.Write))
            {
                int trk = 0, side = 0, sct = volume.BootSectors + 1;
                for (int fat = 0; fat < volume.Fats; fat++)
                {
                    for (int lp = 0; lp < volume.SectorsPerFat; lp++)
                    {
                        fs.Seek(map.AdjustGet(ref trk, ref side, ref sct), SeekOrigin.Begin);
                        fs.Write(d.Buffer, lp * volume.BytesPerSector, volume.BytesPerSector);
                        sct++;
                    }
                }
            }
        }

        /// <summary>
        /// track and sector setting
        /// </summary>
        /// <param name="d">DiskIO Object</param>
        private void SetTSS(DiskIO d)
        {
            // Data clusters are numbered from 2, so cluster 2 is the first sector after the root
            // directory. Example: Cluster 3, SectorsPerCluster 1, BootSectors 1, Fats 2,
            // SectorsPerFat 2, RootDirSectors 6, SectorsPerTrack 8 and Headers 2 give absolute
            // sector 12, which is track 0, side 1, sector 5.
            int clusterSector = (d.Cluster - 2) * volume.SectorsPerCluster;
            int dataStart = volume.BootSectors + (volume.Fats * volume.SectorsPerFat) + volume.RootDirSectors;
            int trackSectors = volume.SectorsPerTrack;
            d.Track = (clusterSector + dataStart) / (trackSectors * volume.Headers);
            d.Side = (clusterSector + dataStart) % (trackSectors * volume.Headers) / trackSectors;
            d.Sector = (clusterSector + dataStart) % (trackSectors) + 1;
            d.Offset = map[d.Track, d.Side, d.Sector];
        }

        /// <summary>
        /// Class: Sector Number from Track-Sector
        /// </summary>
        protected class SectorMap
        {
            /// <summary>
            /// Byte offsets into the image, indexed by track, side and zero-based sector.
            /// </summary>
            private int[,,] map;
            private DosInfo volume;
            /// <summary>
            /// Sector Number
            /// </summary>
            /// <param name="trk">track</param>
            /// <param name="side">side</param>
            /// <param name="sct">sector</param>
            /// <returns>sector number</returns>
            public int this[int trk, int side, int sct]
            {
                get
                {
                    return map[trk, side, sct - 1];
                }
                set
                {
                    map[trk, side, sct - 1] = value;
                }
            }

            /// <summary>
            /// constructer
            /// </summary>
            public SectorMap(DosInfo volume)
            {
                this.volume = volume;
                // The table always has 80 tracks, whatever the volume reports. Addressing track 80
                // or higher throws IndexOutOfRangeException.
                this.map = new int[80, volume.Headers, volume.SectorsPerTrack];
            }

            /// <summary>
            /// Adjust track-sector-sector number
            /// </summary>
            /// <param name="trk">track</param>
            /// <param name="side">side</param>
            /// <param name="sct">sector</param>
            /// <returns>sector number</returns>
            public int AdjustGet(ref int trk, ref int side, ref int sct)
            {
                if(sct > volume.SectorsPerTrack) {
                    // Wraps at most one track's worth of sectors. With SectorsPerTrack 8 and
                    // Headers 2, track 0, side 1, sector 9 becomes track 1, side 0, sector 1:
                    // ++trk & 0 increments the track and yields side 0.
                    side = side + 1 < volume.Headers ? side + 1 : ++trk & 0; 
                    sct -= volume.SectorsPerTrack;
                }
                return map[trk, side, sct-1];
            }
        }
    }
}
