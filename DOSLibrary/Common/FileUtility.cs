/*
 * Resolves and reads files for a DOS-style toolchain. Path helpers map backslash paths onto the
 * host separator, GetFilePath looks for a file along a semicolon-separated search list, and the
 * text helpers read and write in a chosen or detected encoding, defaulting to SJIS. The rest
 * converts between a byte image and Motorola S-record or Intel HEX text. Both readers parse each
 * line into an address-to-byte dictionary, check every record's checksum, and pass the dictionary
 * to GetBinary, which flattens it into one zero-filled array starting at the lowest address. Both
 * writers split the image into records of at most 16 data bytes and end with an entry-address
 * record.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// Holds no state: every member is static, and Encode.Encoding values are cast to int and
    /// handed to Encoding.GetEncoding as code page numbers.
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// DOSのパス名を、実行環境のパス区切りに変換します。
        /// </summary>
        public static string DosPath(string path)
        {
            // Only backslashes change: on a host whose separator is '/', "SRC\\A.ASM" becomes
            // "SRC/A.ASM", while on Windows the string comes back unchanged.
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// DOSのパス名から、ディレクトリ名を「\」区切りで取得します。
        /// </summary>
        public static string DosDir(string path)
        {
            // The path is converted first so GetDirectoryName can split it on the host, then the
            // result is mapped back to backslashes; when GetDirectoryName yields null, as for a
            // root, the null-conditional operator returns null instead of throwing.
            return Path.GetDirectoryName(DosPath(path))?.Replace(Path.DirectorySeparatorChar, '\\');
        }

        /// <summary>
        /// Returns the first existing candidate built from the search list, or the quote-trimmed
        /// name itself when none exists or any step throws, so callers always get a string but
        /// cannot assume the file exists.
        /// </summary>
        public static string GetFilePath(string fileName, string libraryPath)
        {
            // Surrounding double quotes are removed so a quoted name taken from source text can be
            // searched.
            string fn = fileName.Trim('"');

            try
            {
                // A directory part containing ':' marks a drive-qualified name, which is returned
                // without searching.
                if (!fn.Equals("") && Path.GetDirectoryName(fn).Contains(':'))
                {
                    File.Exists(fn);
                    return fn;
                }

                // Three base directories are captured: the working directory, the directory part
                // of the requested name, and the folder of the entry assembly.
                string cdir = Directory.GetCurrentDirectory();
                string sdir = Path.GetDirectoryName(fn);
                string pdir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                // Placeholders are expanded before splitting, so one placeholder fills a whole
                // entry; empty entries from doubled or trailing semicolons are dropped. For
                // "%PROGRAM_DIR%;C:\\INC" the list becomes the program folder followed by C:\\INC.
                List<string> sp = libraryPath
                    .Replace("%CURRENT_DIR%", cdir)
                    .Replace("%SOURCE_DIR%", sdir)
                    .Replace("%PROGRAM_DIR%", pdir)
                    .Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                // Directories not already listed are appended after the configured entries in the
                // order working, source, program, so configured entries are probed first; empty
                // working or source directories are skipped.
                if (!cdir.Equals("") && !sp.Contains(cdir))
                    sp.Add(cdir);
                if (!sdir.Equals("") && !sp.Contains(sdir))
                    sp.Add(sdir);
                if (!sp.Contains(pdir))
                    sp.Add(pdir);

                foreach (string s in sp)
                {
                    string fn2 = fn;
                    string dirc = "" + Path.DirectorySeparatorChar;

                    // Exactly one separator is placed between directory and name: "C:\\INC" with
                    // "A.H" gives "C:\\INC\\A.H", while "C:\\INC\\" with "A.H" is joined as is.
                    if (!s.EndsWith(dirc) && !fn2.StartsWith(dirc))
                        fn2 = dirc + fn2;

                    if (File.Exists(s + fn2))
                        return s + fn2;
                }
            }
            catch { }
            return fn;
        }
        public static string[] ReadText(string textFile, Encode.Encoding encode)
        {
            // The enum value serves directly as the code page.
            return File.ReadAllLines(textFile, Encoding.GetEncoding((int)encode));
        }
        public static string[] ReadText(string textFile)
        {
            return ReadText(textFile, Encode.Encoding.SJIS);
        }
        public static string ReadAllText(string textFile, Encode.Encoding encode)
        {
            return File.ReadAllText(textFile, Encoding.GetEncoding((int)encode));
        }
        public static string ReadAllText(string textFile)
        {
            return ReadAllText(textFile, Encode.Encoding.SJIS);
        }
        public static string[] ReadTextEncode(string textFile, out Encode.Encoding encode)
        {
            // The decoded text is split here instead of using ReadAllLines, so the detected
            // encoding applies; "\r\n" comes first so a CRLF pair counts as one break, and because
            // empty entries are kept, text ending in a newline yields a final empty string.
            return ReadAllTextEncode(textFile, out encode).Split(
                new string[] {"\r\n", "\n", "\r"}, StringSplitOptions.None);
        }
        public static string ReadAllTextEncode(string textFile, out Encode.Encoding encode)
        {
            byte[] buf = File.ReadAllBytes(textFile);
            // DetectEncoding inspects the raw bytes; an UNKNOWN result falls back to SJIS, and the
            // chosen value is reported back through encode.
            encode = Encode.DetectEncoding(buf);
            if (encode == Encode.Encoding.UNKNOWN)
                encode = Encode.Encoding.SJIS;
            // For the Unicode forms the leading bytes are skipped before decoding, 4 for UTF-32, 2
            // for UTF-16 and 3 for UTF-8, the sizes of their byte-order marks.
            if (encode == Encode.Encoding.UTF32 || encode == Encode.Encoding.UTF32BE)
                return Encode.Bin2Str(buf, 4, buf.Length - 4, encode);
            if (encode == Encode.Encoding.UTF16 || encode == Encode.Encoding.UTF16BE)
                return Encode.Bin2Str(buf, 2, buf.Length - 2, encode);
            // UTF8BOM is decoded as UTF8 once its three bytes are dropped, while the out value
            // stays UTF8BOM so a caller can pass it back to the writers.
            if (encode == Encode.Encoding.UTF8BOM)
                return Encode.Bin2Str(buf, 3, buf.Length - 3, Encode.Encoding.UTF8);
            return Encode.Bin2Str(buf, encode);
        }
        public static void WriteText(string textFile, string[] text, Encode.Encoding encode)
        {
            // UTF8 uses the overload with no encoding argument, while every other value, UTF8BOM
            // after being mapped to UTF8, goes through GetEncoding, so UTF8 and UTF8BOM reach the
            // file by different calls.
            if (encode == Encode.Encoding.UTF8)
                File.WriteAllLines(textFile, text);
            else
            {
                if (encode == Encode.Encoding.UTF8BOM)
                    encode = Encode.Encoding.UTF8;
                File.WriteAllLines(textFile, text, Encoding.GetEncoding((int)encode));
            }
        }
        public static void WriteText(string textFile, string[] text)
        {
            WriteText(textFile, text, Encode.Encoding.SJIS);
        }
        public static void WriteAllText(string textFile, string text, Encode.Encoding encode)
        {
            // Same encoding choice as WriteText, applied to a single string.
            if (encode == Encode.Encoding.UTF8)
                File.WriteAllText(textFile, text);
            else
            {
                if (encode == Encode.Encoding.UTF8BOM)
                    encode = Encode.Encoding.UTF8;
                File.WriteAllText(textFile, text, Encoding.GetEncoding((int)encode));
            }
        }
        public static void WriteAllText(string textFile, string text)
        {
            WriteAllText(textFile, text, Encode.Encoding.SJIS);
        }
        /// <summary>
        /// Each line is 'S', a type digit, a two-digit count, then address, data and checksum in
        /// hex, the count covering address, data and checksum bytes. start receives the lowest data
        /// address, entry the S7/S8/S9 address and header the decoded S0 data; the result spans
        /// start to the highest address, zero-filled in gaps.
        /// </summary>
        public static byte[] ReadMotorolaS(string textFile, ref int start, 
            ref int entry, ref string header, Encode.Encoding encode)
        {
            using (StreamReader sr = new StreamReader(textFile, Encoding.GetEncoding((int)encode)))
            {
                // A later byte for an address overwrites the earlier one, so overlapping records
                // keep the last value read.
                Dictionary<int, byte> bin = new Dictionary<int, byte>();
                int rec = 0;
                int seg = 0;
                int sum = 0;
                // -1 marks that no entry record has been seen yet.
                entry = -1;

                string read;
                while ((read = sr.ReadLine()) != null)
                {
                    try
                    {
                        // Ten characters is 'S', type, count, a four-digit address and checksum
                        // with no data; shorter lines or ones not starting with 'S' are rejected.
                        if (read.Length < 10 || read[0] != 'S')
                            throw new FormatException("Bad File Format");
                        string rtype = read.Substring(0, 2);
                        rec = int.Parse(read.Substring(2, 2),
                            System.Globalization.NumberStyles.HexNumber);
                        byte[] b1;

                        int i;
                        switch (rtype)
                        {
                            case "S0":
                                // S0 data starts after the four-digit address at character 8; the
                                // count minus two address bytes and the checksum gives the data
                                // length, so count 06 gives 3 bytes.
                                b1 = new byte[rec - 3];
                                sum = rec;
                                for (i = 0; i < rec - 3; i++)
                                {
                                    b1[i] = byte.Parse(read.Substring(8 + i * 2, 2),
                                        System.Globalization.NumberStyles.HexNumber);
                                    sum += b1[i];
                                }
                                header = Encode.Bin2Str(b1, encode).TrimEnd();
                                break;
                            case "S1":
                            case "S2":
                            case "S3":
                                // Address width in bytes: S1 2, S2 3, S3 4.
                                int addrlen = rtype.Equals("S1") ? 2 : rtype.Equals("S2") ? 3 : 4;
                                seg = int.Parse(read.Substring(4, addrlen * 2),
                                    System.Globalization.NumberStyles.HexNumber);
                                // Only the low byte of sum matters after the complement and byte
                                // cast, so the unmasked shifts still add the address bytes modulo
                                // 256: for 0x1234, 0x12 + 0x1234 has low byte 0x46, which equals
                                // 0x12 + 0x34.
                                sum = rec + (seg >> 24) + (seg >> 16) + (seg >> 8) + seg;

                                // Data length is count minus address width minus the checksum
                                // byte; seg advances per byte, so afterwards it holds the address
                                // after the record's last byte.
                                for (i = 0; i < rec - addrlen - 1; i++)
                                {
                                    byte val = byte.Parse(read.Substring(4 + addrlen * 2 + i * 2, 2),
                                        System.Globalization.NumberStyles.HexNumber);
                                    if (bin.ContainsKey(seg))
                                        bin[seg] = val;
                                    else
                                        bin.Add(seg, val);
                                    sum += val;
                                    seg++;
                                }
                                break;
                            case "S7":
                            case "S8":
                            case "S9":
                                // Entry width comes from the type, S9 2 bytes, S8 3, S7 4, read
                                // from character 4.
                                int en = int.Parse(read.Substring(4,
                                    (rtype.Equals("S9") ? 2 : rtype.Equals("S8") ? 3 : 4) * 2),
                                    System.Globalization.NumberStyles.HexNumber);
                                entry = en;
                                sum = rec + (en >> 24) + (en >> 16) + (en >> 8) + en;
                                break;
                            default:
                                throw new NotSupportedException("NotSupportedRecord");
                        }
                        // The checksum is the one's complement of the low byte of count, address
                        // and data, compared as two uppercase hex digits at the line end: S1 count
                        // 05, address 0000, data 01 02 sums to 8, giving F7.
                        sum = (byte)~sum;
                        if (!read.EndsWith(sum.ToString("X2")))
                            throw new ArithmeticException("BadCheckSum");
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // Substring past the end of a short or truncated line throws
                        // ArgumentOutOfRangeException, reported as a format error; parse failures
                        // and other exceptions propagate as they are.
                        throw new FormatException("BadFileFormat");
                    }
                }
                // Min throws InvalidOperationException when no data record was read.
                start = bin.Keys.Min();
                // Without an entry record, entry falls back to start only when seg, sum and rec
                // are all zero; otherwise it takes seg, so a file ending with a 4-byte S1 at
                // 0x0100 yields 0x0104.
                if (entry == -1)
                    if (seg == 0 && sum == 0 && rec == 0)
                        entry = start;
                    else
                        entry = seg;
                sr.Close();
                return GetBinary(bin, start);
            }
        }
        public static byte[] ReadMotorolaS(string textFile, ref int start,
            ref int entry, ref string header)
        {
            // Same reader with SJIS for line and header decoding.
            return ReadMotorolaS(textFile, ref start, ref entry, ref header, Encode.Encoding.SJIS);
        }
        public static void WriteMotorolaS(string textFile, byte[] binary, int start,
            int entry, string header, Encode.Encoding encode)
        {
            // The header goes into an S0 record at address 0000, the data into S1/S2/S3 records
            // typed by the width each record's start address needs, and entry into an S7/S8/S9
            // record of matching width.
            using (StreamWriter wf = new StreamWriter(textFile, false, Encoding.GetEncoding((int)encode)))
            {
                int addrLen = 0;
                int addr = start;
                int sum;
                int recs = 0;
                int i = 0;
                string headerHex = "";

                // Header
                byte[] headerBytes = Encode.Str2Bin(header, encode);
                // The S0 count is the header length plus two address bytes and the checksum: bytes
                // 41 42 give count 05, sum 0x88 and line S0050000414277.
                sum = headerBytes.Length + 3;
                for (int j = 0; j < headerBytes.Length; j++)
                {
                    headerHex += headerBytes[j].ToString("X2");
                    sum += headerBytes[j];
                }
                string tmp = "S0" + ((byte)(headerBytes.Length + 3)).ToString("X2") +
                    "0000" + headerHex + ((byte)~sum).ToString("X2");
                wf.WriteLine(tmp);

                // Opens the first data record: GetAddrHeader sets the width, puts the address hex
                // in tmp and seeds sum, while the type and count prefix waits until the record
                // closes and its length is known.
                GetAddrHeader(addr, ref addrLen, ref tmp, ref sum);

                // Body
                while (i < binary.Length)
                {
                    tmp += binary[i].ToString("X2");
                    sum += binary[i];
                    i++;
                    addr++;

                    // A record keeps growing while it holds fewer than 16 bytes, data remains, and
                    // the next address needs the same width; crossing 0xFFFF or 0xFFFFFF closes it
                    // so the following record uses the wider type.
                    if ((++recs) <= 15 && i < binary.Length && addrLen == (addr > 0xFFFFFF ? 4 :
                                                                       addr > 0xFFFF ? 3 : 2))
                        continue;
                    else
                    {
                        // Count is width plus data bytes plus checksum and is added to the sum;
                        // the type digit is width minus 1, so 16 bytes at 0x1000 get the prefix
                        // S113.
                        sum += addrLen + recs + 1;
                        tmp = "S" + (addrLen - 2 + 1) + (addrLen + recs + 1).ToString("X2") + tmp +
                            ((byte)~sum).ToString("X2");
                        wf.WriteLine(tmp);

                        recs = 0;
                        // Opens the next record at the current address and resets sum; if no bytes
                        // remain it is never written.
                        GetAddrHeader(addr, ref addrLen, ref tmp, ref sum);
                    }
                }

                // Footer
                if (entry > 0xFFFFFF)
                {
                    // A four-byte entry gives S7 with count 05, and the sum adds that count as 4 +
                    // 1.
                    tmp = "S705" + ((uint)entry).ToString("X8");
                    sum = (entry >> 24) + (entry >> 16) + (entry >> 8) + entry + 4 + 1;
                }
                else if (entry > 0xFFFF)
                {
                    tmp = "S804" + ((uint)entry).ToString("X6");
                    sum = (entry >> 16) + (entry >> 8) + entry + 3 + 1;
                }
                else
                {
                    // Two-byte entries give S9 with count 03: entry 0x0100 sums to low byte 0x04,
                    // giving S9030100FB.
                    tmp = "S903" + ((ushort)entry).ToString("X4");
                    sum = (entry >> 8) + entry + 2 + 1;
                }
                wf.WriteLine(tmp + ((byte)~sum).ToString("X2"));

                wf.Flush();
                wf.Close();
            }
        }
        public static void WriteMotorolaS(string textFile, byte[] binary, int start,
            int entry, string header)
        {
            WriteMotorolaS(textFile, binary, start, entry, header, Encode.Encoding.SJIS);
        }
        /// <summary>
        /// Picks the narrowest width for addr, 2 bytes up to 0xFFFF, 3 up to 0xFFFFFF, otherwise 4,
        /// writes the address as that many hex digits into s and resets sum to the address bytes,
        /// discarding what s and sum held.
        /// </summary>
        private static void GetAddrHeader(int addr, ref int addrLen, ref string s, ref int sum)
        {
            if (addr > 0xFFFFFF)
            {
                addrLen = 4;
                sum = (addr >> 24) + (addr >> 16) + (addr >> 8) + addr;
                s = ((uint)addr).ToString("X8");
            }
            else if (addr > 0xFFFF)
            {
                addrLen = 3;
                sum = (addr >> 16) + (addr >> 8) + addr;
                s = ((uint)addr).ToString("X6");
            }
            else
            {
                addrLen = 2;
                sum = (addr >> 8) + addr;
                s = ((ushort)addr).ToString("X4");
            }
        }
        public static byte[] ReadIntelHex(string textFile, ref int start, 
            ref int entry, Encode.Encoding encode)
        {
            // Lines are ':' then count, four-digit address, two-digit type, data and checksum.
            // Types 02 and 04 set a base added to later data addresses, 03 and 05 give entry, 00
            // carries data and 01 stops reading; other types are rejected.
            using (StreamReader sr = new StreamReader(textFile, Encoding.GetEncoding((int)encode)))
            {
                Dictionary<int, byte> bin = new Dictionary<int, byte>();
                int rec = 0;
                int seg = 0;
                int laddr = 0;
                int sum = 0;
                string read;
                entry = -1;

                while ((read = sr.ReadLine()) != null)
                {
                    try
                    {
                        // Eleven characters is ':', count, address, type and checksum with no
                        // data.
                        if (read.Length < 11 || read[0] != ':')
                            throw new FormatException("Bad File Format");
                        string rtype = read.Substring(7, 2);
                        // Leaves the loop before any checksum test, so the end record and every
                        // line after it go unchecked.
                        if (rtype.Equals("01"))
                            break;
                        if (rtype.Equals("00"))
                        {
                            rec = int.Parse(read.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                            laddr = int.Parse(read.Substring(3, 4), System.Globalization.NumberStyles.HexNumber);
                            // The sum is seeded with count and both address bytes; type 00 adds
                            // nothing.
                            sum = rec + (laddr >> 8) + laddr;
                        }
                        else if (rtype.Equals("02"))
                        {
                            CheckSegR(read, rtype);
                            // The 02 value is a segment, so base is value times 16: 1000 gives
                            // 0x10000. 4 is count 2 plus type 2, and seg/16 recovers the value's
                            // bytes.
                            seg = (int.Parse(read.Substring(9, 4), System.Globalization.NumberStyles.HexNumber)) << 4;
                            sum = 4 + (seg / 16 >> 8) + (seg / 16);
                        }
                        else if (rtype.Equals("03"))
                        {
                            CheckSegR(read, rtype);
                            // Entry is CS times 16 plus IP; 7 is count 4 plus type 3, and seg>>12
                            // and seg>>4 give the CS bytes.
                            seg = (int.Parse(read.Substring(9, 4), System.Globalization.NumberStyles.HexNumber)) << 4;
                            laddr = int.Parse(read.Substring(13, 4), System.Globalization.NumberStyles.HexNumber);
                            entry = seg + laddr;
                            sum = 7 + (seg >> 12) + (seg >> 4) + (laddr >> 8) + laddr;
                        }
                        else if (rtype.Equals("04"))
                        {
                            CheckSegR(read, rtype);
                            // The 04 value is the upper 16 bits of later addresses; 6 is count 2
                            // plus type 4.
                            seg = (int.Parse(read.Substring(9, 4), System.Globalization.NumberStyles.HexNumber)) << 16;
                            sum = 6 + (seg >> 24) + (seg >> 16);
                        }
                        else if (rtype.Equals("05"))
                        {
                            CheckSegR(read, rtype);
                            seg = int.Parse(read.Substring(9, 4), System.Globalization.NumberStyles.HexNumber);
                            laddr = int.Parse(read.Substring(13, 4), System.Globalization.NumberStyles.HexNumber);
                            // A 32-bit entry built from two 16-bit halves; 9 is count 4 plus type
                            // 5.
                            entry = (seg << 16) + laddr;
                            sum = 9 + (seg >> 8) + seg + (laddr >> 8) + laddr;
                        }
                        else
                            throw new NotSupportedException("NotSupportedRecord");

                        // Data starts at character 9; each byte lands at base plus offset, and
                        // laddr ends at the offset after the last byte.
                        if (rtype.Equals("00"))
                            for (int i = 0; i < rec; i++)
                            {
                                byte val = byte.Parse(read.Substring(9 + i * 2, 2),
                                    System.Globalization.NumberStyles.HexNumber);
                                if (bin.ContainsKey(seg + laddr))
                                    bin[seg + laddr] = val;
                                else
                                    bin.Add(seg + laddr, val);
                                sum += val;
                                laddr++;
                            }
                        // Intel checksum is the two's complement of the sum's low byte:
                        // :0100000041 sums to 0x42, so the line ends in BE.
                        sum = (byte)(~sum + 1);
                        if (!read.EndsWith(sum.ToString("X2")))
                            throw new ArithmeticException("BadCheckSum");
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        throw new FormatException("BadFileFormat");
                    }
                }
                start = bin.Keys.Min();
                // With no 03 or 05 record, zeros in laddr, sum and rec, as left by :0000000000,
                // give start, otherwise laddr, so an empty data record addressed 1234 gives entry
                // 0x1234.
                if (entry == -1)
                    if (laddr == 0 && sum == 0 && rec == 0)
                        entry = start;
                    else
                        entry = laddr;
                sr.Close();
                return GetBinary(bin, start);
            }
        }
        public static byte[] ReadIntelHex(string textFile, ref int start, ref int entry)
        {
            return ReadIntelHex(textFile, ref start, ref entry, Encode.Encoding.SJIS);
        }
        private static byte[] GetBinary(Dictionary<int, byte> bin, int start)
        {
            // Walks keys in ascending order, writing a zero for each missing address, so keys
            // 0x100 and 0x103 from start 0x100 give four bytes with two zeros between;
            // Array.Resize copies the array for each appended byte.
            byte[] data = new byte[0];
            int i = start;
            foreach (KeyValuePair<int, byte> b in bin.OrderBy(x => x.Key))
            {
                while (i < b.Key)
                {
                    Array.Resize(ref data, data.Length + 1);
                    data[data.Length - 1] = 0;
                    i++;
                }
                Array.Resize(ref data, data.Length + 1);
                data[data.Length - 1] = b.Value;
                i++;
            }
            return data;
        }
        private static void CheckSegR(string txt, string rtype)
        {
            // Address records need fixed prefixes: 02 and 04 count 02 at address 0000, 03 and 05
            // count 04 at address 0000.
            if (rtype == "02" || rtype == "04")
                if (!txt.Substring(1, 6).Equals("020000"))
                    throw new FormatException("BadFileFormat");
            if (rtype == "03" || rtype == "05")
                if (!txt.Substring(1, 6).Equals("040000"))
                    throw new FormatException("BadFileFormat");
        }
        public static void WriteIntelHex(string textFile, byte[] binary, int start,
            int entry, Encode.Encoding encode)
        {
            // tmp builds a record as address, type 00 and data, and ':' with the count is prefixed
            // when it closes; whenever the address's upper 16 bits change, the pending record is
            // closed and an extended address record written.
            using (StreamWriter wf = new StreamWriter(textFile, false, Encoding.GetEncoding((int)encode)))
            {
                int address = start;
                int upperAddress = 0;
                int i = 0;
                int sum = (address >> 8) + address;
                int recs = 0;
                string tmp = ((ushort)address).ToString("X4") + "00";

                while (i < binary.Length)
                {
                    // upperAddress starts at 0, so an image below 0x10000 gets no address record,
                    // while one starting higher gets it before its first byte.
                    if (address >> 16 != upperAddress)
                    {
                        if (recs > 0)
                        {
                            sum += recs;
                            tmp = ":" + ((byte)recs).ToString("X2") + tmp + ((byte)(~sum + 1)).ToString("X2");
                            wf.WriteLine(tmp);
                        }

                        tmp = ":020000";
                        upperAddress = address >> 16;
                        if (upperAddress < 16)
                        {
                            // Below 16 a 02 segment record is used with segment upper<<12, so
                            // upper 1 gives :020000021000EC.
                            tmp += "02" + (upperAddress << 12).ToString("X4");
                            sum = 4 + (upperAddress << 4);
                        }
                        else
                        {
                            // From 16 on, a 04 record carries the upper 16 bits directly; 6 is
                            // count 2 plus type 4.
                            tmp += "04" + upperAddress.ToString("X4");
                            sum = 6 + (upperAddress >> 8) + upperAddress;
                        }
                        wf.WriteLine(tmp + ((byte)(~sum + 1)).ToString("X2"));

                        // Only the low 16 bits go in the address field; the extended record
                        // supplies the rest.
                        tmp = ((ushort)address).ToString("X4") + "00";
                        sum = (address >> 8) + address;
                        recs = 0;
                    }

                    tmp += binary[i].ToString("X2");
                    sum += binary[i];
                    i++;
                    address++;

                    // Closes after 16 bytes or at the last byte.
                    if ((++recs) > 15 || i >= binary.Length)
                    {
                        sum += recs;
                        tmp = ":" + ((byte)recs).ToString("X2") + tmp + ((byte)(~sum + 1)).ToString("X2");
                        wf.WriteLine(tmp);

                        tmp = ((ushort)address).ToString("X4") + "00";
                        sum = (address >> 8) + address;
                        recs = 0;
                    }
                }

                if (entry > 0xFFFF)
                {
                    tmp = ":040000";
                    if (entry < 0x100000)
                    {
                        // Below 0x100000 a 03 record splits entry into CS and IP: 0x12345 gives
                        // :040000031000234581.
                        tmp += "03" + (((ushort)((entry >> 16) << 12)).ToString("X4") + ((ushort)(entry & 0xFFFF)).ToString("X4"));
                        sum = 7 + ((entry >> 16) << 4) + (entry >> 8) + entry;
                    }
                    else
                    {
                        tmp += "05" + ((uint)entry).ToString("X8");
                        sum = 9 + (entry >> 24) + (entry >> 16) + (entry >> 8) + entry;
                    }
                    wf.WriteLine(tmp + ((byte)(~sum + 1)).ToString("X2"));
                }
                else if (start == entry)
                    wf.WriteLine(":0000000000");
                else
                {
                    // Entries up to 0xFFFF other than start become the address of an empty data
                    // record, which ReadIntelHex returns through laddr; equal ones were written as
                    // :0000000000, which it maps back to start.
                    sum = (entry >> 8) + entry;
                    tmp = ":00" + ((ushort)entry).ToString("X4") + "00" + ((byte)(~sum + 1)).ToString("X2");
                    wf.WriteLine(tmp);
                }
                // The end-of-file record, whose checksum is fixed at FF.
                wf.WriteLine(":00000001FF");

                wf.Flush();
                wf.Close();
            }
        }
        public static void WriteIntelHex(string textFile, byte[] binary, int start,
            int entry)
        {
            WriteIntelHex(textFile, binary, start, entry, Encode.Encoding.SJIS);
        }
    }
}
