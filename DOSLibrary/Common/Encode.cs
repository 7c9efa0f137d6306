/*
 * Converts between strings and bytes in the code-page encodings listed by the enum, guesses which
 * encoding a byte array uses, and escapes control characters in strings. DetectEncoding first
 * checks byte-order marks, then ISO-2022-JP escape sequences, then pure 7-bit data. After that it
 * runs three validators. Each validator rejects bytes that break its encoding's rules and counts
 * the bytes that fall in multibyte sequences, and the largest count wins. Escape and UnEscape
 * share the esc table. UnEscape runs Escape's steps in reverse order: Escape doubles backslashes
 * first, and UnEscape collapses them last.
 */
using System.Collections.Generic;
using System.Text;

namespace Common
{
    /// <summary>
    /// Encode for Japanese characters
    /// </summary>
    public static class Encode
    {

        /// <summary>
        /// Text encoding indexed on its codepage.
        /// </summary>
        public enum Encoding
        {
            // CodePage
            UNKNOWN  = 0,
            SJIS     = 932, // shift_jis (MS932)
            UTF16    = 1200,// unicode
            UTF16BE  = 1201,// unicodeFFFE
            ASCII    = 1252,// windows-1252
            JMAC     = 10001,// x-mac-japanese
            UTF32    = 12000,// utf-32
            UTF32BE  = 12001,// utf-32BE
            EBCDIC   = 20290,
            JIS      = 50220,// iso-2022-jp
            KANA     = 50221,// csISO2022JP
            KANASISO = 50222,// csISO2022JP
            EUC      = 51932,// euc-jp
            UTF7     = 65000,// utf-7
            UTF8     = 65001,// utf-8
            /// <summary>
            /// Negative, so it is not a real code page. Every conversion method swaps it for UTF8
            /// before calling GetEncoding, which rejects negative code pages.
            /// </summary>
            UTF8BOM  = -65001
        };

        /// <summary>
        /// 文字列を指定した文字コードに変換する
        /// </summary>
        /// <param name="s">文字列</param>
        /// <param name="encode">文字コード</param>
        /// <returns></returns>
        public static byte[] Str2Bin(string s, Encoding encode)
        {
            // The UTF8BOM swap means UTF8BOM and UTF8 produce the same bytes here, because
            // Encoding.GetBytes never writes a preamble.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding((int)(encode == Encoding.UTF8BOM ? Encoding.UTF8 : encode));
            return enc.GetBytes(s);
        }

        /// <summary>
        /// バイト配列を指定した文字コードの文字列に変換する
        /// </summary>
        /// <param name="bin">バイト配列</param>
        /// <param name="start">開始位置</param>
        /// <param name="length">長さ</param>
        /// <param name="encode">変換元文字コード</param>
        /// <returns>変換された複数の文字列</returns>
        public static string Bin2Str(byte[] bin, int start, int length, Encoding encode)
        {
            // The range check only rejects a negative start or an end past the array. A negative
            // length passes the check and then fails when the array is allocated.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding((int)(encode == Encoding.UTF8BOM ? Encoding.UTF8 : encode));
            // 範囲が超えていないか
            if (start < 0 || start + length > bin.Length)
            {
                throw new System.IndexOutOfRangeException();
            }
            byte[] data = new byte[length];
            // Copies the requested slice into its own array so that GetString decodes exactly
            // length bytes starting at start.
            System.Buffer.BlockCopy(bin, start, data, 0, length);
            return enc.GetString(data);
        }

        /// <summary>
        /// バイト配列を指定した文字コードの文字列に変換する
        /// </summary>
        /// <param name="bin">バイト配列</param>
        /// <param name="encode">変換元文字コード</param>
        /// <returns>変換された複数の文字列</returns>
        public static string Bin2Str(byte[] bin, Encoding encode)
        {
            // Decodes the whole array by passing start 0 and the full length to the ranged
            // overload.
            return Bin2Str(bin, 0, bin.Length, encode);
        }

        /// <summary>
        /// 文字列を指定した文字コードに変換したときのバイト数を求める
        /// </summary>
        /// <param name="s">複数の文字列</param>
        /// <param name="encode">文字コード</param>
        /// <returns>戻り値の長さ</returns>
        public static int GetByteCount(string s, Encoding encode)
        {
            // Counts the bytes the string would take without encoding it, using the same UTF8BOM
            // swap as Str2Bin.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding((int)(encode == Encoding.UTF8BOM ? Encoding.UTF8 : encode));
            return enc.GetByteCount(s);
        }

