/*
 * Copies host files into a disk image inside a D77 container file, or lists the container's images
 * or one image's files. Main prints the usage text, or applies switches from the DefaultOptions
 * setting and then from the command line. These go into shared static flags and three positional
 * names, which every later method reads. A D77Dos object opened on the chosen image supplies the
 * OS type: /L prints one row per image, /F runs the matching directory lister, and otherwise the
 * matching import method runs. Each import method opens its own library object and imports one
 * file, or with /W every matching host file, through a per-file helper, then calls Write on the
 * D77 file once. Any exception ends the run with its message and return code -2.
 */
using System;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Common;
using D77Library;

namespace D77Import {
    internal class Program {
        /// <summary>
        /// Switch flags. GetParameters sets each one to true when its switch appears in
        /// DefaultOptions or on the command line, and nothing in this class sets any of them back
        /// to false.
        /// </summary>
        private static Boolean IsL = false;
        private static Boolean IsF = false;
        private static Boolean IsN = false;
		/// <summary>
		/// Set by /-N, which asks ModifyLineNumber to strip existing line numbers.
		/// </summary>
		private static Boolean IsRN = false;
        private static Boolean IsW = false;
        private static Boolean IsB = false;
        private static Boolean IsS = false;
        private static Boolean IsH = false;
        /// <summary>
        /// Set by /-E, which makes DelExtension drop the host file's extension from the target
        /// name.
        /// </summary>
        private static Boolean IsRE = false;
        private static Boolean IsA = false;
        private static Boolean IsC = false;
        
        /// <summary>
        /// The positional arguments in the order GetParameters fills them: the D77 file, then the
        /// target name on the image (outFile), then the host file or pattern (inFile). An empty
        /// string means that argument was not given.
        /// </summary>
        private static String d77File  = "";
        private static String inFile   = "";
        private static String outFile  = "";
        private static String options = "";
        private static String libPath = ConfigurationManager.AppSettings["LibraryPath"];
        /// <summary>
        /// Index-aligned with escapeString: the full-width character at each position is turned
        /// back into the ASCII character at the same position.
        /// </summary>
        private static String forbiddenChars = "\\/?:*\"><|";                 // 使えない文字
        private static String escapeString = "￥／？：＊”＞＜｜";              // ↑をエスケープ

        /// <summary>
        /// Index of the disk image inside the D77 file that every library object is opened on. It
        /// defaults to 0 and is changed by a /n switch such as /2.
        /// </summary>
        private static Int32 image = 0;

