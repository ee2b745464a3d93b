/*
 * Shows a folder tree whose roots are the user's Personal folder followed by each logical drive,
 * with shell display names and icons. Child folders are read lazily: selecting a node lists its
 * subfolders once, gives it the open-folder icon and passes its path to a linked ExplorerListView.
 * Setting Folder moves the selection through FindNode, and that selection in turn updates the
 * list. Each node's Tag holds its real path, and all lookups read that path.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Dalretro.Windows.Forms.FileControls
{
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(ExplorerTreeView), "Bitmap.ExplorerTreeView.bmp")]
	public class ExplorerTreeView : TreeView
	{
		private const int TVM_SETIMAGELIST = 0x1109;

		public ExplorerTreeView()
		{
			this.RefreshFolderList(null);
			this.HideSelection = false;

			// Create Image List
			WinApi.SHFileInfo shfi = new WinApi.SHFileInfo();

			// set IconSize
			int iid = WinApi.SHGetFileInfo("C:\\", 0, ref shfi, (uint)Marshal.SizeOf(shfi), WinApi.Flags.SHGFI_SYSICONINDEX | WinApi.Flags.SHGFI_SMALLICON);
			// Uses the system small-icon list, so every iIcon from SHGetFileInfo indexes into it.
			WinApi.SendMessage (this.Handle, TVM_SETIMAGELIST, 0, (uint)iid);

			this.MouseDown+= new MouseEventHandler(ExplorerTreeView_MouseDown);
		}

		// ExplorerList
		private ExplorerListView _ExplorerList = null;

		///<summary>Connects the ExplorerListView to a ExplorerTreeView.</summary>
		[Description("Connects the ExplorerListView to a ExplorerTreeView.")]
		public ExplorerListView ExplorerList
		{
			get {return _ExplorerList;}

			set
			{
				_ExplorerList = value;
				this.UpdateExplorerList();
			}
		}

		//Nodes
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new TreeNodeCollection Nodes
		{
			get {return base.Nodes;}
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
				if (_Folder != value) 
				{
					_Folder = value;

					// When FindNode selects a node, OnAfterSelect already sets the list's folder;
					// UpdateExplorerList then covers the case where no node matched.
					FindNode(_Folder);
					this.UpdateExplorerList();
				}
			}
		}

		protected void UpdateExplorerList()
		{
			if (_ExplorerList != null)
				_ExplorerList.Folder = this._Folder;
		}

		protected void RefreshFolderList(string drive)
		{
			base.BeginUpdate();
			try 
			{
				Nodes.Clear();

				// for more faster
				WinApi.SHFileInfo shfi = new WinApi.SHFileInfo();
				uint cbFileInfo = (uint) Marshal.SizeOf(shfi);
				// SHGFI_DISPLAYNAME yields the shell's name for the text, for example a drive's
				// label, while Tag keeps the plain path.
				uint uFlags = WinApi.Flags.SHGFI_SYSICONINDEX | WinApi.Flags.SHGFI_DISPLAYNAME;

				// My Documents
				string MyDocumentFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				WinApi.SHGetFileInfo(MyDocumentFolder, 0, ref shfi, cbFileInfo, uFlags);

				TreeNode Node = new TreeNode(shfi.szDisplayName, shfi.iIcon, shfi.iIcon) ;
				Node.Tag = MyDocumentFolder ;

				Nodes.Add(Node);


				// LogicalDrives
				foreach (string d in System.Environment.GetLogicalDrives()) 
				{
					WinApi.SHGetFileInfo(d, 0, ref shfi, cbFileInfo, uFlags);

					Node = new TreeNode(shfi.szDisplayName, shfi.iIcon, shfi.iIcon) ;
					Node.Tag = d ;

					Nodes.Add(Node);					
				}
			} 
			finally 
			{
				base.EndUpdate();
			}
		}


		protected void GetSubFolders(TreeNode tn)
		{
			base.BeginUpdate();
			try 
			{
				try 
				{
					// Pushing the folder to the list comes first, so its refresh errors of these
					// two kinds also land in the catch below.
					string selFolder = tn.Tag.ToString();

					if (ExplorerList!=null)
						ExplorerList.Folder = selFolder;
			
					WinApi.SHFileInfo shfiS = new WinApi.SHFileInfo();
					uint cbFileInfoS = (uint) Marshal.SizeOf(shfiS);
					uint uFlagsS = WinApi.Flags.SHGFI_SYSICONINDEX | WinApi.Flags.SHGFI_OPENICON;

					WinApi.SHGetFileInfo(selFolder, 0, ref shfiS, cbFileInfoS, uFlagsS);
					// Only the selected image changes, so a node shows the open-folder icon while
					// it is selected.
					tn.SelectedImageIndex = shfiS.iIcon;

					// Children are read only while a node has none. A folder with no subfolders is
					// therefore re-read on every select, and later disk changes are not picked up
					// for nodes already filled.
					if (tn.Nodes.Count==0) 
					{
						// for more faster
						WinApi.SHFileInfo shfi = new WinApi.SHFileInfo();
						uint cbFileInfo = (uint) Marshal.SizeOf(shfi);
						uint uFlags = WinApi.Flags.SHGFI_SYSICONINDEX | WinApi.Flags.SHGFI_DISPLAYNAME;


						string[] subskeys = Directory.GetDirectories(selFolder);
						Array.Sort(subskeys, new System.Collections.CaseInsensitiveComparer());

						foreach (string d in subskeys) 
						{
							WinApi.SHGetFileInfo(d, 0, ref shfi, cbFileInfo, uFlags) ;

							TreeNode Node = new TreeNode(shfi.szDisplayName, shfi.iIcon, shfi.iIcon) ;
							Node.Tag = d ;

							tn.Nodes.Add(Node);
						}
					}
				} 
				catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
				{
					// IO and access errors show a message box and leave the node as it was. Other
					// exceptions propagate.
					MessageBox.Show(ex.Message , "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			} 
			finally 
			{
				base.EndUpdate();
			}
		}

		protected override void OnAfterSelect (TreeViewEventArgs e)
		{
			// Loading runs before the base call, so AfterSelect handlers see the children already
			// present.
			GetSubFolders(e.Node);
			base.OnAfterSelect (e);
		}

		protected bool FindNode(string path)
		{
			// Matching is case-insensitive and descends at most one level: with "C:\" selected,
			// "C:\Windows" loads C:\'s children and selects that child, but "C:\Windows\System32"
			// matches no child and the selection stays.
			string TmpPath = path.ToUpper();
				
			TreeNode TmpNode = SelectedNode ;
			
			if (TmpNode!=null) 
			{
				string SlPath = TmpNode.Tag.ToString().ToUpper() ;

				if (TmpPath.StartsWith(SlPath))
				{
					string FileName = Path.GetFileName(TmpPath);

					if (TmpNode.Nodes.Count <= 0)
						GetSubFolders(TmpNode);

					foreach (TreeNode Node in TmpNode.Nodes) 
						if (Node.Tag.ToString().ToUpper() == TmpPath)
						{
							SelectedNode=Node;
							break;
						}
				}
			}
			else
			{
				// With nothing selected, only a root whose path matches exactly is selected.
				foreach (TreeNode Node in Nodes) 
					if (Node.Tag.ToString().ToUpper() == TmpPath)
					{
						SelectedNode=Node;
						break;
					}
					
			}

			return false;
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

		private void ExplorerTreeView_MouseDown(object sender, MouseEventArgs e)
		{

			if (_ShowFileProperties  && (e.Button == MouseButtons.Right)) 
			{
				TreeNode selNode = GetNodeAt(e.X , e.Y);
				if (selNode != null  && selNode.Tag!=null) 
				{
					// Selecting the node first raises AfterSelect, which loads its children and
					// updates the linked list before the dialog opens.
					SelectedNode = selNode;

					string path = selNode.Tag.ToString();
					WinApi.SHObjectProperties(this.Handle, 2, path, string.Empty);
				}
			}
		}
	}
}
