/*
 * Keeps a cassette tape image as an array of cells, each either a decoded data byte or a marker,
 * with a shared cursor (current) and an end-of-tape flag. Read loads the file, checks its 16-byte
 * header, picks a pulse-length threshold from the longest pulse, and decodes the 4-byte pulse
 * cells into that array. Write encodes the array back into pulses. CTRead, CTWrite and Mark move
 * the cursor one cell at a time, while Rewind, FastFoward and Cueing reposition it. Subclasses
 * reach the cell array through DataBuf and find byte patterns with Search.
 */
using System;
using System.IO;
using System.Text;

namespace D77Library
{

    public class T77Base : ICloneable
    {

        // -----------------------------------------------------------------
        // ヘッダ

        private static string header = "XM7 TAPE IMAGE 0";

        // -----------------------------------------------------------------
        // 宣言

        private byte[] fileBuf;
        /// <summary>
        /// Decoded tape contents in tape order. Markers are created with Data 0, so Search, which
        /// compares only Data, treats a marker as a 0x00 byte.
        /// </summary>
        private T77Data[] dataBuf;

        protected T77Data[] DataBuf
        {
            get { return dataBuf; }
            set { dataBuf = value; }
        }

        /// <summary>
        /// Pulse-length threshold taken from the Limit enum: a pulse length below it decodes as a 0
        /// bit, otherwise as a 1 bit. It starts at the 1200 setting.
        /// </summary>
        private int limit = (int)Limit.Speed1200;

        // -----------------------------------------------------------------
        // プロパティ

        public virtual int Clock 
        {
            // Clock reports 1 only for the 2400 threshold. Setting 1 selects 2400 and any other
            // value selects 1200.
            get { return limit == (int)Limit.Speed2400 ? 1 : 0; }
            set { limit = value==1 ? (int)Limit.Speed2400 : (int) Limit.Speed1200; }
        }

        private int current;

        public virtual int Current
        {
            get { return current; }
            set
            {
                current = value;
                // The cursor may sit at dataBuf.Length, the append position, and any value past
                // the last cell raises eot. With 10 cells, Current = 10 sets eot true and Current
                // = 9 sets it false.
                eot = (current > dataBuf.Length - 1 ? true : false);
            }
        }

        private bool eot;

        public virtual bool EOT
        {
            get { return eot; }
        }

        // -----------------------------------------------------------------
        // コンストラクタ

        public T77Base()
        {
            Clear();
        }

        public T77Base(string filePath)
        {
            Read(filePath);
        }

        // -----------------------------------------------------------------
        // オブジェクト

        public virtual object Clone()
        {
            return new T77Base(this);
        }

        protected T77Base(T77Base other)
        {
            // Each cell is copied into a new T77Data, so writing to the clone's cells leaves the
            // source's cells unchanged.
            Array.Resize(ref dataBuf, other.dataBuf.Length);

            for (int n = 0; n < dataBuf.Length; n++)
            {
                dataBuf[n] = new T77Data(other.dataBuf[n].Data, other.dataBuf[n].Marker);
            }

            current = other.current;
            limit = other.limit;
            eot = other.eot;
        }

        // -----------------------------------------------------------------
        // メソッド

        // テープ全体を処理

        public virtual void Read(string filePath)
        {
            // The raw bytes stay in fileBuf because GetLimit, GetDataType and IsData all index
            // into them while decoding.
            fileBuf = File.ReadAllBytes(filePath);

            if (!IsT77Format())
                throw new D77Exception(string.Format(D77Msg.BadFileFormat, filePath));

            // The threshold must be chosen before GetTapeData, since every bit decision compares
            // against limit.
            limit = GetLimit();

            // Decoding replaces the cell array and resets the cursor to its start.
            dataBuf = GetTapeData();
            current = 0;
            eot = false;
        }

        public virtual void Write(string filePath)
        {
            File.WriteAllBytes(filePath, SetTapeData());
        }

        public virtual void Clear()
        {
            // Leaves an empty, non-null array, so the Length-based checks in the other methods
            // keep working.
            Array.Resize(ref dataBuf, 0);

            current = 0;
            eot = false;
        }

        // -----------------------------------------------------------------
        // マーカー君

        public void Mark()
        {
            current = Mark(current);
        }

        public int Mark(int pos)
        {
            // Pos clamps the position into 0..Length, so a marker written past the end is appended
            // right after the last cell.
            pos = Pos(pos);

            if (pos > dataBuf.Length - 1)
            {
                Array.Resize(ref dataBuf, dataBuf.Length + 1);
                dataBuf[pos] = new T77Data(true);
            }
            else
            {
                dataBuf[pos].Marker = true;
                dataBuf[pos].Data = 0;
            }

            // Returns the position after the marker, and Mark() stores that as the new cursor.
            return ++pos;
        }

