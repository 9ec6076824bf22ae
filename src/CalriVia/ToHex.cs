/*
 * Converts between numbers and hexadecimal text. ToHex<T> formats single integers as 'x' followed
 * by fixed-width uppercase digits and formats arrays as spaced or one-line-per-group hex. It also
 * parses spaced hex back into a T array through a static accumulator, hValue, which IsHexDigit
 * updates as a side effect. ToPrint and ToPrintAll turn bytes or chars into text in which some or
 * all of them become "[xNN]" escapes, and ToByte turns that escape form back into a byte buffer.
 */
using System;
using System.Text;

namespace CalriVia {
    public class
    ToHex<T> {

        // 16進数に変換する文字列
        private const string  hexTab = "0123456789ABCDEF";

        // 下位4ビットを、対応する16進数文字に変換する
        public static char   hex( int c ) {
            // Only the low four bits choose the digit, so callers shift first and need not mask:
            // hex(0x3C >> 4) is '3'.
            return hexTab[ c&0x0F ];
        }

        #region 16進数からの変換用メソッド
        // from hexa code

        // hexa code から、値を生成するために使う
        static int hValue;

        // 文字が 16進数値として有効なら、変換して hValue に反映する
        // c は 0 から 9, A から F
        // c は int にキャストした Unicode 値
        static bool IsHexDigit( int c ) {
            // '0'..'9'
            if( (c >= 0x30) && (c <= 0x39) ) {
                // hValue 4bit 左シフト。
                hValue = hValue << 4;
                // '0' を引き、ビット和オペレータで足す （0 から 9）
                hValue = hValue | c - 0x30;
                return true;
            }
            // 'A'..'F'
            if( (c >= 0x41) && (c <= 0x46) ) {
                // Only uppercase 'A' to 'F' count; lowercase letters return false, so FromHex
                // treats them as separators.
                hValue = hValue << 4;
                hValue = hValue | 10 + c - 0X41;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Convert.ChangeType throws when the value does not fit an Int32, for instance a uint
        /// above Int32.MaxValue.
        /// </summary>
        public static int toInt32( T o ) {
            return (Int32)Convert.ChangeType( o, typeof( Int32 ) );
        }

        /// <summary>
        /// Narrows through Convert.ChangeType, which throws OverflowException when the int does not
        /// fit T; with T = byte, 256 throws.
        /// </summary>
        public static T From( int o ) {
            return (T)Convert.ChangeType( o, typeof( T ) );
        }

        #endregion

        #region to hex from
        // to hexa code
        public static string Hex( int i ) {
            // Eight nibbles follow an 'x', from the highest down, so Hex(255) is "x000000FF" and
            // Hex(-1) is "xFFFFFFFF"; hex masks away the sign bits that the arithmetic shifts
            // bring in.
            char[] c = new char[9] 
            { 'x', hex(i>>28), hex(i>>24), hex(i>>20), hex(i>>16), hex(i>>12), hex(i>>8), hex(i>>4), hex(i) };
            return new string( c );
        }
        public static string Hex( long i ) {
            // Sixteen digits; each shifted long is cast to int before masking, which keeps the
            // four wanted bits.
            char[] c = new char[17] 
            { 'x', hex((int)(i>>60)), hex((int)(i>>56)), hex((int)(i>>52)), hex((int)(i>>48)), 
                    hex((int)(i>>44)), hex((int)(i>>40)), hex((int)(i>>36)), hex((int)(i>>32)), 
                    hex((int)(i>>28)), hex((int)(i>>24)), hex((int)(i>>20)), hex((int)(i>>16)), 
                    hex((int)(i>>12)), hex((int)(i>> 8)), hex((int)(i>> 4)), hex((int)i) };
            return new string( c );
        }
        public static string Hex( uint i ) {
            // The cast to int binds before the shift, so the shifts are signed, but masking in hex
            // still gives the right digits for values above Int32.MaxValue.
            char[] c = new char[9] 
            { 'x', hex((int)i>>28), hex((int)i>>24), hex((int)i>>20), hex((int)i>>16), 
                   hex((int)i>>12), hex((int)i>>8), hex((int)i>>4), hex((int)i) };
            return new string( c );
        }
        public static string Hex( short i ) {
            // The short is widened with its sign and four digits are kept, so Hex((short)-2) is
            // "xFFFE".
            char[] c = new char[5] 
            { 'x', hex(i>>12), hex(i>>8), hex(i>>4), hex(i) };
            return new string( c );
        }
        public static string Hex( byte i ) {
            // Two digits, so Hex((byte)10) is "x0A".
            char[] c = new char[3] 
            { 'x', hex(i>>4), hex(i) };
            return new string( c );
        }
        public static string Hex( ref T[] t, int size ) {
            // A negative size means the whole array, and 0 returns an empty string. For byte
            // arrays, each element gives two digits with one space between elements, so the text
            // has 3*size-1 chars: {0x0A, 0xFF} gives "0A FF".
            if ( size < 0 )
                size = t.Length;
            if ( size == 0 ) {
                return "";
            }
            int i, j;
            if ( typeof( T ).Equals( typeof( byte ) ) ) {
                char[] c = new char[ 3 * size - 1 ];
                i = 0;
                for (j = 0; j < size; j++) {
                    int k = toInt32(t[j]);
                    c[ i++ ] = hex( k >> 4 );
                    c[ i++ ] = hex( k );
                    if ( j+1<size)
                        c[ i++ ] = ' ';
                }
                return new string( c );
            }

            // ４バイト以上の場合

            char[] d = new char[ 5 * size - 1 ];
            // Any other T is converted to int and shown as four digits of its low 16 bits only, in
            // 5*size-1 chars, so an int 0x12345 shows as "2345".
            i = 0;
            for (j = 0; j < size; j++) {
                int k = toInt32(t[j]);
                d[ i++ ] = hex( k >> 12 );
                d[ i++ ] = hex( k >> 8 );
                d[ i++ ] = hex( k >> 4 );
                d[ i++ ] = hex( k );
                if ( j+1<size )
                    d[ i++ ] = ' ';
            }
            return new string( d );
        }
        /// <summary>
        /// 16進数文字列に変換する。スペースを間に入れる
        /// </summary>
        /// <param name="t">変換元の配列</param>
        /// <param name="size">有効な配列数</param>
        /// <param name="quant">変換を行う基本単位。+　なら左から右、－なら右から左</param>
        /// <returns></returns>
        public static string Hex( ref T[] t, int size, int quant ) {
            if ( size < 0 )
                size = t.Length;
            if ( size == 0 ) {
                return "";
            }
            // A negative quant reverses the byte order inside each group; 0 is treated as 1.
            bool f = quant<0 ? true : false;
            if (quant < 0)
                quant = -quant;
            if (quant == 0)
                quant = 1;
            // w is the group count, size divided by quant and rounded up. Size 5 with quant 2
            // gives q 2, r 1 and w 3 lines, so the buffer holds 3*(2*2+2) = 18 chars: two digits
            // per byte plus CR LF per line.
            int q = size / quant;
            int r = size % quant == 0 ? 0 : 1;
            int w = q + r;
            if ( typeof( T ).Equals( typeof( byte ) ) ) {
                char[] c = new char[ w * (2*quant + 2) ];
                int i = 0;
                int k, v = w*quant;
                for (int j = 0; j < v; ) {
                    if (f) {
                        for (k = quant-1; k >= 0; k--) {
                            // Positions past size in the last group print as 00. For bytes
                            // {01,02,03} with quant 2 the text is "0102\r\n0300\r\n"; with quant
                            // -2 it is "0201\r\n0003\r\n".
                            int n=(j + k < size) ? toInt32(t[j + k]) : 0;
                            c[i++] = hex(n >> 4);
                            c[i++] = hex(n);
                        }
                        j += quant;
                    }
                    else {
                        for (k = 0; k < quant; k++) {
                            int n = (j + k < size) ? toInt32(t[j + k]) : 0;
                            c[i++] = hex(n >> 4);
                            c[i++] = hex(n);
                        }
                        j += quant;
                    }
                    c[i++] = '\r';
                    c[i++] = '\n';
                }
                return new string( c );
            }

            // ４バイト以上の場合は16バイトサイズなので Hex を使う

            return Hex( ref t, size );
        }

        // 16進数文字列から、変換する

        public static T[] FromHex( string s ) {
            // tv is a scratch array of s.Length slots; the values actually found are copied into
            // ta at the end.
            T[] tv = new T[ s.Length ];
            T[] ta;

            int j = 0;
            if ( typeof( T ).Equals( typeof( byte ) ) ) {
                if ( s.Length>0 ) {
                    // hValue is a static field, shared by all calls on the same closed type
                    // ToHex<T>, so it is reset before each parse.
                    hValue = 0;
                    int n = 0;
                    for ( int i = 0; i <= s.Length ; i++ ) {
                        // A value is emitted at a space or another non-hex char; the end of the
                        // text ends the last value in the same way. n counts the digits of the
                        // value.
                        int c = i < s.Length ? s[i] : ' ';
                        // A value is emitted at each separator inside the text even when no digits
                        // came before it, so two spaces in a row add a 0 entry: "0A  FF" gives
                        // {0x0A, 0x00, 0xFF}. At the end of the text, a value is emitted only if
                        // digits are pending.
                        if ( ( c==' ' || !IsHexDigit( c ) ) && ( i < s.Length || n > 0 ) ) {
                            // 16 進数 2桁までで 8 ビット、3桁 4桁 で 16 ビット
                            if ( n<= 2 )
                                tv[j++] = From(hValue);
                            else {
                                // Three or four digits become two bytes, high then low, so "1234"
                                // gives 0x12, 0x34.
                                tv[j++] = From(hValue>>8);
                                tv[j++] = From(hValue & 0xff);
                            }
                            // hValue を初期化
                            hValue = 0;
                            n = 0;
                        }
                        else
                            n++;
                    }
                }
            }
            else {
                if ( s.Length>0 ) {
                    hValue = 0;
                    int n = 0;
                    for ( int i = 0; i <= s.Length ; i++ ) {
                        // As in the byte branch, the end of the text ends the last value.
                        int c = i < s.Length ? s[i] : ' ';
                        if ( ( c==' ' || !IsHexDigit( c ) ) && ( i < s.Length || n > 0 ) ) {
                            // byte 型以外は、16進数 4桁に違いない
                            tv[j++] = From(hValue);
                            hValue = 0;
                            n = 0;
                        }
                        else
                            n++;
                    }
                }
            }
            // Trims the scratch array to the j values found.
            if ( j > 0 ) {
                ta = new T[j];
                for ( int i = 0; i < j ; i++ )
                    ta[ i ] = tv[ i ] ;
                return ta;
            }
            // (with 0) if no hex code
            ta = new T[1];
            // Empty text, or text that yields no values, returns a single zero element, so the
            // result is never empty.
            ta[0] = From(0);
            return ta;
        }
        #endregion

    }

    /// <summary>
    /// HEX を ASCII コードに変換する。hex code を字引に使う。
    /// </summary>
    public class 
    ToPrint {
        // 16進数に変換する文字列
        private const string hexTab = "0123456789ABCDEF";

        // 下位4ビットを、対応する16進数文字に変換する
        private char hex( int c ) {
            return hexTab[ c&0x0F ];
        }
        public char[] buffer;
        /// <summary>
        /// 表示できない文字を、[xnn]に変換する。
        /// </summary>
        /// <param name="s">バイト配列</param>
        /// <param name="len">変換するサイズ</param>
        public ToPrint( ref byte[] s, int len ) {
            // A len of 0 or less means the whole array. An empty array then yields a one-char
            // buffer holding '\0', which ToString turns into an empty string.
            if ( len <= 0 )
                len = s.Length;
            char[] b;
            if ( len == 0 ) {
                b = new char[1];
                buffer = b;
                return;
            }
            // 文字列を作る。適当に長アマに作って使う部分だけ文字列にする
            // 最初に文字を数える
            int i,n=0;
            // Counting pass: each byte outside 0x20..0x7E adds four chars, since "[xNN]" takes
            // five chars in place of one.
            for ( i = 0; i < len; i++ )
                if ( s[i] < 0x20 || s[i] > 0x7E )
                    n++;
            int m = len + 4 * n + 1; // 最後のnullのための+1
            int k = 0;
            char[] ts = new char[ m ];

            // ts が　バッファ
            for ( i = 0; i < len; i++ ) {
                // {0x41, 0x0A} becomes "A[x0A]"; printable bytes map straight to the char with the
                // same code.
                if ( s[i] < 0x20 || s[i] > 0x7E ) {
                    ts[ k++ ] = '[';
                    ts[ k++ ] = 'x';
                    ts[ k++ ] = hex( s[i]>>4 );
                    ts[ k++ ] = hex( s[i] );
                    ts[ k++ ] = ']';
                }
                else {
                    ts[ k++ ] = (char) s[i];
                }
            }
            buffer = ts;
        }
        public 
        ToPrint( string s ) {
            // Chars outside ' '..'~' are escaped using only their low eight bits, so U+00E9 gives
            // "[xE9]" and U+3042 gives "[x42]".
            if ( s.Length > 0 ) {
                int i, l = s.Length, n = 0;
                for ( i = 0; i < l; i++ )
                    if ( s[i] < ' ' || s[i] > '~' )
                        n++;
                int m = l + 4 * n + 1; // 最後のzeroのための+1
                int k = 0;
                char[] t = new char[ m ];
                for ( i = 0; i < l; i++ ) {
                    if ( s[i] < ' ' || s[i] > '~' ) {
                        t[ k++ ] = '[';
                        t[ k++ ] = 'x';
                        t[ k++ ] = hex( s[i]>>4 );
                        t[ k++ ] = hex( s[i] );
                        t[ k++ ] = ']';
                    }
                    else {
                        t[ k++ ] = s[i];
                    }
                }
                buffer = t;
                return;
            }
            // nullならnull文字とする。
            buffer = new char[1];
            buffer[0] = '\0';
        }
        public override string ToString() {
            string   s = new string( buffer );
            // After a non-empty conversion, the spare last slot stays '\0' and is dropped here. An
            // escaped zero byte never lands there, because it is written as "[x00]".
            if ( buffer[buffer.Length-1] == 0 ) // remove last null
                return s.Substring( 0, buffer.Length-1 );
            return s;
        }
    }

    /// <summary>
    /// 可読文字以外を全て hex code に変換する。
    /// </summary>
    public class 
    ToPrintAll {
        public char[] buffer;
        // 下位4ビットを、対応する16進数文字に変換する
        private char hex( int c ) {
            return hexTab[ c&0x0F ];
        }
        private char[] hexTab = new char[16] 
        { 
            '0', '1', '2', '3', '4', '5', '6', '7', 
            '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };
        /// <summary>
        /// Escapes every byte, printable or not, so {0x41} becomes "[x41]"; a len of 0 or less
        /// means the whole array.
        /// </summary>
        public ToPrintAll( ref byte[] s, int len ) {
            if ( len <= 0 )
                len = s.Length;
            if ( len == 0 ) {
                buffer = new char[1];
                buffer[ 0 ] = '\0';
                return;
            }
            // Every byte is escaped as "[xNN]", which is 5 chars, so the buffer holds 5 per byte.
            buffer = new char[ 5 * len ];
            int k = 0;
            for ( int i = 0; i < len; i++ ) {
                buffer[ k++ ] = '[';
                buffer[ k++ ] = 'x';
                buffer[ k++ ] = hex( s[ i ] >> 4 ) ;
                buffer[ k++ ] = hex( s[ i ] ) ;
                buffer[ k++ ] = ']';
            }
        }
        public 
        ToPrintAll( string s ) {
            // Each char is escaped from its low eight bits, as in ToPrint.
            if ( s.Length > 0 ) {
                buffer = new char[ 5 * s.Length ];
                int k = 0;
                for ( int i = 0; i < s.Length; i++ ) {
                    buffer[ k++ ] = '[';
                    buffer[ k++ ] = 'x';
                    buffer[ k++ ] = hex( s[ i ] >> 4 ) ;
                    buffer[ k++ ] = hex( s[ i ] ) ;
                    buffer[ k++ ] = ']';
                }
                return;
            }
            // null
            buffer = new char[1];
            buffer[ 0 ] = '\0';
        }
        /// <summary>
        /// No trailing-zero trimming happens here, so for empty input the string is a single '\0'
        /// char.
        /// </summary>
        public override string ToString() {
            string   s = new string( buffer );
            return s;
        }
    }


    public class 
    ToByte {
        public byte[] buffer;
        public int    bufferSize;
        private bool  ishex( int c ) {
            if( ((c >= '0') && (c <= '9')) || ((c >= 'A') && (c <= 'F')) )
                return true;
            return false;
        }
        private int   hex( int c ) {
            if ( ( c >= '0' ) && ( c <= '9' ) )
                return c - '0';
            if ( ( c >= 'A' ) && ( c <= 'F' ) )
                return 10 + c - 'A';
            if ( ( c >= 'a' ) && ( c <= 'f' ) )
                return 10 + c - 'a';
            return 0;
        }
        private void Convert( ref byte[] s, int length ) {
            // Each input position yields at most one output byte, so length+1 slots are enough;
            // bufferSize counts the bytes actually written.
            buffer = new byte[ length+1 ];
            bufferSize = 0;
            int c;
            // Unicode 語のutf-8
            for ( int i = 0 ; i < length ; i++ ) {
                c = s[ i ];
                // The five-byte form "[xNN]" with uppercase hex digits becomes one byte, and the
                // loop skips the next four positions. "[x41]" gives 0x41, while "[x4a]" is copied
                // byte for byte.
                if ( c == '[' && i+4 < length 
                            && s[i+1] == 'x' 
                            && ishex( s[i+2] )
                            && ishex( s[i+3] )
                            && s[i+4] == ']' ) {    // 4character range
                    buffer[ bufferSize++ ] = (byte) ( 16 * hex( s[i+2] ) + hex( s[i+3] ) );
                    i+=4;
                }
                else {
                    buffer[ bufferSize++ ] = (byte) s[ i ];
                }
            }
        }
        /// <summary>
        /// Hex文字列をASCII文字列（Byte配列）に変換する。
        /// </summary>
        /// <param name="s">byte配列</param>
        /// <param name="length">変換するサイズ</param>
        public 
        ToByte( ref byte[] s, int length ) {
            bufferSize = 0;
            if ( length <= 0 )
                length = s.Length;
            // An empty input gives a one-byte buffer with bufferSize 0.
            if ( length == 0 ) {
                buffer = new byte[1];
                return;
            }
            Convert( ref s, length );
        }
        public 
        ToByte( ref string s ) {
            // The output buffer holds 3 bytes per char, which is enough for any UTF-8 text; only
            // the bs bytes encoded are converted.
            byte[] ss = new byte[ 3 * s.Length + 1 ];
            int    charsUsed;
            int    bs = 0;
            bool   b = false; // flag
            bufferSize = 0;
            UTF8Encoding u8 = new UTF8Encoding();
            u8.GetEncoder().Convert(s.ToCharArray(0, s.Length), 0, s.Length, ss, 0, 3 * s.Length, 
                                                    true, out charsUsed, out bs, out b);
            // Convert runs only when the encoder sets its completed flag; otherwise buffer is left
            // unassigned and bufferSize stays 0.
            if(b) 
                Convert( ref ss, bs );
        }
    }
}
