using System;
using System.Runtime.InteropServices;


namespace BELRIDOR.AppLibrary
	{
	class Win32
		{
		/// <summary>
		/// Flags combine with bitwise OR. LARGEICON is zero, so a large icon is the default when
		/// SMALLICON is absent.
		/// </summary>
		public const uint SHGFI_ICON = 0x000000100; // get icon 
		public const uint SHGFI_LARGEICON = 0x000000000; // get large icon 
		public const uint SHGFI_SMALLICON = 0x000000001; // get small icon 
		public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010; // use passed dwFileAttribute 

		/// <summary>
		/// cbSizeFileInfo takes the byte size of the SHFILEINFO passed by reference.
		/// </summary>
		[DllImport("shell32.dll")]
		public static extern IntPtr SHGetFileInfo(
			string pszPath, 
			uint dwFileAttributes, 
			ref SHFILEINFO psfi, 
			uint cbSizeFileInfo, 
			uint uFlags);
		}
	}