        /// <summary>
        /// Returns 0 after the usage text, after a listing, or after an import whose handler
        /// returned 0. Otherwise it returns the handler's code, or -2 when any exception escapes,
        /// including syntax errors and unknown or unformatted disks.
        /// </summary>
        private static Int32 Main(String [] args) {
            Int32 rc = 0;
            try {
                Console.WriteLine();
                Console.WriteLine("D77 File Import Utility  Version 1.32");
                Console.WriteLine("Copyright (c) 2023 by sample-author");
                Console.WriteLine();
                // オプション処理
                if (args.Length == 0 || args.Contains("/?")) {
                    Console.WriteLine(String.Format("D77IMP {0} {1} {2}",
                        D77Imp.D77FileName, D77Imp.OutputFileName, D77Imp.InputFileName));
                    Console.WriteLine("       [/L] [/F] [/0-n] [/B] [/S] [/H] [/N|/-N] [/W] [/-E]");
                    Console.WriteLine();
                    Console.WriteLine(D77Imp.OverView);
                    Console.WriteLine();
                    Console.WriteLine("  /L     : " + D77Imp.OptL);
                    Console.WriteLine("  /F     : " + D77Imp.OptF);
                    Console.WriteLine("  /0-n   : " + D77Imp.Opt0);
                    Console.WriteLine("  /B     : " + D77Imp.OptB);
                    Console.WriteLine("           " + D77Imp.OptB2);
                    Console.WriteLine("  /S     : " + D77Imp.OptS);
                    Console.WriteLine("  /H     : " + D77Imp.OptH);
                    Console.WriteLine("  /N|/-N : " + D77Imp.OptN);
                    Console.WriteLine("  /W     : " + D77Imp.OptW);
                    Console.WriteLine("  /-E    : " + D77Imp.OptE);
                    Console.WriteLine(D77Imp.Supple);
                    Console.WriteLine("e.g. D77IMP fbasic.d77 SYSDSK c:\\temp\\sysdsk.txt");
                    Console.WriteLine("     D77IMP os9.d77 /cmds/ c:\\temp\\*.* /W /-E");
                    return 0;
                }

                // Defaults are read first so that command-line switches add to them. A switch set
                // in DefaultOptions can't be switched off from the command line, but a /n given on
                // the command line replaces a configured image number because it is assigned
                // later.
                SetDefaultOptions();
                GetParameters(args, true);

                // D77初期設定
                D77Dos disk = new D77Dos(d77File, image);
                // ディスクディレクトリ
                if (IsL) {
                    Console.WriteLine(String.Format("'{0}' has {1} disk image{2}.",
                        Path.GetFileName(d77File), disk.DiskInfo.Length,
                        (disk.DiskInfo.Length == 1) ? "" : "s"));
                    Console.WriteLine(" # DiskName          Media         Size   Prot   Format");
                    for (Int32 i = 0; i < disk.DiskInfo.Length; i ++) {
                        String FormatName, MediaType;
                        Byte formatType = disk.DiskInfo[i].FormatType;
                        switch (disk.DiskInfo[i].OSType) {
                            case OS.FBASIC:   FormatName = "FBASIC";   break;
                            case OS.OS9:      FormatName = "OS-9";     break;
                            case OS.CPM:      FormatName = "CP/M";     break;
                            case OS.FLEX:     FormatName = formatType == 0x31 ? "FLEX (1D Format)" : "FLEX";   break;
                            case OS.MSDOS:    FormatName = "MS-DOS";   break;
                            case OS.UNKNOWN:  FormatName = "Unknown";  break;
                            case OS.UNFORMAT: FormatName = "Unformat"; break;
                            default:          throw new Exception(D77Imp.UnknownFormat);
                        }
                        // A format byte of 0x00, 0x10, 0x20 or 0x30 on a disk whose type byte is
                        // 0x10 (shown as 2DD below) gets a suffix. For example, an FBASIC image of
                        // that kind is listed as "FBASIC (2D Format)".
                        if (formatType == 0x00 || formatType == 0x10 || formatType == 0x20 ||
                            formatType == 0x30)
                            if (disk.DiskInfo[i].DiskType == 0x10)
                                FormatName += " (2D Format)";
                        switch (disk.DiskInfo[i].DiskType) {
                            case 0x00:       MediaType = "2D";     break;
                            case 0x10:       MediaType = "2DD";    break;
                            case 0x11:       MediaType = "640KB";  break;
                            case 0x12:       MediaType = "720KB";  break;
                            case 0x20:       MediaType = "2HD";    break;
                            case 0x21:       MediaType = "1.2MB";  break;
                            case 0x22:       MediaType = "1.44MB"; break;
                            default:         MediaType = "???";    break;
                        }
                        // The name column is 18 display columns wide, counting Shift_JIS bytes. A
                        // name of three full-width characters is 6 bytes but only 3 chars, so it
                        // is padded to 18 - (6 - 3) = 15 chars, which fills 18 columns. With the
                        // "###,###" format a size of 0 prints as blanks.
                        Console.WriteLine(String.Format(" {0}.{1}{2}{3}   {4}    {5}",
                                i,
                                disk.DiskInfo[i].DiskName.PadRight(18 - (LenB(disk.DiskInfo[i].DiskName) - disk.DiskInfo[i].DiskName.Length)),
                                MediaType.PadRight(9),
                                disk.DiskInfo[i].DiskSize.ToString("###,###").PadLeft(9),
                                disk.DiskInfo[i].Protect ? "ON " : "OFF",
                                FormatName
                         ));
                    }
                    return 0;
                }
                // ファイルディレクトリ
                if (IsF) {
                    // When listing, the second positional argument lands in outFile but serves as
                    // the name pattern, so it is moved to inFile, where the listers read it.
                    inFile = outFile;
                    Console.WriteLine(String.Format("list of '{0}'", disk.DiskName));
                    switch (disk.OSType) {
                        case OS.FBASIC:   BasicDir(); break;
                        case OS.OS9:      Os9Dir();   break;
                        case OS.CPM:      CpmDir();   break;
                        case OS.FLEX:     FlexDir();  break;
                        case OS.MSDOS:    DosDir();   break;
                        case OS.UNFORMAT: throw new Exception(D77Imp.UnformatDisk);
                        default:          throw new Exception(D77Imp.UnknownFormat);
                    }
                    return 0;
                }
                // Import path. Each handler opens its own library object, writes the image back to
                // d77File, and returns its code to rc.
                switch (disk.OSType) {
                    case OS.FBASIC:   rc = Basic(); break;
                    case OS.OS9:      rc = Os9();   break;
                    case OS.CPM:      rc = Cpm();   break;
                    case OS.FLEX:     rc = Flex();  break;
                    case OS.MSDOS:    rc = Dos();   break;
                    case OS.UNFORMAT: throw new Exception(D77Imp.UnformatDisk);
                    default:          throw new Exception(D77Imp.UnknownFormat);
                }

                // The completion message is printed only when the handler returned 0. An exception
                // skips it and sets rc to -2 below.
                if (rc == 0) Console.WriteLine(D77Imp.NormalEnd);
            } catch (Exception e) {
                Console.WriteLine();
                Console.WriteLine(e.Message);
                rc = -2;
            }
            return rc;
        }

        // 設定ファイルよりのオプション
        private static void SetDefaultOptions() {
            // The setting is upper-cased and split on spaces, and it is passed with IsSetFile
            // false. Only switches and /n take effect from it, and any file names in the setting
            // are ignored.
            options = ConfigurationManager.AppSettings["DefaultOptions"];
            if (!String.IsNullOrEmpty(options)) 
                GetParameters(options.ToUpper().Split(new Char[] {' '},
                   StringSplitOptions.RemoveEmptyEntries), false);
            
        }