        // -----------------------------------------------------------------
        // データの書き込み

        public void CTWrite(byte data)
        {
            CTWrite(data, ref current);
        }

        private void CTWrite(byte data, ref int pos)
        {
            pos = Pos(pos);

            // At the append position the array grows by one cell. Otherwise the existing cell is
            // overwritten and turned into a data cell, even if it was a marker. pos advances by
            // one in both branches, which is how CTWrite(byte) moves current.
            if (pos > dataBuf.Length - 1)
            {
                Array.Resize(ref dataBuf, dataBuf.Length + 1);
                dataBuf[pos++] = new T77Data(data);
            }
            else
            {
                dataBuf[pos].Marker = false;
                dataBuf[pos++].Data = data;
            }
        }

        // -----------------------------------------------------------------
        // データの読み込み

        public byte CTRead()
        {
            return CTRead(ref current);
        }

        private byte CTRead(ref int pos)
        {
            pos = Pos(pos);
            // eot is cleared first, so after each read the flag reflects only that read.
            eot = false;

            // テープの終わり
            if (pos > dataBuf.Length - 1)
            {
                eot = true;
                return 0;
            }

            // マーカーを捨てる
            while (dataBuf[pos].Marker)
            {
                // Markers are skipped without being returned. Reaching the end while skipping them
                // returns 0 with eot set, so a caller must check EOT to tell a real 0x00 from the
                // end of the tape.
                if (++pos > dataBuf.Length - 1)
                {
                    eot = true;
                    return 0;
                }
            }

            // データ
            return dataBuf[pos++].Data;
        }

        // -----------------------------------------------------------------

        private int Pos(int pos)
        {
            // Clamps to 0..dataBuf.Length. With 5 cells, -3 becomes 0 and 9 becomes 5, the append
            // position used by CTWrite and Mark.
            if (pos < 0)
                return 0;

            if (pos > dataBuf.Length)
                return dataBuf.Length;

            return pos;
        }

        // -----------------------------------------------------------------
        // テープの移動

        // 巻き戻し
        public void Rewind()
        {
            current = 0;
            eot = false;
        }

        // 早送り
        public void FastFoward()
        {
            current = dataBuf.Length;
            eot = true;
        }

        // ディレクトリ
        public void Cueing()
        {
            // The cursor is incremented first, so a cursor already on a marker moves on to the
            // next marker instead of stopping in place. The loop leaves current on the marker cell
            // itself.
            current++;

            while (current < dataBuf.Length)
            {
                if (dataBuf[current].Marker)
                {
                    // マークしたところに来たら停止
                    break;
                }

                current++;
            }

            // When no marker follows, current ends at dataBuf.Length and eot is set.
            if (current > dataBuf.Length - 1)
                eot = true;
        }

        // -----------------------------------------------------------------
        // バイナリ データの取得

        public byte[] GetBinary()
        {
            // The result holds only data cells, so its size is the cell count minus the marker
            // count.
            byte[] buf = new byte[dataBuf.Length - GetNumberOfMark()];
            int n = 0;

            foreach (var x in dataBuf)
            {
                if (!x.Marker)
                    buf[n++] = x.Data;
            }

            return buf;
        }

        // -----------------------------------------------------------------

        protected int Search(byte[] data, int start)
        {
            return Search(data, start, dataBuf.Length);
        }

        protected int Search(byte[] data, int start, int end)
        {
            // end is lowered so that i + j never passes the last cell. With 100 cells and a 3-byte
            // pattern, end becomes 97 and the last try compares cells 97 to 99. The method returns
            // the first matching index at or after start, or -1.
            if (end > dataBuf.Length - data.Length)
                end = dataBuf.Length - data.Length;

            for (int i = start; i <= end; i++)
            {
                int j;

                for (j = 0; j < data.Length; j++)
                {
                    if (data[j] != dataBuf[i + j].Data)
                        break;
                }

                if (j >= data.Length)
                    return i;
            }

            return -1;
        }

        // -----------------------------------------------------------------

