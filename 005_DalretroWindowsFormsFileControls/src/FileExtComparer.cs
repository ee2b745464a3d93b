using System;
using System.Collections;
using System.IO;

namespace Dalretro.Windows.Forms.FileControls
{
	/// <summary>
	/// Orders paths by extension, then by path, both ignoring case.
	/// </summary>
	public class FileExtComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			string a = (string)x, b = (string)y;
			int result = String.Compare(Path.GetExtension(a), Path.GetExtension(b), true);
			return result != 0 ? result : String.Compare(a, b, true);
		}
	}
}
