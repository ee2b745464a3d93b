/*
 * Gathers the Win32 constants, a POINT layout and three user32 imports used by the caption
 * controls. These let them set window style bits, read and write window text and rewrite hit-test
 * codes in messages.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Dalretro.Windows.Forms.Controls
{
	internal class WinApi
	{
		public const int	WM_NCHITTEST = 0x0084;
		public const int	WM_NCMOUSEMOVE = 0x00A0;
		public const int	WM_NCLBUTTONDOWN = 0x00A1;
		public const int	WM_NCLBUTTONUP = 0x00A2;
		public const int	WM_NCLBUTTONDBLCLK = 0x00A3;
		public const int	WM_NCRBUTTONDOWN = 0x00A4;
		public const int	WM_NCRBUTTONUP = 0x00A5;
		public const int	WM_NCRBUTTONDBLCLK = 0x00A6;
		public const int	WM_NCMBUTTONDOWN = 0x00A7;
		public const int	WM_NCMBUTTONUP = 0x00A8;
		public const int	WM_NCMBUTTONDBLCLK = 0x00A9;

		/// <summary>
		/// Hit-test codes as carried in the wParam of non-client mouse messages: 2 marks the title
		/// bar and 1 the client area.
		/// </summary>
		public const int	HTCLIENT = 1;
		public const int	HTCAPTION = 2;

		public const int	WS_EX_CONTEXTHELP = 0x00000400;
		public const int	WS_EX_TOOLWINDOW = 0x00000080;

		public const int	WS_CAPTION = 0x00C00000;   // WS_BORDER | WS_DLGFRAME  
		public const int	WS_OVERLAPPED = 0x00000000;
		public const int	WS_THICKFRAME = 0x00040000;
		public const int	WS_MINIMIZEBOX = 0x00020000;
		public const int	WS_MAXIMIZEBOX = 0x00010000;
		public const int	WS_SYSMENU = 0x00080000;
		public const int	WS_VSCROLL = 0x00200000;
		public const int	WS_HSCROLL = 0x00100000;
		public const int	WS_DLGFRAME = 0x00400000;
		public const int	WS_BORDER = 0x00800000;

		public const int	WM_GETMINMAXINFO = 0x0024;

		/// <summary>
		/// Sequential layout keeps x before y in memory, matching the native POINT when it is
		/// marshalled.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int		x;
			public int		y;
		}

		/// <summary>
		/// With CharSet.Auto the wide-character entry point is chosen on current Windows, so text
		/// is passed as UTF-16.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)] public static extern bool SetWindowText(IntPtr hWnd, string lpString);
		/// <summary>
		/// The caller supplies the buffer and its size in characters, including the null. The
		/// return value is the number of characters copied, not counting the null.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Auto)] public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
		[DllImport("user32.dll")] public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

		/// <summary>
		/// Returns an empty string for null and otherwise the object's ToString result, so callers
		/// never pass null to the native text functions.
		/// </summary>
		public static string NullStr(object o) => o ==null ? "" : o.ToString();
	}
}