        private bool IsData(int pos, ref byte data)
        {
            DataType dc;
            int d;

            // A byte spans 11 pulse cells of 4 file bytes each, 44 bytes in all: a 0 start bit,
            // eight data bits with the least significant bit first, then two 1 stop bits.
            if (GetDataType(pos) != DataType.Data0)
                return false;

            pos += 4;
            d = 0;

            // Bit i adds 2^i, so the cells 1, 0, 1 followed by five 0s give d = 1 + 4 = 5. Any
            // cell that is neither a 0 nor a 1 rejects the whole byte.
            for (int i = 0; i < 8; i++)
            {
                dc = GetDataType(pos + (i * 4));
                if (dc == DataType.Data1)
                    d += (int)Math.Pow(2, i);
                else if (dc != DataType.Data0)
                    return false;
            }

            pos += 32;
            // The two stop cells lie at the original pos plus 36 and plus 40, right after the
            // start cell and the eight bit cells.
            if (GetDataType(pos) != DataType.Data1 || GetDataType(pos + 4) != DataType.Data1)
                return false;

            data = (byte)d;

            return true;
        }

        /// <summary>
        /// Walks the image with the same steps as GetTapeData in order to size its array. A marker
        /// consumes 4 bytes and a valid byte consumes 44. Anything else is stepped over 4 bytes at
        /// a time until a valid start bit lines up.
        /// </summary>
        private int GetTapeDataCount()
        {
            DataType dc;
            byte d = 0;

            int n = 0;
            int i = 0;

            dc = GetDataType(i);

            while (dc != DataType.OutOfData)
            {
                switch (dc)
                {
                    case DataType.Mark:

                        n++;
                        i += 4;

                        dc = GetDataType(i);

                        break;

                    default:

                        if (IsData(i, ref d))
                        {
                            n++;
                            i += 44;
                        }
                        else
                            i += 4;

                        dc = GetDataType(i);

                        break;
                }
            }

            return n;
        }

        /// <summary>
        /// Second pass over the image, filling the array sized by GetTapeDataCount. Both loops must
        /// keep identical step rules, or n would not match the array length.
        /// </summary>
        private T77Data[] GetTapeData()
        {
            DataType dc;
            byte data = 0;

            int n = 0;
            int i = 0;

            T77Data[] buf = new T77Data[GetTapeDataCount()];

            dc = GetDataType(i);

            while (dc != DataType.OutOfData)
            {
                switch (dc)
                {
                    case DataType.Mark:

                        buf[n++] = new T77Data(true);
                        i += 4;

                        dc = GetDataType(i);

                        break;

                    default:

                        if (IsData(i, ref data))
                        {
                            buf[n++] = new T77Data(data);
                            i += 44;
                        }
                        else
                            i += 4;

                        dc = GetDataType(i);

                        break;
                }
            }

            return buf;
        }

        // テープ イメージ上のデータを判定

        private DataType GetDataType(int pos)
        {
            // 最終位置の判定

            if (pos > fileBuf.Length - 2)
                return DataType.OutOfData;

            // マーカー

            if (fileBuf[pos] == 0 && fileBuf[pos + 1] == 0)
                return DataType.Mark;

            // パルスの判定

            if (pos <= fileBuf.Length - 4)
            {
                // With a full cell available, the cell is read as two (level, length) pairs. If
                // neither level byte has bit 0x80, the cell is not a pulse and is skipped.
                if ((fileBuf[pos] & 0x80) == 0 && (fileBuf[pos + 2] & 0x80) == 0)
                    return DataType.Skip;

                // n selects the length that follows the high level, at pos + 1 or at pos + 3.
                int n = (fileBuf[pos] & 0x80) != 0 ? 0 : 2;

                // At 1200 (limit 36), the lengths 26 and 48 that SetTapeData writes decode as 0
                // and 1. At 2400 (limit 22), the lengths 15 and 29 do the same.
                if (fileBuf[pos + 1 + n] < limit)
                    return DataType.Data0;

                return DataType.Data1;
            }
            else
            {
                // With only 2 or 3 bytes left, only the first pair is examined.
                if ((fileBuf[pos] & 0x80) == 0)
                    return DataType.Skip;

                if (fileBuf[pos + 1] < limit)
                    return DataType.Data0;

                return DataType.Data1;
            }
        }

