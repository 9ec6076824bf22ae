/*
 * Counts and lists the files that match a wildcard pattern under a directory, using the Win32
 * FindFirstFile and FindNextFile calls. A search starts from SeekFiles, the Value setter or a
 * constructor that takes a path. RecurseDirectory then makes two passes per directory. The first
 * records matching non-directory entries with their sizes. The second, only when subdirectory
 * seeking is on, lists all entries to count subfolders and descend while depth remains. Totals
 * build up in shared fields and are read through the properties and the indexer.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace CalriVia
{
	public class directoryOperator
	{
		/// <summary>
		/// These sizes set the fixed character buffers in WIN32_FIND_DATA and must match the native
		/// layout for marshaling to line up.
		/// </summary>
		public const int MAX_PATH = 260;  
		public const int MAX_ALTERNATE = 14;  

		[StructLayout(LayoutKind.Sequential)]
			public struct FILETIME
		{
			public uint dwLowDateTime;
			public uint dwHighDateTime;
		};

		/// <summary>
		/// Unicode marshaling matches the CharSet of the imported find functions, so names come
		/// back as UTF-16.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
			public struct WIN32_FIND_DATA
		{
			public FileAttributes dwFileAttributes; //文件属性;
			public FILETIME ftCreationTime; // 创建时间
			public FILETIME ftLastAccessTime; // 最近访问时间
			public FILETIME ftLastWriteTime; // 最近修改时间
			public uint nFileSizeHigh; //文件尺寸高32位
			public uint nFileSizeLow; //文件尺寸低32位
			public uint dwReserved0; // Reserved for future use.
			public uint dwReserved1; // Reserved for future use.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAX_PATH)]
			public string cFileName; // 文件名称
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAX_ALTERNATE)]
			public string cAlternate; // 文件名称
		};

		// Import the functions from the DLL. The returned value is cast to
		// an IntPtr, which can be used in other functions.
		[DllImport("kernel32", CharSet=CharSet.Unicode)]
			public static extern IntPtr FindFirstFile(string lpFileName,
			out WIN32_FIND_DATA lpFindFileData);

		[DllImport("kernel32", CharSet=CharSet.Unicode)]
			public static extern bool FindNextFile(IntPtr hFindFile,
			out WIN32_FIND_DATA lpFindFileData);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool FindClose(IntPtr hFindFile);

		private string directoryPath;

		private string pattern;

		private long size;
		private int files;
		private int folders;
		private bool subdirectorySeekFlag;
		/// <summary>
		/// Depth still allowed below the start directory; Clear resets it to 14.
		/// </summary>
		private int level; 

		private List<FileInfo> filesArray;

		public override string ToString()
		{
			// Also used by the Value getter, so reading Value gives the path and pattern joined by
			// an underscore.
			return ( directoryPath + "_" + pattern );
		}

		/// <summary>
		/// subdirectorySeekFlag is not reset here, so the choice made in a constructor outlasts
		/// every new search.
		/// </summary>
		public void Clear()
		{
			filesArray.Clear();
			directoryPath = "";
			pattern = "*.*";
			size = 0;
			files = 0;
			folders = 0;
			level = 14;
		}

		public string Value
		{
			get
			{
				return ToString();
			}
			set  
			{
				// A new search starts from empty results; SeekFiles gets them from Clear.
				filesArray.Clear();
				size = 0;
				files = 0;
				folders = 0;
				directoryPath = value;
				SeekFilesDoing();
			}
		}	

		public int SeekFiles(string pathD, string patt)
		{	
			Clear();
			directoryPath = pathD;
			pattern = patt;
			return ( SeekFilesDoing() );
		}

		public int SeekFiles(string pathD)
		{	
			Clear();
			directoryPath = pathD;
			return ( SeekFilesDoing() );
		}

		private void RecurseDirectory(string directory, int level)
		{
			// Native INVALID_HANDLE_VALUE, which FindFirstFile returns when nothing matches or the
			// path is absent.
			IntPtr invalidHandleValue = new IntPtr(-1);

			WIN32_FIND_DATA fd;
			IntPtr handle = FindFirstFile(directory + "\\" +  pattern, out fd);

			if (handle != invalidHandleValue)
			{
				do
				{
					// Subdirectories are sought below with "*", as a file pattern such as "*.lng"
					// matches none of them.
					if ((fd.dwFileAttributes & FileAttributes.Directory) == 0)
					{
						files++;
						// Joins the two 32-bit halves: high 1 and low 5 give 4294967296 + 5 =
						// 4294967301 bytes.
						size += (fd.nFileSizeLow + fd.nFileSizeHigh * (long)Math.Pow(2, 32));
						filesArray.Add(new FileInfo(directory + "\\" + fd.cFileName ));
					}
				} while (FindNextFile(handle, out fd));
				FindClose(handle);
			}
			// Reuses the handle variable for a second, unfiltered pass, since the pattern pass
			// cannot see folder names.
			if (subdirectorySeekFlag && (handle = FindFirstFile(directory + "\\*", out fd)) != invalidHandleValue)
			{
				do
				{
					if ((fd.dwFileAttributes & FileAttributes.Directory) != 0)
					{
						// Skipping the "." and ".." entries keeps the walk from looping back into
						// the same or the parent folder.
						if (fd.cFileName != "." && fd.cFileName != "..")
						{
							folders++;
							// At level 0 a folder is counted but not entered. With Level 1, the
							// start folder and its direct subfolders are scanned, while their
							// subfolders are only counted.
							if (level > 0)
								RecurseDirectory(directory + "\\" + fd.cFileName, level - 1);
						}
					} 
				} while (FindNextFile(handle, out fd));
				FindClose(handle);
			}
			return;
		}

		private int SeekFilesDoing()
		{
			// The search goes no deeper than Level.
			RecurseDirectory(directoryPath, level);
			// Returns the file count built up since the last reset, not just this pass.
			return (this.files);
		}

		public directoryOperator() 
		{
			filesArray = new List<FileInfo>();
			Clear();
			subdirectorySeekFlag = false;
		}

		public directoryOperator(bool flag)
		{
			filesArray = new List<FileInfo>();
			Clear();
			subdirectorySeekFlag = flag;
		}

		/// <summary>
		/// subdirectorySeekFlag keeps its default false here, so only the top directory is
		/// searched.
		/// </summary>
		public directoryOperator(string pathD, string patt)
		{	
			filesArray = new List<FileInfo>();
			SeekFiles(pathD, patt);
		}

		/// <summary>
		/// The flag is set before SeekFiles so the first search already descends, and Clear does
		/// not reset it.
		/// </summary>
		public directoryOperator(string pathD, string patt, bool flag)
		{	
			filesArray = new List<FileInfo>();
			subdirectorySeekFlag = flag;
			SeekFiles(pathD, patt);
		}

		public directoryOperator(string pathD)
		{	
			filesArray = new List<FileInfo>();
			SeekFiles(pathD);
		}

		/// <summary>
		/// Same logic as fileOperator.VerifyDirectory: true if the parent exists or was created,
		/// false if any step throws.
		/// </summary>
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


		/// <summary>
		/// Out of range gives null for a negative index or an empty list, and the last file for an
		/// index past the end; the setter ignores writes.
		/// </summary>
		public FileInfo this[int i]  //下标操作
		{
			get 
			{
				if(filesArray.Count == 0)
					return null ;
				else
					if(i < 0)
						return null ;
					else
						if(i >= filesArray.Count)
							return filesArray[filesArray.Count - 1];
						else
							return filesArray[i];
			}
			set
			{
			}
		}

		// 文件数量 
		public int Files 
		{
			get 
			{
				return files;
			}
			// Like the other count setters, this one discards the value, so the counts change only
			// through a search.
			set
			{
			}
		}

		// 路径（文件夹）数量 
		public int Folders 
		{
			get 
			{
				return folders;
			}
			set
			{
			}
		}

		// 文件数量 
		public int Length 
		{
			get 
			{
				// Counts the stored FileInfo objects; after a search it equals Files, since both
				// grow together.
				return filesArray.Count;
			}
			set
			{
			}
		}

		// 文件大小 
		public long Size 
		{
			get 
			{
				return size;
			}
			set
			{
			}
		}

		// 深度 
		public int Level 
		{
			get 
			{
				return level;
			}
			set
			{
				// SeekFiles resets this to 14 through Clear, so a new depth takes effect only for
				// searches started through the Value setter.
				level = value;
			}
		}

		// 是否寻找下级目录 
		public bool SubdirectorySeekFlag
		{
			get 
			{ 
				return subdirectorySeekFlag;
			}
			set
			{
				subdirectorySeekFlag = value;
			}
		}

	}
}
