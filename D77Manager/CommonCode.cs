/*
 * Shared helpers for a disk and tape image manager. ExecFind runs find and replace in a TextBox,
 * keeping its search position and mode in static fields so that repeated calls step from one match
 * to the next. The F-BASIC helpers build a short attribute code such as "0AS" from the file type,
 * binary flag and sequence flag, then use it to pick display names, size rules and disk/tape byte
 * conversions. Other helpers detect D77, T77 and DOS images, count used clusters or sectors,
 * format attribute flags and sizes, and transform text and file names.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using D77Library;
using DOSLibrary;
using Common;
using System.Text.RegularExpressions;

namespace D77Manager
{
    public static class CommonCode
    {
        /// <summary>
        /// Parallel tables with the same length: each character at index i here maps to the
        /// full-width character at the same index in escapeString, and that pairing is what lets
        /// EscapeForbiddenChar and UnEscapeForbiddenChar invert each other.
        /// </summary>
        static private string forbiddenChars = "\\/?:*\"><|";
        static private string escapeString = "￥／？：＊”＞＜｜";

        /// <summary>
        /// Search state shared by every ExecFind call; the dialog sets these before searching, and
        /// ExecFind updates findStartIndex and found after each attempt.
        /// </summary>
        static internal String FindString
        {
            get { return findString; }
            set { findString = value; }
        }
        static private String findString = "";
        static internal String ReplaceString
        {
            get { return replaceString; }
            set { replaceString = value; }
        }
        static private String replaceString = "";
        static internal int FindStartIndex
        {
            get { return findStartIndex; }
            set { findStartIndex = value; }
        }
        static private int findStartIndex = 0;
        static internal bool NotIgnoreCase
        {
            get { return notIgnoreCase; }
            set { notIgnoreCase = value; }
        }
        static bool notIgnoreCase = false;

        /// <summary>
        /// True when the last ExecFind call matched; the next forward search then skips past that
        /// match instead of finding it again.
        /// </summary>
        static internal bool Found
        {
            get { return found; }
            set { found = value; }
        }

        static private bool found = false;

        /// <summary>
        /// True for plain find, false for replace; it decides whether the next forward step skips
        /// the search text's length or the replacement's length.
        /// </summary>
        static internal bool IsFind
        {
            get { return isFind; }
            set { isFind = value; }
        }
        static private bool isFind = true;

        /// <summary>
        /// Searches forward with IndexOf or backward with LastIndexOf from findStartIndex, using
        /// case-sensitive comparison only when NotIgnoreCase is set. A match is selected, replaced
        /// in replace mode, scrolled into view, and becomes the new start position. For example,
        /// with text "abcabc", search "bc" and start 0, the first call selects index 1; the next
        /// forward call begins at 1+2=3 and selects index 4. Returns false and clears the selection
        /// when nothing matches.
        /// </summary>
        static internal bool ExecFind(TextBox _textBox, IWin32Window _owner, bool _forward)
        {
            string target = _textBox.Text;
            int findLength = findString.Length;
            int index = 0;

            // Moves past the previous hit. After a replacement the text at the hit now has the
            // replacement's length, so skipping findLength there could jump too far or not far
            // enough.
            if (found && _forward)
            {
                if (IsFind)
                    findStartIndex += findLength;
                else
                    findStartIndex += replaceString.Length;
            }

            if (_forward)
            {
                index = target.IndexOf(findString, findStartIndex, notIgnoreCase ? StringComparison.CurrentCulture :
                    StringComparison.CurrentCultureIgnoreCase);
            }
            else
            {
                index = target.LastIndexOf(findString, findStartIndex, notIgnoreCase ? StringComparison.CurrentCulture :
                    StringComparison.CurrentCultureIgnoreCase);
            }

            if (index != -1)
            {
                _textBox.Select(index, findLength);
                if (!IsFind) _textBox.SelectedText = replaceString;
                _textBox.ScrollToCaret();
                findStartIndex = index;
                _textBox.Focus();
                found = true;
                return true;
            }
            else
            {
                // On failure, found is reset, so the next forward call searches from the same
                // findStartIndex without skipping.
                _textBox.SelectionStart = FindStartIndex;
                _textBox.Select(0, 0);
                _textBox.Focus();
                found = false;
                return false;
            }
        }

        /// <summary>
        /// Takes the three-part attribute code and strips disk-only bytes for F-BASIC binary, BASIC
        /// ASCII, data ASCII and machine-language files. For the ASCII codes, line feeds are
        /// removed first and then the data is cut at the 0x1A end marker. Any other code returns
        /// null.
        /// </summary>
        static public byte[] ConvertDiskToTape(byte[] buf, int fileType, int binaryType, int seqType)
        {
            switch (GetFbasicAttr(fileType, binaryType, seqType))
            {
                case "0BS":
                case "2BS":
                    return RemoveAfterEof(buf);
                case "0AS":
                case "1AS":
                    return RemoveAfterEof(RemoveLf(buf));
                default:
                    return null;
            }
        }
        /// <summary>
        /// Scans backwards down to index 1 and cuts the array just before the last 0x1A it finds.
        /// If no 0x1A is found, the same array comes back unchanged.
        /// </summary>
        static byte[] RemoveAfterEof(byte[] buf)
        {
            for (int i = buf.Length - 1; i > 0; i--)
            {
                if (buf[i] == 0x1a)
                {
                    Array.Resize(ref buf, i);
                    break;
                }
            }
            return buf;
        }

        /// <summary>
        /// Copies every byte except 0x0A, so CR LF pairs become bare CR. The array grows by one
        /// element for each kept byte.
        /// </summary>
        static byte[] RemoveLf(byte[] buf)
        {
            byte[] newBuf = new byte[0];
            foreach (byte b in buf)
            {
                if (b != 0x0a)
                {
                    Array.Resize(ref newBuf, newBuf.Length + 1);
                    newBuf[newBuf.Length - 1] = b;
                }
            }
            return newBuf;
        }

        /// <summary>
        /// The reverse of ConvertDiskToTape, using the two-part code because tape data has no
        /// sequence flag. Binary codes only get a trailing 0x1A, and ASCII codes first get a line
        /// feed after each carriage return. Other codes return null.
        /// </summary>
        static public byte[] ConvertTapeToDisk(byte[] buf, int fileType, int binaryType)
        {
            switch (GetFbasicAttr(fileType, binaryType))
            {
                case "0B":
                case "2B":
                    Array.Resize(ref buf, buf.Length + 1);
                    buf[buf.Length - 1] = 0x1a;
                    return buf;
                case "0A":
                case "1A":
                    buf = AddLf(buf);
                    Array.Resize(ref buf, buf.Length + 1);
                    buf[buf.Length - 1] = 0x1a;
                    return buf;
            }
            return null;
        }
        /// <summary>
        /// Copies every byte and inserts 0x0A after each 0x0D, so {0x41,0x0D} becomes
        /// {0x41,0x0D,0x0A}.
        /// </summary>
        static byte[] AddLf(byte[] buf)
        {
            byte[] newBuf = new byte[0];
            foreach (byte b in buf)
            {
                Array.Resize(ref newBuf, newBuf.Length + 1);
                newBuf[newBuf.Length - 1] = b;
                if (b == 0x0d)
                {
                    Array.Resize(ref newBuf, newBuf.Length + 1);
                    newBuf[newBuf.Length - 1] = 0x0a;
                }
            }
            return newBuf;
        }

        /// <summary>
        /// ファイル形式の判定
        /// </summary>
        /// <param name="path"></param>
        /// <returns>0;D77,1;T77,2;DOS</returns>
        static public int GetFileType(string path)
        {
            // The DOS check runs first and works from the path, reading only the file's header.
            // The D77 and T77 checks need the whole file loaded. -1 means no format matched.
            if (IsDosFormat(path))
                return 2;

            byte[] buf = System.IO.File.ReadAllBytes(path);
            if (IsD77Format(buf))
                return 0;
            if (IsT77Format(buf))
                return 1;
            return -1;
        }

        /// <summary>
        /// D77フォーマットかどうかの判定
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        static bool IsD77Format(byte[] buf)
        {
            // Byte 0x1B must be one of 0x00, 0x10 or 0x20, which GetDiskType shows as 2D, 2DD and
            // 2HD. The four bytes at 0x1C–0x1F must not all be zero, and the nine bytes at
            // 0x10–0x18 must all be zero.
            if (buf.Length < 34)
                return false;
            if (buf[0x1B] != 0x00 && buf[0x1B] != 0x10 && buf[0x1B] != 0x20)
                return false;
            if (buf[0x1C] == 0x00 && buf[0x1D] == 0x00 && buf[0x1E] == 0x00 && buf[0x1F] == 0x00)
                return false;
            if (buf.Skip(0x10).Take(0x09).Any(value => value != 0x00))
                return false;
            return true;
        }

        /// <summary>
        /// T77フォーマットかどうかの判定
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        static bool IsT77Format(byte[] buf)
        {
            // The first 16 bytes are decoded as Shift_JIS and trailing NUL and space characters
            // are trimmed, so a padded header still compares equal to the signature text.
            if (buf.Length < 16)
                return false;
            byte[] headerBuf = new byte[16];
            System.Buffer.BlockCopy(buf, 0, headerBuf, 0, 16);
            string header = Encoding.GetEncoding("shift_jis").GetString(headerBuf).TrimEnd('\0', ' ');
            if (!header.Equals("XM7 TAPE IMAGE 0"))
                return false;
            return true;
        }

        /// <summary>
        /// DOSフォーマットかどうかの判定
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static bool IsDosFormat(string fileName)
        {
            // Any open or read failure is swallowed and treated as "not DOS", so GetFileType goes
            // on to the other checks.
            try
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(fileName,
                    System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    // 0x21F bytes cover both checked ranges: four bytes at offset 0 and six bytes
                    // at offset 512.
                    byte[] buf = new byte[0x21F];
                    fs.Seek(0, System.IO.SeekOrigin.Begin);
                    fs.Read(buf, 0, 0x21F);

                    if (Encode.Bin2Str(buf, 0, 4, Encode.Encoding.SJIS).Equals("IPL4") &&
                        Encode.Bin2Str(buf, 512, 6, Encode.Encoding.SJIS).Equals("富士通"))
                        return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// OS.UNKNOWN is shown as unformatted, while any value not listed here is shown as unknown.
        /// </summary>
        static public string GetFormatType(OS ostype)
        {
            string strType = "";

            switch (ostype)
            {
                case OS.FBASIC:
                    strType = "FBASIC";
                    break;
                case OS.OS9:
                    strType = "OS-9";
                    break;
                case OS.CPM:
                    strType = "CP/M";
                    break;
                case OS.FLEX:
                    strType = "FLEX";
                    break;
                case OS.MSDOS:
                    strType = "MS-DOS";
                    break;
                case OS.UNKNOWN:
                    strType = D77Man.Unformatted;
                    break;
                default:
                    strType = D77Man.Unknown;
                    break;
            }
            return strType;
        }

        /// <summary>
        /// The low nibble only separates capacity variants within a type, such as 0x21 versus 0x22.
        /// Unlisted codes display as "???".
        /// </summary>
        static public string GetDiskType(int diskType)
        {
            string strType = "";

            switch (diskType)
            {
                case 0:
                    strType = "2D";
                    break;
                case 0x10:
                    strType = "2DD";
                    break;
                case 0x11:
                    strType = "2DD(640KB)";
                    break;
                case 0x12:
                    strType = "2DD(720KB)";
                    break;
                case 0x20:
                    strType = "2HD";
                    break;
                case 0x21:
                    strType = "2HD(1.2MB)";
                    break;
                case 0x22:
                    strType = "2HD(1.44MB)";
                    break;
                default:
                    strType = "???";
                    break;
            }
            return strType;
        }

        /// <summary>
        /// ファイル属性を取得（Ｆｂａｓｉｃ用）
        /// </summary>
        /// <param name="f">ファイル種別</param>
        /// <param name="b">ファイル属性</param>
        /// <param name="s">順序</param>
        /// <returns></returns>
        static public string GetFbasicAttr(int f, int b, int s)
        {
            // Builds the type digit, then 'A' for 0xFF, 'B' for 0x00 or '?' for anything else,
            // then 'S' when s is 0 and 'R' otherwise. For example, f=2, b=0, s=0 gives "2BS".
            return f.ToString() + (b == 0xff ? "A" : (b == 0x00 ? "B" : "?")) + (s == 0 ? "S" : "R");
        }

        /// <summary>
        /// Same code without the sequence letter, for tape entries.
        /// </summary>
        static public string GetFbasicAttr(int f, int b)
        {
            return f.ToString() + (b == 0xff ? "A" : (b == 0x00 ? "B" : "?"));
        }

        /// <summary>
        /// ファイル種別を取得（Ｆｂａｓｉｃ用）
        /// </summary>
        /// <param name="f">ファイル種別</param>
        /// <param name="b">ファイル属性</param>
        /// <param name="s">順序</param>
        /// <returns></returns>
        static public string GetFbasicType(int f, int b, int s)
        {
            string strType = "";

            // Only the three-part code can identify a random file ("1AR"), and codes 9AS and 9BS
            // both map to the same name.
            switch (GetFbasicAttr(f, b, s))
            {
                case "0BS":
                    strType = D77Man.BasicBinary;
                    break;
                case "0AS":
                    strType = D77Man.BasicAscii;
                    break;
                case "1AS":
                    strType = D77Man.AsciiData;
                    break;
                case "2BS":
                    strType = D77Man.MachineLanguage;
                    break;
                case "1AR":
                    strType = D77Man.RandomFile;
                    break;
                case "9AS":
                    strType = "Draco C";
                    break;
                case "9BS":
                    strType = "Draco C";
                    break;
                default:
                    strType = D77Man.Unknown;
                    break;
            }
            return strType;
        }

        /// <summary>
        /// Tape entries have no sequence flag, so "1AR" and the type 9 codes cannot occur here.
        /// </summary>
        static public string GetFbasicType(int f, int b)
        {
            string strType = "";

            switch (GetFbasicAttr(f, b))
            {
                case "0B":
                    strType = D77Man.BasicBinary;
                    break;
                case "0A":
                    strType = D77Man.BasicAscii;
                    break;
                case "1A":
                    strType = D77Man.AsciiData;
                    break;
                case "2B":
                    strType = D77Man.MachineLanguage;
                    break;
                default:
                    strType = D77Man.Unknown;
                    break;
            }
            return strType;
        }

        /// <summary>
        /// ファイルの使用サイズを取得（Ｆｂａｓｉｃ用）
        /// </summary>
        /// <param name="bsc"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        static public int GetFbasicSize(D77Basic bsc, D77Basic.FileInfo info)
        {
            // Loads the whole file through bsc and measures it according to its attribute code.
            int nBytes = 0;
            string strAttr = GetFbasicAttr(info.FileType, info.BinaryType, info.SeqType);
            byte[] buf = bsc.LoadBinary(info.FileName);

            switch (strAttr)
            {
                case "0AS":
                case "1AS":
                case "0BS":
                    {
                        // ASCII and BASIC binary files are measured without their trailing zero
                        // bytes.
                        int nTail = buf.Length;
                        while (nTail > 0 && buf[nTail - 1] == 0) nTail--;
                        nBytes = nTail;
                        break;
                    }
                case "2BS":
                    // The size is read from bytes 1 and 2 as a big-endian value plus 11. For
                    // example, 0x12 and 0x34 give 4660+11=4671.
                    nBytes = buf[1] * 256 + buf[2] + 11;
                    break;
                default:
                    nBytes = buf.Length;
                    break;
            }

            return nBytes;
        }

        static public int GetFbasicUsedClusters(D77Basic bsc)
        {
            // Reads sector (0,1,1) when FormatType is 2, otherwise (1,0,1). Each of TotalClusters
            // entries starting at offset 5 counts as used unless it is 0xFF.
            byte[] fat = bsc.Diskin(bsc.FormatType == 2 ? 0 : 1,
                bsc.FormatType == 2 ? 1 : 0, 1);
            int nAssigned = 0;
            for (int i = 0; i < bsc.TotalClusters; i++)
            {
                if (fat[i + 0x05] != 0xff)
                    nAssigned++;
            }
            return nAssigned;
        }

        /// <summary>
        /// 使用セクタ数を取得（ＯＳ９用）
        /// </summary>
        /// <param name="os9"></param>
        /// <returns></returns>
        static public int GetOs9UsedSectors(D77Os9 os9)
        {
            int nSectors = 0;
            byte[] buf = new byte[0x200];

            // Two consecutive 256-byte sectors are joined into one 512-byte map before counting.
            System.Buffer.BlockCopy(os9.Diskin(1, 0, 2), 0, buf, 0, 0x100);
            System.Buffer.BlockCopy(os9.Diskin(1, 0, 3), 0, buf, 0x100, 0x100);

            // Counts the set bits in the first AllocationMapBytes bytes of the map; a byte of 0x0F
            // adds 4.
            for (int i = 0; i < os9.VolumeInfo.AllocationMapBytes; i++)
            {
                int b = buf[i];
                for (int j = 0; j < 8; j++)
                {
                    nSectors += ((b & (1 << j)) == 0 ? 0 : 1);
                }
            }
            return nSectors;
        }

        /// <summary>
        /// ファイルの使用セクタ数を取得（ＯＳ９用）
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        static public int GetOs9Size(D77Os9.FileInfo info)
        {
            int nSectors = 0;
            // Adds up every value in info.Sectors.
            foreach (int s in info.Sectors) nSectors += s;
            return nSectors;
        }

        static public string GetOs9Attr(byte attr)
        {
            // Each set bit from 0x80 down to 0x01 gives its letter, and a clear bit gives '-'. For
            // example, 0x83 gives "d-----wr".
            return ((attr & 0x80) == 0 ? "-" : "d") + ((attr & 0x40) == 0 ? "-" : "s") + // directory, shared image
                ((attr & 0x20) == 0 ? "-" : "e") + ((attr & 0x10) == 0 ? "-" : "w") +    // public execute, public write
                ((attr & 0x08) == 0 ? "-" : "r") + ((attr & 0x04) == 0 ? "-" : "e") +    // public read, owner execute
                ((attr & 0x02) == 0 ? "-" : "w") + ((attr & 0x01) == 0 ? "-" : "r");     // owner write, owner read
        }
        static public string GetFlexAttr(byte attr)
        {
            // Only the high four bits are shown, so 0xF0 gives "wdrc".
            return ((attr & 0x80) == 0 ? "-" : "w") + ((attr & 0x40) == 0 ? "-" : "d") + // writable, deletable
                ((attr & 0x20) == 0 ? "-" : "r") + ((attr & 0x10) == 0 ? "-" : "c");     // readable
        }

        static public string GetDosAttr(byte attr)
        {
            // Bits 0x20 to 0x01 are shown from left to right, so 0x21 gives "a----r".
            return ((attr & 0x20) == 0 ? "-" : "a") + ((attr & 0x10) == 0 ? "-" : "d") + // archive, directory
                ((attr & 0x08) == 0 ? "-" : "v") + ((attr & 0x04) == 0 ? "-" : "s") +    // volume label, system
                ((attr & 0x02) == 0 ? "-" : "h") + ((attr & 0x01) == 0 ? "-" : "r");     // hidden, read only
        }

        /// <summary>
        /// ファイル名に使えない文字を全角に置き換え
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        static public string EscapeForbiddenChar(string s)
        {
            // Replaces each forbidden character with its full-width partner so the name can be
            // used on the host file system.
            for (int i = 0; i < forbiddenChars.Length; i++)
                s = s.Replace(forbiddenChars[i].ToString(), escapeString.Substring(i, 1));

            return s;
        }
        /// <summary>
        /// 全角文字を半角に置き換え
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        static public string UnEscapeForbiddenChar(string s)
        {
            // Every listed full-width character is turned back, including any that were in the
            // name before escaping.
            for (int i = 0; i < escapeString.Length; i++)
                s = s.Replace(escapeString.Substring(i, 1), forbiddenChars[i].ToString());

            return s;
        }
        /// <summary>
        /// Prefixes each line with a number, a space and an apostrophe, starting at the
        /// StartLineNumber setting and stepping by Increment. With 10 and 10, "A" and "B" become
        /// "10 'A" and "20 'B". If the first line already has this form, every line is skipped and
        /// the array returns unchanged. The array is changed in place.
        /// </summary>
        static public string[] AddLineNumber(string[] text)
        {
            int lineStart = D77Manager.Properties.Settings.Default.StartLineNumber;
            int lineIncrement = D77Manager.Properties.Settings.Default.Increment;
            if (text.Length == 0)
                return text;
            bool bLineNumber = System.Text.RegularExpressions.Regex.IsMatch(text[0], "^[0-9]+\\s+'");
            for (int ndx = 0; ndx < text.Length; ndx++)
            {
                if (bLineNumber) continue;
                text[ndx] = lineStart.ToString() + " '" + text[ndx];
                lineStart += lineIncrement;
            }
            return text;
        }

        static public string[] DelLineNumber(string[] text)
        {
            if (text.Length == 0)
                return text;

            // Stripping happens only when every non-empty line has the number-apostrophe prefix;
            // empty lines are ignored in this check.
            bool bLineNumber = true;
            foreach (string s in text)
            {
                if (s.Equals(""))
                    continue;
                if (!System.Text.RegularExpressions.Regex.IsMatch(s, "^[0-9]+\\s+'"))
                {
                    bLineNumber = false;
                    break;
                }
            }
            if (bLineNumber)
            {
                // Keeps only the text after the first apostrophe. An empty line has none, so
                // IndexOf gives -1 and Substring(0) leaves it empty.
                for (int i = 0; i < text.Length; i++)
                    text[i] = text[i].Substring(text[i].IndexOf("'") + 1);
            }
            return text;
        }

        /// <summary>
        /// 指定したバイナリを調べて、バイナリ（行末にNull）かどうかを判定
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        static public bool IsBinary(byte[] data)
        {
            // Any zero byte anywhere marks the data as binary.
            if (data.Contains((byte)'\0'))
                return true;
            return false;
        }

        /// <summary>
        /// 指定したファイルを調べて、バイナリかどうかを判定
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        static public bool IsBinary(string fname)
        {
            return IsBinary(System.IO.File.ReadAllBytes(fname));
        }

        static public bool IsBinaryCpm(byte[] data)
        {
            // Leading zero bytes are skipped; only a zero after the first non-zero byte counts.
            // {0,0,0x41,0} is binary, {0,0,0x41} is not.
            int i = 0;
            for (; i < data.Length && data[i] == 0; i++) ;
            while (i < data.Length)
            {
                if (data[i++] == 0) return true;
            }
            return false;
        }

        static public bool IsBinaryFlex(byte[] data)
        {
            for (int i = 0; i < data.Length; )
            {
                // A 0x09 byte also skips the byte after it, so that byte is never tested. Any
                // other byte from 1 to 4 marks the data as binary; {0x09,0x03} is not binary.
                if (data[i] == 0x09) i += 2;
                else if (data[i] > 0 && data[i] < 5) return true;
                else i++;
            }
            return false;
        }
        /// <summary>
        /// Motorora Sレコード形式を調べる
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        static public bool IsMotorolaS(string path)
        {
            int startAddress = 0;
            int execAddress = 0;
            string comment = "";

            try
            {
                // The file counts as S-record data only when it parses without an exception and
                // yields at least one byte.
                byte[] buf = Common.FileUtility.ReadMotorolaS(path, ref startAddress, ref execAddress, ref comment);
                if (buf.Length == 0)
                    return false;
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Intel Hex形式を調べる
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        static public bool IsIntelHex(string path)
        {
            int startAddress = 0;
            int execAddress = 0;

            try
            {
                // Any file that parses without an exception counts as Intel HEX, even if it holds
                // no data.
                Common.FileUtility.ReadIntelHex(path, ref startAddress, ref execAddress);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 数値表示を見やすくする
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        static public string ConvertUnit(double val)
        {
            // Above 10 MiB whole megabytes are shown, above 1 MiB two decimals, above 1 KiB whole
            // kilobytes, otherwise bytes. For example, 5000 gives "5 KB", while exactly 1024 stays
            // "1,024 B".
            if (val > 1048576 * 10)
            {
                return (val / (1024 * 1024)).ToString("#,##0") + " MB";
            }
            else if (val > 1024 * 1024)
            {
                return (val / (1024 * 1024)).ToString("#,##0.00") + " MB";
            }
            else if (val > 1024)
            {
                return (val / 1024).ToString("#,##0") + " KB";
            }
            else
            {
                return val.ToString("#,##0") + " B";
            }
        }
    }
}
