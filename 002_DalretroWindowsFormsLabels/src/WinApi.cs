using System;
using System.Runtime.InteropServices;

namespace Dalretro.Windows.Forms.Labels
{
	/// <summary>
	/// Windows API declarations used by the labels.
	/// </summary>
	internal class WinApi
	{
		public enum ShowCommands : int
		{
			SW_SHOWNORMAL = 1
		}

		[DllImport("shell32.dll")]
		public static extern IntPtr ShellExecute(int hwnd, string lpOperation, string lpFile,
			string lpParameters, string lpDirectory, ShowCommands nShowCmd);
	}
}