        /// <summary>
        /// 漢字コードの自動判別
        /// </summary>
        /// <param name="bin">バイナリデータ</param>
        /// <returns></returns>
        public static Encoding DetectEncoding(byte[] bin)
        {
            // The UTF-32 little-endian mark must be tested before UTF-16 little-endian, because
            // both begin with FF FE. Testing UTF-16 first would report FF FE 00 00 as UTF16.
            if (bin.Length >= 4 && bin[0] == 0xFF && bin[1] == 0xFE && bin[2] == 0x00 && bin[3] == 0x00)
            {
                return Encoding.UTF32;
            }
            if (bin.Length >= 4 && bin[0] == 0x00 && bin[1] == 0x00 && bin[2] == 0xFE && bin[3] == 0xFF)
            {
                return Encoding.UTF32BE;
            }
            if (bin.Length >= 2 && bin[0] == 0xFF && bin[1] == 0xFE)
            {
                return Encoding.UTF16;
            }
            if (bin.Length >= 2 && bin[0] == 0xFE && bin[1] == 0xFF)
            {
                return Encoding.UTF16BE;
            }
            // JIS is checked before ASCII because ISO-2022-JP text is entirely 7-bit and would
            // otherwise be reported as ASCII.
            if (IsJis(bin))
            {
                return Encoding.JIS;
            }
            // An empty array passes IsAscii, so empty input is reported as ASCII.
            if (IsAscii(bin))
            {
                return Encoding.ASCII;
            }
            // Each counter holds the number of bytes found in multibyte sequences of its encoding.
            // bomflag records whether a UTF-8 byte-order mark appeared anywhere in the data.
            int utf8 = 0, sjis = 0, euc = 0;
            bool bomflag = false;
            bool isUtf8 = IsUTF8(bin, ref utf8, ref bomflag);
            bool isSjis = IsSJIS(bin, ref sjis);
            bool isEuc = IsEUC(bin, ref euc);
            // 判定に失敗した文字コードの数は比べない
            utf8 = isUtf8 ? utf8 : 0;
            sjis = isSjis ? sjis : 0;
            euc = isEuc ? euc : 0;
            if (isUtf8 || isSjis || isEuc)
            {
                // The comparisons are strict, so a tie between the top counts falls through to
                // UNKNOWN. For example, bytes 82 A0 pass only IsSJIS (sjis=2), fail EUC because 82
                // is no valid lead byte, and fail UTF-8 because 82 is neither a valid lead byte
                // nor ASCII, so the result is SJIS.
                if (euc > sjis && euc > utf8)
                {
                    return Encoding.EUC;
                }
                if (sjis > euc && sjis > utf8)
                {
                    return Encoding.SJIS;
                }
                if (utf8 > euc && utf8 > sjis)
                {
                    // A UTF-8 byte-order mark found by IsUTF8 anywhere in the data, not only at
                    // the start, selects UTF8BOM.
                    if (bomflag)
                    {
                        return Encoding.UTF8BOM;
                    }
                    return Encoding.UTF8;
                }
            }
            // Reached when every validator failed, or when the largest count is tied.
            return Encoding.UNKNOWN;
        }

