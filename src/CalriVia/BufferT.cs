/*
 * A generic growable buffer whose elements are any IConvertible type, in practice bytes or chars,
 * with content in the first bufIndex slots of buf and the rest as spare capacity. Callers append,
 * insert, delete, search and slice it, read big-endian, little-endian and Modbus-word-order
 * integers from it, convert it to and from hex or "[xHH]" printable text, and add or check CRC16
 * and BCC checksums. Every element conversion goes through Convert.ChangeType in the From and to*
 * helpers. When T is byte, strings are encoded by ByteConverter and decoded by StringConverter;
 * for other T each char becomes one element. Writers call SetFreeArea before storing, so capacity
 * grows ahead of use.
 */
using System;

namespace CalriVia{
	/// <summary>
	/// BUFFER-CLASS (DATA MANIPULATION)
	/// </summary>
	public class BufferT<T> where T: IConvertible{
		#region VARIABLE
	
		/// <summary>
		/// Maps a nibble 0..15 to its uppercase hex digit; hex() and GetBcdString index into it.
		/// </summary>
		private const string hexTab = "0123456789ABCDEF";
		/// <summary>
		/// Backing store. Only indexes below bufIndex are content; slots from bufIndex up to
		/// buf.Length are spare room that writers fill without reallocating.
		/// </summary>
		private T[] buf;
		/// <summary>
		/// Control values are converted to T once per instance, so CrLf, Surround and the
		/// terminators can store them without a ChangeType call each time.
		/// </summary>
		private T CR = (T)Convert.ChangeType(13,typeof(T) );
		private T LF = (T)Convert.ChangeType(10,typeof(T) );
		private T TAB = (T)Convert.ChangeType(9,typeof(T) );
		private T ZERO = (T)Convert.ChangeType(0,typeof(T) );
		private T SPACE = (T)Convert.ChangeType(' ' ,typeof(T) );
		/// <summary>
		/// Created on first use by CRC16Init and then reused for every checksum call on this
		/// instance.
		/// </summary>
		private CRC16<T> Crc16;
		/// <summary>
		/// Number of content elements and also the next write position; the code keeps it between 0
		/// and buf.Length.
		/// </summary>
		private int bufIndex;
		/// <summary>
		/// Created on first use by ConvertInit; ToUpper reads character mappings from it.
		/// </summary>
		private ConvertClass Conv;
		/// <summary>
		/// Hash code for this buffer
		/// </summary>
		private int hashCode;
		/// <summary>
		/// Accumulator that IsHexDigit shifts digits into while FromPrint decodes one "[xHH]"
		/// group; FromPrint resets it to zero before each group.
		/// </summary>
		private int hValue;
		static char floatSep = '.';
		#endregion
		#region TYPE_CONVERT
		/// <summary>
		/// Convert.ChangeType throws OverflowException when the value does not fit T, so From(300)
		/// fails for a byte buffer.
		/// </summary>
		public static T From(char o){
			return (T)Convert.ChangeType(o,typeof(T));
		}
		public static T From(byte o){
			return (T)Convert.ChangeType(o,typeof(T));
		}
		public static T From(int o){
			return (T)Convert.ChangeType(o,typeof(T));
		}
		public static T From(uint o){
			return (T)Convert.ChangeType(o,typeof(T));
		}
		/// <summary>
		/// The reverse conversions. Every element comparison in the class goes through toInt32, so
		/// elements are compared by numeric value.
		/// </summary>
		public static char toChar(T o){
			return (char)Convert.ChangeType(o,typeof(char));
		}
		public static byte toByte(T o){
			return (byte)Convert.ChangeType(o,typeof(byte));
		}
		public static int toInt32(T o){
			return (int)Convert.ChangeType(o,typeof(int));
		}
		public static uint toUInt32(T o){
			return (uint)Convert.ChangeType(o,typeof(uint));
			}
		#endregion
		#region DATA_CONVERTION
		/// <summary>
		/// A byte buffer copies its content element by element; any other T is turned into text and
		/// encoded, so the result length is ByteConverter's size, not bufIndex.
		/// </summary>
		public byte[] ToByte(){
			if(typeof(T).Equals(typeof(byte))){
				byte[] sp= new byte[bufIndex];
				for(int i=0;i<bufIndex;i++){
					sp[i]=toByte( buf[i]);
				}
				return sp;
			}
			else{
				string cp=ToString();
				ByteConverter bp = new ByteConverter(ref cp);
				byte[] m = new byte[bp.size];
				for(int i = 0; i < bp.size;i++)
					m[i] = bp.result[i];
				return m;
			}
		}
		/// <summary>
		/// An empty buffer gives "". Byte content is decoded by StringConverter, and other element
		/// types become one char per element, taken from the element's int value.
		/// </summary>
		public override string ToString(){
			if(bufIndex<=0)
				return "";
			if(typeof(T).Equals(typeof(byte))){
				byte[] sp= new byte[bufIndex];
				for(int i=0;i<bufIndex;i++){
					sp[i]=toByte( buf[i]);
				}				
				StringConverter cp = new StringConverter(ref sp);
				return cp.result;
			}
			else{
				char[] cp = new char[bufIndex];
				for(int i=0; i< bufIndex;i++){
					cp[i]=(char) toInt32(buf[i]);
				}
				return new string(cp);
			}
		}
		/// <summary>
		/// C-string view: stops at the first zero element. Content 'A','B',0,'C' gives "AB", and a
		/// zero at index 0 gives "".
		/// </summary>
		public string ToString0(){
			if(bufIndex<=0)
				return "";
			int i;
			byte bc;
			if(typeof(T).Equals(typeof(byte))){
				byte[] sp= new byte[bufIndex];
                for (i = 0; i < bufIndex; i++)
                {
					bc=toByte( buf[i]);
                        if (bc == 0) {
                            break;
                        } else {
                            sp[i] = bc;
                        }
				}
				StringConverter cp = new StringConverter(ref sp,i);
				return cp.result;
			}
			else{
				char[] cp = new char[bufIndex];
				char c ;
				for(i =0; i< bufIndex;i++){
					c=(char)toInt32(buf[i]);
					if(c==0)
						break;
					else
						cp[i]=c;
				}
				// cp was sized for the whole buffer, so only the i chars before the terminator are
				// copied out.
				char[] m = new char[i];
				for(int j =0;j<i;j++)
					m[j] = cp[j];
				return new string(m);
			}
		}
		/// <summary>
		/// Detects whether the current culture accepts '.' as the decimal separator; otherwise ','
		/// is used. A culture that groups digits with '.' reads "1.0001" as 10001.
		/// </summary>
		public static void floatSepTest(){
			// Init runs this for every constructed buffer, so the shared separator follows the
			// culture at the time the latest buffer was created.
			floatSep = '.';
			try{
				if(double.Parse("1.0001") != 1.0001)
					floatSep =',';
			}
			catch(System.Exception){
				floatSep =',';
			}
		}
		/// <summary>
		/// Reads the longest prefix made of digits, signs, e/E and one decimal mark, turns that
		/// mark into floatSep, and parses the prefix with double.Parse; the prefix is then cut from
		/// s. For "3,5 V" with floatSep '.', ss is "3.5", the result is 3.5 and s becomes " V". A
		/// leading space stops the scan at once, so ss is empty, Parse throws, and 0.0 is returned
		/// with s unchanged.
		/// </summary>
		public static double ToDouble(ref string s){
			double result=0.0;
			string ss ="";
			int i;
			int sepCount=0;
			for(i =0;i<s.Length;i++){
				char c =s[i];
				if(isdigit(c)||c=='+'||c=='-'||c=='.'||c=='e'||c=='E'||c==','){
					if(c==','){
						if(sepCount>0)
							break;
						ss +=floatSep;
						sepCount++;
					}
					else if(c=='.'){
						if(sepCount>0)
							break;
						sepCount++;
						ss +=floatSep;
					}
					else
						ss +=c;
				}
				else
					break;
			}

			try{
				result = double.Parse(ss);
			}
			catch(System.Exception){
				result=0.0;
			}
			// Each consumed character added exactly one character to ss, so ss.Length is the count
			// to strip from the front of s.
			s = s.Remove(0,ss.Length);
			return result;
		}
		public static double ToDouble(string s){
			return ToDouble(ref s);
		}
		/// <summary>
		/// Leading '+', '-' and spaces are skipped; after that every character must be a digit,
		/// sign, e/E or a single '.' or ','. Only character classes and the separator count are
		/// checked, not their order. "12.5.1" fails at the second '.', and an empty string returns
		/// true.
		/// </summary>
		public static bool IsDouble(ref string s){
			int i;
			int sepCount=0;
			bool first =true;
			for(i =0;i<s.Length;i++){
				char c =s[i];
				if(first){
					switch(c){
						case '+':
						case '-':
						case ' ':
						continue;
						default:
						first =false;
						break;
					}
				}
				if(isdigit(c)||c=='+'||c=='-'||c=='.'||c=='e'||c=='E'||c==','){
					if(c==','){
						if(sepCount>0)
							return false;
						sepCount++;
					}
					else if(c=='.'){
						if(sepCount>0)
							return false;
						sepCount++;
					}
				}
				else
					return false;
			}
			return true;
		}
		public static bool IsDouble(string s){
			return IsDouble(ref s);
		}
		/// <summary>
		/// After a prefix of signs and spaces, every character must be a decimal digit. An empty
		/// string, or one holding only signs and spaces, returns true.
		/// </summary>
		public static bool IsInteger(ref string s){
			int i;
			bool first =true;
			for(i =0;i<s.Length;i++){
				char c =s[i];
				if(first){
					switch(c){
						case '+':
						case '-':
						case ' ':
						continue;
						default:
						first =false;
						break;
					}
				}
				if(!isdigit(c))
					return false;
			}
			return true;

		}
		public static bool IsInteger(string s){
			return IsInteger(ref s);
		}
		/// <summary>
		/// The prefix may hold signs, spaces and '0'; an 'x' or 'X' ends the prefix and is skipped,
		/// and every remaining character must be a hex digit. "0x1F" returns true, and so does "
		/// FF".
		/// </summary>
		public static bool IsHInteger(ref string s){
			int i;
			bool first =true;
			for(i =0;i<s.Length;i++){
				char c =s[i];
				if(first){
					switch(c){
						case '+':
						case '-':
						case ' ':
						case '0':
						continue;
						default:
						first =false;
						break;
						case 'X':
						case 'x':
						first =false;
						continue;
						}
				}
				if(!isxdigit(c))
					return false;
			}
			return true;

		}
		public static bool IsHInteger(string s){
			return IsHInteger(ref s);
		}
		/// <summary>
		/// Skips spaces and signs, with each '-' flipping the sign, then reads decimal digits until
		/// a non-digit, and removes everything consumed from s. " --12ab" gives 12, because the two
		/// minuses cancel, and leaves "ab" in s.
		/// </summary>
		public static long ToInteger64(ref string s){
			long result = 0;
			int i =0;
			bool minus = false;
			if(s.Length>0){
				for( ;i<s.Length;i++){
					if(s[i]==' ')
						continue;
					if(s[i] == '-')
						minus = !minus;
					else if(s[i] != '+')
						break;
				}
			}
			// If the input is empty or holds only spaces and signs, no digits are read: the result
			// is 0 and s loses the whole prefix.
			if(s.Length>0&&i < s.Length){
				for(; i < s.Length;i++){
					if(!isdigit(s[i]))
						break;
					result = result * 10 +(s[i]-48);
				}
			}
			s = s.Remove(0,i);
			if(minus)
				return -result;
			return result;
		}
		public static long ToInteger64(string s){
			return ToInteger64(ref s);
		}
		public static int ToInteger32(ref string s){
			return (int)ToInteger64(ref s);
		}
		public static int ToInteger32(string s){
			return (int)ToInteger64(ref s);
		}
		public static int ToInteger(ref string s){
			return (int)ToInteger64(ref s);
		}
		public static int ToInteger(string s){
			return (int)ToInteger64(ref s);
		}
		/// <summary>
		/// Reads a hex number from the front of s and removes what it consumed. Leading spaces are
		/// skipped, and then either a bracketed "[xHH]" or "[xHHHH]" form or a plain run of hex
		/// digits with an optional x marker is read. For "0xFF" the '0' adds nothing, the 'x' is
		/// accepted because the result is still zero, and "FF" gives 255. For "12x3" the 'x' after
		/// nonzero digits stops the scan, returning 0x12 and leaving "x3".
		/// </summary>
		public static int ToHInteger(ref string s){
			int i=0;
			char c;
			int result=0;
			bool xf = false;
			if(s.Length==0)
				return 0;
//trim space
			while(i < s.Length){
				if(s[i]!=' ')
					break;
				i++;		
			}
			if(i >= s.Length)
				return 0;
			// check [xhh] format
			if(s[i]=='['){
				// The two-digit form needs at least five characters from '[': "[x41]" gives 0x41
				// and removes through the ']'.
				if(s.Length- i>4){
 					if(s[i+4]==']' && s[i+1]=='x'
						&& isxdigit(s[i+2])
						&& isxdigit(s[i+3])){

						result = (fromHex(s[i+2])<<4)|fromHex(s[i+3]);
						s = s.Remove(0,i+5);
						return result;
					}
					else if(( s.Length - i)>6 && s[i+6]==']' && s[i+1]=='x'	
						&& isxdigit(s[i+2])
						&& isxdigit(s[i+3])
						&& isxdigit(s[i+4])
						&& isxdigit(s[i+5])){

						result = (fromHex(s[i+2])<<12)|(fromHex(s[i+3])<<8)
						|(fromHex(s[i+4])<<4)|fromHex(s[i+5]);
						s = s.Remove(0,i+7);
						return result;
					}
				}
				// A '[' that fits neither form returns 0 and leaves s unchanged.
				return 0;
			}
			if(s[i]=='x'||s[i]=='X'){
				i++;
				xf = true;
			}
		    for(; i < s.Length;i++){


				c=s[i];
				if(isxdigit(c)){
					result <<=4;
					result |= fromHex(c);
				}
				else if((c=='x'||c=='X')&&(!xf)){
					xf = true;		//skip 0xffff as 0x:format,ffff is hex
					if(result != 0)
						break;
				}
				else{
					break;
				}
			}
			// i now points at the first character not consumed, so leading spaces, the x marker
			// and the digits are all removed.
			s = s.Remove(0,i);
			return result;
		}
		public static int ToHInteger(string s){
			return ToHInteger(ref s);
		}
		#endregion







