/*
 * Reads and writes files in the FLEX file system inside a D77 disk image. Each sector holds a
 * two-byte link to the next sector (track, sector), a two-byte relative sector number, and 252
 * data bytes starting at offset 0x04. Both files and the free space are chains of such linked
 * sectors. The volume record is in track 0, side 0, sector 3, and directory entries start in
 * sector 5. The shared `disk` cursor and its CallBack (NextSectorForRead, NextSectorForWrite or
 * NextDirSector) follow those links as data is read or written, and `fileInfo` carries the entry
 * found by _Cat to OpenFile, dirRead and the writers.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using Common;

namespace D77Library
{
    public class D77Flex : D77Base
    {
        /// <summary>
        /// Shared sector cursor used by Cat, OpenFile, the read/write loops and dirRead. Calling
        /// any of these repositions it, so each operation must finish with it before starting
        /// another lookup.
        /// </summary>
        private DiskIO disk;
        /// <summary>
        /// One instance is refilled by each VolumeInfo read, so a caller holding an earlier result
        /// sees it change on the next read.
        /// </summary>
        private FlexInfo volumeInfo;
        /// <summary>
        /// Directory entry found by the latest _Cat call. OpenFile, dirRead, Delete and ReadText
        /// depend on it having been set earlier in the same operation.
        /// </summary>
        private FileInfo fileInfo;

        public FlexInfo VolumeInfo
        {
            get
            {
                // The getter rereads the volume sector on every access rather than caching it.
                CheckDisk();

                DiskIO dio = new DiskIO();
                dio.Track = 0x00;
                dio.Side = 0x00;
                dio.Sector = 0x03;
                // Setting Position to 0x10 makes GetFileName and the GetVal offsets count from the
                // start of the volume record, as in Cat's directory entries.
                dio.Position = 0x10;
                DiskRead(ref dio);
                byte[] buf = dio.Buffer;

                volumeInfo.VolumeName = GetFileName(dio);
                // Multi-byte counts are big-endian: bytes 0x01,0x02 give 0x0102 = 258.
                volumeInfo.VolumeNo = buf[27] * 0x100 + buf[28];
                // Bytes 29/30 are the head of the free chain and 31/32 its tail. AllocateFile
                // takes from the head, and Delete appends at the tail.
                volumeInfo.StartEmptyTrack = buf[29];
                volumeInfo.StartEmptySector = buf[30];
                volumeInfo.EndEmptyTrack = buf[31];
                volumeInfo.EndEmptySector = buf[32];
                volumeInfo.EmptySectors = buf[33] * 0x100 + buf[34];
                volumeInfo.Tracks = buf[38];
                volumeInfo.Sectors = buf[39];
                // 0x10 + 0x13 = 0x23, which is where Format stores month, day and year.
                volumeInfo.FormatDate = GetFileDate(dio, 0x13);

                return volumeInfo;
            }
        }

        public string VolumeName
        {
            get
            {
                return VolumeInfo.VolumeName;
            }
            set
            {
                CheckDisk();

                // The name is uppercased but not checked against the character rules that Format
                // applies.
                byte[] b = Encode.Str2Bin(value.ToUpper(), Encode.Encoding.SJIS);
                DiskIO dio = new DiskIO();
                dio.Track = 0x00;
                dio.Side = 0x00;
                dio.Sector = 0x03;
                dio.Position = 0x10;
                DiskRead(ref dio);
                // Writes exactly 8 bytes: shorter names are padded with 0x00, and longer ones are
                // truncated.
                for (int i = 0; i < 8; i++)
                {
                    dio.SetVal(i, (byte)(i < b.Length ? b[i] : 0x00));
                }
                DiskWrite(dio);
            }
        }

        /// <summary>
        /// The parameterless and diskType constructors produce a freshly formatted FLEX image.
        /// </summary>
        public D77Flex()
            : base()
        {
            disk = new DiskIO();
            Format();
            volumeInfo = new FlexInfo();
        }

        public D77Flex(byte diskType)
            : base(diskType)
        {
            disk = new DiskIO();
            Format();
            volumeInfo = new FlexInfo();
        }

        /// <summary>
        /// The file-path constructors load an existing image and do not format it.
        /// </summary>
        public D77Flex(string filePath)
            : base(filePath)
        {
            disk = new DiskIO();
            volumeInfo = new FlexInfo();
        }

        public D77Flex(string filePath, int imageNo)
            : base(filePath, imageNo)
        {
            disk = new DiskIO();
            volumeInfo = new FlexInfo();
        }

        public override object Clone()
        {
            return new D77Flex(this);
        }

        /// <summary>
        /// Gets a new cursor and volume record, so a clone never shares reading state with its
        /// source.
        /// </summary>
        protected D77Flex(D77Flex other)
            : base(other)
        {
            disk = new DiskIO();
            volumeInfo = new FlexInfo();
        }

        /// <summary>
        /// Builds a view of the same image through another file-system class by passing FileBuf and
        /// CurrentImage to a new instance. The conversions to D77Os9, D77Cpm and D77Dos below work
        /// the same way.
        /// </summary>
        public static implicit operator D77Basic(D77Flex flex)
        {
            D77Basic basic = new D77Basic();
            basic.FileBuf = flex.FileBuf;
            basic.CurrentImage = flex.CurrentImage;
            return basic;
        }

        public static implicit operator D77Os9(D77Flex flex)
        {
            D77Os9 os9 = new D77Os9();
            os9.FileBuf = flex.FileBuf;
            os9.CurrentImage = flex.CurrentImage;
            return os9;
        }

        public static implicit operator D77Cpm(D77Flex flex)
        {
            D77Cpm cpm = new D77Cpm();
            cpm.FileBuf = flex.FileBuf;
            cpm.CurrentImage = flex.CurrentImage;
            return cpm;
        }

        public static implicit operator D77Dos(D77Flex flex)
        {
            D77Dos dos = new D77Dos();
            dos.FileBuf = flex.FileBuf;
            dos.CurrentImage = flex.CurrentImage;
            return dos;
        }

        /// <summary>
        /// Disk Format Method
        /// </summary>
        public override void Format()
        {
            Format("NEWDISK", 1);
        }

        public void Format(string volumeName, int volumeNo)
        {
            // An empty name becomes "FLEX". Any other name must start with a letter and use only
            // letters, digits, '_' and '-'. Otherwise D77Exception is thrown before anything is
            // written.
            if (volumeName.Equals(""))
            {
                volumeName = "FLEX";
            }
            if (!char.IsLetter(volumeName[0]) ||
                Regex.IsMatch(volumeName, @"[^A-Za-z0-9_\-]"))
            {
                throw new D77Exception(string.Format(D77Msg.BadVolumeDescriptor, volumeName));
            }

            byte[] buf = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                buf[i] = 0;
            }

            // Calls the base Format with a byte derived from DiskType (0x10 gives 0x31) before the
            // sectors are rewritten.
            Format((byte)(0x30 + (DiskType >> 4)));

            // Track count is 77 when DiskType is 0x20 and 40 otherwise.
            for (int i = 0; i < ((DiskType == 0x20) ? 0x4d : 0x28); i++)
            {
                // Sectors are numbered 1..2×SectorsPerSide across both sides. Numbers above
                // SectorsPerSide are on side 1, and every other method derives the side with the
                // same rule.
                for (int j = 1; j <= SectorsPerSide * 2; j++)
                {
                    // Each sector links to the next sector on its track, and the last sector links
                    // to sector 1 of the next track. With SectorsPerSide 16, track 5 sector 32
                    // links to track 6 sector 1.
                    if (j != SectorsPerSide * 2)
                    {
                        buf[0] = (byte)i;
                        buf[1] = (byte)(j + 1);
                    }
                    else
                    {
                        buf[0] = (byte)(i + 1);
                        buf[1] = 0x01;
                    }
                    // buf is reused for each sector, so only the link bytes change and the rest
                    // stays zero.
                    Diskout(i, (j <= SectorsPerSide) ? 0 : 1, j, buf);
                }
            }

            // Zeroing the link and rewriting two sectors ends two chains. One is the track-0 chain
            // at its last sector. The other is the last track, whose final sector the loop had
            // pointed at a nonexistent next track.
            buf[0] = 0x00;
            buf[1] = 0x00;
            Diskout(0x00, 0x01, SectorsPerSide * 2, buf);
            Diskout((DiskType == 0x20) ? 0x4c : 0x27, 0x01, SectorsPerSide * 2, buf);

            // The name is truncated to 8 bytes in the volume record at 0x10.
            byte[] n = Encoding.GetEncoding("shift_jis").GetBytes(volumeName.ToUpper());
            Buffer.BlockCopy(n, 0, buf, 0x10, (n.Length < 8) ? n.Length : 8);
            buf[0x1B] = (byte)(volumeNo / 0x100);
            buf[0x1C] = (byte)(volumeNo & 0xff);
            // The free chain runs from track 1 sector 1 to the last sector of the last track, so
            // track 0 stays outside it.
            buf[0x1D] = 0x01;
            buf[0x1E] = 0x01;
            buf[0x1F] = (byte)((DiskType == 0x20) ? 0x4c : 0x27);
            buf[0x20] = (byte)(SectorsPerSide * 2);
            DateTime dt = DateTime.Now;
            buf[0x23] = (byte)dt.Month;
            buf[0x24] = (byte)dt.Day;
            // Only the last two digits of the year are stored, and GetFileDate maps them back to a
            // century.
            buf[0x25] = (byte)(dt.Year - 2000);
            buf[0x26] = (byte)((DiskType == 0x20) ? 0x4c : 0x27);
            buf[0x27] = (byte)(SectorsPerSide * 2);
            // Stored at 0x21/0x22 as the big-endian free-sector count that AllocateFile decreases
            // and Delete increases.
            buf[0x21] = (byte)((DiskType == 0x20) ? 0x0f : 0x04);
            buf[0x22] = (byte)((DiskType == 0x20) ? 0x70 : 0xe0);
            // buf[0] and buf[1] are still zero here, so the volume sector itself has no link.
            Diskout(0x00, 0x00, 0x03, buf);
        }

        /// <summary>
        /// File Protect Method
        /// </summary>
        public void Prot(string fileName, byte prot)
        {
            CheckDisk();

            // Throws if the name contains wildcards matching several entries. Names containing '*'
            // or '?' come back as null and so raise FileNotFound.
            fileInfo = _Cat(fileName);
            if (fileInfo == null)
            {
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            }
            byte[] buf = Diskin(fileInfo.dirTrack, fileInfo.dirSide, fileInfo.dirSector);
            // Updates only the protect byte, at offset 0x0B of the 24-byte directory entry, and
            // rewrites that directory sector in place.
            buf[fileInfo.dirPosition + 0x0B] = prot;
            Diskout(fileInfo.dirTrack, fileInfo.dirSide, fileInfo.dirSector, buf);
        }

        public void Prot(string fileName, FileInfo info)
        {
            CheckDisk();

            fileInfo = _Cat(fileName);
            if (fileInfo == null)
            {
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            }
            byte[] buf = Diskin(fileInfo.dirTrack, fileInfo.dirSide, fileInfo.dirSector);
            buf[fileInfo.dirPosition + 0x0B] = info.Protect;
            // Besides protection, this overload also stores the random-file byte (0x13) and, if
            // CreateDate parses, the date as month, day and two-digit year.
            buf[fileInfo.dirPosition + 0x13] = info.RandomFile;

            DateTime dt;
            if (DateTime.TryParse(info.CreateDate, out dt))
            {
                buf[fileInfo.dirPosition + 0x15] = (byte)dt.Month;
                buf[fileInfo.dirPosition + 0x16] = (byte)dt.Day;
                buf[fileInfo.dirPosition + 0x17] = (byte)(dt.Year % 100);
            }

            Diskout(fileInfo.dirTrack, fileInfo.dirSide, fileInfo.dirSector, buf);
        }

        /// <summary>
        /// Text read method
        /// </summary>
        public string[] ReadText(string fileName)
        {
            return ReadText(fileName, true);
        }

        /// <summary>
        /// Returns the file's lines decoded as Shift_JIS, or Windows-1252 when kanji is false. An
        /// empty file gives an empty array, and a missing file throws.
        /// </summary>
        public string[] ReadText(string fileName, bool kanji)
        {
            CheckDisk();

            StringBuilder strb = new StringBuilder();
            if (!OpenFile(fileName))
            {
                return new string[0];
            }
            // Installing NextSectorForRead makes the cursor follow each sector's link when it runs
            // past the end of the data.
            disk.CallBack = NextSectorForRead;
            do
            {
                string line = InputLineText(fileName, kanji);
                // An empty line read just as the chain ends is dropped, so trailing sector padding
                // does not become an extra blank line.
                if (!disk.Eof || !line.Equals(""))
                {
                    strb.Append(line);
                    strb.Append('\n');
                }
            }
            while (!disk.Eof);
            // Removes the final '\n' before splitting so the result has no trailing empty element.
            return strb.Length == 0 ? new string[0] : strb.ToString(0, strb.Length - 1).Split('\n');
        }

        public void ReadText(string fileName, string textFile)
        {
            byte[] b = new byte[0];
            int i = 0;
            int j = 0;

            CheckDisk();

            if (OpenFile(fileName))
            {
                disk.CallBack = NextSectorForRead;
                // Starts at the file's stored byte size. BufferResize is then given the running
                // length j, and the final Array.Resize cuts the buffer back to j.
                b = new byte[fileInfo.Bytes];
                do
                {
                    i = j;
                    byte[] line = InputLineBuffer(fileName);
                    if (!disk.Eof || line.Length > 0)
                    {
                        // Each line is written with CR LF. For a 3-byte line at i = 0, j becomes
                        // 5, and bytes 3 and 4 receive 0x0D and 0x0A.
                        BufferResize(ref b, (j = i + line.Length + 2));
                        Buffer.BlockCopy(line, 0x00, b, i, line.Length);
                        b[j - 2] = 0x0d;
                        b[j - 1] = 0x0a;
                    }
                }
                while (!disk.Eof);
            }
            // If the file is empty, j stays 0 and an empty host file is written.
            Array.Resize<byte>(ref b, j);

            File.WriteAllBytes(textFile, b);
        }

        /// <summary>
        /// Positions the shared cursor at the first data byte of the file and loads that sector.
        /// Returns false for a zero-sector file, so callers can return empty data without reading.
        /// </summary>
        private bool OpenFile(string fileName)
        {
            fileInfo = _Cat(fileName);
            if (fileInfo == null)
            {
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            }
            if (fileInfo.Bytes == 0) return false;

            disk.Track = fileInfo.StartTrack;
            disk.Sector = fileInfo.StartSector;
            disk.Side = (disk.Sector > SectorsPerSide) ? 1 : 0;
            // Offset 0x04 skips the link and the relative sector number.
            disk.Position = 0x04;
            DiskRead(ref disk);

            return true;
        }

        /// <summary>
        /// Simulate FLEX BASIC Input statement
        /// </summary>
        private string InputLineText(string fileName, bool kanji)
        {
            // Trailing whitespace is trimmed after decoding, so space-padded lines lose their
            // padding.
            Encoding enc = Encoding.GetEncoding((kanji) ? "Shift_JIS" : "Windows-1252");

            byte[] c = InputLineBuffer(fileName);
            return enc.GetString(c).TrimEnd();
        }

        private byte[] InputLineBuffer(string fileName)
        {
            byte c;
            byte[] b = new byte[0];
            int i = 0;

            // Eof is cleared for each line because the previous line may have ended exactly at the
            // chain's end.
            disk.Eof = false;
            do
            {
                c = disk.Current;
                disk.Next();
                // A 0x09 byte is followed by a count and expands to that many spaces. The bytes
                // 'A',0x09,0x03,'B',0x0D give "A   B".
                if (c == 0x09 && !disk.Eof)
                {
                    c = disk.Current;
                    disk.Next();
                    for (int j = 0; j < c; j++)
                    {
                        Array.Resize<byte>(ref b, ++i);
                        b[i - 1] = 0x20;
                    }
                    continue;
                }
                // CR ends the line. A following LF is consumed too, so CR LF and a lone CR each
                // count as one line break.
                if (c == 0x0d)
                {
                    c = disk.Current;
                    if (c == 0x0a)
                    {
                        disk.Next();
                        break;
                    }
                    break;
                }
                if (c == 0x0a)
                {
                    break;
                }
                switch (c)
                {
                    // 0x00 and 0x1A bytes are skipped, which drops sector padding and end-of-text
                    // markers.
                    case 0x00:
                    case 0x1a:
                        continue;
                    default:
                        Array.Resize<byte>(ref b, ++i);
                        b[i - 1] = c;
                        break;
                }
            }
            while (!disk.Eof);

            return b;
        }

        /// <summary>
        /// Binary read method
        /// </summary>
        public byte[] ReadBinary(string fileName)
        {
            CheckDisk();

            if (!OpenFile(fileName)) return new byte[0];

            // Bytes is Sectors × 252, so the result always fills whole sectors, including any
            // padding in the last one.
            byte[] b = new byte[fileInfo.Bytes];
            disk.CallBack = NextSectorForRead;

            for (int i = 0; i < fileInfo.Bytes; i++)
            {
                b[i] = disk.Current;
                // Next is not called after the last byte, so reading never moves beyond the file's
                // final sector.
                if (i < fileInfo.Bytes - 1)
                {
                    disk.Next();
                }
            }

            return b;
        }

        public void ReadBinary(string fileName, string binaryFile)
        {
            byte[] b = ReadBinary(fileName);

            File.WriteAllBytes(binaryFile, b);
        }

        /// <summary>
        /// Text write method
        /// </summary>
        public void WriteText(string fileName, string[] text)
        {
            CheckDisk();
            int i = 0;
            // Initial size from the base GetTextSize plus one terminator per line. The buffer is
            // resized per line and trimmed to i at the end.
            byte[] buffer = new byte[GetTextSize(text) + text.Length];

            foreach (string line in text)
            {
                // A line that is exactly "\x1a" ends the text, and it and any later lines are not
                // written.
                if (line.Equals("\x1a")) break;

                byte[] bytes = Encode.Str2Bin(line, Encode.Encoding.ASCII);
                BufferResize(ref buffer, i + bytes.Length + 1);
                Buffer.BlockCopy(bytes, 0x00, buffer, i, bytes.Length);
                i += bytes.Length + 1;
                // Each line ends with a single CR (0x0D), which InputLineBuffer recognizes as a
                // line break.
                buffer[i - 1] = 0x0d;
            }

            Array.Resize<byte>(ref buffer, i);

            WriteBinary(fileName, buffer);
        }

        public void WriteText(string fileName, string textFile)
        {
            string[] text = FileUtility.ReadText(textFile, Encode.Encoding.ASCII);

            WriteText(fileName, text);
        }

        /// <summary>
        /// Binary write method
        /// </summary>
        public void WriteBinary(string fileName, byte[] binary)
        {
            CheckDisk();

            // AllocateFile must run first. It creates the directory entry and links the sector
            // chain that OpenFile and NextSectorForWrite then follow.
            AllocateFile(fileName, binary.Length);

            OpenFile(fileName);
            // With this callback, each full sector is written before the cursor moves to the next
            // one in the chain.
            disk.CallBack = NextSectorForWrite;
            for (int i = 0; i < binary.Length; i++)
            {
                disk.SetVal(binary[i]);
                if (i < binary.Length - 1)
                {
                    disk.Next();
                }
            }
            // Writes the last, partly filled sector, which the callback never flushes. For an
            // empty input, this rewrites the single allocated sector.
            DiskWrite(disk);
        }

        public void WriteBinary(string fileName, string binaryFile)
        {
            byte[] b = File.ReadAllBytes(binaryFile);

            WriteBinary(fileName, b);
        }

        public FileInfo[] Cat(string fileName)
        {
            FileInfo[] info = new FileInfo[0];
            // RegexCnv turns the uppercased name, possibly containing wildcards, into the pattern
            // each directory name is tested against.
            string re = RegexCnv(fileName.ToUpper());

            foreach (FileInfo inf in Cat())
            {
                if (Regex.IsMatch(inf.FileName, re))
                {
                    Array.Resize<FileInfo>(ref info, info.Length + 1);
                    info[info.Length - 1] = inf;
                }
            }

            return info;
        }

        public FileInfo[] Cat()
        {
            CheckDisk();
            FileInfo[] info = new FileInfo[0];
            int cnt = 0;

            // The directory starts at track 0, side 0, sector 5. Entries begin at offset 0x10 of
            // each directory sector and are 0x18 bytes long.
            disk.Track = 0x00;
            disk.Side = 0x00;
            disk.Sector = 0x05;
            disk.Position = 0x10;
            DiskRead(ref disk);
            disk.CallBack = NextDirSector;

            // A first byte of 0x00 marks an unused slot and ends the listing. A first byte of 0xFF
            // marks a deleted entry, which is skipped.
            while (disk.Current != 0x00)
            {
                if (!disk.Current.Equals((byte)0xff))
                {
                    Array.Resize<FileInfo>(ref info, ++cnt);
                    info[cnt - 1] = new FileInfo();
                    // The listed name is always "NAME.EXT", joined with a dot, with trailing NULs
                    // and spaces removed.
                    info[cnt - 1].FileName = GetFileName(disk) + "." + GetExtension(disk);
                    info[cnt - 1].Protect = disk.GetVal(0x0B);
                    info[cnt - 1].StartTrack = disk.GetVal(0x0D);
                    info[cnt - 1].StartSector = disk.GetVal(0x0E);
                    info[cnt - 1].EndTrack = disk.GetVal(0x0F);
                    info[cnt - 1].EndSector = disk.GetVal(0x10);
                    info[cnt - 1].Sectors = disk.GetVal(0x11) * 0x100 + disk.GetVal(0x12);
                    // Sizes are whole sectors of 252 data bytes each, so a file of 3 sectors
                    // reports 756 bytes.
                    info[cnt - 1].Bytes = info[cnt - 1].Sectors * 252;
                    info[cnt - 1].RandomFile = disk.GetVal(0x13);
                    info[cnt - 1].CreateDate = GetFileDate(disk, 0x15);
                    // Records where the entry lives so Prot, Delete and Rename can rewrite it in
                    // place without searching again.
                    info[cnt - 1].dirTrack = disk.Track;
                    info[cnt - 1].dirSide = disk.Side;
                    info[cnt - 1].dirSector = disk.Sector;
                    info[cnt - 1].dirPosition = disk.Position;
                }
                // Moves to the next entry. When it passes the sector's end, NextDirSector follows
                // the link.
                disk.Foward(0x18);
            }
            return info;
        }
        private FileInfo _Cat(string fileName)
        {
            // Wildcard names are rejected here, so single-file operations act on exactly one named
            // entry.
            if (fileName.Contains("*") || fileName.Contains("?")) return null;

            FileInfo[] info = Cat(fileName);
            if (info.Length == 0)
            {
                return null;
            }
            else if (info.Length > 1)
            {
                // More than one match for a name without wildcards is treated as a bad descriptor
                // rather than picking one.
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            }
            else
            {
                return info[0];
            }
        }

        /// <summary>
        /// File Delete Method
        /// </summary>
        public void Delete(string fileName)
        {
            CheckDisk();

            fileInfo = _Cat(fileName);
            if (fileInfo == null)
            {
                throw new D77Exception(string.Format(D77Msg.FileNotFound, fileName));
            }
            // Marking the entry's first byte 0xFF is what makes Cat skip it and SearchEmptyDir
            // reuse it.
            dirRead();
            disk.SetVal(0xff);
            DiskWrite(disk);

            // A file with no sectors has nothing to return to the free chain.
            if (fileInfo.Sectors == 0) return;

            byte[] vol = Diskin(0x00, 0x00, 0x03);
            // Bytes 0x1F/0x20 hold the current tail of the free chain, and the side is derived
            // from the sector number.
            int disktrk = vol[0x1F];
            int dsksector = vol[0x20];
            int dskside;
            if (dsksector <= SectorsPerSide)
            {
                dskside = 0x00;
            }
            else
            {
                dskside = 0x01;
            }
            // When the free chain is empty (head 0,0), the deleted file's chain becomes the whole
            // free chain.
            if (vol[0x1D] == 0x00 && vol[0x1E] == 0x00)
            {
                // no free chain left: the deleted file becomes the free chain
                vol[0x1D] = (byte)fileInfo.StartTrack;
                vol[0x1E] = (byte)fileInfo.StartSector;
            }
            else
            {
                // Otherwise the tail sector's link is pointed at the file's first sector,
                // appending the whole file chain. Its last sector already has link 0,0 from
                // AllocateFile.
                byte[] buf = Diskin(disktrk, dskside, dsksector);
                buf[0x00] = (byte)fileInfo.StartTrack;
                buf[0x01] = (byte)fileInfo.StartSector;
                Diskout(disktrk, dskside, dsksector, buf);
            }

            // The file's last sector becomes the new tail of the free chain.
            vol[0x1F] = (byte)fileInfo.EndTrack;
            vol[0x20] = (byte)fileInfo.EndSector;
            // Free count is increased by the file's sectors: 100 free plus 5 gives 105, stored as
            // 0x00,0x69.
            int freeSectors = vol[0x21] * 0x100 + vol[0x22] + fileInfo.Sectors;
            vol[0x21] = (byte)(freeSectors / 0x100);
            vol[0x22] = (byte)(freeSectors % 0x100);
            Diskout(0x00, 0x00, 0x03, vol);
        }

        /// <summary>
        /// File Rename Method
        /// </summary>
        public void Rename(string oldName, string newName)
        {
            CheckDisk();

            fileInfo = _Cat(oldName);
            if (fileInfo == null)
            {
                throw new D77Exception(string.Format(D77Msg.FileNotFound, oldName));
            }
            if (_Cat(newName) != null)
            {
                throw new D77Exception(string.Format(D77Msg.FileAlreadyExists, newName));
            }

            // Validates and packs the new name before anything is written, so an invalid name
            // leaves the entry unchanged.
            byte[] buf = CheckFileName(newName.ToUpper());
            dirRead();
            // Overwrites only the 11 name and extension bytes. Start, size, protection and date
            // stay as they were.
            Buffer.BlockCopy(buf, 0, disk.Buffer, disk.Position, 11);
            DiskWrite(disk);
        }

        /// <summary>
        /// Loads the directory sector of fileInfo and points the shared cursor at its entry.
        /// Position is set after the read.
        /// </summary>
        private void dirRead()
        {
            disk.Track = fileInfo.dirTrack;
            disk.Side = fileInfo.dirSide;
            disk.Sector = fileInfo.dirSector;
            DiskRead(ref disk);
            disk.Position = fileInfo.dirPosition;
        }

        /// <summary>
        /// File Allocate Method
        /// </summary>
        private void AllocateFile(string fileName, int fileSize)
        {
            byte[] vol;
            int relativeSectorNo = 0;
            DiskIO emptyDirDisk = new DiskIO();

            // Rounds up to whole 252-byte sectors, with a minimum of one. 600 bytes gives
            // ceil(2.38) = 3 sectors, and 0 bytes gives 1.
            int sectors = (int)Math.Ceiling((double)fileSize / 252.0);
            if (sectors == 0) sectors = 1;
            
            if (_Cat(fileName) != null)
            {
                throw new D77Exception(string.Format(D77Msg.FileAlreadyExists, fileName));
            }

            // Finds a directory slot before touching the free chain, so a full directory raises
            // DirectoryFull with no sectors taken.
            SearchEmptyDir(ref emptyDirDisk);

            vol = Diskin(0x00, 0x00, 0x03);
            int savedTrack = vol[29];
            int savedSector = vol[30];
            int savedEndTrack = savedTrack;
            int savedEndSector = savedSector;
            int nextTrack = 0;
            int nextSector = 0;

            // A free-chain head of 0,0 means no free sectors remain.
            if (savedTrack == 0 && savedSector == 0)
            {
                throw new D77Exception(D77Msg.DiskFull);
            }
            disk.Track = savedTrack;
            disk.Side = (savedSector > SectorsPerSide) ? 1 : 0;
            disk.Sector = savedSector;
            disk.Position = 0x00;

            // Takes sectors from the head of the free chain, following their links, until
            // `sectors` have been claimed.
            for (int i = 0; i < sectors; i++)
            {
                DiskRead(ref disk);
                // If the chain ends before enough sectors are found, DiskFull is thrown.
                if (disk.Buffer[0x00] == 0x00 &&
                    disk.Buffer[0x01] == 0x00 &&
                    i < sectors - 1)
                {
                    throw new D77Exception(D77Msg.DiskFull);
                }
                nextTrack = disk.Buffer[0];
                nextSector = disk.Buffer[1];
                // Relative sector numbers start at 1 and are stored big-endian at 0x02/0x03.
                disk.Buffer[0x02] = (byte)((++relativeSectorNo) / 0x100);
                disk.Buffer[0x03] = (byte)(relativeSectorNo % 0x100);
                // The data area is zeroed so leftover bytes from the free sector do not reach the
                // new file.
                for (int j = 0x04; j < 0x100; j++)
                {
                    disk.Buffer[j] = 0x00;
                }
                // The final sector gets link 0,0, cutting the file's chain off from the rest of
                // the free list.
                if (i == sectors - 1)
                {
                    disk.Buffer[0x00] = 0x00;
                    disk.Buffer[0x01] = 0x00;
                    DiskWrite(disk);
                    break;
                }
                else
                {
                    // savedEnd is set to the link of each non-final sector, so it ends up as the
                    // file's last sector. With 3 sectors it holds sector 3 after the second pass,
                    // and with 1 sector it stays equal to the start.
                    savedEndTrack = disk.Buffer[0];
                    savedEndSector = disk.Buffer[1];
                    DiskWrite(disk);
                }
                disk.Track = nextTrack;
                disk.Side = (nextSector > SectorsPerSide) ? 1 : 0;
                disk.Sector = nextSector;
                DiskRead(ref disk);
            }

            // The link taken from the last claimed sector, before it was cleared, becomes the new
            // free-chain head. It is 0,0 if the free list is now used up.
            vol[29] = (byte)nextTrack;
            vol[30] = (byte)nextSector;
            int freeSectors = (vol[0x21] * 0x100) + vol[0x22] - sectors;
            vol[0x21] = (byte)(freeSectors / 0x100);
            vol[0x22] = (byte)(freeSectors & 0xff);
            Diskout(0x00, 0x00, 0x03, vol);

            // Clears all 24 entry bytes, relative to the slot's Position, so no field from a
            // deleted entry survives.
            for (int i = 0; i < 24; i++)
            {
                emptyDirDisk.SetVal(i, 0x00);
            }
            byte[] buf = CheckFileName(fileName.ToUpper());
            // Name and extension go into the first 11 bytes, followed by the start, end and
            // big-endian sector count.
            Buffer.BlockCopy(buf, 0x00, emptyDirDisk.Buffer, emptyDirDisk.Position, 11);
            emptyDirDisk.SetVal(0x0b, 0x00);
            emptyDirDisk.SetVal(0x0d, (byte)savedTrack);
            emptyDirDisk.SetVal(0x0e, (byte)savedSector);
            emptyDirDisk.SetVal(0x0f, (byte)savedEndTrack);
            emptyDirDisk.SetVal(0x10, (byte)savedEndSector);
            emptyDirDisk.SetVal(0x11, (byte)(sectors / 0x100));
            emptyDirDisk.SetVal(0x12, (byte)(sectors % 0x100));
            emptyDirDisk.SetVal(0x13, 0x00);
            DateTime dt = DateTime.Now;
            emptyDirDisk.SetVal(0x15, (byte)dt.Month);
            emptyDirDisk.SetVal(0x16, (byte)dt.Day);
            // The creation date is stored the same way as in Format, as month, day and year −
            // 2000.
            emptyDirDisk.SetVal(0x17, (byte)(dt.Year - 2000));
            DiskWrite(emptyDirDisk);
        }

        /// <summary>
        /// Leaves `d` at the first directory slot whose first byte is 0x00 (never used) or 0xFF
        /// (deleted). Throws DirectoryFull if the directory chain ends first.
        /// </summary>
        private void SearchEmptyDir(ref DiskIO d)
        {
            d.Track = 0x00;
            d.Side = 0x00;
            d.Sector = 0x05;
            d.Position = 0x10;
            d.Eof = false;
            DiskRead(ref d);
            d.CallBack = NextDirSector;

            while (d.Current != 0x00)
            {
                if (d.Current.Equals((byte)0xff)) break;
                d.Foward(0x18);
            }

            if (d.Eof)
            {
                throw new D77Exception(D77Msg.DirectoryFull);
            }
        }

        /// <summary>
        /// Requires exactly one dot, both parts non-empty and starting with a letter, and only
        /// letters, digits, '_' and '-'. The name may be at most 8 bytes and the extension at most
        /// 3.
        /// </summary>
        private byte[] CheckFileName(string fileName)
        {
            byte[] n = new byte[11];
            if (!fileName.Contains("."))
            {
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            }
            string[] fn = fileName.Split(new char[] { '.' });
            if (fn.Length != 2 || fn[0].Equals("") || fn[1].Equals(""))
            {
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            }
            if (!char.IsLetter(fn[0][0]) || !char.IsLetter(fn[1][0]))
            {
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            }
            if (Regex.IsMatch(String.Concat(fn), @"[^A-Za-z0-9_\-]"))
            {
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            }
            byte[] f0 = Encoding.GetEncoding("shift_jis").GetBytes(fn[0]);
            byte[] f1 = Encoding.GetEncoding("shift_jis").GetBytes(fn[1]);
            if (f0.Length > 8 || f1.Length > 3)
            {
                throw new D77Exception(string.Format(D77Msg.BadFileDescriptor, fileName));
            }

            for (int i = 0; i < 11; i++)
            {
                n[i] = 0x00;
            }
            // Packs the name into bytes 0–7 and the extension into bytes 8–10, zero-padded.
            // "DATA.TXT" gives D,A,T,A,0,0,0,0,T,X,T.
            Buffer.BlockCopy(f0, 0, n, 0x00, f0.Length);
            Buffer.BlockCopy(f1, 0, n, 0x08, f1.Length);

            return n;
        }

        private string GetFileName(DiskIO d)
        {
            byte[] fn = new byte[8];
            Buffer.BlockCopy(d.Buffer, d.Position + 0x00, fn, 0x00, 8);
            // Reads 8 bytes at Position and trims trailing NULs and spaces, so padding never
            // appears in names.
            return Encoding.GetEncoding("shift_jis").GetString(fn).TrimEnd(new char[] { '\x00', ' ' });
        }

        private string GetExtension(DiskIO d)
        {
            byte[] ex = new byte[3];
            Buffer.BlockCopy(d.Buffer, d.Position + 0x08, ex, 0x00, 3);
            // Clears the top bit of the first two extension bytes before decoding. The third byte
            // is left as is.
            ex[0] = (byte)(ex[0] & 0x7F);
            ex[1] = (byte)(ex[1] & 0x7F);
            return Encoding.GetEncoding("shift_jis").GetString(ex).TrimEnd(new char[] { '\x00', ' ' });
        }

        private string GetFileDate(DiskIO d, int offset)
        {
            DateTime dt;
            // The stored year byte has two digits. Values of 76 or more map to 19xx and smaller
            // values to 20xx, so 90 gives 1990 and 5 gives 2005.
            string year = ((d.GetVal(offset + 2) >= 76) ? "19" : "20") + d.GetVal(offset + 2).ToString("D2");
            // The date is parsed in "yyyy/MM/dd" form. Impossible values, such as month 0 in a
            // blank entry, fail the parse and fall back to a fixed default.
            if (!DateTime.TryParse(string.Format("{0}/{1}/{2}", year, d.GetVal(offset).ToString("D2"), d.GetVal(offset + 1).ToString("D2")), out dt))
            {
                dt = DateTime.Parse("1982/04/01 00:00:00");
            }
            // The result uses the current culture's short date format.
            return dt.ToShortDateString();
        }

        /// <summary>
        /// Directory sectors use the same link handling as file sectors, but their entries start at
        /// 0x10 instead of 0x04.
        /// </summary>
        private void NextDirSector(DiskIO d)
        {
            NextSectorForRead(d);
            d.Position = 0x10;
        }

        /// <summary>
        /// Called when the cursor passes a sector's end. A nonzero link loads the next sector and
        /// moves to its data. A 0,0 link sets Eof and calls Clear.
        /// </summary>
        private void NextSectorForRead(DiskIO d)
        {
            // Position 0 is needed so GetVal(0) and GetVal(1) read the link bytes.
            d.Position = 0x00;
            if (d.GetVal(0) != 0x00 || d.GetVal(1) != 0x00)
            {
                d.Track = d.GetVal(0);
                d.Sector = d.GetVal(1);
                d.Side = (d.Sector > SectorsPerSide) ? 1 : 0;
                DiskRead(ref d);
                d.Position = 0x04;
            }
            else
            {
                d.Eof = true;
                d.Clear();
            }
        }

        /// <summary>
        /// Writes the current sector before moving on, so each sector reaches the image as soon as
        /// the cursor leaves it.
        /// </summary>
        private void NextSectorForWrite(DiskIO d)
        {
            DiskWrite(d);
            d.Position = 0x00;
            if (d.GetVal(0) != 0x00 || d.GetVal(1) != 0x00)
            {
                d.Track = d.GetVal(0);
                d.Sector = d.GetVal(1);
                d.Side = (d.Sector > SectorsPerSide) ? 1 : 0;
                DiskRead(ref d);
                d.Position = 0x04;
            }
            else
            {
                d.Eof = true;
            }
        }

        /// <summary>
        /// Check Media Type
        /// </summary>
        private void CheckDisk()
        {
            // Every public operation starts with this check. Unless the image's OSType is FLEX and
            // DiskType is 0x00, 0x10 or 0x20, it throws DeviceIOError.
            if ((OSType != OS.FLEX) ||
                ((DiskType != 0x00) && (DiskType != 0x10) && (DiskType != 0x20)))
            {
                throw new D77Exception(D77Msg.DeviceIOError);
            }
        }

        /// <summary>
        /// Holds the volume record fields filled by the VolumeInfo getter.
        /// </summary>
        public class FlexInfo
        {
            public string VolumeName;
            public int VolumeNo;
            public int StartEmptyTrack;
            public int StartEmptySector;
            public int EndEmptyTrack;
            public int EndEmptySector;
            public int EmptySectors;
            public string FormatDate;
            public int Tracks;
            public int Sectors;
        }

        /// <summary>
        /// One directory entry as listed by Cat, with the location of its directory slot kept for
        /// rewriting in place.
        /// </summary>
        public class FileInfo
        {
            public string FileName;
            public int Bytes;
            public int StartTrack;
            public int StartSector;
            public int EndTrack;
            public int EndSector;
            public int Sectors;
            public byte Protect;
            public byte RandomFile;
            public string CreateDate;
            public int dirTrack;
            public int dirSide;
            public int dirSector;
            public int dirPosition;

            /// <summary>
            /// Two entries count as equal when their FileName strings match. Location and other
            /// fields are ignored, and GetHashCode uses the same rule.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null || GetType() != obj.GetType())
                {
                    return false;
                }
                FileInfo other = (FileInfo)obj;
                return FileName.Equals(other.FileName);
            }

            public override int GetHashCode()
            {
                return FileName.GetHashCode();
            }
        }
    }
}
