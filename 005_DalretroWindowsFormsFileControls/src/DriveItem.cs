using System;
using System.Drawing;

namespace Dalretro.Windows.Forms.FileControls
{
	/// <summary>
	/// A row of the drive, folder and file lists: the path, the text shown and a 16 by 16 image.
	/// </summary>
	public class DriveItem
	{
		private string _Drive;
		private string _Text;
		private Bitmap _Bitmap;

		public DriveItem(string path, string text) : this(path, text, 0, IntPtr.Zero)
		{
		}

		public DriveItem(string drive, string displayName, int iconIndex, IntPtr hIcon)
		{
			_Drive = drive;
			_Text = displayName;
			// Without a shell icon the row gets a blank image, since drive rows draw it unchecked.
			_Bitmap = hIcon != IntPtr.Zero ? Icon.FromHandle(hIcon).ToBitmap() : new Bitmap(16, 16);
		}

		public string Drive
		{
			get {return _Drive;}
		}

		public Bitmap Bitmap
		{
			get {return _Bitmap;}
		}

		public override string ToString()
		{
			return _Text;
		}
	}
}