        /// <summary>
        /// Returns true as soon as any ISO-2022-JP escape sequence starting with ESC (0x1B) is
        /// found. It returns false on the first byte above 0x7F, or when the data ends without any
        /// such sequence.
        /// </summary>
        private static bool IsJis(byte[] bs)
        {
            int len = bs.Length;
            byte c1, c2, c3, c4, c5, c6;
            for (int pos = 0; pos < len; pos++)
            {
                c1 = bs[pos];
                // A byte with the high bit set cannot occur in 7-bit JIS text, so scanning stops
                // immediately.
                if (c1 > 0x7F) return false;
                // The guard pos < len - 2 makes sure pos+2 is inside the array before the
                // three-byte sequences are compared. The four-byte and six-byte checks below use
                // the same pattern with larger margins.
                if (pos < len - 2)
                {
                    c2 = bs[pos + 1];
                    c3 = bs[pos + 2];
                    if (c1 == 0x1B && c2 == 0x28 && c3 == 0x42) return true;
                    if (c1 == 0x1B && c2 == 0x28 && c3 == 0x4A) return true;
                    if (c1 == 0x1B && c2 == 0x28 && c3 == 0x49) return true;
                    if (c1 == 0x1B && c2 == 0x24 && c3 == 0x40) return true;
                    if (c1 == 0x1B && c2 == 0x24 && c3 == 0x42) return true;
                }
                if (pos < len - 3)
                {
                    c2 = bs[pos + 1];
                    c3 = bs[pos + 2];
                    c4 = bs[pos + 3];
                    if (c1 == 0x1B && c2 == 0x24 && c3 == 0x28 && c4 == 0x44) return true;
                }
                // This six-byte sequence is one escape followed directly by another. It needs pos
                // < len - 5 so that all six bytes exist.
                if (pos < len - 5)
                {
                    c2 = bs[pos + 1];
                    c3 = bs[pos + 2];
                    c4 = bs[pos + 3];
                    c5 = bs[pos + 4];
                    c6 = bs[pos + 5];
                    if (c1 == 0x1B && c2 == 0x26 && c3 == 0x40 && c4 == 0x1B && c5 == 0x24 && c6 == 0x42)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scans every byte and fails on the first one above 0x7F. An empty array returns true.
        /// </summary>
        private static bool IsAscii(byte[] bs)
        {
            for (int i = 0; i < bs.Length; i++)
            {
                if (bs[i] < 0x00 || bs[i] > 0x7F)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Single bytes 00–7F and A1–DF are accepted but not counted. A lead byte in 81–9F or E0–FC
        /// followed by a trail byte in 40–7E or 80–FC is consumed as a pair and adds 2 to sjis.
        /// </summary>
        private static bool IsSJIS(byte[] bs, ref int sjis)
        {
            int len = bs.Length;
            byte c1, c2;
            for (int i = 0; i < len; i++)
            {
                c1 = bs[i];
                if (c1 >= 0x00 && c1 <= 0x7F)
                {
                    continue;
                }
                // A1–DF are the Shift_JIS single-byte half-width katakana range, so they need no
                // trail byte.
                if (c1 >= 0xA1 && c1 <= 0xDF)
                {
                    continue;
                }
                // A lead byte that is the last byte of the array has no trail byte, skips this
                // block and falls through to return false.
                if (i < len - 1)
                {
                    c2 = bs[i + 1];
                    if ((c1 >= 0x81 && c1 <= 0x9F) || (c1 >= 0xE0 && c1 <= 0xFC))
                    {
                        if ((c2 >= 0x40 && c2 <= 0x7E) || (c2 >= 0x80 && c2 <= 0xFC))
                        {
                            i++;
                            sjis = sjis + 2;
                            continue;
                        }
                    }
                }
                // Any byte that matches none of the accepted forms makes the whole array invalid
                // Shift_JIS.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts ASCII bytes, two-byte pairs in A1–FE, 8E followed by A1–DF, and three-byte
        /// sequences of 8F followed by two bytes in A1–FE. Every accepted multibyte sequence adds
        /// its length to euc.
        /// </summary>
        private static bool IsEUC(byte[] bs, ref int euc)
        {
            int len = bs.Length;
            byte c1, c2, c3;
            for (int i = 0; i < len; i++)
            {
                c1 = bs[i];
                if (c1 >= 0x00 && c1 <= 0x7F)
                {
                    continue;
                }
                if (i < len - 1)
                {
                    c2 = bs[i + 1];
                    if (c1 >= 0xA1 && c1 <= 0xFE && c2 >= 0xA1 && c2 <= 0xFE)
                    {
                        i++;
                        euc = euc + 2;
                        continue;
                    }
                    // The 8E prefix takes a single following byte in A1–DF, which is the EUC-JP
                    // form for half-width katakana.
                    if (c1 == 0x8E && c2 >= 0xA1 && c2 <= 0xDF)
                    {
                        i++;
                        euc = euc + 2;
                        continue;
                    }
                }
                // 8F fails both two-byte tests above, because it is not in A1–FE and is not 8E, so
                // it reaches this three-byte check.
                if (i < len - 2)
                {
                    c2 = bs[i + 1];
                    c3 = bs[i + 2];
                    if (c1 == 0x8F && c2 >= 0xA1 && c2 <= 0xFE && c3 >= 0xA1 && c3 <= 0xFE)
                    {
                        i += 2;
                        euc = euc + 3;
                        continue;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts well-formed two-, three- and four-byte sequences by their lead-byte range and
        /// 80–BF continuation bytes, adding each sequence's length to utf8. Any other non-ASCII
        /// byte returns false.
        /// </summary>
        private static bool IsUTF8(byte[] bs, ref int utf8, ref bool bomFlag)
        {
            int len = bs.Length;
            byte c1, c2, c3, c4;
            for (int i = 0; i < len; i++)
            {
                c1 = bs[i];
                if (c1 >= 0x00 && c1 <= 0x7F)
                {
                    continue;
                }
                if (i < len - 1)
                {
                    c2 = bs[i + 1];
                    if (c1 >= 0xC0 && c1 <= 0xDF && c2 >= 0x80 && c2 <= 0xBF)
                    {
                        i++;
                        utf8 = utf8 + 2;
                        continue;
                    }
                }
                if (i < len - 2)
                {
                    c2 = bs[i + 1];
                    c3 = bs[i + 2];
                    // The byte-order mark EF BB BF is tested before the general three-byte form,
                    // which would also match it. That way bomFlag is set and the mark's three
                    // bytes are still counted.
                    if (c1 == 0xEF && c2 == 0xBB && c3 == 0xBF)
                    {
                        bomFlag = true;
                        i = i + 2;
                        utf8 = utf8 + 3;
                        continue;
                    }
                    if (c1 >= 0xE0 && c1 <= 0xEF && c2 >= 0x80 && c2 <= 0xBF && c3 >= 0x80 && c3 <= 0xBF)
                    {
                        i = i + 2;
                        utf8 = utf8 + 3;
                        continue;
                    }
                }
                // The guard i < len - 3 makes sure all four bytes of a four-byte sequence exist
                // before they are compared.
                if (i < len - 3)
                {
                    c2 = bs[i + 1];
                    c3 = bs[i + 2];
                    c4 = bs[i + 3];
                    if (c1 >= 0xF0 && c1 <= 0xF7 && c2 >= 0x80 && c2 <= 0xBF && c3 >= 0x80 && c3 <= 0xBF && c4 >= 0x80 && c4 <= 0xBF)
                    {
                        i = i + 3;
                        utf8 = utf8 + 4;
                        continue;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// 指定した文字列内の改行やタブ等をエスケープする
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Escape(string s)
        {
            // まず "\" を変換する
            s = s.Replace("\\", @"\\");

            // Runs one full pass over the string for each table entry, replacing every occurrence
            // of the control character with its two-character escape. Because backslashes were
            // doubled before these passes, a backslash that came from the input can later be told
            // apart from one that starts an escape.
            foreach (KeyValuePair<string, string> kv in esc)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < s.Length; i++)
                {
                    // Keys are single characters, so a match appends the escape and moves on by
                    // just one character.
                    if (s.Substring(i).StartsWith(kv.Key, System.StringComparison.Ordinal))
                    {
                        sb.Append(kv.Value);
                    }
                    else
                    {
                        sb.Append(s[i]);
                    }
                }

                s = sb.ToString();
            }
            return s;
        }

        /// <summary>
        /// 指定した文字列内の\r\n等をアンエスケープにする
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string UnEscape(string s)
        {

            // For each table entry, replaces the two-character escape with its control character,
            // then collapses doubled backslashes at the end. For example, the text
            // backslash-backslash-n first stays unchanged because the n-escape is preceded by an
            // odd number of backslashes, and then becomes backslash-n.
            foreach (KeyValuePair<string, string> kv in esc)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < s.Length; i++)
                {
                    if (s.Substring(i).StartsWith(kv.Value, System.StringComparison.Ordinal))
                    {
                        //「\\」の一部でないかどうか (直前に続く「\」が偶数個か) のチェック
                        int n = 0;
                        // Counts the run of backslashes directly before position i. An odd count
                        // means the backslash at i is the second half of an escaped backslash and
                        // is not the start of an escape.
                        while (n < i && s[i - 1 - n].Equals('\\'))
                        {
                            n++;
                        }
                        if (n % 2 == 0)
                        {
                            sb.Append(kv.Key);
                            // This increment plus the loop's own increment skips both characters
                            // of the two-character escape value.
                            i++;
                            continue;
                        }
                    }
                    sb.Append(s[i]);
                }
                s = sb.ToString();
            }

            // 最後に "\" を変換する
            return s.Replace(@"\\", @"\");
        }

        /// <summary>
        /// Maps each control character to the backslash-letter text that Escape writes and that
        /// UnEscape reads back.
        /// </summary>
        private static Dictionary<string, string> esc = new Dictionary<string, string>()
        {
            {"\0", "\\0"},
            {"\r", "\\r"},
            {"\n", "\\n"},
            {"\t", "\\t"},
            {"\b", "\\b"},
            {"\f", "\\f"},
            {"\v", "\\v"},
            {"\a", "\\a"}
        };

    }

}