        // パラメーター処理
        private static void GetParameters(String[] prms, Boolean IsSetFile) {
            // Switches are matched without regard to case and may appear anywhere among the file
            // names. Anything that is neither a known switch nor /digits is taken as a positional
            // name, but only when IsSetFile is true.
            foreach (String cmd in prms) {
                switch (cmd.ToUpper()) {
                    case "/L":  IsL = true;  break;
                    case "/F":  IsF = true;  break;
                    case "/N":  IsN = true;  break;
                    case "/-N": IsRN = true; break;
                    case "/W":  IsW = true;  break;
                    case "/B":  IsB = true;  break;
                    case "/S":  IsS = true;  break;
                    case "/H":  IsH = true;  break;
                    case "/-E": IsRE = true; break;
					case "/A":  IsA = true;  break;
                    case "/C":  IsC = true;  break;
					default:
                        // The image number must be a slash followed only by digits, e.g. "/3"
                        // gives image 3. Too many digits make Convert.ToInt32 overflow, and Main
                        // reports the exception.
                        if (Regex.IsMatch(cmd, @"^/\d+$")) image = Convert.ToInt32(cmd.Substring(1));
                        else if (IsSetFile) {
                            // Positional names fill d77File, outFile and inFile in that order, and
                            // a fourth name throws SyntaxError. Command-line names keep their
                            // original case.
                            if (d77File.Equals(""))     d77File = cmd;
                            else if (outFile.Equals("")) outFile = cmd;
                            else if (inFile.Equals(""))  inFile = cmd;
                            else throw new Exception(D77Imp.SyntaxError);
                        }
                        break;
                }
            }
        }

        #region 各ファイル種類別ディレクトリ