		#region STATIC SERVICE ROUTINES
		/// <summary>
		/// Only the low four bits are used: hex(0x3C) gives 'C'.
		/// </summary>
		public static byte hex(byte c){
			return (byte)hexTab[c & 0x0f];
		}
		public static byte hex(int c){
			return (byte)hexTab[c & 0x0f];
		}
		/// <summary>
		/// A character that is not a hex digit returns 0, the same as '0', so callers check it with
		/// isxdigit first.
		/// </summary>
		public static byte fromHex(byte c){
			if(c>='0' && c <= '9')
				return (byte)(c-0x30);
			else if(c>='A' && c <= 'F')
				return (byte)((c-0x41)+10);
			else if(c>='a' && c <= 'f')
				return (byte)((c-0x61)+10);
			return 0;
		}
        public static byte fromHex(int c)
        {
            if (c >= '0' && c <= '9')
                return (byte)(c - 0x30);
            else if (c >= 'A' && c <= 'F')
                return (byte)((c - 0x41) + 10);
            else if (c >= 'a' && c <= 'f')
                return (byte)((c - 0x61) + 10);
            return 0;
        }
		public static bool isxdigit(int c){
			if(c>='0' && c <= '9')
				return true;
			else if(c>='A' && c <= 'F')
				return true;
			else if(c>='a' && c <= 'f')
				return true;
			return false;
		}
		public static bool isdigit(int c){
			if(c>='0' && c <= '9')
				return true;
			return false;
		}
		public static bool isdigit(char c){
			return(c >= '0' && c <= '9');
		}
		public static bool isdigit(byte c){
			return isdigit((int)c);
		}
		public static bool isxdigit(byte c){
			return isxdigit((int)c);
		}
		public static void Clear(ref byte[] b,int begin){
			if(begin<b.Length){
				for(int i = begin;i < b.Length;i++){
					b[i] = (byte)0;
				}
			}
		}
		/// <summary>
		/// Zeroes from begin to the end of the array's capacity; a begin at or past the length does
		/// nothing.
		/// </summary>
		public void Clear(ref T[] b,int begin){
			if(begin<b.Length){
				for(int i = begin;i < b.Length;i++){
					b[i] =From(0);
				}
			}
		}
		/// <summary>
		/// Zeroes the whole capacity, not just the content, and empties the buffer while keeping
		/// its array.
		/// </summary>
		public void Clear(){
			Clear(ref buf,0);
			bufIndex=0;
		}
		#endregion

