using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using Common;

namespace D77Library
{
    // SKELETON: signatures only; bodies are being written (issue 4).
    public class D77Basic : D77Base
    {
        public D77Basic() : base() { Format(); }
        public D77Basic(byte diskType) : base(diskType) { Format(); }
        public D77Basic(string filePath) : base(filePath) { }
        public D77Basic(string filePath, int imageNo) : base(filePath, imageNo) { }
        protected D77Basic(D77Basic other) : base(other) { }
        public override object Clone() { return new D77Basic(this); }

        public static implicit operator D77Os9(D77Basic basic)
        {
            D77Os9 os9 = new D77Os9();
            os9.FileBuf = basic.FileBuf;
            os9.CurrentImage = basic.CurrentImage;
            return os9;
        }

        public static implicit operator D77Cpm(D77Basic basic)
        {
            D77Cpm cpm = new D77Cpm();
            cpm.FileBuf = basic.FileBuf;
            cpm.CurrentImage = basic.CurrentImage;
            return cpm;
        }

        public static implicit operator D77Flex(D77Basic basic)
        {
            D77Flex flex = new D77Flex();
            flex.FileBuf = basic.FileBuf;
            flex.CurrentImage = basic.CurrentImage;
            return flex;
        }

        public static implicit operator D77Dos(D77Basic basic)
        {
            D77Dos dos = new D77Dos();
            dos.FileBuf = basic.FileBuf;
            dos.CurrentImage = basic.CurrentImage;
            return dos;
        }

        public bool EnableV34Code { get; set; }
        public short StartAddr { get; private set; }
        public short EndAddr { get; private set; }
        public short EntryAddr { get; private set; }
        public int TotalClusters { get { throw new NotImplementedException(); } }
        public int SectorsPerCluster { get { throw new NotImplementedException(); } }

        public override void Format() { base.Format(); }

        public FileInfo[] Files() { return Files("*"); }
        public FileInfo[] Files(string fileName) { throw new NotImplementedException(); }
        public string[] Load(string fileName, bool kanji) { throw new NotImplementedException(); }
        public void Load(string fileName, string textFile) { throw new NotImplementedException(); }
        public void Save(string fileName, string[] text, bool isBasic) { throw new NotImplementedException(); }
        public void Save(string fileName, string textFile, bool isBasic) { throw new NotImplementedException(); }
        public byte[] Loadm(string fileName) { throw new NotImplementedException(); }
        public void Loadm(string fileName, string motFile) { throw new NotImplementedException(); }
        public void Savem(string fileName, byte[] data, int start) { throw new NotImplementedException(); }
        public void Savem(string fileName, string motFile) { throw new NotImplementedException(); }
        public void Change(string fileName, int start, int entry) { throw new NotImplementedException(); }
        public byte[] LoadBinary(string fileName) { throw new NotImplementedException(); }
        public void LoadBinary(string fileName, string binaryFile) { throw new NotImplementedException(); }
        public void SaveBinary(string fileName, string binaryFile) { throw new NotImplementedException(); }
        public void SaveBinary(string fileName, byte[] data, string attr) { throw new NotImplementedException(); }
        public void Kill(string fileName) { throw new NotImplementedException(); }
        public void Name(string oldName, string newName) { throw new NotImplementedException(); }

        internal void SetIntermediateCode() { }
        internal bool CheckFileName(string fileName) { throw new NotImplementedException(); }
        internal void OpenText(string fileName, byte[] buf, ref int point, byte fileType, byte binaryType) { throw new NotImplementedException(); }
        internal string InputLineText(string fileName, byte[] buf, ref int point, byte fileType, byte binaryType, bool kanji) { throw new NotImplementedException(); }
        internal byte[] InputLineBuffer(string fileName, byte[] buf, ref int point, byte fileType, byte binaryType) { throw new NotImplementedException(); }

        public class FileInfo
        {
            public string FileName;
            public byte FileType;
            public byte BinaryType;
            public byte SeqType;
            public int[] ClusterList;
        }
    }
}