        // BASIC
        private static void BasicDir() {
            // Opens the image as an FBASIC disk and lists the entries matching inFile, one row per
            // file ending in CR LF, followed by a count.
            D77Basic basic = new D77Basic(d77File, image);
            StringBuilder sb = new StringBuilder();
            sb.Append("filename  attr  clsts start end   entry");
            sb.Append('\r');
            sb.Append('\n');

            // With no pattern given, every file is listed.
            if (inFile.Equals(""))  inFile = "*";
            D77Basic.FileInfo [] dir = basic.Files(inFile);
            foreach (var fl in dir) {
                String start, end, entry;
                // Only entries shown with attribute "2 B S" (type 2, binary flag 0, sequential
                // flag 0) are loaded with Loadm to read their start, end and entry addresses. All
                // other rows get six blanks in each of those columns.
                if (fl.FileType == 0x02 && fl.BinaryType == 0x00 && 
                    fl.SeqType == 0x00) {
                    basic.Loadm(fl.FileName);
                    start = "  " + basic.StartAddr.ToString("X4");
                    end   = "  " + basic.EndAddr.ToString("X4");
                    entry = "  " + basic.EntryAddr.ToString("X4");
                } else start = end = entry = "      ";
                // Each row holds the name padded to 10 columns, the attribute text from
                // GetBasicAttr, the cluster count right-aligned in 5 columns, and then the address
                // columns.
                sb.Append(fl.FileName.PadRight(10, ' ')
                        + GetBasicAttr(fl.FileType, fl.BinaryType, fl.SeqType)
                        + fl.ClusterList.Length.ToString().PadLeft(5, ' ')
                        + start + end + entry
                );
                sb.Append('\r');
                sb.Append('\n');
            }
            // Counts of 0 and 1 both use the singular, e.g. "0 file" and "1 file", and only 2 or
            // more gives "files".
            sb.Append(String.Format("{0} file{1}",
                    dir.Length, (dir.Length < 2) ? "" : "s"));
            Console.WriteLine(sb.ToString());
        }
        // OS-9
        private static void Os9Dir() {
            // Opens the image as an OS-9 disk and lists the entries matching inFile, with their
            // path, modification date, attributes, descriptor sector, size and segment count.
            D77Os9 os9 = new D77Os9(d77File, image);
            StringBuilder sb = new StringBuilder();

            sb.Append("name                    last modified        attr         fd    size  segments");
            sb.Append('\r');
            sb.Append('\n');

            // With no pattern given, everything matching "*" is listed.
            if (inFile.Equals(""))  inFile = "*";
            D77Os9.FileInfo [] dir = os9.Dir(inFile, -1, true);
            foreach (var fi in dir) {
                // The attribute byte is printed high bit first as eight letters, with "-" for each
                // clear bit. For example 0xBF gives "d-ewrewr".
                sb.Append((fi.Path + fi.FileName).PadRight(24, ' ')
                        + fi.UpdateDate.PadRight(19, ' ') + "  "
                        + ((fi.Attribute & 0x80) != 0 ? "d" : "-")
                        + ((fi.Attribute & 0x40) != 0 ? "s" : "-")
                        + ((fi.Attribute & 0x20) != 0 ? "e" : "-")
                        + ((fi.Attribute & 0x10) != 0 ? "w" : "-")
                        + ((fi.Attribute & 0x08) != 0 ? "r" : "-")
                        + ((fi.Attribute & 0x04) != 0 ? "e" : "-")
                        + ((fi.Attribute & 0x02) != 0 ? "w" : "-")
                        + ((fi.Attribute & 0x01) != 0 ? "r" : "-")
                        + fi.FdSector.ToString("#,##0").PadLeft(7)
                        + fi.FileSize.ToString("###,##0").PadLeft(8)
                        + fi.Sectors.Length.ToString("#0").PadLeft(4)
                );
                sb.Append('\r');
                sb.Append('\n');
            }
            // Two or more entries print "directories and files"; 0 or 1 entries print "directory
            // and file".
            sb.Append(String.Format("{0} director{1} and file{2}",
                    dir.Length, (dir.Length < 2) ? "y" : "ies", (dir.Length < 2) ? "" : "s"));
            Console.WriteLine(sb.ToString());
        }
       // CP/M
       private static void CpmDir() {
            // Opens the image as a CP/M disk and lists the entries matching inFile, with user
            // number, records, bytes, extents, read-only and system flags, and cluster count.
            D77Cpm cpm = new D77Cpm(d77File, image);
            StringBuilder sb = new StringBuilder();
 
            sb.Append("name         user  recs    bytes  ext  r/o   sys   clsts");
            sb.Append('\r');
            sb.Append('\n');
 
           if (inFile.Equals(""))  inFile = "*";
            D77Cpm.FileInfo [] dir = cpm.Dir(inFile);
            foreach (var fi in dir) {
                // The read-only and system flags print as "$R/O" or "$R/W" and as "$SYS" or
                // "$DIR".
                sb.Append(fi.FileName.PadRight(12, ' ')
                        + fi.UserId.ToString("#0").PadLeft(4, ' ')
                        + fi.Records.ToString("#,##0").PadLeft(7, ' ')
                        + fi.Bytes.ToString("###,##0").PadLeft(9, ' ')
                        + fi.Extents.ToString("##0").PadLeft(5, ' ')
                        + (fi.IsReadOnly ? "  $R/O  " : "  $R/W  ")
                        + (fi.IsSys ? "$SYS  " : "$DIR  ")
                        + fi.ClusterList.Length.ToString("##0").PadLeft(4, ' ')
                );
                sb.Append('\r');
                sb.Append('\n');
            }
            sb.Append(String.Format("{0} file{1}",
                    dir.Length, (dir.Length < 2) ? "" : "s"));
            Console.WriteLine(sb.ToString());
        }
        // FLEX
        private static void FlexDir() {
            // Opens the image as a FLEX disk and lists the entries matching inFile, with
            // protection, start and end track/sector, sector count, byte count and date.
            D77Flex flex = new D77Flex(d77File, image);
            StringBuilder sb = new StringBuilder();

            sb.Append("name          prot  start   end    scts    bytes  date");
            sb.Append('\r');
            sb.Append('\n');

            // FLEX names are matched against "*.*" when no pattern is given.
            if (inFile.Equals(""))  inFile = "*.*";
            D77Flex.FileInfo [] dir = flex.Cat(inFile);
            foreach (var fi in dir) {
                // Only the upper four protection bits are shown, as w, d, r and c from bit 7 down.
                // Track and sector are zero-padded to two digits, e.g. 01/05.
                sb.Append(fi.FileName.PadRight(14, ' ')
                        + ((fi.Protect & 0x80) != 0 ? "w" : "-")
                        + ((fi.Protect & 0x40) != 0 ? "d" : "-")
                        + ((fi.Protect & 0x20) != 0 ? "r" : "-")
                        + ((fi.Protect & 0x10) != 0 ? "c" : "-")
                        + "  "
                        + fi.StartTrack.ToString("D2") + "/" + fi.StartSector.ToString("D2")
                        + "  " + fi.EndTrack.ToString("D2") + "/" + fi.EndSector.ToString("D2")
                        + fi.Sectors.ToString("#,##0").PadLeft(7)
                        + fi.Bytes.ToString("###,##0").PadLeft(9)
                        + "  " + fi.CreateDate
                );
                sb.Append('\r');
                sb.Append('\n');
            }
            sb.Append(String.Format("{0} file{1}",
                    dir.Length, (dir.Length < 2) ? "" : "s"));
            Console.WriteLine(sb.ToString());
        }
        // MS-DOS
        private static void DosDir() {
            // Opens the image as an MS-DOS disk and lists entries with path, full name,
            // modification date, attributes, cluster count and size.
            D77Dos dos = new D77Dos(d77File, image);
            StringBuilder sb = new StringBuilder();

            sb.Append("name                    last modified        attr    clsts    size");
            sb.Append('\r');
            sb.Append('\n');

            if (inFile.Equals(""))  inFile = "*.*";
            D77Dos.FileInfo [] dir = dos.Dir(inFile, -1, true);
            foreach (var fi in dir) {
                // The six low attribute bits are printed as a, d, v, s, h and r, with "-" for each
                // clear bit. For example 0x21 gives "a----r".
                sb.Append((fi.Path + fi.FullFileName).PadRight(24, ' ')
                        + fi.UpdateDate.PadRight(19, ' ') + "  "
                        + ((fi.Attribute & 0x20) != 0 ? "a" : "-")
                        + ((fi.Attribute & 0x10) != 0 ? "d" : "-")
                        + ((fi.Attribute & 0x08) != 0 ? "v" : "-")
                        + ((fi.Attribute & 0x04) != 0 ? "s" : "-")
                        + ((fi.Attribute & 0x02) != 0 ? "h" : "-")
                        + ((fi.Attribute & 0x01) != 0 ? "r" : "-")
                        + fi.Clusters.Length.ToString("#,##0").PadLeft(7)
                        + fi.FileSize.ToString("###,##0").PadLeft(8)
                );
                sb.Append('\r');
                sb.Append('\n');
            }
            sb.Append(String.Format("{0} director{1} and file{2}",
                    dir.Length, (dir.Length < 2) ? "y" : "ies", (dir.Length < 2) ? "" : "s"));
            Console.WriteLine(sb.ToString());
        }
        #endregion