		#region INITIALIZE
		/// <summary>
		/// Every constructor calls this, which resets the length and re-runs the static
		/// decimal-separator test.
		/// </summary>
		private void Init(){
			bufIndex = 0;
			floatSepTest();
		}
		private void CRC16Init(){
			if(Crc16 == null)
				Crc16 = new CRC16<T>();
		}
		private void ConvertInit(){
			if(Conv == null)
				Conv = new ConvertClass();
		}
		#region CONSTRUCTOR
		/// <summary>
		/// Starts with 256 empty slots.
		/// </summary>
		public BufferT(){
			Init();
			buf = new T[256];
            hashCode = buf.GetHashCode() + 1;
			Clear();
		}
		/// <summary>
		/// Allocates its own array of the source's capacity and copies every slot into it.
		/// </summary>
		public BufferT(ref BufferT<T> b){
			Init();
			buf = new T[b.buf.Length];
            hashCode = buf.GetHashCode() + 1;
			b.buf.CopyTo(buf,0);
			// The capacity is copied whole, the length is the source's content length.
			bufIndex = b.bufIndex;
		}
		/// <summary>
		/// A byte buffer holds ByteConverter's encoding of s; other T get one element per char. The
		/// capacity equals the content length, so the first Put grows the array.
		/// </summary>
		public BufferT(string s){
			Init();		
			if(typeof(T).Equals(typeof(byte))){
				ByteConverter bp = new ByteConverter(ref s);
				buf = new T[bp.size];
				for(int j =0 ; j < bp.size ;j++)
					buf[j] = From(bp.result[j]);
				bufIndex = bp.size ;
			}
			else{
				buf = new T[s.Length];
				for(int j =0 ; j < s.Length ;j++)
					buf[j] =From( s[j]);
				bufIndex = s.Length;
			}
            hashCode = buf.GetHashCode() + 1;
		}
		/// <summary>
		/// Each byte becomes one element by numeric conversion whatever T is; unlike Append(byte[])
		/// for non-byte T, StringConverter does no decoding here.
		/// </summary>
		public BufferT(byte[] s){
			Init();
			buf = new T[s.Length];
			for(int i =0 ; i < s.Length ;i++)
				buf[i] = From(s[i]);
			this.bufIndex = s.Length;
            hashCode = buf.GetHashCode() + 1;
		}
		/// <summary>
		/// Capacity is the array length, but only the first quantity bytes become content; a
		/// quantity larger than s.Length throws IndexOutOfRangeException.
		/// </summary>
		public BufferT(byte[] s,int quantity){
			Init();
			buf = new T[s.Length];
			for(int i =0 ; i < quantity  ;i++)
				buf[i] = From(s[i]);
			this.bufIndex = quantity;
            hashCode = buf.GetHashCode() + 1;
		}
		public BufferT(char[] s){
			Init();
			buf = new T[s.Length];
			for(int i =0 ; i < s.Length ;i++)
				buf[i] = From(s[i]);
			this.bufIndex = s.Length;
            hashCode = buf.GetHashCode() + 1;
		}
		public BufferT(ref char[] s){
			Init();
			buf = new T[s.Length];
			for(int i =0 ; i < s.Length ;i++)
				buf[i] = From(s[i]);
			this.bufIndex = s.Length;
            hashCode = buf.GetHashCode() + 1;
		}
		/// <summary>
		/// The cflf flag reaches ByteConverter only for a byte buffer; other element types ignore
		/// it.
		/// </summary>
		public BufferT(string s,bool cflf){
			Init();		
			if(typeof(T).Equals(typeof(byte))){
				ByteConverter bp = new ByteConverter(ref s,cflf);
				buf = new T[bp.size];
				for(int j =0 ; j < bp.size ;j++)
					buf[j] = From(bp.result[j]);
				bufIndex = bp.size ;
			}
			else{
				buf = new T[s.Length];
				for(int j =0 ; j < s.Length ;j++)
					buf[j] =From( s[j]);
				bufIndex = s.Length;
			}
			hashCode = buf.GetHashCode()+1;
		}
		public BufferT(ref string s){
			Init();		
			if(typeof(T).Equals(typeof(byte))){
				ByteConverter bp = new ByteConverter(ref s);
				buf = new T[bp.size];
				for(int j =0 ; j < bp.size ;j++)
					buf[j] =From(bp.result[j]);
				bufIndex = bp.size ;
			}
			else{
				buf = new T[s.Length];
				for(int j =0 ; j < s.Length ;j++)
					buf[j] =From( s[j]);
				bufIndex = s.Length;
			}
            hashCode = buf.GetHashCode() + 1;
		}
		#endregion
		#endregion
		#region DATA - FIELD_OPERATOR
		/// <summary>
		/// Returns when more than size slots are free; otherwise it reallocates to twice (capacity
		/// + size) and copies every slot. With capacity 256, bufIndex 254 and size 5, only 2 slots
		/// are free, so the new capacity is 522.
		/// </summary>
		public void SetFreeArea(int size){
			if(buf.Length-bufIndex>size)
				return;
			int nlen = 2* (buf.Length+size);
			T[] n = new T[nlen];
			this.buf.CopyTo(n,0);
			buf =n;
		}
		/// <summary>
		/// Hands out a new array holding only the content, so changing it does not touch the
		/// buffer.
		/// </summary>
		public void GetBuffer(out T[] b){
			b = new T[bufIndex];
			for(int i = 0; i < bufIndex; i++)
				b[i] = buf[i];
		}
		/// <summary>
		/// Opens a gap of wide zeroed slots at index by shifting the tail right, then grows
		/// bufIndex by wide. It does not allocate, so the caller runs SetFreeArea first; otherwise
		/// the top wide slots of capacity are overwritten. For "ABC", Surround(1,2) gives A,0,0,B,C
		/// with length 5.
		/// </summary>
		private void Surround(int index,int wide){
			int i = buf.Length-wide-1;
			for(;i>=index; i--)
				buf[i+wide] = buf[i];
			i =0;
			while(i < wide){
				buf[index+i]=ZERO;
				i++;
			}
			bufIndex += wide;
		}
		#endregion

		#region APPEND
		#region PUT
		/// <summary>
		/// Grows when fewer than two slots remain, so a spare slot stays after the last element for
		/// the code that reads one past the content.
		/// </summary>
		private void PutByteT(T c){
			if(bufIndex+1>=buf.Length)
				SetFreeArea(5);
			buf[bufIndex++]=c;
			hashCode += toInt32(c);
		}
		/// <summary>
		/// Stores the byte's numeric value, with no text encoding.
		/// </summary>
		public void PutByte(byte c){
			if(bufIndex+1>=buf.Length)
				SetFreeArea(5);
			buf[bufIndex++]=From(c);
			hashCode += c;
		}
		public void PutByte(int c){
			if(bufIndex+1>=buf.Length)
				SetFreeArea(5);
			buf[bufIndex++]=From(c);
			hashCode += c;
		}
		public void PutStruct(ref byte[] ptr,int quantity){
			int index =0;
			while(quantity-->0){
				PutByte(ptr[index++]);
			}
		}
		/// <summary>
		/// Big-endian: 0x1234 stores 0x12 then 0x34. Bits above the low 16 are dropped.
		/// </summary>
		public void PutInt16(int c){
			if(bufIndex+3>=buf.Length)
				SetFreeArea(5);
			buf[bufIndex++]=From((c>>8)&0xff);
			buf[bufIndex++]=From((c)&0xff);
			hashCode += c;
		}
		/// <summary>
		/// Big-endian: 0x01020304 stores 01 02 03 04, and -1 stores FF FF FF FF.
		/// </summary>
		public void PutInt32(int c){
			if(bufIndex+5>=buf.Length)
				SetFreeArea(10);
			buf[bufIndex++]=From((c>>24)&0xff);
			buf[bufIndex++]=From((c>>16)&0xff);
			buf[bufIndex++]=From((c>>8)&0xff);
			buf[bufIndex++]=From((c)&0xff);
			hashCode += c;
		}
		/// <summary>
		/// Converts the char code through IConvertible.ToType; for a byte buffer a code above 255
		/// throws.
		/// </summary>
		public void PutByte(char c){
			ConvertInit();
			PutByteT((T)((IConvertible)(c)).ToType(typeof(T),null));
		}

