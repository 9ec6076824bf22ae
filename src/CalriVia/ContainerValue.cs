/*
 * Holds one numeric value of any of ten built-in types in a single struct whose value fields all
 * start at byte 0, so they share the same storage, plus a tag recording which type was last
 * written or read through a typed property. Typed properties and the string setters set that tag.
 * ToString and ToHString pick a formatter by the tag. The string setters parse text into the
 * matching field and drop the tag to NONE_TYPE when parsing throws. The indexer and UInt16Tab read
 * raw bytes and 16-bit words through uint64V whatever the tag is, and result reports whether a tag
 * is set.
 */
using System;

using System.Runtime.InteropServices;

namespace CalriVia {
    /// <summary>
    /// Explicit layout puts every value field at offset 0, so writing one field overwrites the
    /// leading bytes of all the others, while writing a narrower field leaves the remaining bytes
    /// as they were. Setting int64Value = -1 and then byteValue = 0 leaves the other seven bytes of
    /// int64V at 0xFF.
    /// </summary>
    [StructLayout( LayoutKind.Explicit )]
    public struct
    ContainerValue {

        #region インターフェース
        //--------------------------------------------------------------------------------------------------
        [FieldOffset( 0 )]
        private float floatV;
        /// <summary>
        /// Both the getter and the setter set the tag, so merely reading floatValue retags the
        /// shared bits as float. After int32Value = 1, reading floatValue makes ToString format
        /// those same four bytes as a float.
        /// </summary>
        public float floatValue {
            get {
                type = valueType.FLOAT_TYPE;
                return floatV;
            }
            set {
                floatV = value;
                type   = valueType.FLOAT_TYPE;
            }
        }
        //--------------------------------------------------------------------------------------------------
        [FieldOffset( 0 )]
        private byte byteV;
        /// <summary>
        /// Writes a single byte; the tag moves to BYTE_TYPE even though the wider fields still hold
        /// their older upper bytes.
        /// </summary>
        public byte byteValue {
            get {
                type = valueType.BYTE_TYPE;
                return byteV;
            }
            set {
                byteV = value;
                type  = valueType.BYTE_TYPE;
            }
        }
        //--------------------------------------------------------------------------------------------------
        [FieldOffset( 0 )]
        private int int32V;
        public int int32Value {
            get {
                type = valueType.INT32_TYPE;
                return int32V;
            }
            set {
                int32V = value;
                type   = valueType.INT32_TYPE;
            }
        }
        //--------------------------------------------------------------------------------------------------
        [FieldOffset( 0 )]
        private short int16V;
        public short int16Value {
            get {
                type = valueType.INT16_TYPE;
                return int16V;
            }
            set {
                int16V = value;
                type   = valueType.INT16_TYPE;
            }
        }
        //--------------------------------------------------------------------------------------------------
        [FieldOffset( 0 )]
        private long int64V;
        /// <summary>
        /// int64V and uint64V cover the same eight bytes, so int64Value = -1 makes uint64Value read
        /// 0xFFFFFFFFFFFFFFFF and this[0] to this[7] read 0xFF.
        /// </summary>
        public long int64Value {
            get {
                type = valueType.INT64_TYPE;
                return int64V;
            }
            set {
                int64V = value;
                type   = valueType.INT64_TYPE;
            }
        }
        //--------------------------------------------------------------------------------------------------
        [FieldOffset( 0 )]
        private uint uint32V;
        public uint uint32Value {
            get {
                type = valueType.UINT32_TYPE;
                return uint32V;
            }
            set {
                uint32V = value;
                type    = valueType.UINT32_TYPE;
            }
        }
        //--------------------------------------------------------------------------------------------------
        [FieldOffset( 0 )]
        private ushort uint16V;
        public ushort uint16Value {
            get {
                type = valueType.UINT16_TYPE;
                return uint16V;
            }
            set {
                uint16V = value;
                type    = valueType.UINT16_TYPE;
            }
        }
        //--------------------------------------------------------------------------------------------------
        [FieldOffset( 0 )]
        private ulong uint64V;
        public ulong uint64Value {
            get {
                type = valueType.UINT64_TYPE;
                return uint64V;
            }
            set {
                uint64V = value;
                type    = valueType.UINT64_TYPE;
            }
        }
        //--------------------------------------------------------------------------------------------------
        [FieldOffset( 0 )]
        private double doubleV;
        public double doubleValue {
            get {
                type = valueType.DOUBLE_TYPE;
                return doubleV;
            }
            set {
                doubleV = value;
                type    = valueType.DOUBLE_TYPE;
            }
        }
        //--------------------------------------------------------------------------------------------------
        [FieldOffset( 0 )]
        private decimal decimalV;
        /// <summary>
        /// decimal occupies 16 bytes from offset 0, the whole value area, which is why the tag sits
        /// at offset 16 where no value field reaches.
        /// </summary>
        public decimal decimalValue {
            get {
                type = valueType.DECIMAL_TYPE;
                return decimalV;
            }
            set {
                decimalV = value;
                type     = valueType.DECIMAL_TYPE;
            }
        }
        //--------------------------------------------------------------------------------------------------
        // オプション：傾向を調べたり変更したりするのに必要
        [FieldOffset( 16 )]
        private valueType type;
        /// <summary>
        /// NONE_TYPE is 0, so a default-constructed struct starts untagged and result stays false
        /// until a typed property or a successful string setter runs.
        /// </summary>
        private enum valueType : uint { 

            NONE_TYPE    = 0, 
            BYTE_TYPE    = 1, 
            INT16_TYPE   = 2, 
            INT32_TYPE   = 3, 
            INT64_TYPE   = 4,
            UINT16_TYPE  = 5,
            UINT32_TYPE  = 6,
            UINT64_TYPE  = 7,
            FLOAT_TYPE   = 8,
            DOUBLE_TYPE  = 9, 
            DECIMAL_TYPE = 10
        }
        /// <summary>
        /// True whenever the tag is set, including after a getter call that only read a field;
        /// false after a failed parse or on a default struct.
        /// </summary>
        public bool result {
            get {
                if(type==valueType.NONE_TYPE)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Byte i is taken arithmetically from uint64V by shifting right 8*i bits and truncating to
        /// byte. With uint64Value = 0x1122334455667788, this[0] is 0x88 and this[1] is 0x77.
        /// Negative indices and indices above 15 give 0, and the tag is neither read nor changed.
        /// </summary>
        public byte this[int i] {
            get {
                if(i<0)
                    return 0;
                if(i>15)
                    return 0;
                return (byte)(uint64V>>i*8);
            }
        }
        /// <summary>
        /// Indices 0 to 3 are accepted, the four words of uint64V; any other index gives 0.
        /// </summary>
        public ushort UInt16Tab(int i) {
            if(i<0)
                return 0;
            if(i>3)
                return 0;
            // The word is shifted down 16*i bits and masked. With uint64Value =
            // 0x1122334455667788, UInt16Tab(0) is 0x7788 and UInt16Tab(1) is 0x5566.
            return (ushort)((uint64V>>i*16)&0xFFFFU);
        }
        //--------------------------------------------------------------------------------------------------
        #endregion

        #region インターフェース
        //--------------------------------------------------------------------------------------------------
        // 文字列として参照したい場合
        public override string ToString() {
            // Formats only the field named by the tag, through the matching string getter, and
            // those getters do not change the tag. NONE_TYPE falls through and yields an empty
            // string.
            switch(type) {
            case valueType.BYTE_TYPE:    return byteString;
            case valueType.INT16_TYPE:   return int16String;
            case valueType.INT32_TYPE:   return int32String;
            case valueType.INT64_TYPE:   return int64String;
            case valueType.UINT16_TYPE:  return uint16String;
            case valueType.UINT32_TYPE:  return uint32String;
            case valueType.UINT64_TYPE:  return uint64String;
            case valueType.FLOAT_TYPE:   return floatString;
            case valueType.DOUBLE_TYPE:  return doubleString;
            case valueType.DECIMAL_TYPE: return decimalString;
            }
            return "";
        }
        // 16進数の文字列として参照したい場合
        public string ToHString() {
            // Signed and floating tags map onto the unsigned hex view of the same width, so the
            // raw bits are shown. int16Value = -1 gives "FFFF", floatValue = 1.0f gives its IEEE
            // 754 bits "3F800000", and a double gives the 16 hex digits of uint64V. DECIMAL_TYPE
            // returns the decimal text, not hex, and NONE_TYPE gives an empty string.
            switch(type) {
            case valueType.BYTE_TYPE:    return byteHString;
            case valueType.INT16_TYPE:   return uint16HString;
            case valueType.INT32_TYPE:   return uint32HString;
            case valueType.INT64_TYPE:   return uint64HString;
            case valueType.UINT16_TYPE:  return uint16HString;
            case valueType.UINT32_TYPE:  return uint32HString;
            case valueType.UINT64_TYPE:  return uint64HString;
            case valueType.FLOAT_TYPE:   return uint32HString;
            case valueType.DOUBLE_TYPE:  return uint64HString;
            case valueType.DECIMAL_TYPE: return decimalString;
            }
            return "";
        }
        /// <summary>
        /// Uses the verbatim prefix because get is a contextual keyword; it simply forwards to
        /// ToString.
        /// </summary>
        public string                    @get { // VisualStudioのデータツールチップ表示用
            get {
                return ToString();
            }
        }
        // 内部が何型でも変換して返す
        public string floatString {
            // Reads floatV whatever the tag is, so after an integer write this shows that
            // integer's bits reinterpreted as a float.
            get {
                return floatV.ToString();
            }
            set {
                string number = value;
                // parsed stays true only when the first, culture-dependent float.Parse succeeds. A
                // null input throws inside Parse, leaves the field 0 with NONE_TYPE, and then
                // returns without a retry.
                bool   parsed = true;
                try {
                    floatV = float.Parse( number );
                    type   = valueType.FLOAT_TYPE;
                }
                catch(Exception) {
                    floatV = 0;
                    type   = valueType.NONE_TYPE;
                    parsed = false;
                }
                if(parsed || number == null)
                    return;
                // On failure, the first '.' is swapped for ',' and parsing is retried; only when
                // there is no '.' past index 0 is the first ',' swapped for '.' instead. A
                // separator at index 0, as in ".5", gets no swap, and only one separator is ever
                // swapped.
                int idx = number.IndexOf('.');
                if(idx>0) {
                    number = number.Remove(idx,1);
                    number = number.Insert(idx,",");
                    try {
                        floatV = float.Parse( number );
                        type   = valueType.FLOAT_TYPE;
                    }
                    catch(Exception) {
                        floatV = 0;
                        type   = valueType.NONE_TYPE;
                    }
                }
                else {
                    // This branch also runs for a '.' at index 0, since IndexOf then returned 0
                    // and the idx>0 test failed.
                    idx    = number.IndexOf(',');
                    if(idx>0) {
                        number = number.Remove(idx,1);
                        number = number.Insert(idx,".");
                        try {
                            floatV = float.Parse( number );
                            type   = valueType.FLOAT_TYPE;
                        }
                        catch(Exception) {
                            doubleV = 0;
                            type    = valueType.NONE_TYPE;
                        }
                    }
                }
            }
        }
        public string byteString { 
            get {
                return byteV.ToString();
            }
            set {
                // Any parse failure, whether a bad format, an overflow such as "256", or null,
                // leaves byteV 0 and the tag NONE_TYPE. The other integer string setters below
                // follow the same pattern with their own types.
                try {
                    byteV = byte.Parse( value );
                    type  = valueType.BYTE_TYPE;
                }
                catch(Exception) {
                    byteV = 0;
                    type  = valueType.NONE_TYPE;
                }
            }
        }
        public string int16String {
            get {
                return int16V.ToString();
            }
            set {
                try {
                    int16V = short.Parse( value );
                    type   = valueType.INT16_TYPE;
                }
                catch(Exception) {
                    int16V = 0;
                    type   = valueType.NONE_TYPE;
                }
            }
        }
        public string int32String {
            get {
                return int32V.ToString();
            }
            set {
                try {
                    int32V = int.Parse( value );
                    type   = valueType.INT32_TYPE;
                }
                catch(Exception) {
                    int32V = 0;
                    type   = valueType.NONE_TYPE;
                }
            }
        }
        public string int64String {
            get {
                return int64V.ToString();
            }
            set {
                try {
                    int64V = long.Parse( value );
                    type   = valueType.INT64_TYPE;
                }
                catch(Exception) {
                    int64V = 0;
                    type   = valueType.NONE_TYPE;
                }
            }
        }
        public string uint16String {
            get {
                return uint16V.ToString();
            }
            set {
                try {
                    uint16V = ushort.Parse( value );
                    type    = valueType.UINT16_TYPE;
                }
                catch(Exception) {
                    uint16V = 0;
                    type    = valueType.NONE_TYPE;
                }
            }
        }
        public string uint32String {
            get {
                return uint32V.ToString();
            }
            set {
                try {
                    uint32V = uint.Parse( value );
                    type    = valueType.UINT32_TYPE;
                }
                catch(Exception) {
                    uint32V = 0;
                    type    = valueType.NONE_TYPE;
                }
            }
        }
        public string uint64String {
            get {
                return uint64V.ToString();
            }
            set {
                try {
                    uint64V = ulong.Parse( value );
                    type    = valueType.UINT64_TYPE;
                }
                catch(Exception) {
                    uint64V = 0;
                    type    = valueType.NONE_TYPE;
                }
            }
        }
        public string doubleString {
            get {
                return doubleV.ToString();
            }
            set {
                string number = value;
                bool   parsed = true;
                try {
                    // Same two-step parse as floatString: a culture-dependent attempt, then one
                    // retry with the first decimal separator swapped.
                    doubleV = double.Parse( number );
                    type    = valueType.DOUBLE_TYPE;
                }
                catch(Exception) {
                    doubleV = 0;
                    type    = valueType.NONE_TYPE;
                    parsed  = false;
                }
                if(parsed || number == null)
                    return;
                int idx = number.IndexOf('.');
                if(idx>0) {
                    number = number.Remove(idx,1);
                    number = number.Insert(idx,",");
                    try {
                        doubleV = double.Parse( number );
                        type    = valueType.DOUBLE_TYPE;
                    }
                    catch(Exception) {
                        doubleV = 0;
                        type    = valueType.NONE_TYPE;
                    }
                }
                else {
                    idx    = number.IndexOf(',');
                    if(idx>0) {
                        number = number.Remove(idx,1);
                        number = number.Insert(idx,".");
                        try {
                            doubleV = double.Parse( number );
                            type    = valueType.DOUBLE_TYPE;
                        }
                        catch(Exception) {
                            doubleV = 0;
                            type    = valueType.NONE_TYPE;
                        }
                    }
                }
            }
        }
        public string byteHString {
            get {
                // Always two uppercase digits, so 10 gives "0A". Like the other hex getters, it
                // reads its field without looking at the tag.
                return byteV.ToString("X2");
            }
            set {
                try {
                    // HexNumber reads bare hex digits without a sign, so "1F" sets 31. Invalid or
                    // overflowing text clears the field to 0 and the tag to NONE_TYPE.
                    byteV = byte.Parse( value, System.Globalization.NumberStyles.HexNumber );
                    type  = valueType.BYTE_TYPE;
                }
                catch(Exception) {
                    byteV = 0;
                    type  = valueType.NONE_TYPE;
                }
            }
        }
        public string uint16HString {
            get {
                return uint16V.ToString("X4");
            }
            set {
                try {
                    // The hex setters tag the unsigned type, so uint16HString = "FFFF" followed by
                    // reading int16Value yields -1 from the same two bytes.
                    uint16V = ushort.Parse( value, System.Globalization.NumberStyles.HexNumber );
                    type    = valueType.UINT16_TYPE;
                }
                catch(Exception) {
                    uint16V = 0;
                    type    = valueType.NONE_TYPE;
                }
            }
        }
        public string uint32HString {
            get {
                return uint32V.ToString("X8");
            }
            set {
                try {
                    uint32V = uint.Parse( value, System.Globalization.NumberStyles.HexNumber );
                    type    = valueType.UINT32_TYPE;
                }
                catch(Exception) {
                    uint32V = 0;
                    type    = valueType.NONE_TYPE;
                }
            }
        }
        public string uint64HString {
            get {
                return uint64V.ToString("X16");
            }
            set {
                try {
                    uint64V = ulong.Parse( value, System.Globalization.NumberStyles.HexNumber );
                    type    = valueType.UINT64_TYPE;
                }
                catch(Exception) {
                    uint64V = 0;
                    type    = valueType.NONE_TYPE;
                }
            }
        }
        public string decimalString {
            get {
                return decimalV.ToString();
            }
            set {
                string number = value;
                bool   parsed = true;
                try {
                    // Repeats the floatString parse-and-retry steps, using decimal.Parse.
                    decimalV = decimal.Parse( number );
                    type     = valueType.DECIMAL_TYPE;
                }
                catch(Exception) {
                    decimalV = 0;
                    type     = valueType.NONE_TYPE;
                    parsed   = false;
                }
                if(parsed || number == null)
                    return;
                int idx = number.IndexOf('.');
                if(idx>0) {
                    number = number.Remove(idx,1);
                    number = number.Insert(idx,",");
                    try {
                        decimalV = decimal.Parse( number );
                        type     = valueType.DECIMAL_TYPE;
                    }
                    catch(Exception) {
                        decimalV = 0;
                        type     = valueType.NONE_TYPE;
                    }
                }
                else {
                    idx    = number.IndexOf(',');
                    if(idx>0) {
                        number = number.Remove(idx,1);
                        number = number.Insert(idx,".");
                        try {
                            decimalV = decimal.Parse( number );
                            type     = valueType.DECIMAL_TYPE;
                        }
                        catch(Exception) {
                            decimalV = 0;
                            type     = valueType.NONE_TYPE;
                        }
                    }
                }
            }
        }
        //--------------------------------------------------------------------------------------------------
        #endregion
    }
}