        #region ファイルインポート

        // BASIC
        private static Int32 Basic() {
            // Without /W, the single host file inFile is stored under the name outFile. With /W,
            // host files matching a pattern are stored under names taken from their own file
            // names. Write is reached only if no exception left the method, so a failed import
            // leaves d77File unwritten.
            Int32 ret = 0;
            D77Basic basic = new D77Basic(d77File, image);
            if (!IsW) {
                ret = _Basic(basic, inFile, outFile);
            } else {
                // When only two positional names are given, the host pattern sits in outFile and
                // is moved to inFile.
                if (inFile.Equals(""))  {
                    inFile = outFile;
                    outFile = "";
                }
                // A bare directory such as "c:\temp\" becomes "c:\temp\*", so it matches every
                // file in it.
                if (inFile.EndsWith("\\")) inFile += "*";
                // A pattern with no directory part, such as "*.bas", is prefixed with ".", so
                // GetDirectoryName yields the current directory rather than an empty string.
                if (Path.GetDirectoryName(inFile).Equals("")) inFile = Path.Combine(".", inFile);
                String dir = Path.GetDirectoryName(inFile);
                // Subdirectories are searched as well. GetOutFileName keeps only the file name, so
                // files with equal names in different folders map to the same target, and the
                // later one replaces the earlier.
                foreach (String infile in Directory.GetFiles(Path.GetDirectoryName(inFile),
                        Path.GetFileName(inFile), SearchOption.AllDirectories)) {
                    String outfile = GetOutFileName(infile);
                    ret = _Basic(basic, infile, outfile);
                    Console.WriteLine(String.Format("Imported '{0}' -> '{1}'", infile, outfile));
                    // A code of -2 from the helper stops the loop and also skips Write below.
                    if (ret == -2) break;
                }
            }
            if (ret != -2)
                basic.Write(d77File);
            return ret;
        }

        // BASIC
        private static Int32 _Basic(D77Basic bsc, String infile, String outfile) {
            // Any existing entry named outfile is removed first, so the new data replaces it.
            Int32 ret = 0;
            String ext = Path.GetExtension(infile).ToLower();

            if (bsc.Files(outfile).Length != 0) bsc.Kill(outfile);
            // /B stores the file as binary without checking its contents.
            if (IsB) {                                                      // バイナリ
                bsc.SaveBinary(outfile, infile);
            } else {
                // A file containing any zero byte is stored as binary.
                if (IsBinary(infile)) {                                     // バイナリ
                    bsc.SaveBinary(outfile, infile);
                } else if (IsMotorolaS(infile) && 
                    (ext.Equals("") || ext.Equals(".mot") || ext.Equals(".s19"))) { // Motorola S
                        // Valid S-records are stored with Savem only when the extension is empty,
                        // .mot or .s19. Unlike the OS-9 path, no /S switch is needed for this.
                        bsc.Savem(outfile, infile);
                } else {                                                    // テキスト
                    // Anything else is read as ASCII text and passed through ModifyLineNumber. The
                    // last argument is true unless the extension is .txt.
                    bsc.Save(outfile, ModifyLineNumber(
                        FileUtility.ReadText(infile, Common.Encode.Encoding.ASCII)), !ext.Equals(".txt"));
                }
            }
            return ret;
        }

