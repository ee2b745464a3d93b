/*
 * Builds one form that holds the file controls and wires them to one another through their link
 * properties. The drive box is linked to the folder list, and the filter box to the file list,
 * which also gets a text box. The explorer tree and list view are linked both ways. The form then
 * runs as the application's main window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalretro.Windows.Forms.FileControls;

// Example: hosts the file controls on one form, linked as a caller links them.
class Program
{
	/// <summary>
	/// Windows Forms needs a single-threaded apartment for its COM-based features such as drag and
	/// drop and the clipboard.
	/// </summary>
	[STAThread]
	static void Main()
	{
		Form form = new Form();
		form.Text = "File controls";
		form.ClientSize = new Size(760, 420);

		DriveComboBox drives = new DriveComboBox();
		drives.SetBounds(8, 8, 200, 20);
		FolderListBox folders = new FolderListBox();
		folders.SetBounds(8, 36, 200, 160);
		drives.FolderList = folders;

		FilterComboBox filter = new FilterComboBox();
		filter.SetBounds(8, 204, 200, 20);
		FileListBox files = new FileListBox();
		files.SetBounds(8, 232, 200, 150);
		TextBox fileEdit = new TextBox();
		fileEdit.SetBounds(8, 388, 200, 20);
		files.FileEdit = fileEdit;
		filter.FileList = files;

		ExplorerTreeView tree = new ExplorerTreeView();
		tree.SetBounds(216, 8, 200, 400);
		ExplorerListView list = new ExplorerListView();
		list.SetBounds(424, 8, 328, 400);
		list.View = View.Details;
		// The detail columns are added in code; the list creates none here.
		foreach (string column in new string[] { "Name", "Size", "Type", "Modified" })
			list.Columns.Add(column, 80, HorizontalAlignment.Left);
		list.ShowFileProperties = true;
		// The tree and the list each hold a reference to the other, so both assignments are made.
		tree.ExplorerList = list;
		list.ExplorerTree = tree;

		form.Controls.AddRange(new Control[] { drives, folders, filter, files, fileEdit, tree, list });
		Application.Run(form);
	}
}
