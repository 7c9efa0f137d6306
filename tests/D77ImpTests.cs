/*
 * Checks D77IMP.exe by running it through D77Console.Run against fresh images of each OS, then
 * reading the results back through the library. ReadText and ReadBinary pick the matching class
 * and call for each OS name. Tests cover help, image listing, import by name and by wildcard, and
 * replacing an existing file. They also cover Motorola S and Intel HEX input, F-BASIC programs,
 * machine code and line numbers, and error messages. Imported files are also exported again
 * through D77EXP.exe.
 */
using System.IO;
using System.Linq;
using Common;
using D77Library;
using Xunit;

namespace D77Tests
{
    public class D77ImpTests
    {
        private static (int rc, string output) Imp(string dir, params string[] args)
        {
            return D77Console.Run("D77IMP.exe", dir, args);
        }

        private static string[] ReadText(string d77, string os, string name)
        {
            // Any name not listed, DOS included, is read as a DOS disk, and only that call passes
            // true as the second argument.
            switch (os)
            {
                case "OS9": return new D77Os9(d77, 0).ReadText(name, false);
                case "CPM": return new D77Cpm(d77, 0).ReadText(name, false);
                case "FLEX": return new D77Flex(d77, 0).ReadText(name, false);
                case "FBASIC": return new D77Basic(d77, 0).Load(name, false);
                default: return new D77Dos(d77, 0).ReadText(name, true);
            }
        }

        private static byte[] ReadBinary(string d77, string os, string name)
        {
            switch (os)
            {
                case "OS9": return new D77Os9(d77, 0).ReadBinary(name);
                case "CPM": return new D77Cpm(d77, 0).ReadBinary(name);
                case "FLEX": return new D77Flex(d77, 0).ReadBinary(name);
                case "FBASIC": return new D77Basic(d77, 0).LoadBinary(name);
                default: return new D77Dos(d77, 0).ReadBinary(name);
            }
        }

        /// <summary>
        /// ホスト側のテキスト "hello","world" とバイナリを作る
        /// </summary>
        private static string HostFiles()
        {
            string dir = D77Console.NewDir();
            // WriteAllLines ends lines with Environment.NewLine, which differs between Windows and
            // Unix, so the import checks run over whichever line ending the host uses.
            File.WriteAllLines(Path.Combine(dir, "HELLO.TXT"), D77Console.Text);
            File.WriteAllBytes(Path.Combine(dir, "BIN.DAT"), D77Console.Bin);
            return dir;
        }

        [Fact]
        public void HelpIsShownWithQuestionMark()
        {
            var r = Imp(D77Console.NewDir(), "/?");
            Assert.Equal(0, r.rc);
            Assert.Contains("D77IMP d77file [file-in-image] [input-file]", r.output);
            Assert.Contains("/-E    : Remove the extension", r.output);
        }

        [Fact]
        public void ListsImagesAndFilesOfImageN()
        {
            string dir = D77Console.NewDir();
            string d77 = Path.Combine(dir, "two.d77");
            // Image 0 is a blank D77Base listed as Unknown, and Merge appends a FLEX image as
            // image 1.
            new D77Base((byte)0).Write(d77);
            D77Flex flex = new D77Flex((byte)0);
            flex.WriteText("HELLO.TXT", D77Console.Text);
            flex.WriteBinary("BIN.DAT", D77Console.Bin);
            flex.Merge(d77);

            var r = Imp(dir, "two.d77", "/L");
            Assert.Matches(@" 0\.New Disk +2D +348,848 +OFF +Unknown", r.output);
            Assert.Matches(@" 1\.New Disk +2D +348,848 +OFF +FLEX", r.output);

            // The pattern filters the /F listing of image 1, so only HELLO.TXT appears and the
            // count reads one file.
            r = Imp(dir, "two.d77", "*.TXT", "/F", "/1");
            Assert.Contains("HELLO.TXT", r.output);
            Assert.DoesNotContain("BIN.DAT", r.output);
            Assert.Contains("1 file", r.output);
        }