        // OS-9
        private static Int32 Os9() {
            // Same single or /W flow as Basic, but target names keep the host subdirectory
            // structure under an OS-9 directory.
            Int32 ret = 0;
            D77Os9 os9 = new D77Os9(d77File, image);
            if (!IsW) {
                ret = _Os9(os9, inFile, outFile);
            } else {
                // With only two positional names, the pattern moves to inFile and the target
                // becomes the root "/".
                if (inFile.Equals(""))  {
                    inFile = outFile;
                    outFile = "/";
                }
                if (inFile.EndsWith("\\")) inFile += "*";
                if (Path.GetDirectoryName(inFile).Equals("")) inFile = Path.Combine(".", inFile);
                // The trailing "/" lets the relative path below be appended directly.
                if (!outFile.EndsWith("/")) outFile += "/";
                String dir = Path.GetDirectoryName(inFile);
                foreach (String infile in Directory.GetFiles(Path.GetDirectoryName(inFile),
                        Path.GetFileName(inFile), SearchOption.AllDirectories)) {
                    // Example: with target "/cmds/", pattern "c:\temp\*.*" and host file
                    // "c:\temp\sub\a.txt", dir is "c:\temp". The remainder "\sub" becomes "/sub/",
                    // and dropping its first char gives "sub/", so the target is
                    // "/cmds/sub/a.txt". A file directly in c:\temp gives "/cmds/a.txt".
                    String outfile = outFile + (Path.GetDirectoryName(infile).Substring(dir.Length).Replace(Path.DirectorySeparatorChar, '/') + "/").Substring(1) + DelExtension(infile);
                    ret = _Os9(os9, infile, outfile);
                    Console.WriteLine(String.Format("Imported '{0}' -> '{1}'", infile, outfile));
                    if (ret == -2) break;
                }
            }
            if (ret != -2)
                os9.Write(d77File);
            return ret;

        }
        // OS-9
        private static Int32 _Os9(D77Os9 os9, String infile, String outfile) {
            // Parent directories are created first and any existing entry is deleted. Data is then
            // written as raw binary, as S-records (with /S) or as ASCII text, and finally the host
            // file's times are copied onto the new entry.
            Int32 ret = 0;
            String ext = Path.GetExtension(infile).ToLower();
            
            // Must run before the Dir check and the write, so that every directory along the
            // target path exists.
            MakDir(os9, outfile); 
            if (os9.Dir(outfile).Length != 0) os9.Del(outfile);
            if (IsB) {                                                        // バイナリ
                // With /B, an S-record file is converted through WriteBinary with a third argument
                // of 0 only when /S is set and the extension is empty, .mot or .s19. Otherwise the
                // bytes are stored as they are.
                if (IsS && IsMotorolaS(infile) && 
                    (ext.Equals("") || ext.Equals(".mot") || ext.Equals(".s19")))
                    os9.WriteBinary(outfile, infile, 0);                      // Motorola S
                else
                    os9.WriteBinary(outfile, infile);
            } else { 
                if (IsBinary(infile)) {                                       // バイナリ
                    os9.WriteBinary(outfile, infile);
                } else {                                                      // テキスト
                    if (IsS && IsMotorolaS(infile) &&
                        (ext.Equals("") || ext.Equals(".mot") || ext.Equals(".s19")))
                        os9.WriteBinary(outfile, infile, 0);                  // Motorola S
                    else {
                        os9.WriteText(outfile, FileUtility.ReadText(infile, Common.Encode.Encoding.ASCII));
                    }
                }
            }
            // Creation and last-write times are stored as strings in the current culture's format.
            // Attr then writes the changed entry back.
            DateTime created = File.GetCreationTime(infile);
            DateTime lastWrite = File.GetLastWriteTime(infile);
            // The entry was just written, so fl is expected to hold it at index 0.
            D77Os9.FileInfo [] fl = os9.Dir(outfile, 0, false);
            fl[0].CreateDate = created.ToString();
            fl[0].UpdateDate = lastWrite.ToString();
            os9.Attr(outfile, fl[0]);
            return ret;
        }
        // OS-9
        private static void MakDir(D77Os9 os9, String filename) {
            // The path is split on "/", and each directory between the leading slash and the file
            // name is created if Dir finds nothing under it. For "/cmds/sub/a.txt", names is ["",
            // "cmds", "sub", "a.txt"], so "/cmds" and then "/cmds/sub" are checked. A name like
            // "/a.txt" gives only 2 parts and creates nothing.
            String [] names = filename.Split(new Char[] {'/'});
            String dir = "";
            if (names.Length > 2) {
                for (Int32 i = 1; i < names.Length - 1; i ++) {
                    dir += "/" + names[i];
					if (os9.Dir(dir).Length == 0)
                        os9.MakDir(dir);
                }
            }
        }
        // CP/M
        private static Int32 Cpm() {
            // Same flow as Basic, except that /W reads only the top level of the host directory
            // and the target name is not moved when only two names are given.
            Int32 ret = 0;
            D77Cpm cpm = new D77Cpm(d77File, image);
            if (!IsW) {
                ret = _Cpm(cpm, inFile, outFile);
            } else {
                if (inFile.Equals(""))  inFile = outFile;
                if (inFile.EndsWith("\\")) inFile += "*";
                if (Path.GetDirectoryName(inFile).Equals("")) inFile = Path.Combine(".", inFile);
                // No SearchOption is passed, so subdirectories are not searched.
                foreach (String infile in Directory.GetFiles(Path.GetDirectoryName(inFile),
                        Path.GetFileName(inFile))) {
                    String outfile = GetOutFileName(infile);
                    ret = _Cpm(cpm, infile, outfile);
                    Console.WriteLine(String.Format("Imported '{0}' -> '{1}'", infile, outfile));
                    if (ret == -2) break;
                }
            }
            if (ret != -2)
                cpm.Write(d77File);
            return ret;
        }
        // CP/M
        private static Int32 _Cpm(D77Cpm cpm, String infile, String outfile) {
            // Erases any existing entry, then writes binary, Intel HEX or ASCII text. HEX
            // conversion, through WriteBinary with a third argument of 1, needs /H, a parseable
            // file, and an empty or .hex extension.
            Int32 ret = 0;
            String ext = Path.GetExtension(infile).ToLower();
            if (cpm.Dir(outfile).Length != 0) cpm.Era(outfile);

            if (IsB) {
                if (IsH && IsIntelHex(infile) && (ext.Equals("") || ext.Equals(".hex")))
                    cpm.WriteBinary(outfile, infile, 1);                      // Intel Hex format
                else
                    cpm.WriteBinary(outfile, infile);
                
            } else {
                if (IsBinary(infile)) {                                       // バイナリ
                    cpm.WriteBinary(outfile, infile);
                } else {                                                      // テキスト
                    if (IsH && IsIntelHex(infile) && (ext.Equals("") || ext.Equals(".hex")))
                        cpm.WriteBinary(outfile, infile, 1);                  // Intel Hex format
                    else {
                        cpm.WriteText(outfile, FileUtility.ReadText(infile, Common.Encode.Encoding.ASCII));
                    }
                }
            }
            return ret;
        }
        // FLEX
        private static Int32 Flex() {
            // Same single or /W flow as Cpm, with only the top level of the host directory read.
            Int32 ret = 0;
            D77Flex flex = new D77Flex(d77File, image);
            if (!IsW) {
                ret = _Flex(flex, inFile, outFile);
            } else {
                if (inFile.Equals(""))  inFile = outFile;
                if (inFile.EndsWith("\\")) inFile += "*";
                if (Path.GetDirectoryName(inFile).Equals("")) inFile = Path.Combine(".", inFile);
                foreach (String infile in Directory.GetFiles(Path.GetDirectoryName(inFile),
                        Path.GetFileName(inFile))) {
                    String outfile = GetOutFileName(infile);
                    ret = _Flex(flex, infile, outfile);
                    Console.WriteLine(String.Format("Imported '{0}' -> '{1}'", infile, outfile));
                    if (ret == -2) break;
                }
            }
            if (ret != -2)
                flex.Write(d77File);
            return ret;
        }
        // FLEX
        private static Int32 _Flex(D77Flex flex, String infile, String outfile) {
            // After any existing entry is deleted, the file is written as binary (with /B or when
            // it contains a zero byte) or as ASCII text.
            Int32 ret = 0;
            if (flex.Cat(outfile).Length != 0) flex.Delete(outfile);

            if (IsB) {                                                        // バイナリ
                flex.WriteBinary(outfile, infile);
            } else { 
                if (IsBinary(infile)) {                                       // バイナリ
                    flex.WriteBinary(outfile, infile);
                } else {                                                      // テキスト
                    flex.WriteText(outfile, FileUtility.ReadText(infile, Common.Encode.Encoding.ASCII));
                }
            }
            // FLEX keeps one date here, so the host's last-write time is stored as the creation
            // date through Prot.
            DateTime lastWrite = File.GetLastWriteTime(infile);
            D77Flex.FileInfo [] fl = flex.Cat(outfile);
            fl[0].CreateDate = lastWrite.ToString();
            flex.Prot(outfile, fl[0]);
            return ret;
        }
        // MS-DOS
        private static Int32 Dos() {
            // Same flow as Os9, with backslash-separated targets under the MS-DOS root "\".
            Int32 ret = 0;
            D77Dos dos = new D77Dos(d77File, image);
            if (!IsW) {
                ret = _Dos(dos, inFile, outFile);
            } else {
                if (inFile.Equals(""))  {
                    inFile = outFile;
                    outFile = "\\";
                }
                // A bare directory becomes dir\*.*, matching every file in it.
                if (inFile.EndsWith("\\")) inFile += "*.*";
                if (Path.GetDirectoryName(inFile).Equals("")) inFile = Path.Combine(".", inFile);
                if (!outFile.EndsWith("\\")) outFile += "\\";
                String dir = Path.GetDirectoryName(inFile);
                foreach (String infile in Directory.GetFiles(Path.GetDirectoryName(inFile),
                        Path.GetFileName(inFile), SearchOption.AllDirectories)) {
                    // Example: with target "\DATA\", dir "c:\in" and host file "c:\in\x\b.txt",
                    // the remainder "\x" becomes "\x\" and then "x\", so the target is
                    // "\DATA\x\b.txt".
                    String outfile = outFile + (Path.GetDirectoryName(infile).Substring(dir.Length) + "\\").Substring(1) + DelExtension(infile);
                    ret = _Dos(dos, infile, outfile);
                    Console.WriteLine(String.Format("Imported '{0}' -> '{1}'", infile, outfile));
                    if (ret == -2) break;
                }
            }
            if (ret != -2)
                dos.Write(d77File);
            return ret;
        }
        // MS-DOS
        private static Int32 _Dos(D77Dos dos, String infile, String outfile) {
            // Creates parent directories, deletes any existing entry, writes binary or text, and
            // then stamps the host's last-write time on the entry.
            Int32 ret = 0;
            String ext = Path.GetExtension(infile).ToLower();
            
            DosMakDir(dos, outfile);
            if (dos.Dir(outfile).Length != 0) dos.Del(outfile);
            if (IsB) dos.WriteBinary(outfile, infile);                      // バイナリ
            else {
                if (IsBinary(infile)) {                                     // バイナリ
                    dos.WriteBinary(outfile, infile);
                } else {                                                    // テキスト
                    // MS-DOS text is read as Shift_JIS, while the other systems read ASCII.
                    dos.WriteText(outfile, FileUtility.ReadText(infile, Common.Encode.Encoding.SJIS));
                }
            }
            DateTime lastWrite = File.GetLastWriteTime(infile);
            D77Dos.FileInfo [] fl = dos.Dir(outfile, 0, false);
            fl[0].UpdateDate = lastWrite.ToString();
            dos.Attr(outfile, fl[0]);
            return ret;
        }
        // MS-DOS
        private static void DosMakDir(D77Dos dos, String filename) {
            // Works like MakDir with backslashes. For "\A\B\f.txt", "\A" and then "\A\B" are
            // created if they are missing.
            String [] names = filename.Split(new Char[] {'\\'});
            String dir = "";
            if (names.Length > 2) {
                for (Int32 i = 1; i < names.Length - 1; i ++) {
                    dir += "\\" + names[i];
					if (dos.Dir(dir).Length == 0)
                        dos.MkDir(dir);
                }
            }

        }
        #endregion

