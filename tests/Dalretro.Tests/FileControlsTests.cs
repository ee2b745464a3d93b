using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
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
			Assert.Equal(Path.GetPathRoot(Path.GetFullPath("/")), files.Folder);
			files.Folder = dir;
			Assert.Equal(new[] { "c.log", "a.txt", "b.txt" }, Texts(files.Items));

			FilterComboBox filter = new FilterComboBox();
			Assert.Single(filter.Items);
			int changed = 0;
			filter.SelectedIndexChanged += delegate { changed++; };
			filter.Filter = "Text (*.txt)|*.txt|Logs (*.log)|*.log|dropped";
			Assert.Equal(new[] { "Text (*.txt)", "Logs (*.log)" }, filter.Items.Cast<object>().Select(i => i.ToString()));
			filter.FileList = files;
			filter.SelectedIndex = 0;
			Assert.Equal(1, changed);
			Assert.Equal("*.txt", files.Mask);
			Assert.Equal(new[] { "a.txt", "b.txt" }, Texts(files.Items));

			TextBox edit = new TextBox();
			files.FileEdit = edit;
			files.SelectionMode = SelectionMode.MultiExtended;
			files.SetSelected(1, true);
			Assert.Equal(Path.Combine(dir, "b.txt"), edit.Text);
			Assert.Equal(Path.Combine(dir, "b.txt"), files.FileName);
			files.SetSelected(0, true);
			Assert.Equal(new[] { Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.txt") }, files.FileNames);
		}

		[Fact]
		public void DriveComboListsTheRootAndDrivesItsFolderListWhichNavigates()
		{
			DriveComboBox drives = new DriveComboBox();
			FolderListBox folders = new FolderListBox();
			drives.FolderList = folders;
			Assert.Equal("", folders.Folder);
			Assert.Empty(folders.Items);
			Assert.Contains("/", drives.Items.Cast<DriveItem>().Select(d => d.Drive));

			int changed = 0;
			drives.SelectedIndexChanged += delegate { changed++; };
			drives.Drive = "/";
			Assert.Equal("/", ((DriveItem)drives.SelectedItem).Drive);
			Assert.Equal(1, changed);
			Assert.Equal("/", folders.Folder);
			Assert.DoesNotContain("..", Texts(folders.Items));

			folders.Folder = dir;
			Assert.Equal(new[] { "..", "sub" }, Texts(folders.Items));
			folders.SelectedIndex = 1;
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
			tree.ExplorerList = list;
			list.ExplorerTree = tree;
			list.Folder = dir;
			Assert.Equal(dir, tree.Folder);
			Assert.Equal(new[] { "sub", "c.log", "a.txt", "b.txt" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
			ListViewItem a = list.Items[2];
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
			list.Items[1].Selected = true;
			list.SelectedIndexChanged += delegate { selections++; };
			Call(list, typeof(Control), "OnDoubleClick", EventArgs.Empty);
			Assert.Equal(Path.Combine(dir, "c.log"), executed);
			Assert.Equal(new[] { 1, 0 }, new[] { doubleClicks, selections });
			Assert.Equal(new[] { Path.Combine(dir, "c.log") }, list.FileName);

			list.ShowFileProperties = true;
			list.Items[1].Selected = false;
			System.Drawing.Rectangle bounds = list.Items[0].Bounds;
			Call(list, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 2, bounds.Y + 2, 0));
			Assert.True(list.Items[0].Selected);
			Key(list, Keys.Enter);
			Assert.Equal(Path.Combine(dir, "sub"), entered);
			Assert.Equal(Path.Combine(dir, "sub"), list.Folder);
			Assert.Equal(Path.Combine(dir, "sub"), tree.Folder);
		}
	}
}