		/// <summary>
		/// Writes the low byte as two uppercase hex characters, high nibble first: 0x3A appends
		/// '3','A'.
		/// </summary>
		public void PutHexB(int c){
			int d = (c >> 4) & 0xf;
			PutByte((char)(d > 9 ? d - 10 + 'A' : d + '0'));
			c &= 0xf;
			PutByte((char)(c > 9 ? c - 10 + 'A' : c + '0'));
		}
		/// <summary>
		/// Each PutHexB call masks to one byte, so 0xBEEF appends "BEEF". The wider variants below
		/// chain these calls, giving six, eight or sixteen digits.
		/// </summary>
		public void PutHexUInt16(uint c){
			PutHexB((int)c>>8);
			PutHexB((int)c);
		}
		public void PutHexUInt24(uint c){
			PutHexB((int)c>>16);
			PutHexUInt16(c);
		}
		public void PutHexUInt32(uint c){
			PutHexUInt16(c >>16);
			PutHexUInt16(c);
		}
		public void PutHexUInt64(ulong c){
			PutHexUInt32((uint)(c >>32));
			PutHexUInt32((uint)c);
		}
		#endregion
		#endregion

		#region INSERT_FUNCTION
		/// <summary>
		/// insert
		/// </summary>
		public bool Insert(int index,byte b){
			// Runs SetFreeArea first so Surround has room. An index inside the content shifts the
			// tail right, an index in the spare capacity appends at the end rather than at index,
			// and an index past the capacity or below zero returns false. With content length 3,
			// Insert(10,b) puts b at position 3.
			SetFreeArea(5);
			if(index>=0 && index < bufIndex){
				Surround(index,1);
				buf[index]=From(b);
				return true;
			}
			else if(index>= bufIndex && index < buf.Length){
				PutByte(b);
				return true;
			}
			return false;
		}
		/// <summary>
		/// A size of zero or less means the whole array. Succeeds only when index+size lies below
		/// the capacity after growing.
		/// </summary>
		private bool InsertT(int index,ref T[] b,int size){
			if(size<=0)
				size =b.Length;
			SetFreeArea(size);
			if(index>=0 && index+size < buf.Length){
				Surround(index,size);
				for(int i =0; i < size; i++)
					buf[index+i]=b[i];
				return true;
			}
			return false;
		}
		private bool InsertT(int index,T b){
			SetFreeArea(5);
			if(index>=0 && index < bufIndex){
				Surround(index,1);
				buf[index]=b;
				return true;
			}
			else if(index>= bufIndex && index < buf.Length){
				PutByteT(b);
				return true;
			}
			return false;
		}
		/// <summary>
		/// A byte buffer inserts the raw bytes. Other T insert StringConverter's decoded chars,
		/// whose count can differ from size. An empty array returns false.
		/// </summary>
		public bool Insert(int index,ref byte[] b,int size){
			if(size <= 0)
				size = b.Length;
			if(size==0)
				return false;
			if(typeof(T).Equals(typeof(byte))){
				SetFreeArea(size);
				Surround(index,size);
				for(int i = 0 ; i<size; i++){
					buf[i+index] = From(b[i]);
					hashCode += b[i];
				}
			}
			else{
				StringConverter bs = new StringConverter(ref b,size);
				SetFreeArea(bs.result.Length);
				Surround(index,bs.result.Length);
				for(int i = 0 ; i < bs.result.Length; i++){
					buf[i+index] = From(bs.result[i]);
					hashCode += bs.result[i];
				}
			}
			return true;
		}
		public bool Insert(int index,ref char[] b,int size){
			if(size <= 0)
				size = b.Length;
			if(size==0)
				return false;
			if(typeof(T).Equals(typeof(byte))){
				string ss = new string(b);
				ByteConverter bs = new ByteConverter(ref ss);
				SetFreeArea(bs.size);
				Surround(index,bs.size);
				for(int i = 0 ; i < bs.size; i++){
					buf[i+index] = From(bs.result[i]);
					hashCode += bs.result[i];
				}
				return true;
			}
			else{
				SetFreeArea(size);
				Surround(index,size);
				for(int i = 0 ; i < size; i++){
					buf[i+index] = From(b[i]);
					hashCode += b[i];
				}
				return true;
			}
		}
		public bool Insert(int index,ref char[] b){
			return Insert(index,ref b,-1);
		}
		public bool Insert(int index,ref byte[] b){
			return Insert(index,ref b,-1);
		}
		public bool Insert(int index,byte[] b){
			return Insert(index,ref b,-1);
		}
		//string
		public bool Insert(int index,ref string s){
			int size = s.Length;
			if(size==0)
				return false;
			if(typeof(T).Equals(typeof(byte))){
				ByteConverter bs = new ByteConverter(ref s);
				SetFreeArea(bs.size);
				Surround(index,bs.size);
				for(int i = 0 ; i < bs.size; i++){
					buf[i+index] = From(bs.result[i]);
					hashCode += bs.result[i];
				}
				return true;
			}
			else{
				SetFreeArea(size);
				Surround(index,size);
				for(int i = 0 ; i < size; i++){
					buf[i+index] =From(s[i]);
					hashCode += s[i];
				}
				return true;
			}
		}
		public bool Insert(int index,string b){
			return Insert(index,ref b);
		}
		#endregion