        [Theory]
        [InlineData("FBASIC", "HELLO", "BIN")]
        [InlineData("OS9", "/NEW/SUB/HELLO", "/BIN")]
        [InlineData("CPM", "HELLO.TXT", "BIN.DAT")]
        [InlineData("FLEX", "HELLO.TXT", "BIN.DAT")]
        [InlineData("DOS", "\\NEW\\SUB\\HELLO.TXT", "\\BIN.DAT")]
        public void ImportsTextAndBinaryReplacingSameName(string os, string text, string bin)
        {
            string dir = HostFiles();
            // For OS-9 and DOS the text path names directories absent from the new disk, and the
            // import is still expected to succeed.
            D77Console.New(os).Write(Path.Combine(dir, "a.d77"));

            // The text name is first filled with BIN.DAT, then imported again from HELLO.TXT. The
            // second import must therefore replace an existing file, and the read-back must show
            // the text.
            Imp(dir, "a.d77", text, "BIN.DAT");
            var r = Imp(dir, "a.d77", text, "HELLO.TXT");
            Assert.Contains("Completed normally.", r.output);
            r = Imp(dir, "a.d77", bin, "BIN.DAT");
            Assert.Equal(0, r.rc);

            string d77 = Path.Combine(dir, "a.d77");
            Assert.Equal(D77Console.Text, ReadText(d77, os, text));
            // Only the first six bytes are compared, so a read-back longer than Bin still passes.
            Assert.Equal(D77Console.Bin, ReadBinary(d77, os, bin).Take(6));
            // After the replacements, no file in the listing may show "Not open".
            Assert.DoesNotContain("Not open", Imp(dir, "a.d77", "/F").output);
        }

        [Fact]
        public void ImportsMotorolaSAndIntelHex()
        {
            string dir = D77Console.NewDir();
            // The S-record file is written with addresses 0 and an empty header, the HEX file at
            // 0x100. Both must import as the bytes of Bin.
            FileUtility.WriteMotorolaS(Path.Combine(dir, "BIN.MOT"), D77Console.Bin, 0, 0, "");
            FileUtility.WriteIntelHex(Path.Combine(dir, "BIN.HEX"), D77Console.Bin, 0x100, 0x100);
            new D77Os9((byte)0).Write(Path.Combine(dir, "os9.d77"));
            new D77Cpm((byte)0).Write(Path.Combine(dir, "cpm.d77"));

            Imp(dir, "os9.d77", "/BIN", "BIN.MOT", "/S");
            Assert.Equal(D77Console.Bin, ReadBinary(Path.Combine(dir, "os9.d77"), "OS9", "/BIN"));

            Imp(dir, "cpm.d77", "BIN.COM", "BIN.HEX", "/H");
            Assert.Equal(D77Console.Bin, ReadBinary(Path.Combine(dir, "cpm.d77"), "CPM", "BIN.COM").Take(6));
        }

        [Theory]
        [InlineData("FBASIC", "/-E", "HELLO", "BIN")]
        [InlineData("OS9", "/-E", "/HELLO", "/SUB/BIN")]
        [InlineData("DOS", "/W", "\\HELLO.TXT", "\\SUB\\BIN.DAT")]
        [InlineData("CPM", "/W", "HELLO.TXT", null)]
        [InlineData("FLEX", "/W", "HELLO.TXT", null)]
        public void ImportsByBareWildcard(string os, string option, string text, string bin)
        {
            string dir = D77Console.NewDir();
            string src = Path.Combine(dir, "src");
            Directory.CreateDirectory(Path.Combine(src, "SUB"));
            File.WriteAllLines(Path.Combine(src, "HELLO.TXT"), D77Console.Text);
            File.WriteAllBytes(Path.Combine(src, "SUB", "BIN.DAT"), D77Console.Bin);
            string d77 = Path.Combine(dir, "a.d77");
            D77Console.New(os).Write(d77);

            // The tool runs inside src with the image at ../a.d77 and a bare * under /W, taking
            // SUB as well. F-BASIC and OS-9 add /-E so HELLO.TXT arrives as HELLO; the others
            // repeat /W.
            var r = Imp(src, "../a.d77", "*", "/W", option);
            Assert.Contains("Completed normally.", r.output);
            Assert.Equal(D77Console.Text, ReadText(d77, os, text));
            // For CP/M and FLEX bin is null, and only the text file is checked.
            if (bin != null)
            {
                Assert.Equal(D77Console.Bin, ReadBinary(d77, os, bin).Take(6));
            }
        }

