/*
 * Reads and writes files on an MS-DOS (FAT12) disk image held in the inherited image buffer. The
 * boot sector is at sector 1, the FAT copies start at sector 2, and the root directory and data
 * clusters follow them. Public operations check the disk and path first. They then find the
 * directory entry through Dir, which reloads the volume information and the FAT array. Byte-level
 * reads and writes go through the shared DiskIO field disk. Its callback, NextSectorRead or
 * NextSectorWrite, moves to the next sector and follows the cluster chain in FAT. Directory and
 * FAT changes are made in memory and then flushed with DiskWrite and WriteFat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace D77Library
{
    public class D77Dos : D77Base
    {
        #region Properties
        /// <summary>
        /// Refines the base disk type using the geometry found in the image. The 0x10 type becomes
        /// 0x11 or 0x12, and 0x20 becomes 0x21 or 0x22. This depends on the sectors per track and
        /// bytes per sector stored with the first sector record found. Any other base type is
        /// returned unchanged.
        /// </summary>
        public override byte DiskType
        {
            get
            {
                // Scans up to 164 four-byte little-endian offsets that start 32 bytes into the
                // current image. The scan stops at the first entry whose value plus imgPos is
                // non-zero, and that sum is used as the buffer index of a sector record.
                int i = 32 + imgPos, sector = 0;
                while (i < 32 + 164 * 4 + imgPos)
                {
                    if ((sector = fileBuf[i + 3] * 0x1000000
                        + fileBuf[i + 2] * 0x10000
                        + fileBuf[i + 1] * 0x100
                        + fileBuf[i] + imgPos) != 0)
                        break;
                    i += 4;
                }

                // Both values are little-endian words in the sector record: sectors per track at
                // offsets 4–5 and bytes per sector at offsets 14–15.
                int spt = fileBuf[sector + 5] * 0x100 + fileBuf[sector + 4];
                int bps = fileBuf[sector + 15] * 0x100 + fileBuf[sector + 14];

                byte dt = base.DiskType;

                // Example: a base type of 0x20 with 18 sectors and 512 bytes yields 0x22, and 8
                // sectors with 1024 bytes yields 0x21. Any other pair keeps 0x20, which CheckDisk
                // then rejects.
                switch (dt)
                {
                    case 0x10:
                        return (byte)((spt == 8 && bps == 512) ? 0x11 :
                                ((spt == 9 && bps == 512) ? 0x12 : 0x10));
                    case 0x20:
                        return (byte)((spt == 8 && bps == 1024) ? 0x21 :
                                ((spt == 18 && bps == 512) ? 0x22 : 0x20));
                }

                return dt;
            }
        }

        /// <summary>
        /// Built from the refined DiskType rather than the base one. The sector stepping in SetTSS,
        /// NextSectorRead, NextSectorWrite and WriteFat all wrap at this value.
        /// </summary>
        public override int SectorsPerSide
        {
            get
            {
                return new DiskSpec(DiskType).SectorsPerSide;
            }
        }
        #endregion


        #region Types
        /// <summary>
        /// In-memory copy of the boot sector fields, filled by the VolumeInfo getter. SetTSS,
        /// ReadRootDir, ReadFat, WriteFat and the sector callbacks read their layout numbers from
        /// here, so it must be loaded before any cluster arithmetic.
        /// </summary>
        public class DosInfo
        {
            public int BytesPerSector;
            public int SectorsPerCluster;
            public int BootSectors;
            public int Fats;
            public int RootDirEntries;
            public int RootDirSectors;
            public int TotalSectors;
            public int TotalClusters;
            public int MediaType;
            public int SectorsPerFat;
            public int SectorsPerTrack;
            public int Headers;
            public string VolumeName;
            public string FormatDate;
        }

        /// <summary>
        /// One directory entry as found by _Dir. The Dir* fields record where the 32-byte entry
        /// sits, so Attr, Del, Ren and OpenDir can reread and rewrite it in place. Clusters holds
        /// the chain taken from the FAT, starting with the entry's first cluster.
        /// </summary>
        public class FileInfo
        {
            public string FullFileName;
            public string FileName;
            public string Extension;
            public string Path;
            public byte Attribute;
            public string UpdateDate;
            public int FileSize;
            public int[] Clusters;
            public int DirTrack;
            public int DirSide;
            public int DirSector;
            public int DirPosition;

            /// <summary>
            /// Two entries are equal when Path, FileName and Extension match with ordinal,
            /// case-sensitive comparison. Dir relies on this with List.Contains to drop entries it
            /// reaches twice.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null || GetType() != obj.GetType()) return false;
                FileInfo x = (FileInfo)obj;
                return (Path.Equals(x.Path) && FileName.Equals(x.FileName) && Extension.Equals(x.Extension));
            }

            /// <summary>
            /// Hashes only FileName. This stays consistent with Equals, because equal entries
            /// always share a FileName.
            /// </summary>
            public override int GetHashCode()
            {
                return FileName.GetHashCode();
            }
        }
        /// <summary>
        /// Rereads the boot sector (track 0, side 0, sector 1) on every access and overwrites the
        /// volumeInfo field, so reading this property is also how other methods refresh the layout.
        /// It also loads the FAT, through FindVolumeName.
        /// </summary>
        public DosInfo VolumeInfo
        {
            get
            {
                CheckDisk();
                DiskIO d = new DiskIO();
                d.Track = 0;
                d.Side = 0;
                d.Sector = 1;
                d.Position = 0;
                DiskRead(ref d);
                byte[] buf = d.Buffer;
                volumeInfo.BytesPerSector = buf[12] * 0x100 + buf[11];
                volumeInfo.SectorsPerCluster = buf[13];
                volumeInfo.BootSectors = buf[15] * 0x100 + buf[14];
                volumeInfo.Fats = buf[16];
                volumeInfo.RootDirEntries = buf[18] * 0x100 + buf[17];
                // Example: 192 entries of 32 bytes in 1024-byte sectors give 192*32/1024 = 6 root
                // directory sectors.
                volumeInfo.RootDirSectors = volumeInfo.RootDirEntries * 0x20 / volumeInfo.BytesPerSector;
                volumeInfo.TotalSectors = buf[20] * 0x100 + buf[19];
                volumeInfo.MediaType = buf[21];
                volumeInfo.SectorsPerFat = buf[23] * 0x100 + buf[22];
                volumeInfo.SectorsPerTrack = (buf[25] * 0x100 + buf[24]);
                volumeInfo.Headers = buf[27] * 0x100 + buf[26];
                // Data sectors divided by sectors per cluster, plus 2 so that the count can index
                // the FAT directly by cluster number, which starts at 2. For a type 0x21 format:
                // (1232 - (1 + 2*2 + 6)) / 1 + 2 = 1223.
                volumeInfo.TotalClusters = (volumeInfo.TotalSectors - (volumeInfo.BootSectors + volumeInfo.Fats * volumeInfo.SectorsPerFat + volumeInfo.RootDirSectors)) / volumeInfo.SectorsPerCluster + 2;
                // FindVolumeName leaves d positioned on the label entry, so the name and date are
                // read from d.Position.
                if (FindVolumeName(ref d))
                {
                    volumeInfo.VolumeName = Common.Encode.Bin2Str(d.Buffer, d.Position, 11, Common.Encode.Encoding.SJIS).TrimEnd();
                    volumeInfo.FormatDate = GetFileDate(d);
                }
                else
                {
                    volumeInfo.VolumeName = "";
                    volumeInfo.FormatDate = "";
                }
                return volumeInfo;
            }
        }
        public string VolumeName
        {
            get
            {
                return this.VolumeInfo.VolumeName;
            }
            // Upper-cases the name. If a label entry exists, its 11 name bytes are overwritten in
            // place. Otherwise SetVolumeName creates a new label entry in the root directory.
            // Reading VolumeInfo first reloads the layout and the FAT that FindVolumeName and
            // GetEmptyDir need.
            set
            {
                this.volumeInfo = VolumeInfo;
                byte[] v = Common.Encode.Str2Bin(value.ToUpper(), Common.Encode.Encoding.SJIS);
                DiskIO d = new DiskIO();
                if (this.FindVolumeName(ref d))
                {
                    for (int i = 0; i < 11; i++)
                    {
                        // Bytes past the encoded name are padded with spaces. Only the first 11
                        // bytes are used, so a longer name is cut short.
                        d.SetVal(i, (i < v.Length) ? v[i] : (byte)32);
                    }
                    this.DiskWrite(d);
                }
                else
                    this.SetVolumeName(value.ToUpper());
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Shared cursor for the operation in progress. GetEmptyDir, OpenFile and OpenDir position
        /// it, and AllocateFile, WriteBinary and MkDir then write through it. Calls that reposition
        /// it must not overlap.
        /// </summary>
        DiskIO disk;
        /// <summary>
        /// Result of the last _Dir or GetEmptyDir lookup. Later steps of the same operation read
        /// its Dir* fields and Clusters, so it is overwritten by each lookup.
        /// </summary>
        FileInfo fileInfo;
        DosInfo volumeInfo = new DosInfo();
        private static string DirSeparator = "\\";
        /// <summary>
        /// Any chain value above this ends a cluster chain. _Dir, _RmDir and the sector callbacks
        /// compare against it, so markers such as 0xff7 and 0xfff read as end of chain.
        /// </summary>
        private static ushort MaxCluster = 2848;
        /// <summary>
        /// Unpacked 12-bit FAT entries indexed by cluster number, one per TotalClusters. ReadFat
        /// replaces it, and WriteFat packs it back into both on-disk copies.
        /// </summary>
        private ushort[] FAT;
        #endregion


        #region Constructor
        /// <summary>
        /// A new image is formatted at once, with type 0x21 unless another type is given. The
        /// constructors that open a file keep the existing contents.
        /// </summary>
        public D77Dos() : base(0x21)
        {
            Format();
            disk = new DiskIO();
            volumeInfo = new DosInfo();
        }

        public D77Dos(byte diskType) : base(diskType)
        {
            Format();
            disk = new DiskIO();
            volumeInfo = new DosInfo();

        }

        /// <summary>
        /// Opens an existing image without formatting. Volume information is read lazily, the first
        /// time VolumeInfo is accessed.
        /// </summary>
        public D77Dos(string filePath) : base(filePath)
        {
            disk = new DiskIO();
            volumeInfo = new DosInfo();
        }

        public D77Dos(string filePath, int imageNo) : base(filePath, imageNo)
        {
            disk = new DiskIO();
            volumeInfo = new DosInfo();
        }

        public override object Clone()
        {
            return new D77Dos(this);
        }

        /// <summary>
        /// The copy gets its own fresh cursor and DosInfo rather than the source's, so its layout
        /// is reread from the image on its first directory or volume access.
        /// </summary>
        protected D77Dos(D77Dos other)
            : base(other)
        {
            disk = new DiskIO();
            volumeInfo = new DosInfo();
        }

        /// <summary>
        /// Presents the same image through a different file-system class by handing over this
        /// object's FileBuf and CurrentImage. The three conversions below do the same for their own
        /// types.
        /// </summary>
        public static implicit operator D77Basic(D77Dos dos)
        {
            return new D77Basic()
            {
                FileBuf = dos.FileBuf,
                CurrentImage = dos.CurrentImage
            };
        }

        public static implicit operator D77Os9(D77Dos dos)
        {
            return new D77Os9()
            {
                FileBuf = dos.FileBuf,
                CurrentImage = dos.CurrentImage
            };
        }

        public static implicit operator D77Cpm(D77Dos dos)
        {
            return new D77Cpm()
            {
                FileBuf = dos.FileBuf,
                CurrentImage = dos.CurrentImage
            };
        }

        public static implicit operator D77Flex(D77Dos dos)
        {
            return new D77Flex()
            {
                FileBuf = dos.FileBuf,
                CurrentImage = dos.CurrentImage
            };
        }
        #endregion


        #region Format
        public override void Format()
        {
            Format("NEW DISK");
        }


        /// <summary>
        /// Writes a fresh file system: a boot sector, two FAT copies, a root directory whose first
        /// sector may hold a volume label entry, and empty root sectors. Base types 0x10 and 0x20
        /// are normalized to their eight-sector variants 0x11 and 0x21 first.
        /// </summary>
        public void Format(string volName)
        {
            byte diskType;
            switch (this.DiskType)
            {
                case 0x10:
                case 0x11: //1S2D8
                    diskType = 0x11;
                    break;
                case 0x12: //1S2D9
                    diskType = 0x12;
                    break;
                case 0x20:
                case 0x21: //2S2D8
                    diskType = 0x21;
                    break;
                case 0x22: //2S2D9
                    diskType = 0x22;
                    break;
                default:
                    diskType = this.DiskType;
                    break;
            }

            DiskSpec spec = new DiskSpec(diskType);
            int sectorsPerSide = spec.SectorsPerSide,
                bytesPerSector = spec.BytesPerSector,
                sectorsPerFat = 0,
                rootDirEntryCount = 0,
                mediaType = 0,
                i, j;
            byte[] buf = new byte[bytesPerSector];
            // The inherited Format(byte) overload lays out the physical image for the mapped
            // format code before any file-system sectors are written here.
            Format(DiskTypeToFormatType(diskType));
            for (i = 0; i < bytesPerSector; i++)
                buf[i] = 0;
            // Per-type boot values. Byte 0x0D is sectors per cluster, and bytes 0x13–0x14 are the
            // little-endian total sector count, which VolumeInfo reads back. For example, 0x11
            // gives 0x0500 = 1280 and 0x22 gives 0x0b40 = 2880.
            if (diskType == 0x11)
            {
                buf[0x0D] = 2;
                rootDirEntryCount = 112;
                buf[0x13] = 0x00;
                buf[0x14] = 5;
                mediaType = 0xfb;
                sectorsPerFat = 2;
            }
            else if (diskType == 0x12)
            {
                buf[0x0D] = 2;
                rootDirEntryCount = 112;
                buf[0x13] = 0xa0;
                buf[0x14] = 5;
                mediaType = 0xf9;
                sectorsPerFat = 3;
            }
            else if (diskType == 0x21)
            {
                buf[0x0D] = 1;
                rootDirEntryCount = 192;
                buf[0x13] = 0xd0;
                buf[0x14] = 4;
                mediaType = 0xfe;
                sectorsPerFat = 2;
            }
            else if (diskType == 0x22)
            {
                buf[0x0D] = 1;
                rootDirEntryCount = 224;
                buf[0x13] = 0x40;
                buf[0x14] = 11;
                mediaType = 0xf0;
                sectorsPerFat = 9;
            }
            // These fields apply to all four types: sector size, one boot sector, two FATs, root
            // entries, media byte, sectors per FAT, sectors per side and 2 at 0x1A (read back as
            // Headers). The root entry count is written only to its low byte; every value set here
            // is below 256.
            buf[0x0B] = (byte)(bytesPerSector % 256);
            buf[0x0C] = (byte)(bytesPerSector / 256);
            buf[0x0E] = 1;
            buf[0x10] = 2;
            buf[0x11] = (byte)rootDirEntryCount;
            buf[0x15] = (byte)mediaType;
            buf[0x16] = (byte)sectorsPerFat;
            buf[0x18] = (byte)(sectorsPerSide % 256);
            buf[0x19] = (byte)(sectorsPerSide / 256);
            buf[0x1A] = 2;
            Diskout(0, 0, 1, buf);

            for (i = 0; i < bytesPerSector; i++)
            {
                buf[i] = 0;
            }

            // Writes two FAT copies of sectorsPerFat sectors each, starting at sector 2. When the
            // sector passes sectorsPerSide, it restarts at 1 and the second Diskout argument is
            // advanced. Example for 0x22 with 18 sectors per side: the FATs fill sectors 2–19, so
            // the last one lands at sector 1 of the next position.
            int track = 0, sector = 2;
            for (i = 0; i < 2; i++)
            {
                for (j = 0; j < sectorsPerFat; j++)
                {
                    // The first sector of each copy starts with the media byte, 0xff and 0xff,
                    // which makes FAT entries 0 and 1 non-zero. AllocateFile and GetEmptyDir
                    // therefore never pick them as free.
                    if (j == 0)
                    {
                        buf[0] = (byte)mediaType;
                        buf[1] = 0xff;
                        buf[2] = 0xff;
                    }
                    else
                    {
                        buf[0] = 0;
                        buf[1] = 0;
                        buf[2] = 0;
                    }
                    Diskout(0, track, sector++, buf);
                    if (sector > sectorsPerSide)
                    {
                        sector = 1;
                        track++;
                    }
                }
            }

            byte[] v = new byte[bytesPerSector];
            byte[] tmp = Common.Encode.Str2Bin(volName.ToUpper(), Common.Encode.Encoding.SJIS);

            for (i = 0; i < bytesPerSector; i++)
            {
                // Each 32-byte entry starts with 0, marking an unused entry that ends directory
                // scans, and the rest is filled with 0xf6.
                buf[i] = v[i] = (byte)((i % 32 == 0) ? 0x00 : 0xf6);
            }

            // With a non-empty name, the first root entry becomes a volume label: 11 space-padded
            // name bytes, attribute 0x28 and the current time and date. With an empty name the
            // whole first root sector stays blank.
            if (!volName.Equals(""))
            {
                for (i = 0; i < 32; i++)
                {
                    v[i] = (byte)((i < 11) ? 0x20 : 0x00);
                }
                if (!volName.Equals(""))
                {
                    System.Buffer.BlockCopy(tmp, 0, v, 0, tmp.Length <= 11 ? tmp.Length : 11);
                }
                v[11] = 0x28;
                byte[] date = GetFileDate(DateTime.Now.ToString());
                v[22] = date[0];
                v[23] = date[1];
                v[24] = date[2];
                v[25] = date[3];
            }
            Diskout(0, track, sector++, v);

            // Converts the entry count into the number of root sectors still left after the first.
            // Example for 0x21: 192*32/1024 - 1 = 5 more blank sectors.
            rootDirEntryCount = rootDirEntryCount * 0x20 / bytesPerSector - 1;
            for (i = 0; i < rootDirEntryCount; i++)
            {
                Diskout(0, track, sector++, buf);
                if (sector > sectorsPerSide)
                {
                    sector = 1;
                    track++;
                }
            }
            // Reading VolumeInfo rereads the new boot sector and also loads the FAT, leaving the
            // object ready for file operations.
            this.volumeInfo = this.VolumeInfo;
        }
        #endregion


        #region Method
        /// <summary>
        /// Rewrites only byte 11 of the entry in place. The directory bit 0x10 cannot be switched
        /// on or off this way, so a file cannot become a directory or the other way round.
        /// </summary>
        public void Attr(string fileName, byte attr)
        {
            CheckDisk();
            CheckPath(fileName);
            this.fileInfo = _Dir(fileName);
            if (this.fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            // Throws when the directory bit in the new attribute differs from the current one,
            // whichever way the difference runs.
            if ((this.fileInfo.Attribute & 0x10) != 0 && (attr & 0x10) == 0 ||
                (this.fileInfo.Attribute & 0x10) == 0 && (attr & 0x10) != 0)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));
            disk.Track = this.fileInfo.DirTrack;
            disk.Side = this.fileInfo.DirSide;
            disk.Sector = this.fileInfo.DirSector;
            disk.Position = this.fileInfo.DirPosition;
            this.DiskRead(ref disk);
            disk.SetVal(11, attr);
            this.DiskWrite(disk);
        }


        /// <summary>
        /// Like Attr(string, byte), but the new attribute and, when UpdateDate parses as a date,
        /// the packed time and date bytes 22–25 come from info. An unparsable date leaves the
        /// stored date untouched.
        /// </summary>
        public void Attr(string fileName, FileInfo info)
        {
            CheckDisk();
            CheckPath(fileName);
            this.fileInfo = _Dir(fileName);
            if (this.fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            if ((this.fileInfo.Attribute & 0x10) != 0 && (info.Attribute & 0x10) == 0 ||
                (this.fileInfo.Attribute & 0x10) == 0 && (info.Attribute & 0x10) != 0)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));
            disk.Track = this.fileInfo.DirTrack;
            disk.Side = this.fileInfo.DirSide;
            disk.Sector = this.fileInfo.DirSector;
            disk.Position = this.fileInfo.DirPosition;
            this.DiskRead(ref disk);
            disk.SetVal(11, info.Attribute);
            DateTime result;
            if (DateTime.TryParse(info.UpdateDate, out result))
            {
                byte[] date = GetFileDate(info.UpdateDate);
                disk.SetVal(22, date[0]);
                disk.SetVal(23, date[1]);
                disk.SetVal(24, date[2]);
                disk.SetVal(25, date[3]);
            }

            this.DiskWrite(disk);
        }

        /// <summary>
        /// Maps the four supported disk types, plus the base types 0x10 and 0x20, to the codes
        /// passed to the inherited Format(byte). Anything else throws IllegalDiskType.
        /// </summary>
        private byte DiskTypeToFormatType(byte diskType)
        {
            switch (diskType)
            {
                case 0x10:
                case 0x11: //1S2D8
                    return 0x40;
                case 0x12: //1S2D9
                    return 0x41;
                case 0x20:
                case 0x21: //2S2D8
                    return 0x42;
                case 0x22: //2S2D9
                    return 0x43;
                default:
                    throw new D77Exception(string.Format(D77Msg.IllegalDiskType, diskType));
            }
        }

        public string[] ReadText(string fileName)
        {
            return this.ReadText(fileName, true);
        }

        /// <summary>
        /// Splits the normalized text from _ReadText into lines. Each CR is taken to be followed by
        /// LF, which _ReadText guarantees, so two bytes are skipped after it. Example:
        /// "AB\r\n\r\nC" gives "AB", "" and "C". SJIS is used unless kanji is false.
        /// </summary>
        public string[] ReadText(string fileName, bool kanji)
        {
            List<string> lines = new List<string>();
            byte[] bytes = _ReadText(fileName);
            int start = 0, p = 0;

            while (p < bytes.Length)
            {
                // A CR at the start of a line produces an empty string rather than a zero-length
                // decode.
                if (bytes[p] == 0x0D)
                {
                    //空行
                    lines.Add("");
                    p = start = p + 2;
                    //次行へ
                    continue;
                }

                do
                {
                    p++;

                } while (p < bytes.Length && bytes[p] != 0x0D);

                lines.Add(Common.Encode.Bin2Str(bytes, start, p - start, kanji ? Common.Encode.Encoding.SJIS : Common.Encode.Encoding.ASCII));

                // Steps over the CR and LF that ended the line. If the data ends without a CR, p
                // passes bytes.Length and the loop stops.
                p = start = p + 2;

            }

            return lines.ToArray();

        }

        public void ReadText(string fileName, string textFile)
        {
            byte[] bytes = _ReadText(fileName);
            File.WriteAllBytes(textFile, bytes);
        }

        /// <summary>
        /// Reads the file and stops at the first 0x1a byte. A lone CR or a lone LF becomes CR LF,
        /// while an existing CR LF pair is copied unchanged. The output array starts at the input
        /// length and is enlarged only when conversions add bytes, then trimmed to the bytes
        /// written.
        /// </summary>
        private byte[] _ReadText(string fileName)
        {
            byte[] buf = this.ReadBinary(fileName);
            byte[] readText = new byte[buf.Length];
            byte b;
            int p = 0;

            for (int i = 0; i < buf.Length; i++)
            {
                b = buf[i];

                if (b == 0x1a)
                    break;

                // A CR that is followed by LF falls through and is copied as is; the LF check
                // below then sees the CR just written and copies the LF too.
                if (b == 0x0d)  // CR
                    if (i >= buf.Length - 1 || buf[i + 1] != 0x0a)
                    {   // CR only
                        if (p >= readText.Length - 1)
                            Array.Resize<byte>(ref readText, readText.Length + 2);

                        readText[p++] = 0x0d;
                        readText[p++] = 0x0a;
                        continue;
                    }

                // An LF counts as lone unless the byte just written was a CR, whether that CR came
                // from the input or from a conversion.
                if (b == 0x0a)  // LF
                    if (i == 0 || readText[p - 1] != 0x0d)
                    {   // LF only
                        if (p >= readText.Length - 1)
                            Array.Resize<byte>(ref readText, readText.Length + 2);

                        readText[p++] = 0x0d;
                        readText[p++] = 0x0a;
                        continue;
                    }

                if (p >= readText.Length)
                    Array.Resize<byte>(ref readText, readText.Length + 1);

                readText[p++] = b;
            }
            // Trims the spare capacity, so the length equals the bytes kept before any 0x1a.
            Array.Resize<byte>(ref readText, p);
            return readText;

        }

        /// <summary>
        /// Looks up a regular file, rejecting directories, and loads the first sector of its first
        /// cluster into disk. Sectors is set to one cluster's count for the callbacks. For an empty
        /// file, disk is left as it was and only fileInfo is set.
        /// </summary>
        private void OpenFile(string fileName)
        {
            //ディレクトリを探る
            this.fileInfo = _Dir(fileName);
            if (this.fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            if ((this.fileInfo.Attribute & 0x10) != 0)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));
            if (this.fileInfo.Clusters.Length == 0)    // 空ファイル
                return;
            disk.Cluster = this.fileInfo.Clusters[0];
            this.SetTSS(ref disk);
            disk.Sectors = volumeInfo.SectorsPerCluster;
            disk.Position = 0;
            this.DiskRead(ref disk);
        }

        /// <summary>
        /// Used only by MkDir. The entry must still carry the 0x80 placeholder attribute that
        /// AllocateFile wrote; it is changed to the directory attribute 0x10 here. Then the
        /// directory's first cluster is loaded for writing its initial entries.
        /// </summary>
        private void OpenDir(string fileName)
        {
            //ディレクトリを探る
            this.fileInfo = this._Dir(fileName);
            if (this.fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            if (this.fileInfo.Attribute != 0x80)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));
            disk.Track = this.fileInfo.DirTrack;
            disk.Side = this.fileInfo.DirSide;
            disk.Sector = this.fileInfo.DirSector;
            disk.Position = this.fileInfo.DirPosition;
            this.DiskRead(ref disk);
            disk.SetVal(11, 0x10);
            this.DiskWrite(this.disk);
            disk.Cluster = this.fileInfo.Clusters[0];
            this.SetTSS(ref disk);
            disk.Sectors = volumeInfo.SectorsPerCluster;
            disk.Position = 0;
            this.DiskRead(ref disk);
        }

        /// <summary>
        /// Copies FileSize bytes through the cursor. NextSectorRead is installed as the callback,
        /// so moving past a sector continues along the FAT chain. An empty file returns an empty
        /// array without touching the cursor.
        /// </summary>
        public byte[] ReadBinary(string fileName)
        {
            CheckDisk();
            CheckPath(fileName);
            if (!fileName.StartsWith(DirSeparator))
                throw new D77Exception(string.Format(D77Msg.StartWithoutSeparator, DirSeparator, fileName));
            this.OpenFile(fileName);
            disk.CallBack = NextSectorRead;
            byte[] buf = new byte[fileInfo.FileSize];
            // Next is skipped after the last byte, so no sector beyond the file's end is
            // requested.
            for (int i = 0; i < this.fileInfo.FileSize; i++)
            {
                buf[i] = disk.Current;
                if (i < this.fileInfo.FileSize - 1)
                    disk.Next();
            }
            return buf;
        }
        public void ReadBinary(string fileName, string binaryFile)
        {
            byte[] bytes = this.ReadBinary(fileName);
            File.WriteAllBytes(binaryFile, bytes);
        }
        /// <summary>
        /// Format 0 writes Intel HEX with start and execution addresses of 0. Any other value
        /// writes the raw bytes.
        /// </summary>
        public void ReadBinary(string fileName, string binaryFile, int format)
        {
            if (format == 0)
            {
                byte[] bytes = ReadBinary(fileName);
                int start = 0;
                int execAdr = 0;

                Common.FileUtility.WriteIntelHex(binaryFile, bytes, start, execAdr);
            }
            else
                ReadBinary(fileName, binaryFile);

        }

        /// <summary>
        /// Encodes each line as SJIS followed by CR LF and ends the data with a single 0x1a. A line
        /// that is exactly "\x1a" stops the output early. The result is then stored through
        /// WriteBinary, which fails if the file exists.
        /// </summary>
        public void WriteText(string fileName, string[] text)
        {
            int start = 0;
            // First estimate: the text size plus two bytes per line for CR LF plus one for the
            // terminator. BufferResize is called before each copy, and the array is trimmed to the
            // bytes used at the end.
            byte[] binFile = new byte[GetTextSize(text) + text.Length * 2 + 1];

            foreach (string line in text)
            {
                if (line.Equals("\x1a"))
                    break;

                byte[] bytes = Common.Encode.Str2Bin(line, Common.Encode.Encoding.SJIS);
                int index = start;
                int length = (bytes.Length + 2);
                this.BufferResize(ref binFile, index + length);
                Buffer.BlockCopy(bytes, 0, binFile, index, (length - 2));
                start += (bytes.Length + 2);
                binFile[start - 2] = 0x0d;
                binFile[start - 1] = 0x0a;
            }
            // Cuts the array to the used length plus one byte for the 0x1a terminator.
            Array.Resize<byte>(ref binFile, start + 1);
            binFile[start] = 0x1A;
            WriteBinary(fileName, binFile);


        }
        public void WriteText(string fileName, string textFile)
        {
            string[]lines = Common.FileUtility.ReadText(textFile, Common.Encode.Encoding.SJIS);
            this.WriteText(fileName, lines);

        }

        /// <summary>
        /// Creates a new file with attribute 0x20 and a cluster chain sized for the data, then
        /// streams the bytes through the cursor. NextSectorWrite writes each full sector and moves
        /// along the chain. An empty file gets only its directory entry.
        /// </summary>
        public void WriteBinary(string fileName, byte[] binary)
        {
            CheckDisk();
            CheckPath(fileName);
            this.AllocateFile(fileName, 0x20, binary.Length);
            if (binary.Length == 0)     // 空ファイルは書き込むクラスタが無い
                return;
            this.OpenFile(fileName);
            disk.CallBack = NextSectorWrite;
            disk.Clear();
            for (int i = 0; i < binary.Length; i++)
            {
                disk.SetVal(binary[i]);
                if (i < binary.Length - 1)
                    disk.Next();
            }
            // Flushes the last sector, which is partly filled unless the data ends on a sector
            // boundary.
            this.DiskWrite(disk);
        }
        public void WriteBinary(string fileName, string binaryFile)
        {
            byte[] binFile = File.ReadAllBytes(binaryFile);
            WriteBinary(fileName, binFile);
        }

        public void WriteBinary(string fileName, string binaryFile, int format)
        {
            if (format == 0)
            {
                // IntelHexとして扱います
                int execAdr = 0, start = 0;
                byte[] binary = Common.FileUtility.ReadIntelHex(binaryFile, ref execAdr, ref start);

                this.WriteBinary(fileName, binary);
            }
            else
                //ベタ書きOK
                this.WriteBinary(fileName, binaryFile);
        }

        /// <summary>
        /// Creates the directory entry and cluster chain for a new file or directory. The order
        /// matters: GetEmptyDir runs first and may itself take a free cluster to extend the parent
        /// directory. That leaves disk on the free entry that is written here.
        /// </summary>
        private void AllocateFile(string fileName, byte attr, int fileSize)
        {
            //同ファイル名検索
            this.fileInfo = _Dir(fileName);
            if (this.fileInfo != null)
                throw new D77Exception(string.Format(D77Msg.FileAlreadyExists, fileName));

            //パスを指定された空ディレクトリを確保する (クラスタを割り当てる前に)
            GetEmptyDir(fileName);

            //新規
            int clusterLength = 0,
                number = (int)Math.Ceiling((double)fileSize / (double)(volumeInfo.BytesPerSector * volumeInfo.SectorsPerCluster));
            // Rounds up to whole clusters. For example, 1500 bytes with 1024-byte sectors and one
            // sector per cluster gives 2. Size 0 still gets a one-slot array whose cluster 0 is
            // stored as the start cluster.
            int[] cluster = new int[number > 0 ? number : 1];

            if (fileSize == 0)
            {
                cluster[0] = 0;
            }
            else
            {
                // Takes the lowest free clusters in index order. Each one is marked 0xff7 so that
                // it reads as taken until the chain is linked below. If too few are found,
                // DiskFull is thrown after the marking has been done in memory.
                for (int i = 0; i < volumeInfo.TotalClusters; i++)
                {
                    if (FAT[i] == 0)
                    {
                        cluster[clusterLength++] = i;
                        FAT[i] = 0xff7;
                        if (clusterLength >= cluster.Length)
                            break;
                    }
                }
                if (clusterLength < cluster.Length)
                    throw new D77Exception(D77Msg.DiskFull);
                this.WriteFat();
            }

            //ファイルの登録
            string n = System.IO.Path.GetFileNameWithoutExtension(Common.FileUtility.DosPath(fileName.ToUpper()));
            string e = System.IO.Path.GetExtension(Common.FileUtility.DosPath(fileName.ToUpper()));
            e = (e.Equals("")) ? "" : e.Substring(1);
            // Clears bytes 0–11 to spaces and the rest to zero. The name and extension are copied
            // without a length cap because CheckPath has already limited them to 8 and 3 bytes.
            for (int i = 0; i < 32; i++)
                this.disk.SetVal(i, (byte)((i < 12) ? 0x20 : 0x00));

            byte[] tmp = Common.Encode.Str2Bin(n, Common.Encode.Encoding.SJIS);
            Buffer.BlockCopy(tmp, 0, this.disk.Buffer, this.disk.Position, tmp.Length);
            tmp = Common.Encode.Str2Bin(e, Common.Encode.Encoding.SJIS);
            Buffer.BlockCopy(tmp, 0, this.disk.Buffer, this.disk.Position + 8, tmp.Length);
            this.disk.SetVal(11, attr);

            byte[] date = GetFileDate(DateTime.Now.ToString());
            disk.SetVal(22, date[0]);
            disk.SetVal(23, date[1]);
            disk.SetVal(24, date[2]);
            disk.SetVal(25, date[3]);

            disk.SetVal(26, (byte)(cluster[0] % 256));
            disk.SetVal(27, (byte)(cluster[0] / 256));
            // The size bytes are left at zero for directories and for the 0x80 placeholder that
            // MkDir uses.
            if (attr != 0x80 && (attr & 0x10) == 0)
            {
                disk.SetVal(28, (byte)(fileSize));
                disk.SetVal(29, (byte)(fileSize / 256));
                disk.SetVal(30, (byte)(fileSize / 65536));
                disk.SetVal(31, (byte)(fileSize / 16777216));
            }
            this.DiskWrite(this.disk);

            // Links each allocated cluster to the next and ends the last with 0xfff. Example:
            // clusters 5 and 9 give FAT[5] = 9 and FAT[9] = 0xfff.
            if (fileSize > 0)
            {
                for (int i = 0; i < cluster.Length; i++)
                    this.FAT[cluster[i]] = (ushort)((i == cluster.Length - 1) ? 0xfff : cluster[i + 1]);

                this.WriteFat();
            }
        }

        /// <summary>
        /// Creates a one-cluster directory. It is first allocated with the placeholder attribute
        /// 0x80, and OpenDir then turns that into 0x10. The cluster is filled with "." and ".."
        /// entries followed by empty entries.
        /// </summary>
        public void MkDir(string fileName)
        {
            this.InitInfo();
            CheckDisk();
            CheckPath(fileName);
            int size = volumeInfo.SectorsPerCluster * volumeInfo.BytesPerSector;
            byte[] v = new byte[size];
            this.AllocateFile(fileName, 0x80, size);
            // The parent's first cluster goes into the ".." entry. For a directory made directly
            // under the root, 0 is used.
            int parent = (Common.FileUtility.DosDir(fileName).Equals(DirSeparator)) ?
                0 : this._Dir(Common.FileUtility.DosDir(fileName)).Clusters[0];
            this.OpenDir(fileName);
            disk.CallBack = this.NextSectorWrite;
            disk.Clear();
            int cluster = this.fileInfo.Clusters[0];
            int i, j;
            // Builds the template: the first two entries get space-filled names, and from the
            // third entry on, byte 0 is 0 and the other bytes are 0xf6, matching the empty entries
            // Format writes.
            for (i = 0; i < size; i += 32)
            {
                for (j = 0; j < 32; j++)
                {
                    v[i + j] = (byte)((i == 0 || i == 32) && j < 11 ? 0x20 :
                                (i >= 64 && j > 0 ? 0xf6 : 0x00));
                }
            }
            // Bytes 0 and 32 make "." and 33 adds the second dot of "..". Both entries get the
            // directory attribute 16. "." points at the new cluster and ".." at the parent.
            v[0] = v[32] = v[0x21] = 0x2e; //"."の書き込み
            v[11] = v[43] = 16;
            v[26] = (byte)(cluster % 256);
            v[27] = (byte)(cluster / 256);
            v[58] = (byte)(parent % 256);
            v[59] = (byte)(parent / 256);
            byte[] date = GetFileDate(fileInfo.UpdateDate);
            v[22] = v[54] = date[0];
            v[23] = v[55] = date[1];
            v[24] = v[56] = date[2];
            v[25] = v[57] = date[3];
            //ファイルの書込み
            for (i = 0; i < size; i++)
            {
                disk.SetVal(v[i]);
                if (i < v.Length - 1)
                    disk.Next();
            }
            this.DiskWrite(this.disk);

        }

        /// <summary>
        /// Frees the FAT chains of the directory and of everything under it, marks its own entry
        /// deleted with 0xe5 and then writes the FAT. The directory may contain entries; only its
        /// own entry is marked 0xe5, and the entries inside keep their bytes while their clusters
        /// are freed.
        /// </summary>
        public void RmDir(string fileName)
        {
            CheckDisk();
            CheckPath(fileName);
            this.fileInfo = this._Dir(fileName);
            if (this.fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            if ((this.fileInfo.Attribute & 0x10) == 0)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));
            //ディレクトリの削除
            this._RmDir(this.fileInfo.Clusters[0]);

            //エントリーを削除
            byte[] v = Diskin(this.fileInfo.DirTrack, this.fileInfo.DirSide, this.fileInfo.DirSector);
            v[this.fileInfo.DirPosition] = 0xe5;
            Diskout(this.fileInfo.DirTrack, this.fileInfo.DirSide, this.fileInfo.DirSector, v);
            this.WriteFat();
        }

        /// <summary>
        /// Walks the entries of the directory that starts at cluster, up to the first entry whose
        /// first byte is 0 or the end of its chain. Subdirectories are handled by recursion, and
        /// each file's chain is set to 0 in FAT. The directory's own chain is freed last, after its
        /// entries have been read through it.
        /// </summary>
        private void _RmDir(int cluster)
        {
            DiskIO d = new DiskIO();
            d.Cluster = cluster;
            this.SetTSS(ref d);
            this.DiskRead(ref d);
            d.Position = 0;
            d.Sectors = this.volumeInfo.SectorsPerCluster;
            d.CallBack = NextSectorRead;
            while (!d.Eof && !d.Current.Equals(0))
            {
                // Deleted entries, volume labels, and "." and ".." (first byte 0x2E) are skipped,
                // so the recursion never climbs back to itself or to the parent.
                if (!d.Current.Equals(0xe5) && (d.GetVal(11) & 0x08) == 0)
                {
                    if (!d.Current.Equals(0x2E))
                    {
                        int next = (d.GetVal(27) * 256 + d.GetVal(26));

                        if ((d.GetVal(11) & 0x10) != 0)
                        {
                            _RmDir(next);
                        }
                        else if (next > 1)
                        {
                            // A start cluster of 0 or 1 means the file owns no chain. Otherwise
                            // entries are cleared until an end-of-chain value above MaxCluster is
                            // reached.
                            while (next <= MaxCluster)
                            {
                                ushort following = this.FAT[next];
                                this.FAT[next] = 0;
                                next = following;
                            }
                        }
                    }
                }
                d.Foward(32);
            }
            // The chain is read before being cleared, so each step keeps the following cluster
            // number before zeroing the current one.
            while (cluster > 1 && cluster <= MaxCluster)
            {
                ushort following = this.FAT[cluster];
                this.FAT[cluster] = 0;
                cluster = following;
            }

        }
        public void Del(string fileName)
        {
            CheckDisk();
            CheckPath(fileName);
            this.fileInfo = this._Dir(fileName);
            if (this.fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            if ((this.fileInfo.Attribute & 0x10) != 0)
                throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));
            _Del();

        }

        /// <summary>
        /// Sets the first byte of the entry at fileInfo's recorded position to 0xe5 and zeroes the
        /// FAT entry of every listed cluster above 1. Clusters comes from the FAT, so the whole
        /// chain is released.
        /// </summary>
        private void _Del()
        {
            //ファイルの削除
            disk.Track = this.fileInfo.DirTrack;
            disk.Side = this.fileInfo.DirSide;
            disk.Sector = this.fileInfo.DirSector;
            disk.Position = this.fileInfo.DirPosition;
            this.DiskRead(ref disk);
            this.disk.SetVal(0xe5);
            this.DiskWrite(this.disk);

            //FAT登録を削除
            for (int i = 0; i < this.fileInfo.Clusters.Length; i++)
                if (this.fileInfo.Clusters[i] > 1)
                    this.FAT[this.fileInfo.Clusters[i]] = 0x000;
            this.WriteFat();
        }

        /// <summary>
        /// Renames a file or directory within its own directory. A new name without a separator is
        /// placed in the old entry's path. Moving to another directory throws DirectoryUnmatch, and
        /// a name already in use throws FileAlreadyExists. Only the 11 name bytes of the entry
        /// change.
        /// </summary>
        public void Ren(string oldName, string newName)
        {
            CheckDisk();
            CheckPath(oldName);
            this.fileInfo = this._Dir(oldName);

            //変換前ファイル名の存在確認
            if (this.fileInfo == null)
                throw new D77Exception(string.Format(D77Msg.FileNotFound, oldName));

            //相対パスで指定した場合の補間
            if (!newName.Contains(DirSeparator))
                newName = this.fileInfo.Path + newName;

            //変換後ファイル名の確認
            CheckPath(newName);

            //同じファイル名の確認
            if (this._Dir(newName) != null)
                throw new D77Exception(string.Format(D77Msg.FileAlreadyExists, newName));

            //ディレクトリ移動が指定されてるか確認
            if (!oldName.Substring(0, oldName.LastIndexOf(DirSeparator) + 1)
                .ToUpper().Equals(
                newName.Substring(0, newName.LastIndexOf(DirSeparator) + 1)
                .ToUpper()))
                throw new D77Exception(string.Format(D77Msg.DirectoryUnmatch, newName));

            disk.Track = this.fileInfo.DirTrack;
            disk.Side = this.fileInfo.DirSide;
            disk.Sector = this.fileInfo.DirSector;
            disk.Position = this.fileInfo.DirPosition;
            this.DiskRead(ref disk);
            string n = System.IO.Path.GetFileNameWithoutExtension(Common.FileUtility.DosPath(newName.ToUpper()));
            string e = System.IO.Path.GetExtension(Common.FileUtility.DosPath(newName.ToUpper()));
            e = e.Equals("") ? "" : e.Substring(1);
            byte[] tmp;
            // Blanks the full 8.3 name field first so that a shorter new name leaves no characters
            // from the old one.
            for (int i = 0; i < 11; i++)
                this.disk.SetVal(i, 0x20);

            tmp = Common.Encode.Str2Bin(n, Common.Encode.Encoding.SJIS);
            Buffer.BlockCopy(tmp, 0, this.disk.Buffer, this.disk.Position, tmp.Length);
            tmp = Common.Encode.Str2Bin(e, Common.Encode.Encoding.SJIS);
            Buffer.BlockCopy(tmp, 0, this.disk.Buffer, this.disk.Position + 8, tmp.Length);
            this.DiskWrite(this.disk);
        }

        public FileInfo[] Dir(string fileName)
        {
            return Dir(fileName, -1, false);
        }

        /// <summary>
        /// Filters the full recursive listing from Dir() with regular expressions built by RegexCnv
        /// for the path, name and extension, ignoring case. Without a separator, entries in any
        /// directory match. A missing extension matches only entries with an empty extension.
        /// </summary>
        public FileInfo[] Dir(string fileName, int mode, bool getSubDir)
        {
            List<FileInfo> list = new List<FileInfo>();
            string path;
            string name = Path.GetFileNameWithoutExtension(Common.FileUtility.DosPath(fileName));
            string ext = Path.GetExtension(Common.FileUtility.DosPath(fileName));
            if (!fileName.Contains(DirSeparator)) //サブディレクトリの指定が無い場合、
            {
                path = "^.*$";                    //全てのディレクトリのファイルを対象
                name = this.RegexCnv(name);
                ext = (ext.Equals("")) ? "^$" : this.RegexCnv(ext.Substring(1));

            }
            else
            {
                string tmp = Common.FileUtility.DosDir(fileName);
                path = tmp;
                path = string.IsNullOrEmpty(tmp) ? "^.*$" : this.RegexCnv((path.EndsWith(DirSeparator)) ? path : path + DirSeparator);
                name = this.RegexCnv(name);
                ext = (ext.Equals("")) ? "^$" : this.RegexCnv(ext.Substring(1));
            }
            foreach (FileInfo fileInfo in this.Dir())
            {
                if (Regex.IsMatch(fileInfo.Path, path, RegexOptions.IgnoreCase) &&
                    Regex.IsMatch(fileInfo.FileName, name, RegexOptions.IgnoreCase) &&
                    Regex.IsMatch(fileInfo.Extension, ext, RegexOptions.IgnoreCase))
                {
                    // Mode 0 keeps files only, mode 1 keeps directories only, and any other mode
                    // keeps both. Contains drops entries that have already been added.
                    if (((mode == 0 && (fileInfo.Attribute & 0x10) == 0) ||
                        (mode == 1 && (fileInfo.Attribute & 0x10) != 0) ||
                        (mode != 0 && mode != 1)) &&
                        !list.Contains(fileInfo))
                        list.Add(fileInfo);
                    // Dir() already lists nested entries, so this recursion into matching
                    // directories mostly finds entries already present; the Contains check keeps
                    // each entry once.
                    if ((fileInfo.Attribute & 0x10) != 0 & getSubDir)
                    {
                        string subDirName = fileInfo.Path + fileInfo.FileName
                            + ((!fileInfo.Extension.Equals("")) ? "." + fileInfo.Extension : "");
                        foreach (FileInfo subFileInfo in this.Dir(subDirName + "\\*.*", mode, true))
                            if (!list.Contains(subFileInfo))
                                list.Add(subFileInfo);
                    }
                }
            }

            return list.ToArray();
        }

        public FileInfo[] Dir()
        {
            InitInfo();
            DiskIO d = new DiskIO();
            ReadRootDir(ref d);
            d.CallBack = NextSectorRead;
            return _Dir(ref d, DirSeparator);

        }

        /// <summary>
        /// Reads 32-byte entries from the cursor until the end of the chain or the first entry
        /// whose first byte is 0. It returns files and directories together, each subdirectory
        /// followed by its contents with path extended by the name and a backslash.
        /// </summary>
        private FileInfo[] _Dir(ref DiskIO d, string path)
        {
            List<FileInfo> list = new List<FileInfo>();
            DiskSpec spec = new DiskSpec(DiskType);
            while (!d.Eof && !d.Current.Equals(0))
            {
                // Entries starting with '.' are skipped, which removes "." and ".." and keeps the
                // walk from looping back.
                if (!d.Current.Equals(0x2E))
                {
                    if (!d.Current.Equals(0xe5) && (d.GetVal(11) & 0x08) == 0)
                    {
                        FileInfo fInfo = new FileInfo();
                        fInfo.Path = path;
                        fInfo.FileName = Common.Encode.Bin2Str(d.Buffer, d.Position, 8, Common.Encode.Encoding.SJIS).TrimEnd(' ', '\0');
                        fInfo.Extension = Common.Encode.Bin2Str(d.Buffer, d.Position + 8, 3, Common.Encode.Encoding.SJIS).TrimEnd(' ', '\0');
                        fInfo.FullFileName = fInfo.FileName + (fInfo.Extension.Equals("") ? "" : "." + fInfo.Extension);
                        //属性
                        fInfo.Attribute = d.GetVal(11);
                        //作成日付
                        fInfo.UpdateDate = GetFileDate(d);
                        //ファイルサイズ
                        fInfo.FileSize = d.GetVal(31) * 0x1000000 + d.GetVal(30) * 0x10000 + d.GetVal(29) * 0x100 + d.GetVal(28);
                        //ディレクトリエントリを読んだ場所を記憶しておく
                        fInfo.DirTrack = d.Track;
                        fInfo.DirSide = d.Side;
                        fInfo.DirSector = d.Sector;
                        fInfo.DirPosition = d.Position;
                        //FATを取得
                        this.ReadFat();
                        //開始クラスタを捜査(FAT12方式)
                        List<int> clusters = new List<int>();
                        int nextCluster = (d.GetVal(27) * 256 + d.GetVal(26));
                        // Follows the chain from the start cluster and stops at 0 or at any value
                        // above MaxCluster. An empty file with start cluster 0 gets an empty
                        // Clusters array, which OpenFile checks.
                        while (nextCluster != 0 && nextCluster <= MaxCluster)
                        {
                            clusters.Add(nextCluster);
                            nextCluster = this.FAT[nextCluster];
                        }
                        fInfo.Clusters = clusters.ToArray();
                        // Directory entries store no size, so one is computed from the chain. For
                        // example, 2 clusters of 1 sector of 1024 bytes give 2048.
                        if ((fInfo.Attribute & 16) != 0)
                            fInfo.FileSize = fInfo.Clusters.Length * volumeInfo.BytesPerSector * volumeInfo.SectorsPerCluster;
                        list.Add(fInfo);
                        if ((fInfo.Attribute & 0x10) != 0) //ディレクトリ
                        {
                            DiskIO s = new DiskIO();
                            s.Cluster = fInfo.Clusters[0];
                            s.Sectors = volumeInfo.SectorsPerCluster;
                            this.SetTSS(ref s);
                            this.DiskRead(ref s);
                            s.CallBack = this.NextSectorRead;
                            s.Position = 0;
                            list.AddRange(_Dir(ref s, path + fInfo.FileName + "\\"));
                        }
                    }
                }
                d.Foward(32);
            }

            return list.ToArray();
        }
        /// <summary>
        /// Exact lookup for one path. Wildcards give null instead of a search, no match gives null,
        /// and more than one match throws BadFileDescriptor.
        /// </summary>
        private FileInfo _Dir(string fileName)
        {
            //ワイルドカードを含む場合は、探査しない
            if (fileName.Contains("*") || fileName.Contains("?")) return null;
            //ディレクトリ
            FileInfo[] fi = Dir(fileName);
            if (fi.Length == 0) return null;
            if (fi.Length > 1) throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            return fi[0];
        }

        /// <summary>
        /// Loads the first FAT copy, which is read from sector 2 onward on side 0, and unpacks it
        /// into 12-bit entries. Each pair of clusters shares three bytes.
        /// </summary>
        private void ReadFat()
        {
            //セクタ1とセクタ2を取得
            DiskSpec spec = new DiskSpec(DiskType);
            byte[] buf = new byte[volumeInfo.SectorsPerFat * spec.BytesPerSector];
            DiskIO d = new DiskIO();
            d.Track = 0;
            d.Side = 0;
            d.Sector = 2;
            for (int i = 0; i < volumeInfo.SectorsPerFat; i++)
            {
                this.DiskRead(ref d);
                Buffer.BlockCopy(d.Buffer, 0, buf, i * spec.BytesPerSector, spec.BytesPerSector);
                d.Sector++;
            }
            //FATを取得(FAT12方式)
            FAT = new ushort[volumeInfo.TotalClusters];
            for (int i = 0; i < volumeInfo.TotalClusters; i++)
            {
                // Example for i = 3: val = 3, and FAT[3] = buf[5]*16 plus the high nibble of
                // buf[4]. For i = 2, the same three bytes give buf[3] plus the low nibble of
                // buf[4] times 256.
                int val = (i / 2) * 3;
                if ((i & 1) == 0)
                    FAT[i] = (ushort)(((buf[val + 1] & 0x000f) * 0x100) + buf[val]);
                else
                    FAT[i] = (ushort)((buf[val + 2] * 0x10) + ((buf[val + 1] & 0x00f0) / 0x10));
            }
        }

        /// <summary>
        /// Packs FAT into 12-bit form and writes the same sectors to both copies. WriteFat runs
        /// after each allocation or release.
        /// </summary>
        private void WriteFat()
        {
            DiskSpec spec = new DiskSpec(DiskType);
            byte[] buf = new byte[volumeInfo.SectorsPerFat * spec.BytesPerSector];
            DiskIO d = new DiskIO();
            d.Track = 0;
            d.Side = 0;
            d.Sector = 2;
            //FAT情報を初期化
            for (int i = 0; i < buf.Length; i++)
                buf[i] = 0;
            //FATを作成(FAT12方式)
            for (int i = 0; i < FAT.Length; i++)
            {
                int val = (i / 2) * 3;
                if ((i & 1) == 0)
                {
                    buf[val] = (byte)(FAT[i] & 0x00ff);
                    buf[val + 1] = (byte)((FAT[i] & 0x0f00) / 0x100);
                }
                else
                {
                    // OR-ing is needed because byte val+1 holds the even entry's high nibble,
                    // written one step earlier. This relies on entries being packed in rising
                    // index order.
                    buf[val + 1] |= (byte)((FAT[i] & 0x000f) * 0x10);
                    buf[val + 2] = (byte)((FAT[i] & 0xff0) / 0x10);
                }
            }
            //セクタ1とセクタ2に書き込む
            for (int i = 0; i < volumeInfo.SectorsPerFat; i++)
            {
                byte[] v = new byte[volumeInfo.BytesPerSector];
                Buffer.BlockCopy(buf, i * volumeInfo.BytesPerSector, v, 0, v.Length);
                Diskout(0, 0, i + 2, v);
                // The second copy follows the first. A sector number past SectorsPerSide moves to
                // the next side. Example for 9 FAT sectors with 18 per side: copy sectors 11–19,
                // where 19 becomes side 1, sector 1.
                int sector = i + 2 + volumeInfo.SectorsPerFat;
                Diskout(0, (sector > SectorsPerSide) ? 1 : 0,
                        (sector > SectorsPerSide) ? sector - SectorsPerSide : sector, v);
            }
        }

        /// <summary>
        /// Leaves disk on the first free entry (first byte 0 or 0xe5) in the directory that will
        /// hold fileName. A full root throws DirectoryFull. A full subdirectory is extended by one
        /// zero-filled-entry cluster, which is linked to the end of its chain and written to the
        /// FAT.
        /// </summary>
        private void GetEmptyDir(string fileName)
        {
            //生成するファイルがあるディレクトリを取得
            string dir = Common.FileUtility.DosDir(fileName);
            if (dir.Equals(DirSeparator))
            {
                //ルートディレクトリ
                ReadRootDir(ref disk);
                disk.CallBack = NextSectorRead;
                disk.Eof = false;
            }
            else
            {
                //指定したディレクトリ
                fileInfo = this._Dir(dir);
                if (this.fileInfo == null)
                    throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
                if ((fileInfo.Attribute & 0x10) == 0)
                    throw new D77Exception(string.Format(D77Msg.BadFileMode, fileName));
                //ディレクトリを探る
                disk.Cluster = fileInfo.Clusters[0];
                this.SetTSS(ref disk);
                disk.Sectors = volumeInfo.SectorsPerCluster;
                disk.Position = 0;
                this.DiskRead(ref disk);
                disk.CallBack = NextSectorRead;
                disk.Eof = false;
            }
            // Scans entry by entry. The callback moves through the root sectors or along the
            // subdirectory chain until Eof is set.
            while (!disk.Eof)            //EOFを見つけるまで続ける
            {
                if (this.disk.GetVal(0) == 0 || this.disk.GetVal(0) == 0xe5)   //空きエントリ
                    return;
                disk.Foward(32);

            }
            //ルートディレクトリがフルの場合
            if (dir.Equals(DirSeparator))
                throw new D77Exception(D77Msg.DirectoryFull);

            // Extension step for subdirectories: the lowest free cluster is appended. Here
            // fileInfo is the parent directory found above, so its last cluster is linked to the
            // new one.
            byte[] buf = new byte[volumeInfo.BytesPerSector];
            int cluster = 0;
            //空きクラスタを探す
            for (cluster = 0; cluster < volumeInfo.TotalClusters; cluster++)
                if (this.FAT[cluster] == 0)
                    break;
            //ディスクフルの場合
            if (cluster == volumeInfo.TotalClusters)
                throw new D77Exception(D77Msg.DiskFull);
            //FAT登録
            FAT[fileInfo.Clusters[fileInfo.Clusters.Length - 1]] = (ushort)cluster;
            // The new cluster ends the chain and is written to disk before its sectors are
            // initialized.
            FAT[cluster] = 0xfff;
            this.WriteFat();
            disk.Cluster = cluster;
            SetTSS(ref disk);
            // Every entry in the new sectors gets a first byte of 0, so the first of them is free
            // and scans stop there.
            for (int i = 0; i < volumeInfo.BytesPerSector; i++)
                buf[i] = (byte)((i % 32 == 0) ? 0x00 : 0xf6);
            for (int i = 0; i < volumeInfo.SectorsPerCluster; i++)
            {
                Diskout(this.disk.Track, this.disk.Side, this.disk.Sector++, buf);
                if (this.disk.Sector > this.SectorsPerSide)
                {
                    this.disk.Sector = 1;
                    if (++this.disk.Side > 1)
                    {
                        this.disk.Side = 0;
                        this.disk.Track++;
                    }
                }
            }

            // Reloads the first sector of the new cluster at position 0, which is the free entry
            // AllocateFile or SetVolumeName will fill.
            disk.Cluster = cluster;
            SetTSS(ref disk);
            disk.Position = 0;
            this.DiskRead(ref disk);
        }

        /// <summary>
        /// The root directory starts just after the boot sectors and the FATs. Example for 0x22: 1
        /// + 2*9 + 1 = 20, which is past 18 sectors per side and so becomes side 1, sector 2.
        /// Sectors is set to the whole root size so that the callbacks step through it without the
        /// FAT.
        /// </summary>
        private void ReadRootDir(ref DiskIO d)
        {
            d.Track = d.Side = 0;
            d.Sector = volumeInfo.BootSectors + volumeInfo.Fats * volumeInfo.SectorsPerFat + 1;
            if (d.Sector > this.SectorsPerSide)
            {
                d.Side++;
                d.Sector -= this.SectorsPerSide;
            }
            this.DiskRead(ref d);
            // Cluster 0 makes NextSectorRead consult FAT[0] once the root sectors run out. Format
            // made that entry 0xf00 or more from the media byte, so it exceeds MaxCluster and sets
            // Eof.
            d.Cluster = 0;
            d.Sectors = volumeInfo.RootDirSectors;
            d.Position = 0;
        }

        /// <summary>
        /// Decodes the packed time (bytes 22–23) and date (24–25) at the cursor. Example: time word
        /// 29637 gives hour 29637&gt;&gt;11 = 14, minute (965&amp;2016)&gt;&gt;5 = 30 and second
        /// 5*2 = 10. An unparsable result falls back to the parsed literal. The string follows the
        /// current culture's format.
        /// </summary>
        private string GetFileDate(DiskIO d)
        {
            int dosTime = d.GetVal(23) * 0x100 + d.GetVal(22);
            DateTime date;
            int dosDate = d.GetVal(25) * 0x100 + d.GetVal(24);
            int fileHour = dosTime >> 11, fileMin = (dosTime & 2016) >> 5, fileSec = (dosTime & 0x1f) * 2,
                fileYear = (dosDate >> 9) + 1980, fileMonth = (dosDate & 480) >> 5, fileDate = (dosDate & 0x1f);
            if (!DateTime.TryParse(string.Format("{0}/{1}/{2} {3}:{4}:{5}",
                fileYear.ToString("D4"), fileMonth.ToString("D2"), fileDate.ToString("D2"),
                fileHour.ToString("D2"), fileMin.ToString("D2"), fileSec.ToString("D2")),
                out date))
                date = DateTime.Parse("1980/01/01 00:00:00");
            return date.ToString();
        }

        /// <summary>
        /// Packs a parsable date string into the four entry bytes: hour&lt;&lt;11 + minute&lt;&lt;5
        /// + second/2, then (year-1980)&lt;&lt;9 + month&lt;&lt;5 + day, each stored little-endian.
        /// Example: 14:30:10 gives 29637, stored as 197 and 115. An unparsable string throws.
        /// </summary>
        private byte[] GetFileDate(string date)
        {
            byte[] d = new byte[4];
            DateTime dt = DateTime.Parse(date);
            int val = (dt.Hour << 11) + (dt.Minute << 5) + dt.Second / 2;
            d[0] = (byte)(val % 256);
            d[1] = (byte)(val / 256);
            val = ((dt.Year - 1980) << 9) + (dt.Month << 5) + dt.Day;
            d[2] = (byte)(val % 256);
            d[3] = (byte)(val / 256);
            return d;
        }

        /// <summary>
        /// Searches the whole root for a live entry with the volume-label bit 0x08 and leaves d
        /// positioned on it. Unlike the directory walks, it does not stop at a zero entry. It also
        /// loads the FAT for the callback.
        /// </summary>
        private bool FindVolumeName(ref DiskIO d)
        {
            this.ReadRootDir(ref d);
            d.CallBack = this.NextSectorRead;

            this.ReadFat();
            while (!d.Eof)
            {
                if (!d.Current.Equals(0) && !d.Current.Equals(0xe5))
                {
                    if ((d.GetVal(11) & 0x08) != 0)
                        return true;
                }
                d.Foward(32);                //１エントリ進める
            }
            return false;
        }
        /// <summary>
        /// Creates a root label entry through GetEmptyDir. The name is passed with a leading
        /// separator only so that the root is chosen. Up to 11 name bytes are written, with
        /// attribute 0x28 and the current time and date. An empty name writes nothing.
        /// </summary>
        private void SetVolumeName(string fileName)
        {
            byte[] buf = Common.Encode.Str2Bin(fileName, Common.Encode.Encoding.SJIS);
            if (!fileName.Equals(""))
            {
                GetEmptyDir(DirSeparator + fileName);
                for (int i = 0; i < 32; i++)
                    this.disk.SetVal(i, (byte)((i < 11) ? 0x20 : 0x00));
                Buffer.BlockCopy(buf, 0, this.disk.Buffer, this.disk.Position, (buf.Length <= 11) ? buf.Length : 11);
                this.disk.SetVal(11, 0x28);
                byte[] date = GetFileDate(DateTime.Now.ToString());
                disk.SetVal(22, date[0]);
                disk.SetVal(23, date[1]);
                disk.SetVal(24, date[2]);
                disk.SetVal(25, date[3]);
                this.DiskWrite(this.disk);
            }
        }

        /// <summary>
        /// Throws DeviceIOError unless the image is marked MS-DOS and its refined type is one of
        /// the four formatted types.
        /// </summary>
        private void CheckDisk()
        {
            if (OSType != OS.MSDOS ||
               (DiskType != 0x11 && DiskType != 0x12 && DiskType != 0x21 && DiskType != 0x22))
                throw new D77Exception(D77Msg.DeviceIOError);
        }

        /// <summary>
        /// Converts a cluster number to track, side and sector, where each track holds two sides.
        /// Example for 0x21 with 8 sectors per side: dir = 1 + 2*2 + 6 = 11, so cluster 2 maps to
        /// track 0, side 1 (11 % 16 = 11 ≥ 8), sector 11 % 8 + 1 = 4.
        /// </summary>
        private void SetTSS(ref DiskIO d)
        {
            int seg = (d.Cluster - 2) * volumeInfo.SectorsPerCluster;
            int dir = volumeInfo.BootSectors + volumeInfo.Fats * volumeInfo.SectorsPerFat + volumeInfo.RootDirSectors;
            d.Track = (seg + dir) / (this.SectorsPerSide * 2);
            d.Side = ((seg + dir) % (this.SectorsPerSide * 2)) < this.SectorsPerSide ? 0 : 1;
            d.Sector = (seg + dir) % this.SectorsPerSide + 1;
        }

        /// <summary>
        /// Requires an absolute path that starts with the separator, is not the separator alone and
        /// does not end with it. The SJIS-encoded name and extension may be at most 8 and 3 bytes.
        /// </summary>
        private void CheckPath(string fileName)
        {
            string name, ext;
            byte[] n, e;
            if (!fileName.StartsWith(DirSeparator))
                throw new D77Exception(string.Format(D77Msg.StartWithoutSeparator, D77Dos.DirSeparator, fileName));
            if (fileName.EndsWith(DirSeparator))
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            if (fileName.Equals(DirSeparator))
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            name = System.IO.Path.GetFileNameWithoutExtension(Common.FileUtility.DosPath(fileName));
            ext = System.IO.Path.GetExtension(Common.FileUtility.DosPath(fileName));
            ext = (ext.Equals("")) ? "" : ext.Substring(1);
            n = Common.Encode.Str2Bin(name, Common.Encode.Encoding.SJIS);
            e = Common.Encode.Str2Bin(ext, Common.Encode.Encoding.SJIS);
            // Lengths are counted in encoded bytes, not characters, so five double-byte SJIS
            // characters (10 bytes) are rejected as a name.
            if (n.Length > 8 || e.Length > 3)
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));;
        }

        /// <summary>
        /// Reading VolumeInfo is done only for its side effects: the boot fields and the FAT are
        /// refreshed.
        /// </summary>
        private void InitInfo()
        {
            DosInfo v = this.VolumeInfo;
        }


        /// <summary>
        /// Moves the cursor to the next sector of a read. It steps within the cluster while Sectors
        /// remains, rolling over sector to side to track. At the end of the cluster it follows FAT,
        /// and a value above MaxCluster sets Eof without reading.
        /// </summary>
        private void NextSectorRead(DiskIO d)
        {
            if (--d.Sectors > 0)
            {
                if (++d.Sector > this.SectorsPerSide)
                {
                    d.Sector = 1;
                    if (++d.Side > 1)
                    {
                        d.Side = 0;
                        d.Track++;
                    }
                }
            }
            else
            {
                // d.Cluster must be a valid FAT index here. For the root walk it is 0, which
                // always ends the walk.
                int nextCluster = this.FAT[d.Cluster];
                if (nextCluster > MaxCluster)
                {
                    d.Eof = true;
                    d.Position = 0;
                    return;
                }
                d.Cluster = nextCluster;
                this.SetTSS(ref d);
                d.Sectors = volumeInfo.SectorsPerCluster;
            }
            this.DiskRead(ref d);
            d.Position = 0;
        }
        /// <summary>
        /// Same stepping as NextSectorRead, except that the current sector is written before
        /// moving, and the next one is cleared rather than read. Writing past the chain sets Eof
        /// and keeps nothing more.
        /// </summary>
        private void NextSectorWrite(DiskIO d)
        {
            DiskWrite(d);
            if (--d.Sectors > 0)
            {
                if (++d.Sector > this.SectorsPerSide)
                {
                    d.Sector = 1;
                    if (++d.Side > 1)
                    {
                        d.Side = 0;
                        d.Track++;
                    }
                }
            }
            else
            {
                int nextCluster = this.FAT[d.Cluster];
                if (nextCluster > MaxCluster)
                {
                    d.Eof = true;
                    d.Position = 0;
                    return;
                }
                d.Cluster = nextCluster;
                SetTSS(ref d);
                d.Sectors = volumeInfo.SectorsPerCluster;
            }
            // The new sector starts empty, so bytes not set before the next flush are written as
            // whatever Clear leaves in the buffer.
            d.Clear();
            d.Position = 0;
        }
        #endregion
    }
}
