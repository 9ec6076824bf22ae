using System;
using System.Text;

namespace CalriVia {
    public class
    ConvertClass {

        private static Encoding cp1250 = Encoding.GetEncoding( 1250 );

        /// <summary>
        /// Windows-1250 のコードを大文字にする。ASCII と、そのコードページ自身の小文字だけを変換し、
        /// それ以外の値はそのまま返す。
        /// </summary>
        public int
        UpperCP1250( int c ) {
            if( c < 0 || c > 255 )
                return c;
            char l = cp1250.GetChars( new byte[] { (byte)c } )[0];
            char u = Char.ToUpperInvariant( l );
            if( u == l )
                return c;
            byte[] b = cp1250.GetBytes( new char[] { u } );
            // A capital that the code page lacks comes back as '?', so the value stays.
            if( cp1250.GetChars( b )[0] != u )
                return c;
            return b[0];
        }

        /// <summary>
        /// size バイトを文字に変換する。UTF-8 または UTF-16 の BOM があればその符号化で読み、BOM は
        /// 捨てる。BOM が無ければ、正しい UTF-8 は UTF-8 として、それ以外は Windows-1250 として読む。
        /// </summary>
        public static void
        autoConvertByteTab( ref byte[] s, int size, out char[] c ) {
            Encoding e;
            int bom = 0;
            if( size >= 3 && s[0] == 0xEF && s[1] == 0xBB && s[2] == 0xBF ) {
                e   = new UTF8Encoding( false );
                bom = 3;
            }
            else if( size >= 2 && s[0] == 0xFF && s[1] == 0xFE ) {
                e   = new UnicodeEncoding( false, false );
                bom = 2;
            }
            else if( size >= 2 && s[0] == 0xFE && s[1] == 0xFF ) {
                e   = new UnicodeEncoding( true, false );
                bom = 2;
            }
            else {
                e = new UTF8Encoding( false, true );
                try {
                    c = e.GetChars( s, 0, size );
                    return;
                }
                catch( DecoderFallbackException ) {
                    e = cp1250;
                }
            }
            c = e.GetChars( s, bom, size - bom );
        }
    }
}
