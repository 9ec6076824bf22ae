using System;
using System.Text;

namespace CalriVia {

    public class
    ByteConverter {

        public byte[] result;
        public int    size;
        public int    charsUsed;

        /// <summary>
        /// This inserts a gap at index i by shifting bytes right. When fewer than three spare bytes
        /// remain, the buffer first grows, so the caller always writes into a new gap.
        /// </summary>
        private void Surround( int i ) {
            if (size >= result.Length - 2) Array.Resize( ref result, size + 3 );
            if (size < result.Length - 2) {
                size++;
                for (int j = size; j > i; j--) result[j] = result[j - 1];
            }
        }
        private  Boolean Doing( ref string s ) {
            // Three bytes per UTF-16 char is enough for UTF-8, since a surrogate pair takes 2
            // chars and 4 bytes. A null string throws here.
            result = new byte[ 3*s.Length ];
            bool f = false; // flag
            UTF8Encoding u8 = new UTF8Encoding();
            u8.GetEncoder().Convert(s.ToCharArray(0, s.Length), 0, s.Length, result, 0, result.Length, 
                                        true, out charsUsed, out size, out f);
            return f;
        }
        /// <summary>
        /// 文字列を、ビッグエンディアンのバイト配列（utf-8）に変換する
        /// </summary>
        /// <param name="s"></param>
        public 
        ByteConverter( ref string s ) {
            Doing( ref s );
        }
        /// <summary>
        /// 文字列を、ビッグエンディアンのバイト配列（utf-8）に変換する
        /// </summary>
        /// <param name="s"></param>
        /// <param name="CrLfFlag">改行文字の入替</param>
        public 
        ByteConverter( ref string s, bool CrLfFlag ) {
            Doing( ref s );
            if (CrLfFlag) {
                // Lone CR becomes CR LF and lone LF becomes CR LF, while an existing CR LF pair is
                // skipped. Surround grows the buffer when the 3x sizing leaves no room. Note that LF
                // followed by CR counts as already paired and is left as it is.
                for (int i = 0; i < size && i < result.Length - 1; i++)
                    if (result[i] == 0x0D && result[i + 1] == 0x0A) i++;
                    else if (result[i] == 0x0D && result[i + 1] != 0x0A) {
                        Surround(i + 1);
                        result[i + 1] = 0x0A;
                        i++;
                    }
                    else if (result[i] == 0x0A && result[i + 1] != 0x0D) {
                        Surround(i);
                        result[i] = 0x0D;
                        i++;
                    }
            }
            return;
        }
    }
}
