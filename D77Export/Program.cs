/*
 * Reads a D77 disk image file, picks one image inside it, and either lists the images, lists that
 * image's files, or exports files to the host file system. Main prints a banner, fills static
 * flags and three positional paths through GetParameters (first from the DefaultOptions setting,
 * then from the command line), and opens the image with D77Dos to learn its OS type. It then
 * dispatches to one per-OS listing or export method. Those methods share all state through the
 * static fields, so parameters must be parsed before any of them runs. Every failure is an
 * exception caught in Main, which prints the message and returns -2.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Configuration;
using Common;
using D77Library;

namespace D77Export
{
    class Program
    {
        /// <summary>
        /// Switch flags set by GetParameters. They are only ever set to true, so a flag turned on
        /// by DefaultOptions cannot be turned off from the command line.
        /// </summary>
        private static bool IsL = false;
        private static bool IsF = false;
        private static bool IsN = false;
        /// <summary>
        /// Set by /-N; ModifyLineNumber uses it to strip line numbers rather than add them.
        /// </summary>
        private static bool IsRN = false;
        private static bool IsB = false;
        private static bool IsS = false;
        private static bool IsH = false;
        private static bool IsW = false;
        private static bool IsE = false;

        /// <summary>
        /// Read from the EnableV34 app setting and passed on only to D77Basic in Basic().
        /// </summary>
        private static bool EnableV34 = false;

        /// <summary>
        /// Positional parameters, filled in order: image file, file name or pattern inside the
        /// image, output path. An empty string means "not given yet", and GetParameters relies on
        /// that to choose the next slot.
        /// </summary>
        private static string d77File = "";
        private static string inFile = "";
        private static string outFile = "";
        private static string options = "";

        /// <summary>
        /// Paired by index with escapeString: character i of forbiddenChars is replaced by
        /// character i of escapeString. Both hold nine characters, and EscapeForbiddenChar needs
        /// escapeString to be at least as long.
        /// </summary>
        private static string forbiddenChars = @"\/?:*""><|";
        private static string escapeString = "￥／？：＊”＞＜｜";
        /// <summary>
        /// Index of the disk image inside the D77 file, set by a /n switch; 0 selects the first
        /// image.
        /// </summary>
        private static int image = 0;

        static int Main(string[] args)
        {
            // Stays 0 unless the catch below sets it to -2.
            int rc = 0;

            try
            {
                Console.WriteLine();
                Console.WriteLine("D77 File Export Utility  Version 1.32");
                Console.WriteLine("Copyright (c) 2023 by hobbyist42");
                Console.WriteLine();

                // Only the exact token "/?" shows help; any other argument goes on to normal
                // parsing.
                if (args.Length == 0 || args.Contains("/?"))
                {
                    Console.WriteLine($"D77EXP {D77Exp.D77FileName} {D77Exp.InputFileName} {D77Exp.OutputFileName}");
                    Console.WriteLine("       [/L] [/F] [/0-n] [/B] [/S] [/H] [/N|/-N] [/W] [/E]");
                    Console.WriteLine();
                    Console.WriteLine(D77Exp.OverView);
                    Console.WriteLine();
                    Console.WriteLine("  /L     : " + D77Exp.OptL);
                    Console.WriteLine("  /F     : " + D77Exp.OptF);
                    Console.WriteLine("  /0-n   : " + D77Exp.Opt0);
                    Console.WriteLine("  /B     : " + D77Exp.OptB);
                    Console.WriteLine("           " + D77Exp.OptB2);
                    Console.WriteLine("  /S     : " + D77Exp.OptS);
                    Console.WriteLine("  /H     : " + D77Exp.OptH);
                    Console.WriteLine("  /N|/-N : " + D77Exp.OptN);
                    Console.WriteLine("  /W     : " + D77Exp.OptW);
                    Console.WriteLine("  /E     : " + D77Exp.OptE);
                    Console.WriteLine();
                    Console.WriteLine(D77Exp.Supple);
                    Console.WriteLine("e.g. D77EXP fbasic.d77 SYSDSK c:\\temp\\sysdsk.bas");
                    Console.WriteLine("     D77EXP os9.d77 /cmds/* c:\\temp\\ /W /E");

                    return (0);
                }

                // Defaults are parsed before the command line. Because flags only turn on, order
                // matters only for the image number: a command-line /n overwrites one from
                // DefaultOptions.
                SetDefaultOptions();

                string e34 = ConfigurationManager.AppSettings["EnableV34"];

                if (!string.IsNullOrEmpty(e34))
                {
                    // Any value other than "true" in any letter case sets false; a missing or
                    // empty setting leaves the false default.
                    EnableV34 = e34.ToLower().Equals("true");
                }

                // Passing true lets non-switch tokens fill d77File, inFile and outFile.
                GetParameters(args, true);

                // This D77Dos instance only supplies DiskInfo, OSType and DiskName for dispatch;
                // each per-OS method opens the file again with its own class.
                D77Dos disk = new D77Dos(d77File, image);

                if (IsL)
                {
                    Console.WriteLine(string.Format("'{0}' has {1} disk image{2}.", Path.GetFileName(d77File), disk.DiskInfo.Length, disk.DiskInfo.Length == 1 ? "" : "s"));
                    Console.WriteLine(" # DiskName          Media         Size   Prot   Format");

                    for (int i = 0; i < disk.DiskInfo.Length; i++)
                    {
                        string format = "";
                        string media = "";
                        // FormatType feeds both the FLEX 1D label and the "(2D Format)" suffix
                        // added below.
                        byte fType = disk.DiskInfo[i].FormatType;

                        switch (disk.DiskInfo[i].OSType)
                        {
                            case OS.FBASIC:
                                format = "FBASIC";
                                break;
                            case OS.OS9:
                                format = "OS-9";
                                break;
                            case OS.CPM:
                                format = "CP/M";
                                break;
                            case OS.FLEX:
                                if (fType == 0x31)
                                {
                                    format = "FLEX (1D Format)";
                                }
                                else
                                {
                                    format = "FLEX";
                                }

                                break;
                            case OS.MSDOS:
                                format = "MS-DOS";
                                break;
                            case OS.UNKNOWN:
                                format = "Unknown";
                                break;
                            case OS.UNFORMAT:
                                format = "Unformat";
                                break;
                            default://impossible to reach here
                                throw new Exception(D77Exp.UnknownFormat);
                        }

                        // The suffix is added only when the format type is one of these four
                        // values and the media code is 0x10. For example, OS-9 with format type
                        // 0x10 on media 0x10 shows "OS-9 (2D Format)", while the media column
                        // still reads "2DD".
                        if (fType == 0x00 || fType == 0x10 || fType == 0x20 || fType == 0x30)
                        {
                            if (disk.DiskInfo[i].DiskType == 0x10)
                            {
                                format = format + " (2D Format)";
                            }
                        }

                        switch (disk.DiskInfo[i].DiskType)
                        {
                            case 0x00:
                                media = "2D";
                                break;
                            case 0x10:
                                media = "2DD";
                                break;
                            case 0x11:
                                media = "640KB";
                                break;
                            case 0x12:
                                media = "720KB";
                                break;
                            case 0x20:
                                media = "2HD";
                                break;
                            case 0x21:
                                media = "1.2MB";
                                break;
                            case 0x22:
                                media = "1.44MB";
                                break;
                            default:
                                media = "???";
                                break;
                        }

                        // PadRight counts characters, but double-byte names take two columns each.
                        // Subtracting the Shift_JIS byte count minus the character count keeps the
                        // column 18 wide: a name of three full-width characters (6 bytes) is
                        // padded to 15 characters. A size of 0 prints as blanks because "###,###"
                        // shows no digits for zero.
                        Console.WriteLine($" {i}." +
                            $"{disk.DiskInfo[i].DiskName.PadRight(18 - (LenB(disk.DiskInfo[i].DiskName) - disk.DiskInfo[i].DiskName.Length))}" +
                            $"{media.PadRight(9)}" +                            
                            $"{disk.DiskInfo[i].DiskSize.ToString("###,###").PadLeft(9)}" +
                            $"   {(disk.DiskInfo[i].Protect ? "ON " : "OFF")}" +
                            $"    {format}");
                    }

                    // /L ends the run here, so /F and all export options are ignored when it is
                    // given.
                    return (rc);
                }

                // /F lists files using inFile as a pattern; each listing method fills in a
                // wildcard when it is empty.
                if (IsF)
                {
                    Console.WriteLine($"list of '{disk.DiskName}'");

                    switch (disk.OSType)
                    {
                        case OS.FBASIC:
                            BasicDir();
                            break;

                        case OS.OS9:
                            Os9Dir();
                            break;

                        case OS.CPM:
                            CpmDir();
                            break;

                        case OS.FLEX:
                            FlexDir();
                            break;

                        case OS.MSDOS:
                            DosDir();
                            break;

                        case OS.UNFORMAT:
                            throw new Exception(D77Exp.UnformatDisk);

                        default:
                            throw new Exception(D77Exp.UnknownFormat);
                    }
                }
                else
                {
                    switch (disk.OSType)
                    {
                        case OS.FBASIC:
                            Basic();
                            break;

                        case OS.OS9:
                            Os9();
                            break;

                        case OS.CPM:
                            Cpm();
                            break;

                        case OS.FLEX:
                            Flex();
                            break;

                        case OS.MSDOS:
                            Dos();
                            break;

                        case OS.UNFORMAT:
                            throw new Exception(D77Exp.UnformatDisk);

                        default:
                            throw new Exception(D77Exp.UnknownFormat);
                    }

                    // NormalEnd is printed only after an export; listings print nothing extra.
                    if (rc == 0)
                    {
                        Console.WriteLine(D77Exp.NormalEnd);
                    }
                }
            }
            catch(Exception e)
            {
                // Library errors, the syntax error, path-escape checks and parse failures all end
                // here with exit code -2.
                Console.WriteLine();
                Console.WriteLine(e.Message);
                rc = -2;
            }

            return (rc);
        }

        /// <summary>
        /// DefaultOptions is upper-cased and split on spaces with empty entries dropped. It is
        /// passed with IsSetFile false, so only switches and /n take effect and any other word is
        /// ignored.
        /// </summary>
        static void SetDefaultOptions()
        {
            options = ConfigurationManager.AppSettings["DefaultOptions"];

            if(!string.IsNullOrEmpty(options))
            {
                GetParameters(options.ToUpper().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), false);
            }
        }

        /// <summary>
        /// Tokens are matched case-insensitively. Any token that is neither a known switch nor
        /// /digits is taken as the next empty positional value. A fourth such value throws
        /// SyntaxError, and so does an unknown switch such as /Z once all three paths are filled.
        /// </summary>
        static void GetParameters(string[] prms, bool IsSetFile)
        {
            foreach (string param in prms)
            {
                switch (param.ToUpper())
                {
                    case "/L":
                        IsL = true;
                        break;

                    case "/F":
                        IsF = true;
                        break;

                    case "/N":
                        IsN = true;
                        break;

                    case "/-N":
                        IsRN = true;
                        break;

                    case "/B":
                        IsB = true;
                        break;

                    case "/S":
                        IsS = true;
                        break;

                    case "/H":
                        IsH = true;
                        break;

                    case "/W":
                        IsW = true;
                        break;

                    case "/E":
                        IsE = true;
                        break;

                    default:
                        // For example "/2" selects image 2. A digit string too large for int makes
                        // Convert.ToInt32 throw, and Main reports that error.
                        if (Regex.IsMatch(param, @"^/\d+$"))
                        {
                            image = Convert.ToInt32(param.Substring(1));
                        }
                        else if(IsSetFile)
                        {
                            if (d77File.Equals(""))
                            {
                                d77File = param;
                            }
                            else if (inFile.Equals(""))
                            {
                                inFile = param;
                            }
                            else if (outFile.Equals(""))
                            {
                                outFile = param;
                            }
                            else
                            {
                                throw new Exception(D77Exp.SyntaxError);
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Lists FBASIC files with type attributes, cluster count, and for machine-language files
        /// their start, end and entry addresses.
        /// </summary>
        static void BasicDir()
        {
            string bAddr, bEndAddr, bEntryAddr;
            D77Basic bas = new D77Basic(d77File, image);

            StringBuilder b = new StringBuilder();

            b.Append("filename  attr  clsts start end   entry");
            b.Append('\r');
            b.Append('\n');

            // An empty pattern is replaced with "*" in the shared field itself, not in a local
            // copy.
            if (inFile.Equals(""))
            {
                inFile = "*";
            }

            D77Basic.FileInfo[] list = bas.Files(inFile);

            for (int i = 0; i < list.Length; i++)
            {
                // The type 2 / B / S combination is the one treated as loadable with Loadm. Each
                // such file is actually loaded to read its addresses, so listing reads those
                // files' data.
                if (list[i].FileType == 2 && list[i].BinaryType == 0 && list[i].SeqType == 0)
                {
                    bas.Loadm(list[i].FileName);
                    bAddr = "  " + bas.StartAddr.ToString("X4");
                    bEndAddr = "  " + bas.EndAddr.ToString("X4");
                    bEntryAddr = "  " + bas.EntryAddr.ToString("X4");
                }
                else
                {
                    bAddr = bEndAddr = bEntryAddr = "      ";
                }

                b.Append(list[i].FileName.PadRight(10, ' ')
                    + GetBasicAttr(list[i].FileType, list[i].BinaryType, list[i].SeqType)
                    + list[i].ClusterList.Length.ToString().PadLeft(5, ' ')
                    + bAddr + bEndAddr + bEntryAddr);
                b.Append('\r');
                b.Append('\n');
            }

            // Gives "0 file", "1 file" and "2 files", because only counts below 2 drop the "s".
            b.Append(string.Format("{0} file{1}", list.Length, list.Length < 2 ? "" : "s"));

            Console.WriteLine(b.ToString());
        }

        /// <summary>
        /// Lists OS-9 entries with path, date, an eight-letter attribute string, descriptor sector,
        /// size and segment count.
        /// </summary>
        static void Os9Dir()
        {
            D77Os9 os9 = new D77Os9(d77File, image);

            StringBuilder b = new StringBuilder();

            b.Append("name                    last modified        attr         fd    size  segments");
            b.Append('\r');
            b.Append('\n');

            if (inFile.Equals(""))
            {
                inFile = "*";
            }

            D77Os9.FileInfo[] list = os9.Dir(inFile, -1, true);

            for (int i = 0; i < list.Length; i++)
            {
                // Each attribute bit maps to a fixed letter position, from 0x80 down to 0x01. For
                // example 0xBF (1011 1111) prints "d-ewrewr".
                b.Append((list[i].Path + list[i].FileName).PadRight(24, ' ')
                    + list[i].UpdateDate.PadRight(19, ' ') + "  "
                    + "" + ((list[i].Attribute & 0x80) != 0 ? "d" : "-")
                    + "" + ((list[i].Attribute & 0x40) != 0 ? "s" : "-")
                    + "" + ((list[i].Attribute & 0x20) != 0 ? "e" : "-")
                    + "" + ((list[i].Attribute & 0x10) != 0 ? "w" : "-")
                    + "" + ((list[i].Attribute & 0x08) != 0 ? "r" : "-")
                    + "" + ((list[i].Attribute & 0x04) != 0 ? "e" : "-")
                    + "" + ((list[i].Attribute & 0x02) != 0 ? "w" : "-")
                    + "" + ((list[i].Attribute & 0x01) != 0 ? "r" : "-")
                    + "" + list[i].FdSector.ToString("#,##0").PadLeft(7, ' ')
                    + "" + list[i].FileSize.ToString("###,##0").PadLeft(8, ' ')
                    + "" + list[i].Sectors.Length.ToString("#0").PadLeft(4, ' '));
                b.Append('\r');
                b.Append('\n');


            }

            // Gives "1 directory and file" and "3 directories and files".
            b.Append(string.Format("{0} director{1} and file{2}", list.Length, 
                list.Length < 2 ? "y" : "ies", list.Length < 2 ? "" : "s"));

            Console.WriteLine(b.ToString());
        }

        /// <summary>
        /// Lists CP/M files with user number, record count, byte size, extents, R/O and SYS flags,
        /// and cluster count.
        /// </summary>
        static void CpmDir()
        {
            D77Cpm cpm = new D77Cpm(d77File, image);

            StringBuilder b = new StringBuilder();

            b.Append("name         user  recs    bytes  ext  r/o   sys   clsts");
            b.Append('\r');
            b.Append('\n');

            if (inFile.Equals(""))
            {
                inFile = "*";
            }

            D77Cpm.FileInfo[] list = cpm.Dir(inFile);

            for (int i = 0; i < list.Length; i++)
            {
                b.Append(list[i].FileName.PadRight(12, ' ')
                    + list[i].UserId.ToString("#0").PadLeft(4, ' ')
                    + list[i].Records.ToString("#,##0").PadLeft(7, ' ')
                    + list[i].Bytes.ToString("###,##0").PadLeft(9, ' ')
                    + list[i].Extents.ToString("##0").PadLeft(5, ' ')
                    + (list[i].IsReadOnly ? "  $R/O  " : "  $R/W  ")
                    + (list[i].IsSys ? "$SYS  " : "$DIR  ")
                    + list[i].ClusterList.Length.ToString("##0").PadLeft(4, ' '));
                b.Append('\r');
                b.Append('\n');
            }

            b.Append(string.Format("{0} file{1}", list.Length, list.Length < 2 ? "" : "s"));

            Console.WriteLine(b.ToString());
        }

        /// <summary>
        /// Lists FLEX files; the default pattern is "*.*" rather than "*".
        /// </summary>
        static void FlexDir()
        {
            D77Flex flex = new D77Flex(d77File, image);

            StringBuilder b = new StringBuilder();

            b.Append("name          prot  start   end    scts    bytes  date");
            b.Append('\r');
            b.Append('\n');

            if (inFile.Equals(""))
            {
                inFile = "*.*";
            }

            D77Flex.FileInfo[] list = flex.Cat(inFile);

            for (int i = 0; i < list.Length; i++)
            {
                // Only the top four protect bits are shown. Track and sector are zero-padded to
                // two digits, so track 5 sector 3 prints "05/03".
                b.Append(list[i].FileName.PadRight(14, ' ')
                    + "" + ((list[i].Protect & 0x80) != 0 ? "w" : "-")
                    + "" + ((list[i].Protect & 0x40) != 0 ? "d" : "-")
                    + "" + ((list[i].Protect & 0x20) != 0 ? "r" : "-")
                    + "" + ((list[i].Protect & 0x10) != 0 ? "c" : "-")
                    + "  " + list[i].StartTrack.ToString("D2") + "/" + list[i].StartSector.ToString("D2")
                    + "  " + list[i].EndTrack.ToString("D2") + "/" + list[i].EndSector.ToString("D2")
                    + "" + list[i].Sectors.ToString("#,##0").PadLeft(7, ' ')
                    + "" + list[i].Bytes.ToString("###,##0").PadLeft(9, ' ')
                    + "  " + list[i].CreateDate);
                b.Append('\r');
                b.Append('\n');
            }

            b.Append(string.Format("{0} file{1}", list.Length, list.Length < 2 ? "" : "s"));

            Console.WriteLine(b.ToString());

        }

        /// <summary>
        /// Lists MS-DOS entries including subdirectories, with six attribute letters. For example
        /// attribute 0x30 prints "ad----".
        /// </summary>
        static void DosDir()
        {
            D77Dos dos = new D77Dos(d77File, image);

            StringBuilder b = new StringBuilder();

            b.Append("name                    last modified        attr    clsts    size");
            b.Append('\r');
            b.Append('\n');

            if (inFile.Equals(""))
            {
                inFile = "*.*";
            }

            D77Dos.FileInfo[] list = dos.Dir(inFile, -1, true);

            for (int i = 0; i < list.Length; i++)
            {
                b.Append((list[i].Path + list[i].FullFileName).PadRight(24, ' ')
                    + list[i].UpdateDate.PadRight(19, ' ') + "  "
                    + (((list[i].Attribute & 0x20) != 0) ? "a" : "-")
                    + (((list[i].Attribute & 0x10) != 0) ? "d" : "-")
                    + (((list[i].Attribute & 0x08) != 0) ? "v" : "-")
                    + (((list[i].Attribute & 0x04) != 0) ? "s" : "-")
                    + (((list[i].Attribute & 0x02) != 0) ? "h" : "-")
                    + (((list[i].Attribute & 0x01) != 0) ? "r" : "-")
                    + "" + list[i].Clusters.Length.ToString("#,##0").PadLeft(7, ' ')
                    + "" + list[i].FileSize.ToString("###,##0").PadLeft(8, ' '));
                b.Append('\r');
                b.Append('\n');
            }

            b.Append(string.Format("{0} director{1} and file{2}", list.Length,
                list.Length < 2 ? "y" : "ies", list.Length < 2 ? "" : "s"));

            Console.WriteLine(b.ToString());
        }

        /// <summary>
        /// Exports FBASIC files. Without /W it writes one file to outFile; with /W it writes every
        /// match into the outFile folder, choosing the format from each file's attributes unless /B
        /// forces raw binary.
        /// </summary>
        static void Basic()
        {
            D77Basic basic = new D77Basic(d77File, image);

            basic.EnableV34Code = EnableV34;

            D77Basic.FileInfo[] list = basic.Files(inFile);

            string fileAttr;

            if (!IsW)
            {
                // An empty match list throws FileNotFound before list[0] is read.
                if(list.Length == 0)
                {
                    throw new Exception(string.Format(D77Exp.FileNotFound, inFile));
                }

                // The attribute string of the first match decides the format. Spaces are removed,
                // so type 0, binary flag 0 and sequential flag 0 give "0BS".
                fileAttr = GetBasicAttr(list[0].FileType, list[0].BinaryType, list[0].SeqType).Replace(" ", "");

                if (IsB)
                {
                    basic.LoadBinary(inFile, outFile);
                }
                else
                {
                    switch (fileAttr)
                    {
                        case "0BS":
                        case "0AS":
                        case "1AS":
                            if (IsN || IsRN)
                            {
                                // Line numbering needs the text as lines, so the file is loaded
                                // into memory and written as Shift_JIS here, instead of going
                                // through Load's direct-to-file overload.
                                FileUtility.WriteText(outFile, ModifyLineNumber(basic.Load(inFile, false)), Common.Encode.Encoding.SJIS);
                            }
                            else
                            {
                                basic.Load(inFile, outFile);
                            }
                            break;

                        case "2BS":
                            basic.Loadm(inFile, outFile);
                            break;

                        default:
                            basic.LoadBinary(inFile, outFile);
                            break;
                    }
                }
            }
            else
            {
                // Adds a trailing separator only when it is missing, so file names can be appended
                // directly.
                outFile += (outFile.EndsWith(Path.DirectorySeparatorChar.ToString()) ? "" :
                    Path.DirectorySeparatorChar.ToString());

                for (int i = 0; i < list.Length; i++)
                {
                    string fName = list[i].FileName;
                    // File names are escaped so characters the host cannot use in names become
                    // their full-width forms.
                    string fPath = outFile + EscapeForbiddenChar(list[i].FileName);

                    fileAttr = GetBasicAttr(list[i].FileType, list[i].BinaryType, list[i].SeqType).Replace(" ", "");

                    if (IsB)
                    {
                        // Appending with += inside the argument keeps the extension in fPath, so
                        // the "Exported" message shows the real output path.
                        basic.LoadBinary(fName, fPath += AddExtension("bin"));
                    }
                    else
                    {
                        switch (fileAttr)
                        {
                            case "0BS":
                            case "0AS":
                            case "1AS":
                                string ext;
                                // Type 1 ASCII files get .txt and the other BASIC text types get
                                // .bas. AddExtension returns an empty string unless /E is set.
                                if (fileAttr.Equals("1AS"))
                                {
                                    ext = "txt";
                                }
                                else
                                {
                                    ext = "bas";
                                }

                                if (IsN || IsRN)
                                {
                                    FileUtility.WriteText(fPath += AddExtension(ext),
                                        ModifyLineNumber(basic.Load(fName, false)), Common.Encode.Encoding.SJIS);
                                }
                                else
                                {
                                    basic.Load(fName, fPath += AddExtension(ext));
                                }

                                break;

                            case "2BS":
                                basic.Loadm(fName, fPath += AddExtension("mot"));
                                break;

                            default:
                                basic.LoadBinary(fName, fPath += AddExtension("bin"));
                                break;
                        }
                    }

                    Console.WriteLine( $"Exported '{fName}' -> '{fPath}'" );
                }
            }
        }

        /// <summary>
        /// Exports OS-9 files. A single file is written to outFile. /W recreates the matched tree
        /// under outFile. Each written file gets the entry's date as its creation, access and write
        /// time.
        /// </summary>
        static void Os9()
        {
            D77Os9 os9 = new D77Os9(d77File, image);

            if (!IsW)
            {
                if (!IsB)
                {
                    // The whole file is read once just to test for a zero byte, then read again by
                    // the overload that writes to outFile. /S selects the overload with a third
                    // argument 0.
                    if (IsBinary(os9.ReadBinary(inFile)))
                    {
                        if(!IsS)
                        {
                            os9.ReadBinary(inFile, outFile);
                        }
                        else
                        {
                            os9.ReadBinary(inFile, outFile, 0);
                        }
                    }
                    else
                    {
                        FileUtility.WriteText(outFile, ModifyLineNumber(os9.ReadText(inFile, false)), 
                            Common.Encode.Encoding.SJIS);
                    }
                }
                else
                {
                    if (!IsS)
                    {
                        os9.ReadBinary(inFile, outFile);
                    }
                    else
                    {
                        os9.ReadBinary(inFile, outFile, 0);
                    }
                }

                // Times come from the first entry returned for inFile. DateTime.Parse uses the
                // current culture, and a date it cannot parse throws.
                D77Os9.FileInfo[] list = os9.Dir(inFile, -2, false);

                File.SetCreationTime(outFile, DateTime.Parse(list[0].UpdateDate));
                File.SetLastAccessTime(outFile, DateTime.Parse(list[0].UpdateDate));
                File.SetLastWriteTime(outFile, DateTime.Parse(list[0].UpdateDate));
            }
            else
            {
                string imageFolder = "", separator;
                separator = Path.DirectorySeparatorChar.ToString();
                // Only the first entry's Path is kept. It fixes the prefix that is cut off every
                // exported path below, and stays "" if the list is empty.
                D77Os9.FileInfo[] list = os9.Dir(inFile, -1, false);

                for(int i = 0; i < list.Length; i++)
                {
                    imageFolder = list[i].Path;
                    break;
                }

                foreach (D77Os9.FileInfo f in os9.Dir(inFile, -2, true))
                {
                    string baseDir = outFile.EndsWith(separator) ? outFile.Substring(0, outFile.Length - 1) : outFile;
                    // The relative part keeps the separator before it. With imageFolder "/cmds/"
                    // (length 6) and entry "/cmds/sub/x", Substring(5) gives "/sub/x", which
                    // becomes "\sub\x" under baseDir. InsideFolder then throws if the result
                    // resolves outside baseDir.
                    string fPath = InsideFolder(baseDir + separator, baseDir + 
                        (f.Path + f.FileName).Substring(imageFolder.Length - 1).Replace('/', separator[0]));

                    // Directory entries only create their folder and are not read, timestamped or
                    // reported.
                    if((f.Attribute & 0x80) != 0)
                    {
                        Directory.CreateDirectory(fPath);
                        continue;
                    }

                    if (!IsB)
                    {
                        if (IsBinary(os9.ReadBinary(f.Path + f.FileName)))
                        {
                            if (!IsS)
                            {
                                // In /W mode, /S output gets .mot and plain binary gets .bin; text
                                // gets .txt after ModifyLineNumber, which leaves lines unchanged
                                // without /N or /-N.
                                os9.ReadBinary(f.Path + f.FileName, fPath += AddExtension("bin"));
                            }
                            else
                            {
                                os9.ReadBinary(f.Path + f.FileName, fPath += AddExtension("mot"), 0);
                            }
                        }
                        else
                        {
                            FileUtility.WriteText(fPath += AddExtension("txt"),
                                ModifyLineNumber(os9.ReadText(f.Path + f.FileName, false)),
                                Common.Encode.Encoding.SJIS);
                        }
                    }
                    else
                    {
                        if(!IsS)
                        {
                            os9.ReadBinary(f.Path + f.FileName, fPath += AddExtension("bin"));
                        }
                        else
                        {
                            os9.ReadBinary(f.Path + f.FileName, fPath += AddExtension("mot"), 0);
                        }
                    }

                    File.SetCreationTime(fPath, DateTime.Parse(f.UpdateDate));
                    File.SetLastAccessTime(fPath, DateTime.Parse(f.UpdateDate));
                    File.SetLastWriteTime(fPath, DateTime.Parse(f.UpdateDate));

                    Console.WriteLine($"Exported '{f.Path + f.FileName}' -> '{fPath}'");
                }
            }
        }

        /// <summary>
        /// Exports CP/M files. It mirrors Os9 but uses IsBinaryCpm for detection, /H for the
        /// third-argument-1 overload (named .hex under /W), and sets no file times.
        /// </summary>
        static void Cpm()
        {
            D77Cpm cpm = new D77Cpm(d77File, image);

            if (!IsW)
            {
                if (!IsB)
                {
                    if (IsBinaryCpm(cpm.ReadBinary(inFile)))
                    {
                        if(!IsH)
                        {
                            cpm.ReadBinary(inFile, outFile);
                        }
                        else
                        {
                            cpm.ReadBinary(inFile, outFile, 1);
                        }
                    }
                    else
                    {
                        FileUtility.WriteText(outFile, ModifyLineNumber(cpm.ReadText(inFile, false)), 
                            Common.Encode.Encoding.SJIS);
                    }
                }
                else
                {
                    if (!IsH)
                    {
                        cpm.ReadBinary(inFile, outFile);
                    }
                    else
                    {
                        cpm.ReadBinary(inFile, outFile, 1);
                    }
                }
            }
            else
            {
                char sepChr = Path.DirectorySeparatorChar;

                // Indexing the last character throws when outFile is empty, and Main reports that
                // error.
                if(!outFile[outFile.Length - 1].Equals(sepChr))
                {
                    outFile = outFile + sepChr.ToString();
                }

                D77Cpm.FileInfo[] list = cpm.Dir(inFile);

                foreach(D77Cpm.FileInfo f in list)
                {
                    // CP/M names go into a flat folder after escaping, so no InsideFolder check is
                    // made here.
                    string fPath = outFile + EscapeForbiddenChar(f.FileName);

                    if (!IsB)
                    {
                        if (IsBinaryCpm(cpm.ReadBinary(f.FileName)))
                        {
                            if (!IsH)
                            {
                                cpm.ReadBinary(f.FileName, fPath += AddExtension("bin"));
                            }
                            else
                            {
                                cpm.ReadBinary(f.FileName, fPath += AddExtension("hex"), 1);
                            }
                        }
                        else
                        {
                            FileUtility.WriteText(fPath += AddExtension("txt"), ModifyLineNumber(cpm.ReadText(f.FileName, false)),
                                Common.Encode.Encoding.SJIS);
                        }
                    }
                    else
                    {
                        if (!IsH)
                        {
                            cpm.ReadBinary(f.FileName, fPath += AddExtension("bin"));
                        }
                        else
                        {
                            cpm.ReadBinary(f.FileName, fPath += AddExtension("hex"), 1);
                        }
                    }

                    Console.WriteLine( $"Exported '{f.FileName}' -> '{fPath}'" );
                }
            }
        }

        /// <summary>
        /// Exports FLEX files. It decides text or binary with IsBinaryFlex, has no alternate binary
        /// format, and stamps each output file with the entry's CreateDate.
        /// </summary>
        static void Flex()
        {
            D77Flex flex = new D77Flex(d77File, image);

            if (!IsW)
            {
                if (!IsB)
                {
                    if (IsBinaryFlex(flex.ReadBinary(inFile)))
                    {
                        flex.ReadBinary(inFile, outFile);
                    }
                    else
                    {
                        FileUtility.WriteText(outFile, ModifyLineNumber(flex.ReadText(inFile, false)),
                            Common.Encode.Encoding.SJIS);
                    }
                }
                else
                {
                    flex.ReadBinary(inFile, outFile);
                }

                // Times come from the first entry Cat returns for inFile.
                D77Flex.FileInfo[] list = flex.Cat(inFile);

                File.SetCreationTime(outFile, DateTime.Parse(list[0].CreateDate));
                File.SetLastAccessTime(outFile, DateTime.Parse(list[0].CreateDate));
                File.SetLastWriteTime(outFile, DateTime.Parse(list[0].CreateDate));
            }
            else
            {
                char sepChr = Path.DirectorySeparatorChar;

                if (!outFile[outFile.Length - 1].Equals(sepChr))
                {
                    outFile = outFile + sepChr.ToString();
                }

                D77Flex.FileInfo[] list = flex.Cat(inFile);

                foreach (D77Flex.FileInfo f in list)
                {
                    string fPath = outFile + EscapeForbiddenChar(f.FileName);

                    if (!IsB)
                    {
                        if (IsBinaryFlex(flex.ReadBinary(f.FileName)))
                        {
                            flex.ReadBinary(f.FileName, fPath += AddExtension("bin"));
                        }
                        else
                        {
                            FileUtility.WriteText(fPath += AddExtension("txt"), ModifyLineNumber(flex.ReadText(f.FileName, false)),
                                Common.Encode.Encoding.SJIS);
                        }
                    }
                    else
                    {
                        flex.ReadBinary(f.FileName, fPath += AddExtension("bin"));
                    }

                    File.SetCreationTime(fPath, DateTime.Parse(f.CreateDate));
                    File.SetLastAccessTime(fPath, DateTime.Parse(f.CreateDate));
                    File.SetLastWriteTime(fPath, DateTime.Parse(f.CreateDate));

                    Console.WriteLine($"Exported '{f.FileName}' -> '{fPath}'");
                }
            }

        }

        /// <summary>
        /// Exports MS-DOS files and directories. It follows the same tree logic as Os9, but the
        /// directory bit is 0x10 and the relative path is passed through FileUtility.DosPath.
        /// </summary>
        static void Dos()
        {
            D77Dos dos = new D77Dos(d77File, image);

            if (!IsW)
            {
                if (!IsB)
                {
                    if (IsBinary(dos.ReadBinary(inFile)))
                    {
                        dos.ReadBinary(inFile, outFile);
                    }
                    else
                    {
                        // ReadText is called with true here, unlike the other OS methods, and
                        // WriteText is called without an encoding argument.
                        FileUtility.WriteText(outFile, ModifyLineNumber(dos.ReadText(inFile, true)));
                    }
                }
                else
                {
                    dos.ReadBinary(inFile, outFile);
                }

                D77Dos.FileInfo[] list = dos.Dir(inFile, -2, false);

                File.SetCreationTime(outFile, DateTime.Parse(list[0].UpdateDate));
                File.SetLastAccessTime(outFile, DateTime.Parse(list[0].UpdateDate));
                File.SetLastWriteTime(outFile, DateTime.Parse(list[0].UpdateDate));
            }
            else
            {
                string imageFolder = "";

                D77Dos.FileInfo[] list = dos.Dir(inFile, -1, false);

                for (int i = 0; i < list.Length; i++)
                {
                    imageFolder = list[i].Path;
                    break;
                }

                string separator = Path.DirectorySeparatorChar.ToString();

                foreach (D77Dos.FileInfo f in dos.Dir(inFile, -2, true))
                {
                    string baseDir = outFile.EndsWith(separator) ? outFile.Substring(0, outFile.Length - 1) : outFile;
                    // The same prefix cut as in Os9: imageFolder.Length - 1 keeps the leading
                    // separator of the relative path, and InsideFolder keeps the result under
                    // baseDir.
                    string fPath = InsideFolder(baseDir + separator, baseDir +
                        FileUtility.DosPath((f.Path + f.FullFileName).Substring(imageFolder.Length - 1)));

                    if ((f.Attribute & 0x10) != 0)
                    {
                        Directory.CreateDirectory(fPath);
                        continue;
                    }

                    if (!IsB)
                    {
                        if (IsBinary(dos.ReadBinary(f.Path + f.FullFileName)))
                        {
                            dos.ReadBinary(f.Path + f.FullFileName, fPath += AddExtension("bin"));
                        }
                        else
                        {
                            FileUtility.WriteText(fPath += AddExtension("txt"), ModifyLineNumber(dos.ReadText(f.Path + f.FullFileName, true)));
                        }
                    }
                    else
                    {
                        dos.ReadBinary(f.Path + f.FullFileName, fPath += AddExtension("bin"));
                    }

                    File.SetCreationTime(fPath, DateTime.Parse(f.UpdateDate));
                    File.SetLastAccessTime(fPath, DateTime.Parse(f.UpdateDate));
                    File.SetLastWriteTime(fPath, DateTime.Parse(f.UpdateDate));

                    Console.WriteLine($"Exported '{f.Path + f.FullFileName}' -> '{fPath}'");
                }
            }
        }

        /// <summary>
        /// Builds "type B|A S|R" from the three directory bytes: a zero binary flag gives B,
        /// otherwise A, and a zero sequential flag gives S, otherwise R. For example (1, 255, 0)
        /// gives "1 A S".
        /// </summary>
        static string GetBasicAttr(byte bsc, byte bin, byte seq)
        {
            return bsc.ToString() + " " + (bin == 0 ? "B" : "A") + " " + (seq == 0 ? "S" : "R");
        }

        /// <summary>
        /// Replaces each forbidden character with its counterpart at the same index, so "A/B:C"
        /// becomes "A／B：C".
        /// </summary>
        static string EscapeForbiddenChar(string s)
        {
            for (int i = 0; i < forbiddenChars.Length; i++)
            {
                s = s.Replace(forbiddenChars[i].ToString(), escapeString.Substring(i, 1));
            }

            return s;
        }

        /// <summary>
        /// Resolves both paths and requires the target to start with the base folder plus a
        /// separator. The separator stops "C:\out\" from accepting "C:\out2\x". The comparison
        /// ignores case, and the path is returned as given, not as its full form.
        /// </summary>
        static string InsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(baseFolder);

            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            if (!Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception($"'{path}' is outside of '{baseFolder}'.");
            }

            return path;
        }

        /// <summary>
        /// Returns ".ext" only when /E is set, otherwise an empty string, so callers can always
        /// append the result.
        /// </summary>
        static string AddExtension(string ext)
        {
            return IsE ? "." + ext : "";
        }

        /// <summary>
        /// A single zero byte anywhere marks the data as binary; empty data counts as text.
        /// </summary>
        static bool IsBinary(byte[] data)
        {
            if (data.Contains((byte)0x00))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Leading zero bytes are skipped first, and only a zero after the first non-zero byte
        /// marks binary. For example {0,0,'A',0} is binary, while {0,0,0} and {'A','B'} are text.
        /// </summary>
        static bool IsBinaryCpm(byte[] data)
        {
            int j;

            for(j = 0; j < data.Length; j++)
            {
                if (data[j] != 0x00)
                    break;
            }

            while(j < data.Length)
            {
                if (data[j++] == 0x00)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 0x09 also skips the byte after it, so that byte is never tested. Any other 0x01 to 0x04
        /// byte marks binary, and zero bytes are ignored. For example {0x09,0x03,'A'} is text,
        /// while {'A',0x02} is binary.
        /// </summary>
        public static bool IsBinaryFlex(byte[] data)
        {
            int j = 0;

            while(j < data.Length)
            {
                switch(data[j])
                {
                    case 0x09:
                        j += 2;
                        break;

                    case 0x01:
                    case 0x02:
                    case 0x03:
                    case 0x04:
                        return true;

                    default:
                        j++;
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Width in Shift_JIS bytes, used for aligning names with double-byte characters in the /L
        /// listing.
        /// </summary>
        public static int LenB(string text)
        {
            return Encoding.GetEncoding("Shift_JIS").GetByteCount(text);
        }

        /// <summary>
        /// setting line number for each line of text
        /// </summary>
        static string[] ModifyLineNumber(string[] text)
        {
            // The defaults of 1 stay in place when a setting is missing or not a number, because
            // the parse exception is swallowed.
            int StartLineNumber = 1;
            int Increment = 1;

            try 
            {
                StartLineNumber = int.Parse(ConfigurationManager.AppSettings["StartLineNumber"]);
            } 
            catch
            {
            }

            try
            {
                Increment = int.Parse(ConfigurationManager.AppSettings["Increment"]);
            }
            catch
            {
            }

            // Without /N or /-N, and for empty input, the array comes back unchanged. Every export
            // path can therefore call this method unconditionally.
            if (text.Length == 0 || !IsN && !IsRN)
            {
                return text;
            }

            // Whether the text counts as numbered is judged from the first line only. bMatchAll
            // additionally requires every non-empty line to have the "digits, spaces, apostrophe"
            // form.
            bool bHasLineNumber = Regex.IsMatch(text[0], @"^[0-9]+\s+'");
            bool bMatchAll = true;

            foreach (string s in text)
            {
                if (!s.Equals("") && !Regex.IsMatch(s, @"^[0-9]+\s+'"))
                {
                    bMatchAll = false;
                    break;
                }
            }

            for (int i = 0; i < text.Length; i++)
            {
                if (bHasLineNumber)
                {
                    if (IsRN & bMatchAll)
                    {
                        // Stripping happens only when every non-empty line is numbered: "10
                        // 'PRINT" becomes "PRINT". An empty line has no apostrophe, so IndexOf
                        // gives -1, Substring(0) is taken, and the line stays empty.
                        text[i] = text[i].Substring(text[i].IndexOf("'") + 1);
                    }
                }
                else if (IsN)
                {
                    // Every line is numbered, including empty ones, and only when the first line
                    // was not already numbered. With StartLineNumber 10 and Increment 10, "A" and
                    // "B" become "10 'A" and "20 'B". The array is changed in place and returned.
                    text[i] = StartLineNumber.ToString() + " '" + text[i];
                    StartLineNumber += Increment;
                }
            }

            return text;
        }
    }
}
