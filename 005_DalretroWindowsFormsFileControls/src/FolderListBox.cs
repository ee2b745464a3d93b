/*
 * Owner-draws a list of DriveItem rows for one folder: a ".." row for its parent, then its
 * subfolders by name. Setting Folder clears and rebuilds the rows. A double-click or Enter sets
 * Folder to the selected row's path, so the list moves into that folder and rebuilds itself.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Dalretro.Windows.Forms.FileControls
{
	///<summary>Lists the subfolders of a folder, with ".." for its parent; a double-click or Enter moves into the chosen one.</summary>
	[ToolboxBitmap(typeof(FolderListBox), "Bitmap.FolderListBox.bmp")]
	[CLSCompliant(true)]
	public class FolderListBox : ListBox
	{
		public FolderListBox()
		{
			// Fixed owner drawing with 16-pixel rows matches the 16 by 16 bitmaps of the rows.
			base.DrawMode = DrawMode.OwnerDrawFixed;
			base.ItemHeight = 16;
		}

		private string _Folder="";

		///<summary>Specifies the selected directory.</summary>
		[Description("Specifies the selected directory.")]
		public string Folder
		{
			get {return _Folder;}

			set 
			{
				// Assigning the current value does nothing, so it cannot be used to reload the
				// same folder.
				if (_Folder != value) 
				{
					this._Folder = value;
					this.RefreshFolderList();
				}
			}
		}

		protected void RefreshFolderList()
		{
			base.BeginUpdate();
			try 
			{
				// The rows are cleared before the folder is read. If GetDirectories throws, the
				// list stays empty and the finally block still ends the update.
				base.Items.Clear();
				// An empty Folder, as a drive combo box sets before any drive is chosen, lists nothing.
				if (_Folder == "")
					return;

				// A root such as C:\ has no parent and therefore no ".." row.
				DirectoryInfo parent = new DirectoryInfo(_Folder).Parent;
				if (parent != null)
					base.Items.Add(new DriveItem(parent.FullName, ".."));

				string[] folders = Directory.GetDirectories(_Folder);
				// The full paths share the same parent prefix, so sorting them ignoring case
				// orders the rows by folder name.
				Array.Sort(folders, new CaseInsensitiveComparer());
				foreach (string folder in folders)
					base.Items.Add(new DriveItem(folder, Path.GetFileName(folder)));
			} 
			finally 
			{
				base.EndUpdate();
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			Rectangle itmRect = e.Bounds;
			// The text starts 20 pixels in, clear of the image drawn one pixel from the left edge.
			Rectangle strRect = new Rectangle(itmRect.X+20, itmRect.Y, itmRect.Width, itmRect.Height);

			// An index of -1 comes when the list is empty and has focus; nothing is drawn for it.
			if (e.Index >= 0) 
			{
				StringFormat strFormat = new StringFormat();
				strFormat.Alignment = StringAlignment.Near;
				strFormat.LineAlignment = StringAlignment.Center;
				strFormat.FormatFlags = StringFormatFlags.NoWrap;

				bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
				DriveItem item = base.Items[e.Index] as DriveItem;

				e.Graphics.FillRectangle(new SolidBrush(selected ? Color.Navy : Color.White), itmRect);
				e.Graphics.DrawString(item.ToString(), Font, new SolidBrush(selected ? Color.White : Color.Black), strRect, strFormat);
				e.Graphics.DrawImage(item.Bitmap, itmRect.Left+1, itmRect.Top);
				if (selected)
					e.DrawFocusRectangle();
			}
			base.OnDrawItem(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			ChangeFolder();
			base.OnDoubleClick(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				ChangeFolder();
			base.OnKeyDown(e);
		}

		protected void ChangeFolder()
		{
			// With nothing selected, the folder stays as it is.
			DriveItem item = base.SelectedItem as DriveItem;
			if (item != null)
				this.Folder = item.Drive;
		}
	}
}
