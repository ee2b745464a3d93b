/*
 * Declares the kernel32, shell32 and user32 functions, structures and constants the file controls
 * call through platform invoke. The drive functions read drive letters, volumes and free space.
 * SHGetFileInfo supplies names, type names and icons, and SHFileOperation performs shell file
 * operations. The drag functions read dropped files, and SendMessage carries list-view messages
 * such as setting an image list.
 */
using System;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;

namespace Dalretro.Windows.Forms.FileControls
{
	/// <summary>
	/// Windows API declarations used by the file controls.
	/// </summary>
	internal class WinApi
	{
		/// <summary>
		/// Sent with SendMessage; wParam LVSIL_NORMAL or LVSIL_SMALL picks which image list of the
		/// list view the lParam handle replaces.
		/// </summary>
		public const int LVM_SETIMAGELIST = 0x1003;
		public const int LVSIL_NORMAL = 0;
		public const int LVSIL_SMALL = 1;

		/// <summary>
		/// Maps null to an empty string and anything else to its ToString text.
		/// </summary>
		public static string NullStr(object o)
		{
			return o == null ? "" : o.ToString();
		}

		/// <summary>
		/// Passed by ref to SHGetFileInfo with the same Auto character set, so the inline string
		/// sizes match that function's character width.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct SHFileInfo
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		/// <summary>
		/// SHGetFileInfo flags.
		/// </summary>
		public class Flags
		{
			/// <summary>
			/// SHGFI_LARGEICON is zero, so a large icon is what SHGFI_ICON returns unless
			/// SHGFI_SMALLICON is also set.
			/// </summary>
			public const uint SHGFI_LARGEICON = 0x000;
			public const uint SHGFI_SMALLICON = 0x001;
			public const uint SHGFI_OPENICON = 0x002;
			public const uint SHGFI_ICON = 0x100;
			public const uint SHGFI_DISPLAYNAME = 0x200;
			public const uint SHGFI_TYPENAME = 0x400;
			public const uint SHGFI_SYSICONINDEX = 0x4000;
		}

		/// <summary>
		/// Unicode, as Windows NT takes it: pFrom and pTo are lists of names, each ended by a
		/// null, and only the wide-string marshaling keeps the embedded nulls.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SHFILEOPSTRUCT
		{
			public int Wnd;
			public int wFunc;
			public string pFrom;
			public string pTo;
			public short fFlags;
			/// <summary>
			/// A bool field marshals as a four-byte Win32 BOOL. Because the struct is passed by
			/// ref, the value SHFileOperation writes back can be read.
			/// </summary>
			public bool fAnyOperationsAborted;
			public int hNameMappings;
			public string lpszProgressTitle;
		}

		/// <summary>
		/// Returns a bitmask with bit 0 for A:, bit 1 for B: and so on. For example, 0x0C means
		/// drives C: and D: exist.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern int GetLogicalDrives();

		/// <summary>
		/// The StringBuilder buffers must be created with at least the capacities passed in the
		/// matching size arguments.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern bool GetVolumeInformation(string lpRootPathName, StringBuilder lpVolumeNameBuffer,
			int nVolumeNameSize, ref uint lpVolumeSerialNumber, ref uint lpMaximumComponentLength,
			ref int lpFileSystemFlags, StringBuilder lpFileSystemNameBuffer, int nFileSystemNameSize);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern bool GetDiskFreeSpace(string lpRootPathName, ref int lpSectorsPerCluster,
			ref int lpBytesPerSector, ref int lpNumberOfFreeClusters, ref int lpTotalNumberOfClusters);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern int GetDriveType(string lpRootPathName);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern bool SetVolumeLabel(string lpRootPathName, string lpVolumeName);

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		public static extern int SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFileInfo psfi,
			uint cbFileInfo, uint uFlags);

		/// <summary>
		/// DragAcceptFiles makes the window receive WM_DROPFILES. After the drop is read with
		/// DragQueryPoint and DragQueryFile, DragFinish must release the drop handle.
		/// </summary>
		[DllImport("shell32.dll")]
		public static extern void DragAcceptFiles(IntPtr hWnd, bool fAccept);

		[DllImport("shell32.dll")]
		public static extern bool DragQueryPoint(IntPtr hDrop, ref Point lppt);

		/// <summary>
		/// Passing -1 as iFile returns the number of dropped files instead of copying a name.
		/// </summary>
		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		public static extern int DragQueryFile(IntPtr hDrop, int iFile, StringBuilder lpszFile, int cch);

		[DllImport("shell32.dll")]
		public static extern void DragFinish(IntPtr hDrop);

		/// <summary>
		/// pszPath must hold at least MAX_PATH characters, as the function writes the path into it
		/// without a size argument.
		/// </summary>
		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		public static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags,
			StringBuilder pszPath);

		/// <summary>
		/// Declared Unicode like its structure, so the null-separated name lists marshal intact.
		/// </summary>
		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr ShellExecute(int hwnd, string lpOperation, string lpFile,
			string lpParameters, string lpDirectory, int nShowCmd);

		[DllImport("shell32.dll", CharSet = CharSet.Auto)]
		public static extern bool SHObjectProperties(IntPtr hwnd, uint shopObjectType, string pszObjectName,
			string pszPropertyPage);

		/// <summary>
		/// With uint parameters, a list-view message carries its image-list handle in lParam only
		/// as a 32-bit value.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int Msg, uint wParam, uint lParam);
	}
}
