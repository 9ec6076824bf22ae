/*
 * Decodes a byte array into a string held in result, choosing the decoder from one of the
 * code-page constants. Each constructor fixes how many bytes to read and which constant applies,
 * then calls Doing once. utf_8 is used when no code page is given.
 */
using System;
using System.Text;

namespace CalriVia {
    public class
    StringConverter {

        public const int utf_8  = 0;
        public const int ascii  = 1;
        public const int utf_32 = 2;
        public const int utf_7  = 3;
        public const int auto   = 4;
        public string result;

        private int size;
        private  int codePage;
        private void 
        Doing( ref byte[] s ) {
            int     i, j;
            Boolean f;

            // A size of 0, as from an empty array with no length given, leaves result null.
            if(size<=0)
                return;
            char[] c;
            switch(codePage) {
            case utf_8:
                // The char buffer is sized to the byte count, which is enough for UTF-8, ASCII and
                // UTF-7, where each byte yields at most one char. Only the j chars decoded make
                // result.
                c = new char[ size ];
                System.Text.UTF8Encoding u8 = new System.Text.UTF8Encoding();
                u8.GetDecoder().Convert( s, 0, size, c, 0, size, true, out i, out j, out f );
            break;

            case ascii:
                c = new char[ size ];
                System.Text.ASCIIEncoding asc = new System.Text.ASCIIEncoding();
                asc.GetDecoder().Convert( s, 0, size, c, 0, size, true, out i, out j, out f );
            break;

            // UTF-32 turns each 4 bytes into one or two chars, so a char buffer of size elements
            // also has room here.
            case utf_32:
                c = new char[ size ];
                System.Text.UTF32Encoding u32 = new System.Text.UTF32Encoding();
                u32.GetDecoder().Convert( s, 0, size, c, 0, size, true, out i, out j, out f );
            break;

            case utf_7:
                c = new char[ size ];
                System.Text.UTF7Encoding u7 = new UTF7Encoding();
                u7.GetDecoder().Convert( s, 0, size, c, 0, size, true, out i, out j, out f );
            break;

            // Any other value, auto among them, goes to ConvertClass.autoConvertByteTab, and the
            // whole char array it returns becomes result.
            default:
                ConvertClass.autoConvertByteTab( ref s, size, out c );
                j = c.Length;
            break;
            }
            result = new string( c, 0, j );
        }
        /// <summary>
        /// バイト配列を文字列に変換する
        /// </summary>
        /// <param name="s">バイト配列</param>
        /// <param name="l">変換する文字数。省略時は配列の大きさ</param>
        /// <param name="c">文字コード。省略時は utf_8</param>
        public 
        StringConverter( ref byte[] s, int l, int c ) {
            // A length of 0 or less means the whole array; a positive l is used as given.
            if(l<=0)
                size = s.Length;
            else
                size = l;
            codePage = c;
            Doing(ref s);
        }
        public 
        StringConverter( ref byte[] s, int l ) {
            if(l<=0)
                size = s.Length;
            else
                size = l;
            codePage = utf_8;
            Doing(ref s);
        }
        public 
        StringConverter( ref byte[] s ) {
            // With no length argument, the whole array is decoded as UTF-8.
            size     = s.Length;
            codePage = utf_8;
            Doing(ref s);
        }
    }
}
