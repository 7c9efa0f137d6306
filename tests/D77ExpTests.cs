/*
 * Runs the D77EXP.exe and D77IMP.exe console tools as separate processes, under mono on Unix, and
 * checks their output, exit codes and written files. D77Console builds a test image for each OS
 * through the library and is also used by the import tests. D77ExpTests covers help, listing
 * several images in one file, and export by name or wildcard. It also covers raw, Motorola S and
 * Intel HEX output, line numbers, F-BASIC files and error messages. Each test works in its own new
 * temporary directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Common;
using D77Library;
using Xunit;

namespace D77Tests
{
    /// <summary>
    /// D77EXP.exe / D77IMP.exe を利用者と同じく mono で起動し、テスト用イメージを作る
    /// </summary>
    internal static class D77Console
    {
        /// <summary>
        /// Make writes these two lines and these six bytes into each image, and the tests compare
        /// exported files against them.
        /// </summary>
        internal static readonly string[] Text = { "hello", "world" };
        internal static readonly byte[] Bin = { 0x01, 0x02, 0x00, 0x03, 0x04, 0xff };

        internal static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "d77con_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static (int rc, string output) Run(string exe, string dir, params string[] args)
        {
            // The tools are looked for beside the test assembly, so they must be in its output
            // directory.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
            // Each argument is wrapped in double quotes, so a path with spaces stays one argument.
            string prms = string.Join(" ", args.Select(a => "\"" + a + "\""));
            bool unix = Environment.OSVersion.Platform == PlatformID.Unix;
            // On Unix the program started is mono, with the tool path as its first argument.
            // Elsewhere the tool is started directly.
            ProcessStartInfo psi = new ProcessStartInfo(unix ? "mono" : path, unix ? "\"" + path + "\" " + prms : prms)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process p = Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, so a tool that fills the
                // pipe buffer cannot block while the test waits.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // Unix passes on only the low eight bits of an exit code, so -2 arrives as 254.
                // Mapping it back lets the tests expect -2 on every platform.
                return (p.ExitCode == 254 ? -2 : p.ExitCode, output);
            }
        }

        /// <summary>
        /// テキスト "hello","world" とバイナリを書いたイメージを作り、その名前を返す
        /// </summary>
        internal static (string text, string bin) Make(string d77, string os)
        {
            // Each case returns the text and binary paths inside the image, in that OS's own path
            // form, ready to be passed on the command line.
            switch (os)
            {
                case "OS9":
                    // OS-9 and DOS images get nested directories so that subdirectories are
                    // exercised. CP/M and FLEX images stay flat.
                    D77Os9 os9 = new D77Os9((byte)0);
                    os9.MakDir("/DIR");
                    os9.MakDir("/DIR/SUB");
                    os9.WriteText("/DIR/SUB/HELLO", Text);
                    os9.WriteBinary("/DIR/BIN", Bin);
                    os9.Write(d77);
                    return ("/DIR/SUB/HELLO", "/DIR/BIN");
                case "CPM":
                    D77Cpm cpm = new D77Cpm((byte)0);
                    cpm.WriteText("HELLO.TXT", Text);
                    cpm.WriteBinary("BIN.DAT", Bin);
                    cpm.Write(d77);
                    return ("HELLO.TXT", "BIN.DAT");
                case "FLEX":
                    D77Flex flex = new D77Flex((byte)0);
                    flex.WriteText("HELLO.TXT", Text);
                    flex.WriteBinary("BIN.DAT", Bin);
                    flex.Write(d77);
                    return ("HELLO.TXT", "BIN.DAT");
                default:
                    // Any other value, DOS included, builds a disk of type 0x11 rather than 0 like
                    // the others.
                    D77Dos dos = new D77Dos((byte)0x11);
                    dos.MkDir("\\DIR");
                    dos.MkDir("\\DIR\\SUB");
                    dos.WriteText("\\DIR\\SUB\\HELLO.TXT", Text);
                    dos.WriteBinary("\\DIR\\BIN.DAT", Bin);
                    dos.Write(d77);
                    return ("\\DIR\\SUB\\HELLO.TXT", "\\DIR\\BIN.DAT");
            }
        }

        /// <summary>
        /// 空のディスク (OS ごと)
        /// </summary>
        internal static D77Base New(string os)
        {
            switch (os)
            {
                case "OS9": return new D77Os9((byte)0);
                case "CPM": return new D77Cpm((byte)0);
                case "FLEX": return new D77Flex((byte)0);
                case "FBASIC": return new D77Basic((byte)0);
                default: return new D77Dos((byte)0x11);
            }
        }

        internal static void MakeUnformat(string d77)
        {
            // A zero-filled image in which only bytes 0x1c and 0x1d are set, to 0xb0 and 0x02. The
            // error tests expect the tools to report it as not formatted.
            byte[] buf = new byte[0x2b0];
            buf[0x1c] = 0xb0;
            buf[0x1d] = 0x02;
            File.WriteAllBytes(d77, buf);
        }
    }

    public class D77ExpTests
    {
        private static (int rc, string output) Exp(string dir, params string[] args)
        {
            return D77Console.Run("D77EXP.exe", dir, args);
        }

        [Fact]
        public void HelpIsShownWithoutArguments()
        {
            var r = Exp(D77Console.NewDir());
            Assert.Equal(0, r.rc);
            Assert.Contains("D77EXP d77file [file-in-image] [output-file]", r.output);
            Assert.Contains("/L     : List the disk images", r.output);
        }

        [Fact]
        public void ListsImagesAndSelectsImageN()
        {
            string dir = D77Console.NewDir();
            string d77 = Path.Combine(dir, "two.d77");
            new D77Cpm((byte)0).Write(d77);
            // Merge adds a second image to the file that Write created, so it holds a CP/M image
            // at index 0 and an OS-9 image at index 1.
            new D77Os9((byte)0x10).Merge(d77);

            var r = Exp(dir, "two.d77", "/L");
            Assert.Contains("'two.d77' has 2 disk images.", r.output);
            // The pattern fixes the listing columns: index, name, 2D or 2DD, a number with
            // thousands separators, OFF, and the detected OS.
            Assert.Matches(@" 0\.New Disk +2D +348,848 +OFF +CP/M", r.output);
            Assert.Matches(@" 1\.New Disk +2DD +697,008 +OFF +OS-9", r.output);

            r = Exp(dir, "two.d77", "/F", "/1");
            Assert.Contains("segments", r.output);
        }

        [Theory]
        [InlineData("OS9")]
        [InlineData("CPM")]
        [InlineData("FLEX")]
        [InlineData("DOS")]
        public void ListsAndExportsTextAndBinary(string os)
        {
            string dir = D77Console.NewDir();
            var names = D77Console.Make(Path.Combine(dir, "a.d77"), os);
            Directory.CreateDirectory(Path.Combine(dir, "out", "1"));

            var r = Exp(dir, "a.d77", "/F");
            Assert.Equal(0, r.rc);
            // The binary path is split on both / and \ so the same check works for OS-9 and DOS
            // names.
            Assert.Contains(names.bin.Split('/', '\\').Last(), r.output);

            // 出力パス中の "/1" はイメージ番号ではない
            r = Exp(dir, "a.d77", names.text, "out/1/hello");
            Assert.Contains("Completed normally.", r.output);
            Assert.Equal(D77Console.Text, File.ReadAllLines(Path.Combine(dir, "out", "1", "hello")));

            r = Exp(dir, "a.d77", names.bin, "out/1/bin");
            Assert.Equal(0, r.rc);
            // Only the first six bytes are compared, so an exported file longer than Bin still
            // passes.
            Assert.Equal(D77Console.Bin, File.ReadAllBytes(Path.Combine(dir, "out", "1", "bin")).Take(6));
        }

        [Fact]
        public void ExportsRawMotorolaSAndIntelHex()
        {
            string dir = D77Console.NewDir();
            D77Console.Make(Path.Combine(dir, "os9.d77"), "OS9");
            D77Console.Make(Path.Combine(dir, "cpm.d77"), "CPM");
            int s = 0, e = 0;
            string h = "";

            Exp(dir, "os9.d77", "/DIR/SUB/HELLO", "raw", "/B");
            // /B writes the stored bytes unchanged, and here each stored line ends with a single
            // CR instead of the host line ending.
            Assert.Equal("hello\rworld\r", File.ReadAllText(Path.Combine(dir, "raw")));

            Exp(dir, "os9.d77", "/DIR/BIN", "bin.mot", "/S");
            // ReadMotorolaS and ReadIntelHex fill s, e and h by reference. Only the returned data
            // is checked here.
            Assert.Equal(D77Console.Bin, FileUtility.ReadMotorolaS(Path.Combine(dir, "bin.mot"), ref s, ref e, ref h));

            Exp(dir, "cpm.d77", "BIN.DAT", "bin.hex", "/H");
            Assert.Equal(D77Console.Bin, FileUtility.ReadIntelHex(Path.Combine(dir, "bin.hex"), ref s, ref e).Take(6));
        }

        [Fact]
        public void AddsAndRemovesLineNumbers()
        {
            string dir = D77Console.NewDir();
            D77Os9 os9 = new D77Os9((byte)0);
            os9.WriteText("/PLAIN", D77Console.Text);
            os9.WriteText("/NUMBERED", new[] { "10 'hello", "20 'world" });
            os9.Write(Path.Combine(dir, "a.d77"));

            // /N numbers plain lines from 1 in steps of 1 and puts an apostrophe before the text.
            // /-N removes a leading number and apostrophe, so the numbered file comes back as the
            // plain lines.
            Exp(dir, "a.d77", "/PLAIN", "n.txt", "/N");
            Assert.Equal(new[] { "1 'hello", "2 'world" }, File.ReadAllLines(Path.Combine(dir, "n.txt")));

            Exp(dir, "a.d77", "/NUMBERED", "rn.txt", "/-N");
            Assert.Equal(D77Console.Text, File.ReadAllLines(Path.Combine(dir, "rn.txt")));
        }

        [Theory]
        [InlineData("OS9", "/DIR/*", "/DIR", "SUB/HELLO.txt", "BIN.bin")]
        [InlineData("DOS", "\\DIR\\*.*", "\\DIR", "SUB/HELLO.TXT.txt", "BIN.DAT.bin")]
        [InlineData("CPM", "*", null, "HELLO.TXT.txt", "BIN.DAT.bin")]
        [InlineData("FLEX", "*.*", null, "HELLO.TXT.txt", "BIN.DAT.bin")]
        public void ExportsByWildcardWithExtensions(string os, string pattern, string target, string text, string bin)
        {
            string dir = D77Console.NewDir();
            string out1 = Path.Combine(dir, "out"), out2 = Path.Combine(dir, "out2");
            D77Console.Make(Path.Combine(dir, "a.d77"), os);
            Directory.CreateDirectory(out1);
            Directory.CreateDirectory(out2);

            // With /W and /E the subdirectory is exported as a host directory and each file gets
            // .txt or .bin. The suffix is added even when the name already has an extension, as in
            // HELLO.TXT.txt.
            var r = Exp(dir, "a.d77", pattern, "out", "/W", "/E");
            Assert.Contains("Completed normally.", r.output);
            Assert.Equal(D77Console.Text, File.ReadAllLines(Path.Combine(out1, text)));
            Assert.Equal(D77Console.Bin, File.ReadAllBytes(Path.Combine(out1, bin)).Take(6));

            // インポートして再びエクスポートしても、どのファイルも変わらない
            D77Console.Run("D77IMP.exe", out1, new[] { "../a.d77", target, "*", "/W", "/-E" }.Where(a => a != null).ToArray());
            Exp(dir, "a.d77", pattern, "out2", "/W", "/E");
            // Each file of the first export must match, byte for byte, the file at the same
            // relative path in the second, so import followed by export loses nothing.
            foreach (string f in Directory.GetFiles(out1, "*", SearchOption.AllDirectories))
                Assert.Equal(File.ReadAllBytes(f), File.ReadAllBytes(Path.Combine(out2, f.Substring(out1.Length + 1))));
        }

        [Fact]
        public void ExportsFbasicProgramDataAndMachineCode()
        {
            string dir = D77Console.NewDir();
            string[] prog = { "10 PRINT \"HI\"", "20 END" };
            D77Basic bas = new D77Basic((byte)0);
            bas.Save("PROG", prog, true);
            bas.Save("DATA", D77Console.Text, false);
            bas.Savem("MC", D77Console.Bin, 0x1000);
            bas.Write(Path.Combine(dir, "a.d77"));
            Directory.CreateDirectory(Path.Combine(dir, "out"));
            int s = 0, e = 0;
            string h = "";

            // The listing shows MC as 2, B and S, then 1, then start, end and entry in hex. Six
            // bytes from 0x1000 end at 0x1005.
            Assert.Matches(@"MC +2 B S +1  1000  1005  1000", Exp(dir, "a.d77", "/F").output);

            // Without an option the program is written as plain text lines, and machine code as
            // Motorola S-records that keep the 0x1000 start.
            Exp(dir, "a.d77", "PROG", "prog.bas");
            Assert.Equal(prog, File.ReadAllLines(Path.Combine(dir, "prog.bas")));

            Exp(dir, "a.d77", "MC", "mc.mot");
            Assert.Equal(D77Console.Bin, FileUtility.ReadMotorolaS(Path.Combine(dir, "mc.mot"), ref s, ref e, ref h));
            Assert.Equal(0x1000, s);

            Exp(dir, "a.d77", "MC", "mc.bin", "/B");
            // With /B the file starts with five bytes that are not the code. Among them are 0x06
            // and 0x10, 0x00, matching the six-byte length of Bin and the 0x1000 given to Savem.
            Assert.Equal(new byte[] { 0x00, 0x00, 0x06, 0x10, 0x00 }, File.ReadAllBytes(Path.Combine(dir, "mc.bin")).Take(5));

            Exp(dir, "a.d77", "DATA", "n.txt", "/N");
            Assert.Equal(new[] { "1 'hello", "2 'world" }, File.ReadAllLines(Path.Combine(dir, "n.txt")));

            // With /E each F-BASIC file gets an extension by type: .txt for data, .mot for machine
            // code and .bas for the program. Names are sorted ordinally so the check does not
            // depend on directory order.
            Exp(dir, "a.d77", "*", "out", "/W", "/E");
            Assert.Equal(new[] { "DATA.txt", "MC.mot", "PROG.bas" },
                Directory.GetFiles(Path.Combine(dir, "out")).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
        }

        [Theory]
        [InlineData("nofile", "File 'X' not found.")]
        [InlineData("missing", "Could not find")]
        [InlineData("unformat", "The disk image is not formatted.")]
        [InlineData("unknown", "Unknown disk format.")]
        [InlineData("toomany", "Syntax error")]
        public void ReportsErrors(string kind, string message)
        {
            string dir = D77Console.NewDir();
            string d77 = Path.Combine(dir, "a.d77");
            // Each kind prepares a different image: no file at all (missing and toomany), the zero
            // image, a blank disk of unknown format, or an empty F-BASIC disk that lacks X.
            if (kind == "unformat") D77Console.MakeUnformat(d77);
            if (kind == "unknown") new D77Base((byte)0).Write(d77);
            if (kind == "nofile") new D77Basic((byte)0).Write(d77);

            // Three names after the image are one more argument than the tool accepts.
            var r = kind == "toomany" ? Exp(dir, "a.d77", "X", "y", "z") : Exp(dir, "a.d77", "X", "y");
            Assert.Equal(-2, r.rc);
            Assert.Contains(message, r.output);
        }
    }
}
