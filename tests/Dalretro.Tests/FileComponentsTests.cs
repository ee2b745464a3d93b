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
			return Path.Combine(new[] { dir }.Concat(parts).ToArray());
		}

		[Fact]
		public void FileFindRaisesItsEventsWithAndWithoutSubfolders()
		{
			FileFind find = new FileFind();
			Assert.Equal(Path.GetPathRoot(Path.GetFullPath("/")), find.Path);
			List<string> seen = new List<string>();
			find.Started += delegate { seen.Add("started " + find.IsStopped); };
			find.Stopped += delegate { seen.Add("stopped " + find.IsStopped); };
			find.FileFinded += delegate (object s, FileFindedEventArgs e) { seen.Add(e.Path); };
			find.ChangeDirectory += delegate (object s, FileFindedEventArgs e) { seen.Add("cd " + e.Path); };
			find.Path = P("src");
			find.Mask = "*.txt";
			find.Start();
			Assert.Equal(new[] { "started True", P("src", "a.txt"), P("src", "b.txt"), "stopped True" },
				new[] { seen[0] }.Concat(seen.Skip(1).Take(2).OrderBy(x => x)).Concat(seen.Skip(3)));

			seen.Clear();
			find.IncludeSubDirs = true;
			find.Start();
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
			find.FileFinded += delegate { found++; find.Stop(); stoppedInside = find.IsStopped; };
			find.Start();
			Assert.Equal(1, found);
			Assert.True(stoppedInside && find.IsStopped);
		}

		FileOperation Op(Operation op, Flags flags, string[] source, params string[] destination)
		{
			FileOperation fo = new FileOperation();
			fo.Operation = op;
			fo.Flags = flags | Flags.NoConfirmation | Flags.NoConfirmMKDir;
			fo.Source = source;
			fo.Destination = destination;
			return fo;
		}

		[Fact]
		public void FileOperationCopiesMovesRenamesAndDeletes()
		{
			Assert.True(Op(Operation.Copy, Flags.None, new[] { P("src", "a.txt") }, P("one.txt")).Execute());
			Assert.Equal("a", File.ReadAllText(P("one.txt")));

			Assert.True(Op(Operation.Copy, Flags.None, new[] { P("src", "a.txt"), P("src", "sub") }, P("several")).Execute());
			Assert.Equal("d", File.ReadAllText(P("several", "sub", "d.txt")));
			Assert.True(File.Exists(P("several", "a.txt")));

			Assert.True(Op(Operation.Move, Flags.None, new[] { P("one.txt") }, P("moved.txt")).Execute());
			Assert.False(File.Exists(P("one.txt")));
			Assert.True(Op(Operation.Rename, Flags.None, new[] { P("moved.txt") }, P("renamed.txt")).Execute());
			Assert.Equal("a", File.ReadAllText(P("renamed.txt")));

			Assert.True(Op(Operation.Delete, Flags.None, new[] { P("renamed.txt"), P("several") }).Execute());
			Assert.False(File.Exists(P("renamed.txt")) || Directory.Exists(P("several")));
		}

		[Fact]
		public void FileOperationPairsMultipleDestinationsExpandsWildcardsAndFailsOnAMissingSource()
		{
			FileOperation fo = Op(Operation.Copy, Flags.MultidestFiles, new[] { P("src", "a.txt"), P("src", "c.log") }, P("x", "1.txt"), P("y", "2.log"));
			Assert.True(fo.Execute());
			Assert.False(fo.AnyOperationsAborted);
			Assert.Equal("c", File.ReadAllText(P("y", "2.log")));

			Assert.True(Op(Operation.Copy, Flags.FilesOnly, new[] { P("src") + "\\*.*" }, P("all")).Execute());
			Assert.Equal(new[] { "a.txt", "b.txt", "c.log" }, Directory.GetFileSystemEntries(P("all")).Select(Path.GetFileName).OrderBy(x => x));
			Assert.True(Op(Operation.Delete, Flags.None, new[] { P("all") + "\\*.*" }).Execute());
			Assert.Empty(Directory.GetFileSystemEntries(P("all")));

			Assert.False(Op(Operation.Copy, Flags.None, new[] { P("missing.txt") }, P("z.txt")).Execute());
			Assert.False(File.Exists(P("z.txt")));
		}

		[Fact]
		public void DiskInfoReadsTheRootDriveAndKeepsANewLabel()
		{
			DiskInfo info = new DiskInfo();
			Assert.Equal("c", info.Drives);
			Assert.Equal(DiskInfo.DriveType.DRIVE_FIXED, info.Type);
			Assert.Equal("0", info.DiskSerialNumber);
			Assert.NotEqual("", info.FileSystemName);
			Assert.True(info.MaxComponentLength > 0);
			Assert.True(info.TotalNumberOfClusters > 0 && info.BytesPerSector * info.SectorsPerCluster > 0);
			Assert.True((info.Flags & DiskInfo.FileSystemFlags.FILE_CASE_SENSITIVE_SEARCH) != 0);

			info.VolumeLabel = "DALRETRO";
			Assert.Equal("DALRETRO", new DiskInfo().VolumeLabel);
			info.VolumeLabel = "";
		}

		[Fact]
		public void CDBurnerStagesFilesInARealFolderWithoutARecorder()
		{
			string home = Environment.GetEnvironmentVariable("HOME");
			Environment.SetEnvironmentVariable("HOME", P("home"));
			try
			{
				CDBurner burner = new CDBurner();
				Assert.False(burner.HasRecorder);
				Assert.Equal("", burner.RecorderDrive);
				Assert.True(Directory.Exists(burner.BurnFolder));
				Assert.StartsWith(P("home"), burner.BurnFolder);

				Assert.True(burner.AddToBurn(new[] { P("src", "a.txt"), P("src", "c.log") }));
				string[] staged = burner.GetFilesToBurn().OrderBy(x => x).ToArray();
				Assert.Equal(new[] { Path.Combine(burner.BurnFolder, "a.txt"), Path.Combine(burner.BurnFolder, "c.log") }, staged);
				Assert.True(burner.DeleteFile(staged[0]));
				Assert.Single(burner.GetFilesToBurn());
				Assert.True(burner.ClearBurnFolder());
				Assert.Empty(burner.GetFilesToBurn());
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
				Message other = Message.Create(target.Handle, 0x0200, IntPtr.Zero, IntPtr.Zero);
				Assert.False(drag.PreFilterMessage(ref other));
				Message drop = Message.Create(target.Handle, 0x0233, new IntPtr(1), IntPtr.Zero);
				Assert.True(drag.PreFilterMessage(ref drop));
				Assert.Empty(seen.Files);
				Assert.Equal(System.Drawing.Point.Empty, seen.Location);
			}
		}
	}
}