        /// <summary>
        /// Builds the file bytes: the header, then 44 bytes per data cell and 4 zero bytes per
        /// marker. For example, 3 data cells and 1 marker need 4*44 + 16 - 40 = 152 bytes.
        /// </summary>
        private byte[] SetTapeData()
        {
            // ヘッダ
            byte[] buf = Encoding.GetEncoding("shift_jis").GetBytes(header);
            // Growing the encoded header keeps it at the front. The cells start at offset 16, the
            // length IsT77Format reads back.
            Array.Resize(ref buf, dataBuf.Length * 44 + 16 - GetNumberOfMark() * 40);

            // Short (s) and long (l) pulse lengths for the current speed. Each lies on the
            // matching side of limit, so the written file decodes back to the same bits.
            byte s = (byte)(limit == (int)Limit.Speed2400 ? 15 : 26);
            byte l = (byte)(limit == (int)Limit.Speed2400 ? 29 : 48);

            int n = 16;

            // データ 

            foreach (var x in dataBuf)
            {
                if (x.Marker)
                {
                    buf[n++]=0;
                    buf[n++]=0;
                    buf[n++]=0;
                    buf[n++]=0;
                }

                else
                {
                    // Each cell is a high half (0x80 and a length) followed by a low half (0 and
                    // the same length). This first cell is the 0 start bit.
                    buf[n++] = 0x80;
                    buf[n++] = s;
                    buf[n++] = 0;
                    buf[n++] = s;

                    for (int i = 0; i < 8; i++)
                    {
                        if ((x.Data & (1 << i)) == 0)
                        {
                            buf[n++] = 0x80;
                            buf[n++] = s;
                            buf[n++] = 0;
                            buf[n++] = s;
                        }
                        else
                        {
                            buf[n++] = 0x80;
                            buf[n++] = l;
                            buf[n++] = 0;
                            buf[n++] = l;
                        }
                    }

                    // Two long cells close the byte as the stop bits that IsData requires.
                    buf[n++] = 0x80;
                    buf[n++] = l;
                    buf[n++] = 0;
                    buf[n++] = l;

                    buf[n++] = 0x80;
                    buf[n++] = l;
                    buf[n++] = 0;
                    buf[n++] = l;
                }
            }

            return buf;
        }

        private int GetLimit()
        {
            // Scans every 4-byte cell from offset 16 for the longest high pulse. If that maximum
            // is above 0 but below the 1200 threshold of 36, the image is treated as 2400. A
            // maximum of 29 selects 2400 (limit 22), while a maximum of 48, or no pulse at all,
            // keeps 1200.
            int n = 16;
            int max = 0;
            int w;

            while ((w = GetHighValue(n)) >= 0)
            {
                if (max < w)
                    max = w;

                n += 4;
            }

            return (max > 0 && max < (int)Limit.Speed1200 ? (int)Limit.Speed2400 : (int)Limit.Speed1200);
        }

        private int GetHighValue(int pos)
        {
            // Returns -1 once fewer than 4 bytes remain, which ends GetLimit's loop.
            if (pos > fileBuf.Length - 4)
                return -1;

            // Takes the length after whichever half has the high level. A cell with no high half
            // counts as 0.
            if ((fileBuf[pos] & 0x80) != 0)
                return fileBuf[pos + 1];

            if ((fileBuf[pos + 2] & 0x80) != 0)
                return fileBuf[pos + 3];

            return 0;
        }

        private int GetNumberOfMark()
        {
            int n = 0;

            foreach (var t in dataBuf)
            {
                if (t.Marker)
                    n++;
            }

            return n;
        }

        private bool IsT77Format()
        {
            // At least 16 bytes are needed. The decoded header is compared with header after
            // trailing NUL and space characters are trimmed.
            if (fileBuf.Length < 16)
                return false;

            byte[] buf = new byte[16];
            Buffer.BlockCopy(fileBuf, 0, buf, 0, 16);
            string str = Encoding.GetEncoding("shift_jis").GetString(buf);
            
            if (!str.TrimEnd('\0', ' ').Equals(header))
                return false;

            return true;
        }

        // -----------------------------------------------------------------

        protected class T77Data
        {
            /// <summary>
            /// A cell is a data byte when Marker is false and a marker when it is true.
            /// </summary>
            public bool Marker;
            public byte Data;

            /// <summary>
            /// Builds a marker cell with Data 0.
            /// </summary>
            public T77Data(bool mark)
            {
                Data = 0;
                Marker = true;
            }

            public T77Data(byte data)
            {
                Data = data;
                Marker = false;
            }

            public T77Data(byte data, bool mark)
            {
                Data = data;
                Marker = mark;
            }
        }

        // -----------------------------------------------------------------
        // 列挙型

        private enum DataType { Mark, Data0, Data1, Skip, OutOfData }

        /// <summary>
        /// Pulse-length thresholds used as limit. The smaller value belongs to the faster speed.
        /// </summary>
        private enum Limit { Speed1200 = 36, Speed2400 = 22 };
    }
}