        #region 関数群
        // 行番号変換
        private static String[] ModifyLineNumber(String[] text){
            // Start and increment come from the StartLineNumber and Increment settings. A setting
            // that is missing or not a number throws inside its try, and the default of 1 is kept.
            Int32 start = 1;
            Int32 incr  = 1;
            try {
                start = Int32.Parse(ConfigurationManager.AppSettings["StartLineNumber"]);
            } catch { }
            try {
                incr  = Int32.Parse(ConfigurationManager.AppSettings["Increment"]);
            } catch { }
            // Without /N or /-N, or for an empty file, the lines are returned unchanged.
            if (text.Length == 0 || (!IsN && ! IsRN)) return text;

            // Only the first line decides whether the text is numbered, by matching digits,
            // whitespace and an apostrophe, as in "10 'PRINT".
            Boolean hasLineNumber = Regex.IsMatch(text[0], @"^[0-9]+\s+'");
            Boolean allNumbered = true;
            // Blank lines are ignored when checking whether every line is numbered.
            foreach (String s in text) {
                if (s.Equals("")) continue;
                if (!Regex.IsMatch(s, @"^[0-9]+\s+'")) {
                    allNumbered = false;
                    break;
                }
            }
            for (Int32 i = 0; i < text.Length; i ++) {
                if (hasLineNumber) {
                    // When the first line is numbered, /-N strips everything up to and including
                    // the first apostrophe, but only if every non-blank line matches. Otherwise
                    // nothing changes, and /N adds nothing either. A blank line stays blank,
                    // because IndexOf gives -1 and Substring(0) keeps it whole.
                    if (IsRN && allNumbered) text[i] = text[i].Substring(text[i].IndexOf("'") + 1);
                    continue;
                }
                if (IsN) {
                    // Unnumbered text gets "n '" in front of each line, blank lines included. With
                    // start 10 and increment 10, the lines become "10 '...", "20 '..." and so on.
                    // The array is changed in place.
                    text[i] = start.ToString() + " '" + text[i];
                    start += incr;
                }
            }
            return text;
        }
        // outfileを作る
        private static String GetOutFileName(String path) {
            // Example: with /-E, "c:\in\DATA＊1.bin" becomes "DATA*1", because the full-width
            // asterisk is mapped back to "*".
            return UnEscapeForbiddenChar(DelExtension(path));
        }

