/*
 * Static helpers that read, overwrite, append and delete whole files as byte arrays or arrays of
 * 16-bit chars, always from the start of the file. Each read or write first calls VerifyDirectory,
 * which creates a missing parent directory. The call goes ahead unless that throws. Readers stop
 * at the file size or the buffer range; writers truncate or append and return how many elements
 * they wrote. Ranges are half-open: begin inclusive, end exclusive.
 */
using System.IO;

namespace CalriVia
{
	/// <summary>
	/// fileOperator: 简易低级文件操作类,目前仅支持从头操作文件(不含SEEK).
	/// 文件应为权限可写入文件.本操作依赖于File,FileStream和FileShare类,及此3类下面的各种方法进行.
	/// </summary>
	public class fileOperator
	{
		public static bool VerifyDirectory(string s)
		{
			try {
				string dirName = Path.GetDirectoryName(s);
				// A plain file name has no directory part and lies in the current directory.
				if (dirName == "" || Directory.Exists(dirName))
					return true;
				Directory.CreateDirectory(dirName);
				return true;
			} catch {                                   //path not exist
			}
			return false;
		}

		public static long ReadFileSize(string name)
		{
			// A missing file reports 0, the same as an empty one, so callers cannot tell the two
			// apart.
			if(File.Exists(name) == true) {
				FileInfo info = new FileInfo(name);
				return (info.Length);
			} 
			return 0;
		}

		public static int ReadFromFile(string name, ref byte[] buf, int begin, int end)
		{
			long s = 0;
			int result = 0;
			// On a missing file this still creates its directory, then the size check returns 0.
			if(VerifyDirectory(name) == true) {
				s = ReadFileSize(name);
				if(s > 0) {
					using(var fs = new FileStream(name, FileMode.Open, FileAccess.Read) ) {
						using( var br = new BinaryReader(fs) ) {
							// Stops at the file size or at end. For example, begin 2, end 10 and a
							// 5-byte file fill buf[2..6] and return 5.
							for(int i = begin; i - begin < s && i < end; i++) {
								buf[i] = br.ReadByte();
								result++;
							}
						}
					}
				} else return result;
			}
			return result;
		}

		public static int ReadFromFile(string name, ref char[] buf, int begin, int end) {
			long s = 0;
			int result = 0;
			if(VerifyDirectory(name) == true) {
				s = ReadFileSize(name);
				// The number of whole 16-bit chars; an odd trailing byte is never read.
				int i1 = (int)s/2;
				if(s > 0) {
					using(var fs = new FileStream(name, FileMode.Open, FileAccess.Read) ) {
						using( var br = new BinaryReader(fs) ) {
							int ch;
							for(int i = begin; i1 > 0 && i < end; i1--, i++) {
								ch = br.ReadByte();
								// Little-endian, low byte first: the bytes 0x41 0x00 give 'A',
								// matching what the char WriteToFile writes.
								ch |= br.ReadByte() << 8;
								buf[i] = (char)ch;
								result++;
							}
						}
					}
					return result;
				}
			}
			return 0;
		}

		public static int ReadFromFile(string name, ref byte[] buf)
		{
			// Covers the whole buffer: begin 0, end exclusive at buf.Length.
			return ReadFromFile(name, ref buf, 0, buf.Length);
		}

		public static int ReadFromFile(string name, ref char[] buf)
		{
			return ReadFromFile(name, ref buf, 0, buf.Length);
		}

		public static int WriteToFile(string name, ref byte[] buf, int begin, int end)
		{
			int result = 0;
			if(VerifyDirectory(name) == true) {
				using(var fs = new FileStream(name, FileMode.OpenOrCreate, FileAccess.Write) ) {
					// OpenOrCreate keeps the old contents, so truncating here stops a shorter
					// write from leaving the old tail behind.
					fs.SetLength(0);
					using(var bw = new BinaryWriter(fs) ) {
						for(int i = begin; i < end; i++) {
							bw.Write(buf[i]);
							result++;
						}
					}
					fs.Close();
				}
			} else
				return 0;
			return result;
		}

		public static int WriteToFile(string name, ref char[] buf, int begin, int end)
		{
			int result = 0;
			if(VerifyDirectory(name) == true) {
				using(var fs = new FileStream(name, FileMode.OpenOrCreate, FileAccess.Write) ) {
					fs.SetLength(0);
					// BinaryWriter writes each ushort as two little-endian bytes, so this file
					// reads back through the char ReadFromFile.
					using(var bw = new BinaryWriter(fs, System.Text.Encoding.Unicode) ) {
						for(int i = begin; i < end; i++) {
							// Each char goes as its UTF-16 code unit, so the halves of a surrogate
							// pair are written one by one.
							bw.Write((ushort)buf[i]);
							result++;
						}
					}
					fs.Close();
				}
			} else
				return 0;
			return result;
		}

		public static int WriteToFile(string name, ref byte[] buf)
		{
			return (WriteToFile(name, ref buf, 0, buf.Length));
		}

		public static int WriteToFile(string name, ref char[] buf)
		{
			return (WriteToFile(name, ref buf, 0, buf.Length));
		}

		public static int AppendToFile(string name, ref byte[] buf, int begin, int end)
		{
			int result = 0;
			if(VerifyDirectory(name) == true) {
				// Append mode creates a missing file and always writes after the current end.
				using(var fs = new FileStream(name, FileMode.Append, FileAccess.Write) ) {
					using(var bw = new BinaryWriter(fs) ) {
						for(int i = begin; i < end; i++) {
							bw.Write(buf[i]);
							result++;
						}
					}
				}
			} else
				return 0;
			return result;
		}

		public static int AppendToFile(string name, ref byte[] buf)
		{
			return AppendToFile(name, ref buf, 0, buf.Length);
		}

		/// <summary>
		/// A missing file is left alone, so the call does not fail when there is nothing to delete.
		/// </summary>
		public static void Erase(string name)
		{
			if(File.Exists(name) == true) {
				File.Delete(name);
			}
		}

		public static void Delete(string name)
		{
			Erase(name);
		}
	}  // end class fileOperator

}