        [Theory]
        [InlineData("missing", "Could not find")]
        [InlineData("unformat", "The disk image is not formatted.")]
        [InlineData("unknown", "Unknown disk format.")]
        [InlineData("toomany", "Syntax error")]
        public void ReportsErrors(string kind, string message)
        {
            string dir = HostFiles();
            string d77 = Path.Combine(dir, "a.d77");
            if (kind == "unformat") D77Console.MakeUnformat(d77);
            if (kind == "unknown") new D77Base((byte)0).Write(d77);

            // HELLO.TXT exists in the directory, so each failure comes from the image or from the
            // extra argument, not from the input file.
            var r = kind == "toomany" ? Imp(dir, "a.d77", "X", "HELLO.TXT", "z") : Imp(dir, "a.d77", "X", "HELLO.TXT");
            Assert.Equal(-2, r.rc);
            Assert.Contains(message, r.output);
        }

        [Theory]
        [InlineData("FBASIC", "HELLO", null)]
        [InlineData("OS9", "/HELLO", "/BIN")]
        [InlineData("DOS", "\\HELLO.TXT", "\\BIN.DAT")]
        public void ImportedFileExportsBackTheSame(string os, string text, string bin)
        {
            string dir = HostFiles();
            // FBASIC passes no binary name, so for it only the text is imported and exported back.
            D77Console.New(os).Write(Path.Combine(dir, "a.d77"));

            Imp(dir, "a.d77", text, "HELLO.TXT");
            D77Console.Run("D77EXP.exe", dir, "a.d77", text, "hello.out");
            Assert.Equal(D77Console.Text, File.ReadAllLines(Path.Combine(dir, "hello.out")));

            if (bin != null)
            {
                Imp(dir, "a.d77", bin, "BIN.DAT");
                D77Console.Run("D77EXP.exe", dir, "a.d77", bin, "bin.out");
                // Here the binary must come back exactly, with no extra bytes, unlike the Take(6)
                // checks elsewhere.
                Assert.Equal(D77Console.Bin, File.ReadAllBytes(Path.Combine(dir, "bin.out")));
            }
        }

        [Fact]
        public void ImportsFbasicProgramMachineCodeAndLineNumbers()
        {
            string dir = HostFiles();
            string d77 = Path.Combine(dir, "a.d77");
            string[] prog = { "10 PRINT \"HI\"", "20 END" };
            File.WriteAllLines(Path.Combine(dir, "PROG.BAS"), prog);
            File.WriteAllLines(Path.Combine(dir, "NUM.TXT"), new[] { "10 'hello", "20 'world" });
            FileUtility.WriteMotorolaS(Path.Combine(dir, "MC.MOT"), D77Console.Bin, 0x1000, 0x1000, "MC");
            new D77Basic((byte)0).Write(d77);

            // PROG.BAS ends up as file type 0 and MC.MOT as machine code starting at 0x1000.
            // HELLO.TXT with /N becomes type 1 with lines numbered from 1, and NUM.TXT with /-N
            // loses its numbers.
            Imp(dir, "a.d77", "PROG", "PROG.BAS");
            Imp(dir, "a.d77", "MC", "MC.MOT");
            Imp(dir, "a.d77", "ADD", "HELLO.TXT", "/N");
            Imp(dir, "a.d77", "DEL", "NUM.TXT", "/-N");

            D77Basic bas = new D77Basic(d77, 0);
            Assert.Equal(0, bas.Files("PROG")[0].FileType);
            Assert.Equal(prog, bas.Load("PROG", false));
            Assert.Equal(D77Console.Bin, bas.Loadm("MC"));
            Assert.Equal(0x1000, bas.StartAddr);
            Assert.Equal(1, bas.Files("ADD")[0].FileType);
            Assert.Equal(new[] { "1 'hello", "2 'world" }, bas.Load("ADD", false));
            Assert.Equal(D77Console.Text, bas.Load("DEL", false));
        }
    }
}
