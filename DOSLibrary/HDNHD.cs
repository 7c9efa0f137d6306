using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Common;

namespace DOSLibrary
{
    /// <summary>
    /// Hard Disk Class for T98-Next HD image
    /// </summary>
    public class HDNHD : HDBase
    {
        /// <summary>
        /// T98 HD image Header
        /// </summary>
        private NHDHeader nhd;

        /// <summary>
        /// Partition information
        /// </summary>
        private PartitionInfo[] partitions;

        /// <summary>
        /// NHD header information Property
        /// </summary>
        public NHDHeader HeaderInfo
        {
            get { return nhd; }
        }

        /// <summary>
        /// Partition Information Property
        /// </summary>
        public PartitionInfo[] PartitionTable
        {
            get { return partitions; }
        }

        // Implements
        /// <summary>
        /// constructor
        /// </summary>
        public HDNHD()
        {
            nhd = new NHDHeader();
            partitions = new PartitionInfo[0];
            partitionTable = partitions;
            current = 0;
            volume = new DosInfo();
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="fileName">file name</param>
        public HDNHD(string fileName)
        {
            interName = fileName;
            // The header is read first, because GetPartitions seeks and sizes from its sector
            // size, head count and sectors per track.
            nhd = GetNhdHeader();
            partitions = GetPartitions();
            partitionTable = partitions;
            current = 0;
            volume = this.VolumeInfo;
        }

        /// <summary>
        /// Object Cloning
        /// </summary>
        /// <returns>copied File object</returns>
        new public Object Clone()
        {
            // This is declared with new, so a call through an HDBase reference runs the base Clone
            // instead of this one.
            return new HDNHD(this);
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="other">source File object</param>
        protected HDNHD(HDNHD other)
        {
            base.Clone();
            this.interName = other.interName;
            this.nhd = other.nhd;
            // The copy shares the source's partition array and header object rather than copying
            // them.
            this.partitions = other.partitions;
            this.partitionTable = other.partitions;
            this.current = other.current;
            this.volume = other.volume;
        }

        /// <summary>
        /// NHD header get
        /// </summary>
        /// <returns>NHD header information</returns>
        private NHDHeader GetNhdHeader()
        {
            NHDHeader header = new NHDHeader();
            using (FileStream myFile = new FileStream(interName, FileMode.Open, FileAccess.Read))
            {
                byte[] wrkBuffer = new byte[512];
                myFile.Seek(0, SeekOrigin.Begin);
                myFile.Read(wrkBuffer, 0, 512);

                // ID keeps the raw 16 bytes and is not compared against any value here.
                header.ID = new byte[16];
                Buffer.BlockCopy(wrkBuffer, 0, header.ID, 0, 16);
                // The name field is 16 bytes at 0x10. Trailing spaces, tabs and NULs are stripped.
                header.Name = Encode.Bin2Str(wrkBuffer, 0x10, 16, Encode.Encoding.SJIS).TrimEnd(new char[] { ' ', '\t', '\0' });
                // BytesPerSector and BytesPerSector2 both come from byte 0x11D. Callers multiply
                // by 256, so a stored 2 means 512 bytes.
                header.BytesPerSector = wrkBuffer[0x11d];
                // These are little-endian words. For example, bytes 0x34 and 0x01 at 0x114-0x115
                // give 308 cylinders.
                header.TotalCylinders = (wrkBuffer[0x115] << 8) + wrkBuffer[0x114];
                header.HeadsPerCylinder = wrkBuffer[0x118];
                header.SectorsPerHead = (wrkBuffer[0x11b] << 8) + wrkBuffer[0x11a];
                header.BytesPerSector2 = wrkBuffer[0x11d];
            }
            return header;
        }

        /// <summary>
        /// Partition Information Get
        /// </summary>
        /// <returns>array of partition Information</returns>
        private PartitionInfo[] GetPartitions()
        {
            List<PartitionInfo> myPartitions = new List<PartitionInfo>();

            using (FileStream myFile = new FileStream(interName, FileMode.Open, FileAccess.Read))
            {
                byte[] wrkBuffer = new byte[512];

                // The table is one sector past the 512-byte header. A stored 2 seeks to 2 * 256 +
                // 512 = 1024.
                myFile.Seek((nhd.BytesPerSector * 256) + 512, SeekOrigin.Begin);
                myFile.Read(wrkBuffer, 0, 512);

                for (int lp = 0; lp < 16; lp++)
                {
                    int offset = lp * 32;
                    // Sixteen 32-byte slots fill the 512 bytes. A 0x00 or 0xE5 in the first name
                    // byte marks an unused slot.
                    if (wrkBuffer[offset + 0x10] != 0x00 && wrkBuffer[offset + 0x10] != 0xe5)
                    {
                        PartitionInfo part = new PartitionInfo();
                        // An empty array makes TrimEnd strip whitespace only. Trailing NULs
                        // therefore stay, unlike in the header name.
                        part.FormatName = Encode.Bin2Str(wrkBuffer, offset + 0x10, 16, Encode.Encoding.SJIS).TrimEnd(new char[] { });
                        part.Boot = wrkBuffer[offset + 0x00];
                        part.Active = wrkBuffer[offset + 0x01];
                        part.StartCylinder1 = (wrkBuffer[offset + 0x07] << 8) + wrkBuffer[offset + 0x06];
                        part.StartCylinder2 = (wrkBuffer[offset + 0x0b] << 8) + wrkBuffer[offset + 0x0a];
                        part.EndCylinder = (wrkBuffer[offset + 0x0f] << 8) + wrkBuffer[offset + 0x0e];
                        // This is bytes per cylinder. With 8 heads, 17 sectors and a stored 2, it
                        // is 69632. Offsets add the 512-byte header on top.
                        int bpc = nhd.HeadsPerCylinder * nhd.SectorsPerHead * nhd.BytesPerSector * 256;
                        part.Offset = part.StartCylinder1 * bpc + 512;
                        // The size counts cylinders from the start up to, but not including,
                        // EndCylinder.
                        part.Bytes = (part.EndCylinder - part.StartCylinder1) * bpc;
                        // Numbers follow the slot index, so empty slots leave gaps in the
                        // numbering.
                        part.PartitionNo = lp + 1;
                        myPartitions.Add(part);
                    }
                }
            }
            return myPartitions.ToArray();
        }

        #region class def

        /// <summary>
        /// T98 HD image Header
        /// </summary>
        public class NHDHeader
        {
            /// <summary>
            /// magic("T98HDDIMAGE.R1\0\0\0")
            /// </summary>
            public byte[] ID;
            /// <summary>
            /// HD unit name
            /// </summary>
            public string Name;
            /// <summary>
            /// Bytes per a sector
            /// </summary>
            public int BytesPerSector;
            /// <summary>
            /// Tracks (Cylinders = Tracks/Headers)
            /// </summary>
            public int TotalCylinders;
            /// <summary>
            /// Number of Headers
            /// </summary>
            public int HeadsPerCylinder;
            /// <summary>
            /// Sectors per track
            /// </summary>
            public int SectorsPerHead;
            /// <summary>
            /// BytesPerSector2 Physical already Sector = 256 << BPS2
            /// </summary>
            public int BytesPerSector2;
        }

        /// <summary>
        /// Partition Information structure
        /// </summary>
        public class PartitionInfo : HDBase.PartitionInfo
        {
            /// <summary>
            /// ?	0x80	Bootable partition flag ?	mobr/ipl ?
            /// </summary>
            public byte Active;

            /// <summary>
            /// 0x0006-7
            /// </summary>
            public int StartCylinder1;

            /// <summary>
            /// 0x000a-11
            /// </summary>
            public int StartCylinder2;

            /// <summary>
            /// 0x000e-15
            /// </summary>
            public int EndCylinder;
        }
        #endregion class def
    }
}
