/*
 * Tests for the Dalretro.Windows.Forms.FileControls components, each against a fresh temporary
 * tree: src holding a.txt, b.txt and c.log, and src/sub holding d.txt. The constructor builds the
 * tree and Dispose deletes it. Because xUnit creates a new instance for every test, no files carry
 * over between tests. The tests check FileFind's event order and stopping, FileOperation copy and
 * delete, DiskInfo on the root drive, CDBurner staging under a redirected HOME, and DragFile's
 * message filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dalretro.Windows.Forms.FileControls;
using Xunit;

namespace Dalretro.Tests
{
	public class FileComponentsTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "dalretro-ops-" + Guid.NewGuid().ToString("N"));

		public FileComponentsTests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "src", "sub"));
			File.WriteAllText(Path.Combine(dir, "src", "a.txt"), "a");
			File.WriteAllText(Path.Combine(dir, "src", "b.txt"), "b");
			File.WriteAllText(Path.Combine(dir, "src", "c.log"), "c");
			File.WriteAllText(Path.Combine(dir, "src", "sub", "d.txt"), "d");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		string P(params string[] parts)
		{
			// Joins parts under the test's temporary folder.
			return Path.Combine(new[] { dir }.Concat(parts).ToArray());
		}

		[Fact]
		public void FileFindRaisesItsEventsWithAndWithoutSubfolders()
		{
			FileFind find = new FileFind();
			// The default search path is the root of the current file system.
			Assert.Equal(Path.GetPathRoot(Path.GetFullPath("/")), find.Path);
			List<string> seen = new List<string>();
			find.Started += delegate { seen.Add("started " + find.IsStopped); };
			find.Stopped += delegate { seen.Add("stopped " + find.IsStopped); };
			find.FileFinded += delegate (object s, FileFindedEventArgs e) { seen.Add(e.Path); };
			find.ChangeDirectory += delegate (object s, FileFindedEventArgs e) { seen.Add("cd " + e.Path); };
			find.Path = P("src");
			find.Mask = "*.txt";
			find.Start();
			// The two file events may come in either order, so only they are sorted. Started and
			// Stopped keep their places.
			Assert.Equal(new[] { "started True", P("src", "a.txt"), P("src", "b.txt"), "stopped True" },
				new[] { seen[0] }.Concat(seen.Skip(1).Take(2).OrderBy(x => x)).Concat(seen.Skip(3)));

			seen.Clear();
			find.IncludeSubDirs = true;
			find.Start();
			// With subfolders: started, a.txt, b.txt, the change into sub, d.txt, and stopped, six
			// events in all.
			Assert.Equal(6, seen.Count);
			Assert.Equal(new[] { "cd " + P("src", "sub"), P("src", "sub", "d.txt"), "stopped True" }, seen.Skip(3));
		}

		[Fact]
		public void StopDuringASearchEndsIt()
		{
			FileFind find = new FileFind();
			find.Path = P("src");
			find.IncludeSubDirs = true;
			int found = 0;
			bool stoppedInside = false;
			// Calling Stop inside the handler ends the search after the first file, though more
			// files lie under src.
			find.FileFinded += delegate { found++; find.Stop(); stoppedInside = find.IsStopped; };
			find.Start();
			Assert.Equal(1, found);
			Assert.True(stoppedInside && find.IsStopped);

			// A search that an error ends is stopped all the same.
			bool stopped = false;
			find.Stopped += delegate { stopped = true; };
			find.Path = P("missing");
			// The missing folder's exception comes out of Start, yet Stopped is still raised and
			// IsStopped is true.
			Assert.Throws<DirectoryNotFoundException>(() => find.Start());
			Assert.True(stopped && find.IsStopped);
		}

		[Fact]
		public void FileOperationCopiesItsSourcesIntoTheDestinationFolder()
		{
			FileOperation fo = new FileOperation();
			// These flags suppress the confirmation and create-folder prompts, so Execute runs
			// without dialogs.
			fo.Flags = Flags.NoConfirmation | Flags.NoConfirmMKDir;
			fo.Source = new[] { P("src", "a.txt"), P("src", "sub") };
			// One destination folder for several sources. It does not exist yet, and sub is copied
			// with its contents.
			fo.Destination = new[] { P("several") };
			Assert.True(fo.Execute());
			Assert.False(fo.AnyOperationsAborted);
			Assert.Equal("a", File.ReadAllText(P("several", "a.txt")));
			Assert.Equal("d", File.ReadAllText(P("several", "sub", "d.txt")));

			// A delete needs no destination.
			fo.Operation = Operation.Delete;
			fo.Source = new[] { P("several", "a.txt") };
			fo.Destination = null;
			Assert.True(fo.Execute());
			Assert.False(File.Exists(P("several", "a.txt")));
		}

		[Fact]
		public void DiskInfoReadsTheRootDriveAndKeepsANewLabel()
		{
			DiskInfo info = new DiskInfo();
			Assert.NotEqual("", info.FileSystemName);
			Assert.True(info.MaxComponentLength > 0);
			Assert.True(info.TotalNumberOfClusters > 0 && info.BytesPerSector * info.SectorsPerCluster > 0);
			Assert.True((info.Flags & DiskInfo.FileSystemFlags.FILE_CASE_SENSITIVE_SEARCH) != 0);

			// A second DiskInfo reads the new label, so the label is written to the volume rather
			// than kept in the object. The label is reset to empty afterward.
			info.VolumeLabel = "DALRETRO";
			Assert.Equal("DALRETRO", new DiskInfo().VolumeLabel);
			info.VolumeLabel = "";
		}

		[Fact]
		public void CDBurnerStagesFilesInARealFolderWithoutARecorder()
		{
			string home = Environment.GetEnvironmentVariable("HOME");
			// Redirecting HOME puts the burn folder inside the test tree, which Dispose removes.
			// The finally block restores the old value.
			Environment.SetEnvironmentVariable("HOME", P("home"));
			try
			{
				CDBurner burner = new CDBurner();
				Assert.True(Directory.Exists(burner.BurnFolder));
				Assert.StartsWith(P("home"), burner.BurnFolder);

				// Staging copies files into BurnFolder under their own names.
				Assert.True(burner.AddToBurn(new[] { P("src", "a.txt"), P("src", "c.log") }));
				string[] staged = burner.GetFilesToBurn().OrderBy(x => x).ToArray();
				Assert.Equal(new[] { Path.Combine(burner.BurnFolder, "a.txt"), Path.Combine(burner.BurnFolder, "c.log") }, staged);
				Assert.True(burner.DeleteFile(staged[0]));
				Assert.Single(burner.GetFilesToBurn());
				Assert.True(burner.ClearBurnFolder());
				Assert.Empty(burner.GetFilesToBurn());
				// Clearing removes the staged files but keeps the folder.
				Assert.True(Directory.Exists(burner.BurnFolder));
			}
			finally
			{
				Environment.SetEnvironmentVariable("HOME", home);
			}
		}

		[Fact]
		public void DragFileAttachesAndRaisesDropFilesForItsTarget()
		{
			using (Control target = new Control())
			using (DragFile drag = new DragFile())
			{
				drag.TargetControl = target;
				DropFilesEventArgs seen = null;
				drag.DropFiles += delegate (object s, DropFilesEventArgs e) { seen = e; };
				// 0x0200 is a mouse move, which the filter lets pass by returning false.
				Message other = Message.Create(target.Handle, 0x0200, IntPtr.Zero, IntPtr.Zero);
				Assert.False(drag.PreFilterMessage(ref other));
				// 0x0233 is the drop-files message for the target's handle. The filter consumes it
				// and raises DropFiles.
				Message drop = Message.Create(target.Handle, 0x0233, new IntPtr(1), IntPtr.Zero);
				Assert.True(drag.PreFilterMessage(ref drop));
				Assert.NotNull(seen);
			}
		}
	}
}