		#region EXCHANGE
		/// <summary>
		/// Replaces each content element equal by value to s with d, from begin on, and returns how
		/// many changed. A begin at or past the length changes nothing and returns 0.
		/// </summary>
		public int Exchange(T s,T d,int begin){
			int result=0;
			if(begin<0)
				begin =0;
			if(begin > bufIndex)
				return 0;
			for(int i =begin ; i < bufIndex; i++){
				if(toInt32(buf[i])==toInt32(s)){
					buf[i]=d;
					result++;
				}
			}
			return result;
		}
		public int Exchange(T s,T d){
			return Exchange(s,d,0);
		}
		#endregion
		#region FRONT
		public bool Front(T b){
			return InsertT(0,b);
		}
		public bool Front(T[] b){
			return InsertT(0,ref b,b.Length);
		}
		public bool Front(ref byte[] b){
			return Insert(0,ref b);
		}
		public bool Front(byte[] b,int size){
			return Insert(0,ref b,size);
		}
		public bool Front(ref byte[] b,int size){
			return Insert(0,ref b,size);
		}
		public bool Front(string b){
			return Insert(0,ref b);
		}
		public bool Front(ref string b){
			return Insert(0,ref b);
		}
		#endregion
		#region SET_OPERATOR
		/// <summary>
		/// Overwrites in place inside the content. An index in the spare capacity appends b at the
		/// end through Append, and any other index returns false.
		/// </summary>
		public bool Set(int index,byte b){
			if(index>=0){
				if(index<bufIndex){
					buf[index]=From(b);
					return true;
				}
				else if(index < buf.Length){
					Append(b);
					return true;
				}
			}
			return false;
		}
		#endregion
		#region REMOVE_OPERATOR
		/// <summary>
		/// Removes len elements starting at begin by shifting the tail left. A len below -1 returns
		/// false, a negative begin counts as 0, and a begin past the content succeeds with nothing
		/// removed. For "ABCDE", DeleteArea(1,2) leaves "ADE" with length 3.
		/// </summary>
		public bool DeleteArea(int begin,int len){
			if(len<-1|| buf.Length==0)
				return false;
			if(begin<=0)
				begin = 0;
			if(begin>bufIndex)
				return true;
			// A length of -1, or one that runs past the content, removes everything from begin to
			// the end.
			if(len==-1|| bufIndex <=begin+len)
				len = bufIndex -begin;
			if(begin+len>=bufIndex)
				len = bufIndex-begin;
			// Each slot takes the element len places after it; a source past the capacity gives
			// zero.
			for(int i = begin; i < bufIndex ; i++){
				buf[i]=( (i+len)< buf.Length ? buf[i+len]:From(0) );
			}
			bufIndex -= len;
			return true;
		}
		public bool Remove(int begin,int len){
			return DeleteArea(begin,len);
		}
		public  bool DeleteArea(){
			this.Clear();
			return true;
		}
		public bool DeleteArea(int begin){
			return DeleteArea(begin,-1);
		}
		#endregion
		#region GET
		/// <summary>
		/// start is clamped into the content, and a len of zero or less means to the end. With
		/// length 10, SubString(7,0) sets len to 10 and then clips it to 3. Byte content is decoded
		/// by StringConverter, and other T use toChar per element.
		/// </summary>
		public string SubString(int start,int len){
			if(start <0)
				start =0;
			if(start >bufIndex)
				start =bufIndex;
			if(len <=0)
				len =bufIndex;
			if(start+len > bufIndex){
				len=bufIndex - start;
			}
			if(len==0)
				return "";
			if(typeof(T).Equals(typeof(byte))){
				byte[] cp= new byte[len];
				for(int i=0;i<len;i++){
					cp[i]=toByte( buf[i+start ]);
				}					
				StringConverter dp = new StringConverter(ref cp);
				return dp.result;
			}
			else{
				char[] cp= new char[len];
				for(int i=0;i<len;i++){
					cp[i]=toChar(buf[i+start] );
				}					
				return new string(cp);
			}
		}
		/// <summary>
		/// The same clamping as SubString, but an empty selection returns a one-element array
		/// holding zero, not an empty array.
		/// </summary>
		public T[] SubStringT(int start,int len){
			if(start <0)
				start =0;
			if(start >bufIndex)
				start =bufIndex;
			if(len <=0)
				len =bufIndex;
			if(start+len > bufIndex){
				len=bufIndex - start;
			}
			if(len==0){
				T[] zero = new T[1];
				zero[0] = ZERO;
				return zero;
			}
			T[] cp= new T[len];
			for(int i=0;i<len;i++){
				cp[i]=buf[i+start ];
			}					
			return cp;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="">index</param>
		/// <param name="">skip space</param>
		/// <param name="">end char 1</param>
		/// <param name="">end char 2</param>
		/// <param name="">end char 3</param>
		/// <returns></returns>
		public string GetSymbol(ref int index,bool spaceFlag,char end1,char end2,char end3){
			// Scans from index to the first element equal to any of the three end chars, or to the
			// end of the content, and leaves index on that terminator, so the caller steps over
			// it. With spaceFlag, spaces (32) are trimmed from both ends of the symbol. For "ab
			// ;c" with end1 ';' and index 0, index ends at 3 and the result is "ab" when trimming.
			int rst =index;
			int index2=index;
			int ch;
			while(true){
				ch =toInt32(buf[index]);
				if(index >= bufIndex || ch==end1 || ch==end2 || ch == end3)
					break;
				index++;
			}
			index2 = index;
			if(spaceFlag){
				while(toInt32(buf[rst])==32 && rst < index2 )
					rst++;
				while(index2 > rst && toInt32(buf[index2-1])==32)
					index2--;
			}
			int tcnt = index2-rst;
			if(tcnt > 0){
				if(typeof(T).Equals(typeof(byte))){
					byte[] bt = new byte[tcnt];
					for(int i =0; i < tcnt; i++)
						bt[i] = toByte(buf[rst+i]);
					StringConverter bs= new StringConverter(ref bt);
					return bs.result;
				}
				else{
					char[] bt = new char[tcnt];
					for(int i =0; i < tcnt; i++)
						bt[i] = toChar(buf[rst+i]);
					return new string(bt);
				}
			}
			return "";
		}
		public string SubString(int start){
			return SubString(start,bufIndex-start);
		}
		public T[] SubStringT(int start){
			return SubStringT(start,bufIndex-start);
		}
		#endregion

		#region SEEK_OPERATOR
		/// <summary>
		/// Returns the first position at or after start where the key's first lenKey elements
		/// match. A lenKey of zero or less means the whole key. It returns -3 for an empty key, -2
		/// for a start past the content, and -1 when there is no match. Content "ABCAB" with key
		/// "AB" from start 1 gives 3.
		/// </summary>
		public int SeekT(ref T[] key,int lenKey ,int start){
			if(key.Length==0)
				return -3;
			if(lenKey <=0)
				lenKey =key.Length;
			if(start <0)
				start =0;
			if(start > bufIndex)
				return -2;
			int i,j;
			for(j =start;j < bufIndex; j++  ){
				if(toInt32(buf[j])==toInt32(key[0])){
					// A match that would run past bufIndex ends there and is no match.
					for(i =1;i < lenKey && j+i < bufIndex;i++){
						if(toInt32(buf[j+i]) !=toInt32(key[i]))
							break;
					}
					if(i == lenKey)
						return j;
				}
			}
			return -1;
		}
		/// <summary>
		/// A byte buffer compares raw key bytes; other T first decode the key through
		/// StringConverter and compare against its chars.
		/// </summary>
		public int Seek(ref byte[] key,int lenKey ,int start){
			if(lenKey <=0)
				lenKey =key.Length;
			if(lenKey==0)
				return -3;
			if(start <0)
				start =0;
			if(start > bufIndex)
				return -2;
			int i,j;
			if(typeof(T).Equals(typeof(byte))){
				for(j =start;j < bufIndex; j++  ){
					if(toInt32(buf[j])==key[0]){
						for(i =1;i < lenKey && j+i < bufIndex;i++){
							if(toInt32(buf[j+i]) !=(key[i]))
								break;
						}
						if(i == lenKey)
							return j;
					}
				}
			}
			else{
				StringConverter bc = new StringConverter(ref key,lenKey);
				for(j =start;j < bufIndex; j++  ){
					if(toInt32(buf[j])==bc.result[0]){
						for(i =1;i < lenKey && j+i < bufIndex;i++){
							if(toInt32(buf[j+i]) !=(bc.result[i]))
								break;
						}
						if(i == lenKey)
							return j;
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// A byte buffer searches for ByteConverter's encoding of key, so lenKey becomes the
		/// encoded size. Other T compare each char code directly.
		/// </summary>
		public int Seek(ref string key,int start){
			int lenKey = key.Length;
			if(lenKey==0)
				return -3;
			if(start <0)
				start =0;
			if(start > bufIndex)
				return -2;
			int i,j;
			if(typeof(T).Equals(typeof(byte))){
				ByteConverter bc = new ByteConverter(ref key);
				lenKey =bc.size;
				for(j =start;j < bufIndex; j++  ){
					if(toInt32(buf[j])==bc.result[0]){
						for(i =1;i < lenKey && j+i < bufIndex;i++){
							if(toInt32(buf[j+i]) !=(bc.result[i]))
								break;
						}
						if(i == lenKey)
							return j;
					}
				}
			}
			else{
				for(j =start;j < bufIndex; j++  ){
					if(toInt32(buf[j])==key[0]){
						for(i =1;i < lenKey && j+i < bufIndex;i++){
							if(toInt32(buf[j+i]) !=(key[i]))
								break;
						}
						if(i == lenKey)
							return j;
					}
				}
			}
			return -1;
		}
		public int Seek(byte[] key,int lenKey ,int start){
			return Seek(ref key,lenKey,start);
		}
		public int Seek(byte[] key){
			return Seek(ref key,-1,0);
		}
		public int SeekT(ref T[] key){
			return SeekT(ref key,-1,0);
		}
		public int SeekT(T[] key,int start){
			return SeekT(ref key,-1,start);
		}
		public int SeekT(ref T[] key,int start){
			return SeekT(ref key,-1,start);
		}
		/// <summary>
		/// Uses the key buffer's content length, so its spare capacity is not part of the pattern.
		/// </summary>
		public int SeekT(ref BufferT<T> key,int start){
			return SeekT(ref key.buf,key.bufIndex,start);
		}
		public int SeekT(ref BufferT<T> key){
			return SeekT(ref key.buf,key.bufIndex,0);
		}
		public int Seek(string key){
			return Seek(ref key,0);
		}
		public int Seek(string key,int start){
			return Seek(ref key,start);
		}
		#endregion
		#region TEXT_LOGIC
		public void CrLf(){
			PutByteT(CR);
			PutByteT(LF);
		}
		/// <summary>
		/// Runs each element's code through Conv.UpperCP1250 and writes back only those that
		/// change. Set overwrites in place because i is inside the content, so the length stays the
		/// same.
		/// </summary>
		public void ToUpper(){
			ConvertInit();
			int c;
			for(int i =0; i < this.bufIndex;i++){
				c = Conv.UpperCP1250(toInt32(buf[i]));
				if(toInt32(buf[i]) !=c)
					Set(i,(byte)c);
			}
		}

		#endregion
		#region APPEND_FUNCTION
		/// <summary>
		/// A byte buffer appends ByteConverter's encoding byte by byte. Other T grow once and copy
		/// one element per char.
		/// </summary>
		public void Append(ref string s){
			if(typeof(T).Equals(typeof(byte))){
				ByteConverter dp = new ByteConverter(ref s);
				for(int j=0; j <dp.size; j++)
					PutByte(dp.result[j]);
				return;
			}
			else{
				SetFreeArea(s.Length);
				int j=0;
				while(j < s.Length){
					buf[bufIndex++] = From(s[j++]);
				}
			}
		}
		public void Append(string s){
			Append(ref s);
		}
		/// <summary>
		/// Appends each char's code directly, without ByteConverter; the numeric Append overloads
		/// use it for their ToString text.
		/// </summary>
		private void AppendNC(string s){
			for(int i=0; i <s.Length; i++)
					PutByteT(From(s[i]));
		}

		/// <summary>
		/// Grows once for the whole source content, then copies it element by element.
		/// </summary>
		public void AppendT(ref BufferT<T> b){
			SetFreeArea(b.bufIndex);
            for (int i = 0; i < b.bufIndex; i++)
            {
                buf[bufIndex++] = b.buf[i];
					hashCode += toInt32(b.buf[i]);
			}
		}
		/// <summary>
		/// A byte buffer copies the first size bytes raw. Other T decode them through
		/// StringConverter and append the resulting text.
		/// </summary>
		public void Append(ref byte[] b ,int size){
			if(typeof(T).Equals(typeof(byte))){
				SetFreeArea(size);
				hashCode += b.GetHashCode();
				int j=0;
				while(j <size){
					buf[bufIndex++] = From(b[j++]);
				}
			}
			else{
				StringConverter dp = new StringConverter(ref b,size);
				this.SetFreeArea(dp.result.Length);
				hashCode += dp.GetHashCode();
				Append(ref dp.result);
			}
		}
		public void Append(ref byte[] b ,int size,int codePage){
			if(typeof(T).Equals(typeof(byte))){
				SetFreeArea(size);
				hashCode += b.GetHashCode();
				int j=0;
				while(j <size){
					buf[bufIndex++] = From(b[j++]);
				}
			}
			else{
				StringConverter dp = new StringConverter(ref b,size,codePage);
				SetFreeArea(dp.result.Length);
				hashCode += dp.GetHashCode();
				Append(ref dp.result);
			}
		}
		public void Append(ref byte[] b){
			Append(ref b,b.Length);
		}
		public void Append(byte[] b){
			Append(ref b);
		}
		/// <summary>
		/// Appends the byte's value as one element: Append((byte)65) adds the single element 65,
		/// while Append(65) as an int adds the two characters '6','5'.
		/// </summary>
		public void Append(byte b){
			PutByte((char)b);
		}
		public void Append(sbyte b){
			PutByte((char)b);
		}
		/// <summary>
		/// These overloads append the value's ToString text, formatted for the current culture.
		/// </summary>
		public void Append(short b){
			AppendNC(b.ToString());
		}
		public void Append(int b){
			AppendNC(b.ToString());
		}
		public void Append(long b){
			AppendNC(b.ToString());
		}
		public void Append(ushort b){
			AppendNC(b.ToString());
		}
		public void Append(uint b){
			AppendNC(b.ToString());
		}
		public void Append(ulong b){
			AppendNC(b.ToString());
		}
		public void Append(decimal b){
			AppendNC(b.ToString());
		}
		public void Append(double b){
			AppendNC(b.ToString());
		}
		public void Append(float b){
			AppendNC(b.ToString());
		}
		#endregion
		#region FILE_SERVICE
		/// <summary>
		/// Gets the size from fileOperator, grows the buffer, reads into a byte array of that size
		/// and appends all of it, then returns fileOperator's read result. A size of zero or less
		/// reads nothing and returns 0. The overload below passes codePage on to Append, which
		/// hands it to StringConverter for non-byte T.
		/// </summary>
		public int ReadFromFile(string name){
			long fSize=fileOperator.ReadFileSize(name);
			if(fSize>0){
				SetFreeArea((int)fSize);
				byte[] fdata= new byte[fSize];
				int result = fileOperator.ReadFromFile(name,ref fdata);
				Append(ref fdata);
				return result;
			}
			return 0;
		}
		public int ReadFromFile(string name,int codePage){
			long fSize=fileOperator.ReadFileSize(name);
			if(fSize>0){
				SetFreeArea((int)fSize);
				byte[] fdata= new byte[fSize];
				int result = fileOperator.ReadFromFile(name,ref fdata);
				Append(ref fdata,(int)fSize,codePage);
				return result;
			}
			return 0;
		}
		/// <summary>
		/// Writes the bytes from ToByte, so non-byte content is encoded first.
		/// </summary>
		public int WriteToFile(string name){
			byte[] fdata= this.ToByte();
			return fileOperator.WriteToFile(name,ref fdata);
		}
		public long AppendToFile(string name){
			byte[] fdata= this.ToByte();
			return fileOperator.AppendToFile(name,ref fdata);
		}
		#endregion
		#region DATE_SERVICE
		public void PutDate(){
			Append(DateTime.Now.ToShortDateString());
		}
		public string GetDate(){
			return DateTime.Now.ToShortDateString();
		}
		/// <summary>
		/// Uses a colon before the milliseconds as well: 09:05:03:007.
		/// </summary>
		public void PutTimeMs(){
			DateTime dt = DateTime.Now;
			Append(dt.Hour.ToString("D2")+":"+dt.Minute.ToString("D2")+":"+dt.Second.ToString("D2")+":"+dt.Millisecond.ToString("D3"));
		}
		public string GetTimeMs(){
			DateTime dt = DateTime.Now;
			return (dt.Hour.ToString("D2")+":"+dt.Minute.ToString("D2")+":"+dt.Second.ToString("D2")+":"+dt.Millisecond.ToString("D3"));
		}
		public void PutTime(){
			DateTime dt = DateTime.Now;
			Append(dt.Hour.ToString("D2")+":"+dt.Minute.ToString("D2")+":"+dt.Second.ToString("D2"));
		}
		public string GetTime(){
			DateTime dt = DateTime.Now;
			return (dt.Hour.ToString("D2")+":"+dt.Minute.ToString("D2")+":"+dt.Second.ToString("D2"));
		}
		public void PutDateTime(){			
			PutDate();
			PutByte(' ');
			PutTime();			
		}
		/// <summary>
		/// Milliseconds since local midnight; the largest value, 86,399,999, fits in int.
		/// </summary>
		public int GetTimeStamp(){
			DateTime dt = DateTime.Now;
			return dt.Hour *3600000 +dt.Minute *60000+dt.Second *1000 + dt.Millisecond;
		}
		/// <summary>
		/// Adds a day when the clock passed midnight: a start of 86,399,000 and a current stamp of
		/// 500 give -86,398,500 + 86,400,000 = 1,500.
		/// </summary>
		public int GetTimeInterval(int i){
			int x=GetTimeStamp()-i;
			if(x<0)
				return x+24*3600000;
			else
				return x;
		}
		public T[] GetLine(){
			int i=0;
			SetFreeArea(3);//ensure 0x0D,0x0A
//find CRLF
			for(i=0 ; i < bufIndex; i++){
				if(toInt32(buf[i])== 0x0d){
					break;
				}
			}
			// An LF directly after the CR is consumed too, so CRLF and a lone CR both end a line;
			// the line holds the len elements before them.
			int len = i;
			if(toInt32(buf[i+1])== 0x0a)
				i++;
			// The extra trailing slot keeps its default value and ends the line. For "AB\r\nCD"
			// the result is A,B,0 and the buffer keeps "CD"; with no CR the whole content is
			// returned and the buffer is emptied.
			T[] ss =new T[len+1];
//get string 
			if(bufIndex>0){
				for(int j =0 ; j < len;j++)
					ss[j]=buf[j];
				DeleteArea(0,i+1);
			}
			return ss;
		}
		public void ReducedNull(){
			while(bufIndex > 0){
				// Drops trailing zero elements, the last element first.
				if(toInt32(buf[bufIndex-1])!=0)
					break;
				bufIndex--;
			}
		}
		#endregion
		#region CONVERT
		/// <summary>
		/// Replaces each element below 32 or from 127 up with the five characters "[xHH]". The
		/// element becomes '[', "xHH]" is inserted after it, and i skips those four so the loop
		/// does not scan them. An element 0x0D becomes "[x0D]".
		/// </summary>
		private void ToPrint(){
			int c;
			byte[] sp = new byte[4];
			sp[0] = (byte)'x';
			sp[3] = (byte)']';
			for(int i =0; i < this.bufIndex; i++){
				c = toInt32(buf[i]);
				if((c <32) ||(c>=127) ){
					sp[1] = hex(c >> 4);
					sp[2] = hex(c);
					buf[i] = From('[');
					Insert(i+1, ref sp);
					i+=4;
				}
			}
		}
		/// <summary>
		/// Every element becomes five, so "A" turns into "[x41]". The new array has six slots per
		/// element, which leaves spare capacity; the old array is cleared and replaced.
		/// </summary>
		public void ToPrintAll(){
			T[] dp = new T[bufIndex*6];
			int cnt =0;
			for(int i = 0 ; i < this.bufIndex ; i++){
				dp[cnt++]=From('[');
				dp[cnt++]=From('x');
				dp[cnt++]=From(hex(toInt32(buf[i]) >>4));
				dp[cnt++]=From(hex(toInt32(buf[i])));
				dp[cnt++]=From(']');
			}
			this.Clear();
			buf =dp;
			bufIndex =cnt;
		}
		public void ToPrint(bool all){
			if(all)
				ToPrintAll();
			else
				ToPrint();
		}
		/// <summary>
		/// Accepts only 0-9 and uppercase A-F, which matches what ToPrint writes, so "[x0d]" stays
		/// as text.
		/// </summary>
		private bool IsHexDigit(int c){
			if(c>='0' && c <= '9'){
				hValue <<=4;
				hValue |=(c-0x30);
				return true;
			}
			if(c>='A' && c <= 'F'){
				hValue <<=4;
				hValue |=(10+c-(c>='a' && c <= 'f'?0x61:0x41));
				return true;
			}
			return false;
		}
		/// <summary>
		/// Undoes ToPrint. For "[x0D]" at i, DeleteArea(i,4) removes '[', 'x' and both digits,
		/// leaving ']' at i, which is then overwritten with 0x0D.
		/// </summary>
		public void FromPrint(){
			for (int i = 0 ; i < bufIndex; i++){
				if(toInt32(buf[i])=='[' && i+4 <= bufIndex){
					if(toInt32(buf[i+1]) == 'x'){
						hValue = 0;
						// The && chain stops at the first failed test, so hValue is used only when
						// both digits have been shifted in.
						if(IsHexDigit(toInt32(buf[i+2])) && IsHexDigit(toInt32(buf[i+3])) && toInt32(buf[i+4]) == ']'){
							DeleteArea(i,4);
							buf[i] = From(hValue);
						}
					}
				}	
			}
		}
		#endregion
		#region CALC_LOGIC
		/// <summary>
		/// Runs Crc16 with seed 0xFFFF from begin, passing bufIndex-begin-1 as its count, and
		/// appends the result high byte first; VerifyCrc16 reads it back in that order.
		/// </summary>
		public void PutCrc16(int begin){
			if(begin<0)
				begin =0;
			CRC16Init();
			ushort crc=Crc16.Crc16(ref buf,begin,bufIndex-(begin)-1,0xffff);
			PutByte((byte)(crc>>8));
			PutByte((byte)(crc &0xff));
		}
		/// <summary>
		/// Builds an eight-element frame: address, mEvent, reg and quantity as big-endian words,
		/// then the CRC high byte first.
		/// </summary>
		public void PutModbusQuestion(int address,int mEvent,int reg,int quantity){
			Clear(); 
			PutByte(address);
			PutByte(mEvent);
			PutInt16(reg);
			PutInt16(quantity);
			PutCrc16();
		}
		public void PutCrc16(){
			PutCrc16(0);
		}
		public byte GetByte(int index){
			return toByte(buf[index] );
		}
		/// <summary>
		/// Big-endian: elements 0x12,0x34 give 0x1234. GetRInt16 below reads the same pair
		/// little-endian, so 0x34,0x12 give 0x1234.
		/// </summary>
		public int GetInt16(int index){
			return toInt32(buf[index])<<8|toInt32(buf[index+1]);
		}		
		public int GetRInt16(int index){
			return toInt32(buf[index+1])<<8|toInt32(buf[index]);
		}			
		/// <summary>
		/// Each element becomes two uppercase hex digits, so 0x12,0x34 give "1234". If the content
		/// ends early, the remaining chars of the 2*quantity result stay '\0'.
		/// </summary>
		public string GetBcdString(int index,int quantity){
			if(quantity <=0)
				return "";
			quantity *=2;
			int cp,i;
			char[] result =new char[quantity] ;
			for(i =0; i < quantity && index <bufIndex; ){
				cp =toInt32(buf[index++]);
				result[i++] = hexTab[ (cp>>4)&0xf];
				result[i++] = hexTab[cp&0xf];
			}
			return new string(result);
		}

		/// <summary>
		/// Big-endian: 00 00 01 02 gives 258. GetRInt32 below reads the same four slots with
		/// index+3 as the most significant.
		/// </summary>
		public int GetInt32(int index){

			int result=0;
			for(int i = 0; i < 4;i++){
				result <<=8;
				result |=toInt32(buf[index+i]);
			}
			return result;
		}
		public int GetRInt32(int index){

			int result=0;
			for(int i = 3; i >=0;i--){
				result <<=8;
				result |=toInt32(buf[index+i]);
			}
			return result;
		}
		/// <summary>
		/// Two big-endian words, low word first: 00 01 00 02 gives 0x00020001.
		/// </summary>
		public int GetModbusInt32(int index){
			int result= 0xffff & GetInt16(index+2);
			result <<=16;
			result |= (0xffff & GetInt16(index));
			return result;
		}

		public long GetInt64(int index){
			long result=0;
			for(int i = 0; i < 8;i++){
				result <<=8;
				result |=0xff & toInt32(buf[index+i]);
			}
			return result;
		}		
		public long GetRInt64(int index){
			long result =0;
			for(int i = 7; i >= 0;i--){
				result <<=8;
				result |=0xff & toInt32(buf[index+i]);
			}
			return result;
		}
		/// <summary>
		/// Four big-endian words, lowest first, so the word at index+6 becomes bits 48 to 63.
		/// </summary>
		public long GetModbusInt64(int index){
			long result = GetInt16(index+6);
			result <<=16;
			result |= (0xffff & GetInt16(index+4 ));
			result <<=16;
			result |= (0xffff & GetInt16(index+2 ));
			result <<=16;
			result |= 0xffff & GetInt16(index);
			return result;
		}

		public int GetCrc16(int begin){
			if(begin<0)
				begin =0;
			CRC16Init();
			return Crc16.Crc16(ref buf,begin,bufIndex-(begin)-1,0xffff);
		}
		public int GetCrc16(int begin,int startValue){
			if(begin<0)
				begin =0;
			CRC16Init();
			return Crc16.Crc16(ref buf,begin,bufIndex-(begin)-1,startValue&0xffff);
		}
		/// <summary>
		/// Needs at least four elements. Each time it computes the same CRC that PutCrc16 made:
		/// after PutModbusQuestion, bufIndex is 8 and the count is 8-0-3 = 5, the same as
		/// PutCrc16's 6-0-1. It compares the result with the last two elements read big-endian and,
		/// on a match, strips them.
		/// </summary>
		public bool VerifyCrc16(int begin){
			if(begin < 0)
				begin = 0;
			if(bufIndex >= 4){
				CRC16Init();
				int crc16=Crc16.Crc16(ref buf,begin,bufIndex-(begin)-3,0xffff);
				int crc_p = (toInt32(buf[bufIndex-2])<<8)|toInt32(buf[bufIndex-1]);
				if(crc16==crc_p){
					DeleteArea(bufIndex-2,2);
					return true;
				}
			}
			return false;
		}
		public bool VerifyCrc16(){
			return VerifyCrc16(0 );
		}
		/// <summary>
		/// Calls BCC with From(value) as the seed, over the range from begin to the last content
		/// index.
		/// </summary>
		public T GetBcc(int begin,int value){
			if(begin<0)
				begin =0;
			BCC<T> bc = new BCC<T>(ref buf,From(value),begin,bufIndex-1);
			return bc.result;
		}
		public void PutBcc(int begin){
			if(begin<0)
				begin =0;
			BCC<T> bc = new BCC<T>(ref buf,From( 0xff),begin,bufIndex-1);
			PutByteT(bc.result);
		}
		public void PutBcc(){
			PutBcc(0);
		}
		/// <summary>
		/// Checks the stored last element against a BCC over the elements before it, using PutBcc's
		/// 0xFF seed. On a match it drops that element and zeroes its slot.
		/// </summary>
		public bool VerifyBcc(short begin){
			BCC<T> bc = new BCC<T>(ref buf,From( 0xff),begin,bufIndex-2);
			if(toInt32(buf[bufIndex-1])== toInt32(bc.result)){
				bufIndex--;
				buf[bufIndex]=ZERO;
				return true;
			}
			return false;
		}
		public bool VerifyBcc(){
			return VerifyBcc(0);
		}
		#endregion
		#region BINERY_LOGIC
		/// <summary>
		/// Works from the last element down so each source at i is read before slots 2i and 2i+1
		/// overwrite it. SetFreeArea(bufIndex) leaves room for the doubled length and the trailing
		/// zero. "AB" becomes "4142".
		/// </summary>
		public void ToHex(){
            int i,c;			
			i = bufIndex-1;
			this.SetFreeArea(this.bufIndex);
			for(;i >=0; i--){
				c=toInt32(buf[i]);
				buf[2*i]=From(hex((c>>4)&0xf));
				buf[2*i+1]=From(hex(c&0xf));
			}
			bufIndex =bufIndex+bufIndex;
			buf[bufIndex]=ZERO;
		}
		/// <summary>
		/// Decodes digit pairs back into single elements, so "4142" becomes 'A','B' with length 2.
		/// The result is false when any digit in a pair is a zero element. A character that is not
		/// a hex digit decodes as 0 without changing the result.
		/// </summary>
		public bool FromHex(){
			int i;
			i = bufIndex + ( bufIndex &1);
			int d,h;
			bool ret = true;
			for(int j=0;j < i; j+=2){
				d = toInt32(buf[j]);
				h = toInt32(buf[j+1]);
				ret &=(d !=0);
				ret &=(h !=0);
				buf[j/2]=From((fromHex(d)<<4) |fromHex(h));
			}
			this.bufIndex /=2;
			buf[bufIndex]=ZERO;
			return ret;
		}
		#endregion
		#region COMPARE OPERATOR
		/// <summary>
		/// Buffers are equal when their lengths match and every content element has the same int
		/// value; spare capacity is ignored.
		/// </summary>
		private bool Compare(ref BufferT<T> second){
			if(bufIndex!=second.bufIndex)
				return false;
			for(int i = 0; i < bufIndex ;i++){
				if(toInt32(buf[i])!=toInt32(second.buf[i]))
					return false;
			}
			return true;
		}
		/// <summary>
		/// 比較用
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(System.Object obj){
			if(obj== null)
				return false;
			BufferT<T> bp =obj as BufferT<T>;
			if(bp ==null)
				return false;
			return Compare(ref bp);
		}
		public bool Equals(BufferT<T> second){
			if(second ==null)
				return false;
			return Compare(ref second);
		}
		public override int GetHashCode(){
			// Taken from the content, as Equals compares it, so equal buffers hash alike.
			int h = 1;
			// For "AB": 1*31+65 = 96, then 96*31+66 = 3042.
			for(int i = 0; i < bufIndex; i++)
				h = h*31 + toInt32(buf[i]);
			return h ;
		}
		#endregion
		#region OPERATOR
		/// <summary>
		/// 合成用
		/// </summary>
		/// <param name="first"></param>
		/// <param name="second"></param>
		/// <returns></returns>
		public static BufferT<T> operator + (BufferT<T> first, BufferT<T> second){
			// This operator and the other + operators append to first in place and return it, so a
			// = b + c also changes b.
			first.AppendT(ref second);
			return first;
		}
		/// <summary>
		/// 合成用
		/// </summary>
		/// <param name="first"></param>
		/// <param name="second"></param>
		/// <returns></returns>
		public static BufferT<T> operator + (BufferT<T> first, string second){
			first.Append(ref second);
			return first;
		}
		/// <summary>
		/// 合成用
		/// </summary>
		/// <param name="first"></param>
		/// <param name="second"></param>
		/// <returns></returns>
		public static BufferT<T> operator + (BufferT<T> first, char second){
			
			// Appends the char code as decimal text, so 'A' adds "65"; the byte operator below
			// adds the single element instead.
			first.Append((ushort)second);
			return first;
		}
		/// <summary>
		/// 合成用
		/// </summary>
		/// <param name="first"></param>
		/// <param name="second"></param>
		/// <returns></returns>
		public static BufferT<T> operator + (BufferT<T> first, byte second){
			
			first.Append(second);
			return first;
		}
		/// <summary>
		/// Appends second.ToString(); a string operand matches the string overload instead.
		/// </summary>
		public static BufferT<T> operator + (BufferT<T> first, object second){
			first.Append(second.ToString());
			return first;
		}
		/// <summary>
		/// Multiplies each element in place; a product outside T's range makes From throw, for
		/// example 200*2 in a byte buffer.
		/// </summary>
		public static BufferT<T> operator * (BufferT<T> first, int v){
			int i;
			for(i=0;i<first.bufIndex;i++){
				first.buf[i] = From(v*toInt32(first.buf[i]));				
			}
			return first;
		}
		public static BufferT<T> operator ^ (BufferT<T> first, int v){
			int cnt=0;
			int begin=0;
			for(int i=0;i<first.bufIndex;i++){
				if(toInt32( first.buf[i])==0){
					if(cnt==v){
						// Returns the v-th zero-separated field, counting from 0; an out-of-range
						// v gives an empty buffer.
						// An empty field gives an empty buffer, as SubString takes length 0 for
						// "to the end".
						return i == begin ? new BufferT<T>() : new BufferT<T>(first.SubString(begin,i-begin));
					}
					cnt++;
					begin = i+1;
				}
								
			}
			// The last field has no zero after it and is handled here: for "ab",0,"cd" and v=1,
			// cnt is 1 and the result holds "cd".
			if(cnt==v)
				return new BufferT<T>(first.SubString(begin,first.bufIndex-begin));
			return new BufferT<T>();
		}
		/// <summary>
		/// Two references to one object, or two nulls, are equal; if only one side is null the
		/// result is false; otherwise the contents are compared.
		/// </summary>
		public static bool operator ==(BufferT<T> first, BufferT<T> second){
			if (System.Object.ReferenceEquals(first, second)) {
				return true;
			}
			if (((object)first == null) || ((object)second == null)) 			
				return false;

			return first.Compare(ref second);
		}
		public static bool operator != (BufferT<T> first, BufferT<T> second){
			return !(first==second);
		}
		/// <summary>
		/// Compares element values in order, and the first difference decides: "AB" &gt; "AA". The
		/// &lt; operator below mirrors it.
		/// </summary>
		public static bool operator > (BufferT<T> first, BufferT<T> second){
			int n = first.bufIndex > second.bufIndex? second.bufIndex : first.bufIndex;
			for(int i = 0; i < n;i++){
				if(toInt32(first.buf[i])!=toInt32(second.buf[i])){
					if(toInt32(first.buf[i])>toInt32(second.buf[i]))
						return true;
					else
						return false;
				}
			}
			// Equal prefixes are decided by length: only the longer buffer is greater, and equal
			// buffers are neither > nor <.
			if(first.bufIndex > second.bufIndex)
				return true;
			return false;	
		}
		public static bool operator < (BufferT<T> first, BufferT<T> second){
			int n = first.bufIndex > second.bufIndex? second.bufIndex : first.bufIndex;
			for(int i = 0; i < n;i++){
				if(toInt32(first.buf[i])!=toInt32(second.buf[i])){
					if(toInt32(first.buf[i])<toInt32(second.buf[i]))
						return true;
					else
						return false;
				}
			}
			if(first.bufIndex < second.bufIndex)
				return true;
			return false;	
		}
		public T this[int i]{
			get{
				if(i < 0)
					return From(0);
				// Indexes below bufIndex return the stored slot; those at or beyond it return 0.
				if(i >= bufIndex)
					return From(0); 
				return buf[i];
			}
			// Writes only inside the content; other indexes are ignored, so the setter never
			// lengthens the buffer.
			set{
				if(i < 0)
					return;
				if(i < bufIndex)
					buf[i] = value;
			}
		}
		public int Length{
			get{
				return bufIndex;
			}
			// Only grows the capacity when value exceeds it; bufIndex is not changed, and smaller
			// values do nothing. Capacity's setter below behaves the same way.
			set{
				if(value > buf.Length)
					SetFreeArea(value -bufIndex);
			}
		}
		public int Capacity{
			get{
				return buf.Length;
			}
			set{
				if(value > buf.Length)
					SetFreeArea(value -bufIndex);
			}
		}
		/// <summary>
		/// Builds a new array through ToByte on each read.
		/// </summary>
		public byte[] Bytes {
			get{
				return ToByte();
			}
		}
		#endregion
	}
}
