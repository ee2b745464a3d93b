/*
 * Shows one folder's contents as list rows: first its subfolders, then its files matching Mask,
 * each row with the shell's icon, type name, size and modified time. Setting Folder rebuilds the
 * rows and passes the folder to a linked ExplorerTreeView. That tree passes the same value back,
 * and the equality check in Folder stops the exchange there. Double-clicking or pressing Enter on
 * a folder row raises DirectoryChanged and opens that folder. On a file row it raises FileExecuted
 * and then may hand the file to the shell. Right-clicking can open the shell properties dialog
 * when ShowFileProperties is on.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;

namespace Dalretro.Windows.Forms.FileControls
{
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(ExplorerListView), "Bitmap.ExplorerListView.bmp")]
	public class ExplorerListView : ListView
	{
		/// <summary>
		/// Tag stored on every row this control builds. It holds the full path returned by
		/// Directory, and IsFolder decides whether activating the row opens the folder or executes
		/// the file.
		/// </summary>
		public sealed class ExplorerItem
		{
			private string _FileName;
			private bool _IsFolder;

			public ExplorerItem(string aFileName, bool aIsFolder)
			{
				this._FileName = aFileName;
				this._IsFolder = aIsFolder;
			}

			public string FileName
			{
				get {return _FileName;}
			}

			public bool IsFolder
			{
				get {return _IsFolder;}
			}
		}		


		public ExplorerListView()
		{
			// Keeps the selected row highlighted after focus moves elsewhere, such as to the
			// linked tree.
			HideSelection = false;

			// Create Image List
			WinApi.SHFileInfo shfi = new WinApi.SHFileInfo();
			int iid=0;

			// set ImageSizeSmall
			iid = WinApi.SHGetFileInfo("C:\\", 0, ref shfi, (uint)Marshal.SizeOf(shfi), WinApi.Flags.SHGFI_SYSICONINDEX | WinApi.Flags.SHGFI_SMALLICON);
			// With SHGFI_SYSICONINDEX, SHGetFileInfo returns the handle of the shell's system
			// image list, so the iIcon indexes gathered later point straight into these images.
			// Reading Handle creates the window handle during construction.
			WinApi.SendMessage (this.Handle, WinApi.LVM_SETIMAGELIST, WinApi.LVSIL_SMALL, (uint)iid);

			// set ImageSizeLarge
			iid = WinApi.SHGetFileInfo("C:\\", 0, ref shfi, (uint)Marshal.SizeOf(shfi), WinApi.Flags.SHGFI_SYSICONINDEX | WinApi.Flags.SHGFI_LARGEICON);
			WinApi.SendMessage (this.Handle, WinApi.LVM_SETIMAGELIST, WinApi.LVSIL_NORMAL, (uint)iid);

	
			base.MouseDown += new MouseEventHandler(ExplorerListView_MouseDown);
		}

		// ExplorerTree
		private ExplorerTreeView _ExplorerTree = null;

		///<summary>Connects the ExplorerTreeView to a ExplorerListView.</summary>
		[Description("Connects the ExplorerTreeView to a ExplorerListView.")]
		public ExplorerTreeView ExplorerTree
		{
			get {return _ExplorerTree;}

			set 
			{
				_ExplorerTree = value;
				// Linking pushes this list's current folder into the new tree at once.
				this.UpdateExplorerTree();
			}
		}

		/// <summary>
		/// Hidden from the designer so that rows filled at run time are not serialized into the
		/// form.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new ListView.ListViewItemCollection Items
		{
			get {return base.Items;}
		}

		// Folder

		private string _Folder;

		///<summary>Specifies the selected folder.</summary>
		[Description("Specifies the selected folder.")]
		public string Folder
		{
			get {return _Folder;}

			set 
			{
				// The inequality check ends the list-to-tree-to-list round trip, because the tree
				// writes back the value already stored here.
				if (_Folder != value) 
				{
					this._Folder = value;
					this.RefreshFileList();
					this.UpdateExplorerTree();
				}
			}
		}

		protected void UpdateExplorerTree()
		{
			if (_ExplorerTree != null)
				_ExplorerTree .Folder = this._Folder;
		}

		protected void RefreshFileList()
		{
			Form form = base.FindForm() ;
			Cursor oldCursor = null;

			if (form != null) 
			{
				oldCursor = form.Cursor ;
				form.Cursor = Cursors.WaitCursor;
			}


			base.BeginUpdate();
			try 
			{
				Items.Clear();

				// for more faster
				WinApi.SHFileInfo shfi = new WinApi.SHFileInfo();
				uint cbFileInfo = (uint) Marshal.SizeOf(shfi);
				uint uFlags = WinApi.Flags.SHGFI_SYSICONINDEX | WinApi.Flags.SHGFI_TYPENAME;
				// One lookup on the system directory supplies the folder icon and type name, and
				// every subfolder row reuses them.
				WinApi.SHGetFileInfo (System.Environment.SystemDirectory, 0, ref shfi, cbFileInfo, uFlags);

				string[] dirary = Directory.GetDirectories(this._Folder);
				Array.Sort(dirary, new System.Collections.CaseInsensitiveComparer());
				
				// One buffer holds the four columns (name, size, type, modified) and is refilled
				// for each row. Folder rows leave the size column blank.
				string[] lvstr = new string[4];

				foreach (string dir in dirary) 
				{
					DirectoryInfo dirInfo = new DirectoryInfo(dir);

					lvstr[0] = dirInfo.Name;
					lvstr[1] = "";
					lvstr[2] = shfi.szTypeName;
					lvstr[3] = dirInfo.LastWriteTime.ToString();

					ListViewItem lvitem = new ListViewItem(lvstr, shfi.iIcon);
					lvitem.Tag = new ExplorerItem(dir, true);
					Items.Add(lvitem);
				}

				// Errors from these Directory calls, such as a missing folder, are not caught
				// here; the finally block still ends the update and restores the cursor.
				string[] filary = Directory.GetFiles(this._Folder, this._Mask);
				Array.Sort(filary, new FileExtComparer());

				string xExt=null;

				foreach (string file in filary) 
				{
					FileInfo fi = new FileInfo(file);
					string ext = fi.Extension.ToUpper();

					// Skips the shell call when this file's extension matches the previous file's,
					// so shfi still holds that type's icon and name. .EXE and .ICO files are
					// always looked up because each can carry its own icon.
					if (ext == ".EXE" || ext == ".ICO" || ext != xExt) 
					{
						WinApi.SHGetFileInfo (file, 0, ref shfi, cbFileInfo, uFlags);
				
						xExt = ext;
					}
					
					lvstr[0] = fi.Name;
					// Integer kilobytes, shown as at least 1: 500 bytes gives 0 and shows "1 KB",
					// 2047 gives 1 KB, and 2048 gives 2 KB.
					long size = fi.Length/1024;
					lvstr[1] = string.Format("{0} KB", (size==0L)?1:size);					
					lvstr[2] = shfi.szTypeName;
					lvstr[3] = fi.LastWriteTime.ToString();

					ListViewItem lvitem = new ListViewItem(lvstr, shfi.iIcon);
					lvitem.Tag = new ExplorerItem(file, false);
					Items.Add(lvitem);
				}
			} 
			finally 
			{
				base.EndUpdate();
				if (form != null)
					form.Cursor = oldCursor;
			}
		}

		protected override void  OnDoubleClick(EventArgs e)
		{
			ChangeSubDir();
			base.OnDoubleClick(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				ChangeSubDir();

			base.OnKeyDown(e);
		}

		protected void ChangeSubDir()
		{
			if (base.SelectedItems.Count == 0)
				return;

			// Only the first selected row is acted on. Rows without an ExplorerItem tag are
			// ignored.
			ExplorerItem ExItem = base.SelectedItems[0].Tag as ExplorerItem;

			if (ExItem != null)
			{
				if (ExItem.IsFolder)
				{
					// Raised before Folder changes, so handlers still read the old folder.
					this.OnDirectoryChanged(new DirectoryChangeEventArgs(ExItem.FileName));
					this.Folder = ExItem.FileName;
					this.UpdateExplorerTree();
				}
				else
				{
					this.OnFileExecuted(new FileExecuteEventArgs(ExItem.FileName, true));
				}
			}
		}

		//FileName
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string[] FileName
		{
			get 
			{
				ArrayList FileNames = new ArrayList();

				foreach(ListViewItem i in SelectedItems)
				{
					ExplorerItem exItem = i.Tag as ExplorerItem;
					// Rows whose Tag is not an ExplorerItem contribute their Tag's text instead.
					FileNames.Add(exItem != null ? exItem.FileName : i.Tag.ToString());
				}

				return (string[])FileNames.ToArray(typeof(string));
			}
		}

		// Mask
		private string _Mask = "*.*";

		///<summary>Limits which files are displayed in the file list view.</summary>
		[Description("Limits which files are displayed in the file list view.")]
		public string Mask
		{
			get {return _Mask;}

			set
			{
				_Mask = value;
				// With no folder set yet there is nothing to list.
				if (_Folder != null)
					this.RefreshFileList();
			}
		}

		public delegate void DirectoryChangeEventHandler(object sender, DirectoryChangeEventArgs e);

		public event DirectoryChangeEventHandler DirectoryChanged ;
		
		protected virtual void OnDirectoryChanged(DirectoryChangeEventArgs e)
		{
			if (DirectoryChanged != null)
				DirectoryChanged (this,e);
		}

		public delegate void FileExecuteEventHandler(object sender, FileExecuteEventArgs e);

		public event FileExecuteEventHandler FileExecuted ;
		
		protected virtual void OnFileExecuted(FileExecuteEventArgs e)
		{
			if (FileExecuted != null)
				FileExecuted (this,e);
			// Execute is read only after every handler has run.
			if (e.Execute)
				WinApi.ShellExecute(0, "open", e.Path, "", "", 1);
		}

		// ShowFileProperties
		bool _ShowFileProperties;

		[Description("")]
		[DefaultValue(false)]
		public bool ShowFileProperties
		{
			get {return _ShowFileProperties;}
			set {_ShowFileProperties = value;}
		}

		private void ExplorerListView_MouseDown(object sender, MouseEventArgs e)
		{
			if (_ShowFileProperties  && (e.Button == MouseButtons.Right)) 
			{
				ListViewItem selItem = GetItemAt(e.X , e.Y);
				if (selItem != null) 
				{
					// Right-click first makes the clicked row the only selection, then opens the
					// dialog for its path.
					SelectedItems.Clear();
					selItem.Selected = true;

					// An item added through Items, not from the folder, has no file behind it.
					ExplorerItem ExItem = selItem.Tag as ExplorerItem;
					if (ExItem != null)
					{
						string path = ExItem.FileName;

						WinApi.SHObjectProperties(this.Handle, 2, path, string.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Attaches the same system small and large image lists to any ListView, the same way the
		/// constructor does.
		/// </summary>
		public static void SetSystemImageList(ListView list)
		{
			// Create Image List
			WinApi.SHFileInfo shfi = new WinApi.SHFileInfo();
			int iid=0;

			// set ImageSizeSmall
			iid = WinApi.SHGetFileInfo("C:\\", 0, ref shfi, (uint)Marshal.SizeOf(shfi), WinApi.Flags.SHGFI_SYSICONINDEX | WinApi.Flags.SHGFI_SMALLICON);
			WinApi.SendMessage (list.Handle, WinApi.LVM_SETIMAGELIST, WinApi.LVSIL_SMALL, (uint)iid);

			// set ImageSizeLarge
			iid = WinApi.SHGetFileInfo("C:\\", 0, ref shfi, (uint)Marshal.SizeOf(shfi), WinApi.Flags.SHGFI_SYSICONINDEX | WinApi.Flags.SHGFI_LARGEICON);
			WinApi.SendMessage (list.Handle, WinApi.LVM_SETIMAGELIST, WinApi.LVSIL_NORMAL, (uint)iid);
		}	
	}
}
