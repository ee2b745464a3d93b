/*
 * Tests for the file browsing controls, run against a fresh temporary folder holding b.txt, a
 * 3000-byte a.txt, c.log and sub/d.txt. The tests link the controls as a form would: a filter
 * combo drives a file list, a drive combo drives a folder list, and an explorer tree and list
 * follow each other. Key and Call invoke protected handlers such as OnKeyDown and OnDoubleClick to
 * simulate input. The UI type editors behind the Filter and Flags properties are driven through a
 * stub editor service whose dialog and drop-down callbacks each test supplies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Dalretro.Windows.Forms.FileControls;
using Xunit;
using static Dalretro.Tests.Helpers;

namespace Dalretro.Tests
{
	public class FileControlsTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "dalretro-files-" + Guid.NewGuid().ToString("N"));

		public FileControlsTests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "b.txt"), "b");
			File.WriteAllText(Path.Combine(dir, "a.txt"), new string('a', 3000));
			File.WriteAllText(Path.Combine(dir, "c.log"), "c");
			File.WriteAllText(Path.Combine(dir, "sub", "d.txt"), "d");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		static string[] Texts(ListBox.ObjectCollection items)
		{
			return items.Cast<object>().Select(i => i.ToString()).ToArray();
		}

		static void Key(Control c, Keys key)
		{
			Call(c, typeof(Control), "OnKeyDown", new KeyEventArgs(key));
		}

		[Fact]
		public void FileListShowsTheMaskChosenInTheLinkedFilterAndGivesFullPaths()
		{
			FileListBox files = new FileListBox();
			// With no folder set, the list shows the root of the current file system.
			Assert.Equal(Path.GetPathRoot(Path.GetFullPath("/")), files.Folder);
			files.Folder = dir;
			// The order is not creation order, since b.txt was written before a.txt. It puts c.log
			// first, then a.txt and b.txt.
			Assert.Equal(new[] { "c.log", "a.txt", "b.txt" }, Texts(files.Items));

			FilterComboBox filter = new FilterComboBox();
			// With no filter set, there is a single item.
			Assert.Single(filter.Items);
			int changed = 0;
			filter.SelectedIndexChanged += delegate { changed++; };
			// "dropped" has no pattern paired with it, so it yields no item.
			filter.Filter = "Text (*.txt)|*.txt|Logs (*.log)|*.log|dropped";
			Assert.Equal(new[] { "Text (*.txt)", "Logs (*.log)" }, filter.Items.Cast<object>().Select(i => i.ToString()));
			filter.FileList = files;
			filter.SelectedIndex = 0;
			// Setting SelectedIndex raises SelectedIndexChanged once and passes the chosen pattern
			// to the linked list.
			Assert.Equal(1, changed);
			Assert.Equal("*.txt", files.Mask);
			Assert.Equal(new[] { "a.txt", "b.txt" }, Texts(files.Items));

			TextBox edit = new TextBox();
			// FileEdit receives the full path of the selected file.
			files.FileEdit = edit;
			files.SelectionMode = SelectionMode.MultiExtended;
			files.SetSelected(1, true);
			Assert.Equal(Path.Combine(dir, "b.txt"), edit.Text);
			Assert.Equal(Path.Combine(dir, "b.txt"), files.FileName);
			files.SetSelected(0, true);
			// FileNames lists every selected file in index order.
			Assert.Equal(new[] { Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.txt") }, files.FileNames);
		}

		[Fact]
		public void DriveComboListsTheRootAndDrivesItsFolderListWhichNavigates()
		{
			DriveComboBox drives = new DriveComboBox();
			FolderListBox folders = new FolderListBox();
			drives.FolderList = folders;
			// Linking leaves the folder list empty until a drive is chosen.
			Assert.Equal("", folders.Folder);
			Assert.Empty(folders.Items);
			Assert.Contains("/", drives.Items.Cast<DriveItem>().Select(d => d.Drive));

			int changed = 0;
			drives.SelectedIndexChanged += delegate { changed++; };
			drives.Drive = "/";
			Assert.Equal("/", ((DriveItem)drives.SelectedItem).Drive);
			Assert.Equal(1, changed);
			Assert.Equal("/", folders.Folder);
			// At the root, there is no ".." entry.
			Assert.DoesNotContain("..", Texts(folders.Items));

			folders.Folder = dir;
			// The list holds ".." followed by subfolders; files are not listed.
			Assert.Equal(new[] { "..", "sub" }, Texts(folders.Items));
			folders.SelectedIndex = 1;
			// Enter opens the selected folder, and double-clicking ".." goes back up.
			Key(folders, Keys.Enter);
			Assert.Equal(Path.Combine(dir, "sub"), folders.Folder);
			Assert.Equal(new[] { ".." }, Texts(folders.Items));
			folders.SelectedIndex = 0;
			Call(folders, typeof(Control), "OnDoubleClick", EventArgs.Empty);
			Assert.Equal(dir, folders.Folder);
		}

		[Fact]
		public void ExplorerTreeAndListBrowseTogetherAndOpenFiles()
		{
			ExplorerTreeView tree = new ExplorerTreeView();
			ExplorerListView list = new ExplorerListView();
			list.Mask = "*.*";
			tree.ExplorerList = list;
			list.ExplorerTree = tree;
			// The tree finds a folder one level below its selected node: walk it down from the root.
			Stack<string> folders = new Stack<string>();
			// Path.GetDirectoryName returns null at the root, which ends the loop. Popping from
			// the stack then gives the root first.
			for (string folder = dir; folder != null; folder = Path.GetDirectoryName(folder))
				folders.Push(folder);
			foreach (string folder in folders)
				tree.Folder = folder;
			Assert.Equal(dir, tree.SelectedNode.Tag);
			Assert.Equal(dir, list.Folder);
			// Folders come first, then files in the same order as the file list box.
			Assert.Equal(new[] { "sub", "c.log", "a.txt", "b.txt" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
			ListViewItem a = list.Items[2];
			// 3000 bytes shows as 2 KB, and the 1-byte b.txt as 1 KB.
			Assert.Equal("2 KB", a.SubItems[1].Text);
			Assert.Equal("TXT File", a.SubItems[2].Text);
			Assert.Equal(File.GetLastWriteTime(Path.Combine(dir, "a.txt")).ToString(), a.SubItems[3].Text);
			Assert.Equal("1 KB", list.Items[3].SubItems[1].Text);
			list.Mask = "*.log";
			Assert.Equal(new[] { "sub", "c.log" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));

			string executed = null, entered = null;
			int doubleClicks = 0, selections = 0;
			list.FileExecuted += delegate (object s, FileExecuteEventArgs e) { executed = e.Path; };
			list.DirectoryChanged += delegate (object s, DirectoryChangeEventArgs e) { entered = e.Path; };
			list.DoubleClick += delegate { doubleClicks++; };
			// c.log is selected before the handler is attached, so the selection count starts at
			// 0.
			list.Items[1].Selected = true;
			list.SelectedIndexChanged += delegate { selections++; };
			Call(list, typeof(Control), "OnDoubleClick", EventArgs.Empty);
			Assert.Equal(Path.Combine(dir, "c.log"), executed);
			// A double-click on a file raises FileExecuted and DoubleClick once, and leaves the
			// selection alone.
			Assert.Equal(new[] { 1, 0 }, new[] { doubleClicks, selections });
			Assert.Equal(new[] { Path.Combine(dir, "c.log") }, list.FileName);

			list.ShowFileProperties = true;
			list.Items[1].Selected = false;
			System.Drawing.Rectangle bounds = list.Items[0].Bounds;
			// A right-click selects the item under the pointer, here the sub folder.
			Call(list, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 2, bounds.Y + 2, 0));
			Assert.True(list.Items[0].Selected);
			// Enter on a folder enters it: the list and the linked tree both move to sub.
			Key(list, Keys.Enter);
			Assert.Equal(Path.Combine(dir, "sub"), entered);
			Assert.Equal(Path.Combine(dir, "sub"), list.Folder);
			Assert.Equal(Path.Combine(dir, "sub"), tree.SelectedNode.Tag);
		}

		[Fact]
		public void ExplorerListLooksUpTheTypeOfAFileWithoutExtension()
		{
			// A file without an extension gets a type text different from the folder's.
			File.WriteAllText(Path.Combine(dir, "Readme"), "r");
			ExplorerListView list = new ExplorerListView();
			list.Folder = dir;
			Assert.Equal(new[] { "sub", "Readme" }, list.Items.Cast<ListViewItem>().Take(2).Select(i => i.Text));
			Assert.NotEqual(list.Items[0].SubItems[2].Text, list.Items[1].SubItems[2].Text);
		}

		/// <summary>The editor service a PropertyGrid hands its editors; the dialog or drop-down is answered by the test.</summary>
		class EditorService : IServiceProvider, IWindowsFormsEditorService
		{
			/// <summary>
			/// Supplied by each test to play the modal dialog or the drop-down.
			/// </summary>
			public Func<Form, DialogResult> Dialog;
			public Action<Control> DropDown;
			/// <summary>
			/// Only the editor service is offered; any other service request gets null.
			/// </summary>
			public object GetService(Type type) { return type == typeof(IWindowsFormsEditorService) ? this : null; }
			public DialogResult ShowDialog(Form form) { return Dialog(form); }
			public void DropDownControl(Control control) { DropDown(control); }
			public void CloseDropDown() { }
		}

		static UITypeEditor Editor(Type type, string property)
		{
			// Finds the editor named by the property's editor attribute through TypeDescriptor.
			return (UITypeEditor)TypeDescriptor.GetProperties(type)[property].GetEditor(typeof(UITypeEditor));
		}

		[Fact]
		public void FilterEditorEditsThePairsInADialogAndJoinsThemOnOk()
		{
			UITypeEditor editor = Editor(typeof(FilterComboBox), "Filter");
			Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));
			string[] shown = null;
			EditorService service = new EditorService();
			// The dialog shows one grid row per name and pattern pair. The empty new-row line is
			// left out of the check.
			service.Dialog = form =>
			{
				DataGridView grid = form.Controls.OfType<DataGridView>().Single();
				shown = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToArray();
				grid.Rows[1].Cells[1].Value = "*.log;*.old";
				grid.Rows.Add("All", "*.*");
				return DialogResult.OK;
			};
			// On OK, the rows are joined back into name|pattern pairs, including the added row.
			Assert.Equal("Text|*.txt|Logs|*.log;*.old|All|*.*", editor.EditValue(null, service, "Text|*.txt|Logs|*.log"));
			Assert.Equal(new[] { "Text=*.txt", "Logs=*.log" }, shown);

			// On Cancel, the original value comes back even though every row was cleared.
			service.Dialog = form => { form.Controls.OfType<DataGridView>().Single().Rows.Clear(); return DialogResult.Cancel; };
			Assert.Equal("Text|*.txt", editor.EditValue(null, service, "Text|*.txt"));
		}

		[Fact]
		public void FlagsEditorDropsDownTheNamedFlagsCheckedAsTheValueHasThemAndReturnsTheirOr()
		{
			UITypeEditor editor = Editor(typeof(FileOperation), "Flags");
			Assert.Equal(UITypeEditorEditStyle.DropDown, editor.GetEditStyle(null));
			EditorService service = new EditorService();
			service.DropDown = control =>
			{
				CheckedListBox list = (CheckedListBox)control;
				// Every Flags value except None is listed. The values set in the input come
				// checked.
				Assert.Equal(Enum.GetValues(typeof(Flags)).Cast<Flags>().Where(f => f != Flags.None).ToArray(), list.Items.Cast<Flags>().ToArray());
				Assert.Equal(new[] { Flags.Silent, Flags.NoConfirmation }, list.CheckedItems.Cast<Flags>().ToArray());
				list.SetItemChecked(list.Items.IndexOf(Flags.Silent), false);
				list.SetItemChecked(list.Items.IndexOf(Flags.RenameOnCollision), true);
			};
			// The result is the OR of the items left checked.
			Assert.Equal(Flags.RenameOnCollision | Flags.NoConfirmation, editor.EditValue(null, service, Flags.Silent | Flags.NoConfirmation));
		}
	}
}