        // 属性取得
        private static String GetBasicAttr(Byte bsc, Byte bin, Byte seq) {
            // Example: type 2, binary flag 0, sequential flag 0 gives "2 B S". Any nonzero flag
            // prints "A" or "R" instead.
            return bsc.ToString() + " " + ((bin == 0) ? "B" : "A") + " " + ((seq == 0) ? "S" : "R");
        }

        // LFNをエスケープ
        private static String UnEscapeForbiddenChar(String s) {
            // Each of the nine full-width characters is replaced with the ASCII character at the
            // same index in forbiddenChars.
            for (Int32 i = 0; i < escapeString.Length; i ++)
                s = s.Replace(escapeString.Substring(i, 1), forbiddenChars[i].ToString());
            return s;
        }
        // ファイル名の拡張子を除く
        private static String DelExtension(String path) {
            // Both branches drop the directory part, and /-E also drops the extension.
            if (IsRE)
                path = Path.GetFileNameWithoutExtension(path);
            else
                path = Path.GetFileName(path);
            return path;
        }
        // バイナリ判定
        private static Boolean IsBinary(String path) {
            // The whole file is read, and a single zero byte anywhere makes it binary. An empty
            // file counts as text.
            if (File.ReadAllBytes(path).Contains((Byte)0)) return true;
            return false;
        }

        // バイト数
        public static Int32 LenB(String text) {
            // Counts the bytes the text takes in Shift_JIS, where full-width characters take two.
            // The /L listing uses this to pad names to display width.
            return Encoding.GetEncoding("Shift_JIS").GetByteCount(text);
        }
        // Motorola Sフォーマットかどうか
        private static Boolean IsMotorolaS(String path) {
            // Any exception from parsing the file as S-records means it is not one. The parsed
            // values are discarded, and the file is parsed again when it is written.
            try {
                Int32 s = 0;
                Int32 e = 0;
                String d = "";
                FileUtility.ReadMotorolaS(path, ref s, ref e, ref d);
            } catch {
                return false;
            }
            return true;
        }
        // Intel Hex Formatかどうか
        private static Boolean IsIntelHex(String path) {
            // Same test for Intel HEX: any parse exception gives false.
            try {
                Int32 s = 0;
                Int32 e = 0;
                FileUtility.ReadIntelHex(path, ref s, ref e);
            } catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the text to the console and returns true.
        /// </summary>
        private static Boolean SendMessage(String text) {
            Console.WriteLine(text);
            return true;
        }
        #endregion
    }
}
