/*
 * Supplies Windows Forms components for working with files and drives: an about dialog, a
 * disc-burning helper, a disk information reader, a drag-and-drop receiver, a drive picker combo
 * box and event argument classes. Most members call Win32 and shell functions through WinApi and
 * cache what those calls return in private fields, which read-only properties then expose.
 * DiskInfo and DriveComboBox reload that cached state whenever their drive property changes.
 * DragFile intercepts window messages application-wide once constructed. DriveComboBox pushes the
 * chosen drive into a linked FolderListBox.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Text;

namespace Dalretro.Windows.Forms.FileControls
{
	#region internal class AboutBox : Form

	/// <summary>
	/// Dialog whose labels are filled at construction from the executing assembly's attributes,
	/// replacing the text set in InitializeComponent.
	/// </summary>
	internal class AboutBox : System.Windows.Forms.Form
	{
		#region Windows form designer

		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Label lblProductName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblProductNameSmall;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Label label5;
		private System.ComponentModel.IContainer components = null;

		public AboutBox()
		{
			// Must run first, because the labels assigned below do not exist until
			// InitializeComponent creates them.
			InitializeComponent();

			//
			// Set version and etc
			//
			this.Text = string.Format("About {0}", AssemblyTitle);
			lblProductName.Text = AssemblyTitle;
			lblProductNameSmall.Text = AssemblyTitle;
			lblVersion.Text = string.Format("Version {0}", AssemblyVersion);
			lblCopyright.Text = AssemblyCopyright;
			lblDescription.Text = AssemblyDescription;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only disposes designer components on an explicit Dispose call, not when reached from
			// a finalizer.
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutBox));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.lblProductName = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lblProductNameSmall = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(500, 70);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(413, 224);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "&OK";
			// 
			// lblProductName
			// 
			this.lblProductName.AutoSize = true;
			this.lblProductName.BackColor = System.Drawing.Color.White;
			this.lblProductName.Font = new System.Drawing.Font("Tahoma", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblProductName.Location = new System.Drawing.Point(5, 9);
			this.lblProductName.Name = "lblProductName";
			this.lblProductName.Size = new System.Drawing.Size(179, 42);
			this.lblProductName.TabIndex = 2;
			this.lblProductName.Text = "Dalretro.Audio";
			// 
			// lblDescription
			// 
			this.lblDescription.AutoSize = true;
			this.lblDescription.Location = new System.Drawing.Point(12, 140);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(98, 16);
			this.lblDescription.TabIndex = 3;
			this.lblDescription.Text = "All rights reserved.";
			// 
			// lblVersion
			// 
			this.lblVersion.AutoSize = true;
			this.lblVersion.Location = new System.Drawing.Point(12, 100);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(61, 16);
			this.lblVersion.TabIndex = 4;
			this.lblVersion.Text = "Version 3.0";
			// 
			// lblCopyright
			// 
			this.lblCopyright.AutoSize = true;
			this.lblCopyright.Location = new System.Drawing.Point(12, 120);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(178, 16);
			this.lblCopyright.TabIndex = 5;
			this.lblCopyright.Text = "Copyright (с) 2004-2006 Dalretro.Net";
			// 
			// label5
			// 
			this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label5.Location = new System.Drawing.Point(12, 160);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(476, 56);
			this.label5.TabIndex = 6;
			this.label5.Text = "Warning: This computer program is protected by copyright law and international tr" +
				"eaties. Unauthorized reproduction or distribution of this program, or any portio" +
				"n of it, may result in severe civil and criminal penalties, and will be prosecut" +
				"ed to the maximum extent possible under the law.";
			// 
			// lblProductNameSmall
			// 
			this.lblProductNameSmall.AutoSize = true;
			this.lblProductNameSmall.Location = new System.Drawing.Point(12, 80);
			this.lblProductNameSmall.Name = "lblProductNameSmall";
			this.lblProductNameSmall.Size = new System.Drawing.Size(64, 16);
			this.lblProductNameSmall.TabIndex = 7;
			this.lblProductNameSmall.Text = "Dalretro.Audio";
			// 
			// AboutBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(500, 255);
			this.Controls.Add(this.lblProductNameSmall);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lblProductName);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Dalretro.Audio";
			this.ResumeLayout(false);

		}
		#endregion

		#region Accessors

		/// <summary>
		/// Returns the assembly title attribute, falling back to the assembly file name when the
		/// attribute is missing or its title is empty.
		/// </summary>
		public string AssemblyTitle
		{
			get
			{
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
				if (attributes.Length > 0)
				{
					AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
					if (titleAttribute.Title != "")
						return titleAttribute.Title;
				}
				// Example: a code base ending in "FileControls.dll" yields "FileControls".
				return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
			}
		}

		public string AssemblyVersion
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}

		/// <summary>
		/// This getter and the ones below return an empty string when the assembly lacks the
		/// attribute.
		/// </summary>
		public string AssemblyDescription
		{
			get
			{
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
				if (attributes.Length == 0)
					return "";
				return ((AssemblyDescriptionAttribute)attributes[0]).Description;
			}
		}

		public string AssemblyProduct
		{
			get
			{
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
				if (attributes.Length == 0)
					return "";
				return ((AssemblyProductAttribute)attributes[0]).Product;
			}
		}

		public string AssemblyCopyright
		{
			get
			{
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
				if (attributes.Length == 0)
					return "";
				return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
			}
		}

		public string AssemblyCompany
		{
			get
			{
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
				if (attributes.Length == 0)
					return "";
				return ((AssemblyCompanyAttribute)attributes[0]).Company;
			}
		}
		#endregion

		#region Misc

		public static void ShowNagScreen()
		{
		}

		#endregion
	}

	#endregion
}

namespace Dalretro.Windows.Forms.FileControls
{
	#region [ToolboxBitmap(typeof(CDBurner), "Bitmap.CDBurner.bmp")]
	/// <summary>
	/// Wraps the recorder object created in the constructor, and manages the staging folder whose
	/// files are later written by Burn.
	/// </summary>
	[ToolboxBitmap(typeof(CDBurner), "Bitmap.CDBurner.bmp")]
	[CLSCompliant(true)]
	public class CDBurner : Component
	{
		#region Properties

		/// <summary>
		/// Set once in the constructor and never changed afterwards.
		/// </summary>
		bool bfHasRecorder = false;
		[Description("Gets a value that indicates whether the recorder is available in the system")]
		public bool HasRecorder
		{ get { return bfHasRecorder; } }

		/// <summary>
		/// Stays empty when no recorder was found.
		/// </summary>
		string sfRecorderDrive = "";
		[Description("Gets path to the recorder drive")]
		public string RecorderDrive
		{ get { return sfRecorderDrive; } }

		/// <summary>
		/// Filled by SHGetFolderPath in the constructor; BurnFolder reads it on every access.
		/// </summary>
		StringBuilder sbfBurnArea = new StringBuilder(1024);

		[Description("Gets path to the temporary recorder folder")]
		public string BurnFolder
		{ get { return sbfBurnArea.ToString(); } }
		#endregion Properties

		#region Constructor

		public CDBurner()
		{
			// Every public method that talks to the recorder uses this object, so construction
			// fails if it cannot be created.
			objBurner = new CDBurnClass() as ICDBurn;
			int num = 0;
			// A count above zero means at least one recordable drive exists.
			objBurner.HasRecordableDrive(ref num);
			bfHasRecorder = (num > 0);
			if(bfHasRecorder)
			{
				// Capacity and maximum are both 4, so the drive letter string written back is at
				// most four characters.
				StringBuilder sb = new StringBuilder(4,4);
				objBurner.GetRecorderDriveLetter(sb, sb.MaxCapacity);
				sfRecorderDrive = sb.ToString();
			}
			// Runs whether or not a recorder exists, so BurnFolder is set up even on machines
			// without one.
			WinApi.SHGetFolderPath(IntPtr.Zero, 59, IntPtr.Zero, 0, sbfBurnArea);

		}
		#endregion

		#region methods

		/// <summary>
		/// The owner's window handle is passed to the recorder call.
		/// </summary>
		public void Burn(IWin32Window owner)
		{
			objBurner.Burn(owner.Handle);
		}

		/// <summary>
		/// Lists the staging folder depth-first, with file and subfolder paths mixed in one array.
		/// </summary>
		public string[] GetFilesToBurn()
		{
			ArrayList list = new ArrayList();
			GetFilesRecursive(BurnFolder, list);
			return (string[])list.ToArray(typeof(string));
		}

		/// <summary>
		/// Adds a folder's files first, then each subfolder path followed by its own contents.
		/// </summary>
		void GetFilesRecursive(string folder, ArrayList list)
		{
			string[] files = Directory.GetFiles(folder);
			list.AddRange(files);
			string[] folders = Directory.GetDirectories(folder);
			foreach(string fl in folders)
			{
				// Example: a staging folder holding a.txt and sub\b.txt gives a.txt, sub,
				// sub\b.txt in that order.
				list.Add(fl);
				GetFilesRecursive(fl, list);
			}			
		}

		/// <summary>
		/// Deletes everything in the staging folder without asking for confirmation and returns the
		/// result of Execute.
		/// </summary>
		public bool ClearBurnFolder()
		{
			FileOperation fo = new FileOperation();
			fo.Flags = Flags.MultidestFiles | Flags.NoConfirmation | Flags.NoConfirmMKDir;
			fo.Operation = Operation.Delete;
			// Adds a backslash only if needed, so "C:\Burn" and "C:\Burn\" both give
			// "C:\Burn\*.*".
			string p = string.Format("{0}{1}{2}",BurnFolder, BurnFolder.EndsWith("\\") ? "" : "\\","*.*");
			fo.Source =  new string[]{p};
			fo.Destination = new string[0];
			return fo.Execute();
		}

		/// <summary>
		/// Deletes the given path without confirmation, using the same flags as ClearBurnFolder.
		/// </summary>
		public bool DeleteFile(string file)
		{
			FileOperation fo = new FileOperation();
			fo.Flags = Flags.MultidestFiles | Flags.NoConfirmation | Flags.NoConfirmMKDir;
			fo.Operation = Operation.Delete;
			fo.Source =  new string[]{file};
			fo.Destination = new string[0];
			return fo.Execute();
		}

		/// <summary>
		/// Copies each source into the staging folder under its own name, pairing the sources and
		/// destinations by index.
		/// </summary>
		public bool AddToBurn(string[] files)
		{
			FileOperation fo = new FileOperation();
			fo.Flags = Flags.MultidestFiles | Flags.FilesOnly | Flags.NoConfirmMKDir;
			fo.Operation = Operation.Copy;
			fo.Source = files;
			ArrayList listDestination = new ArrayList(files.Length);
			for(int i=0;i<files.Length;i++)
			{
				string fl = files[i];
				// A trailing backslash is trimmed because Path.GetFileName of "C:\Docs\" is empty,
				// whereas "C:\Docs" gives "Docs"; the trimmed path is also written back into the
				// caller's array.
				if (fl.EndsWith("\\"))
				{					
					fl = fl.Substring(0,fl.Length-1);
					files[i] = fl;
				}
				// Example: staging folder "C:\Burn" and source "D:\Music\x.mp3" give destination
				// "C:\Burn\x.mp3".
				listDestination.Add(
					string.Format(
					"{0}{1}{2}",BurnFolder,BurnFolder.EndsWith("\\")?"":"\\",Path.GetFileName(fl)));
			}
			// Holds exactly one destination for each source, matching the source array's length.
			fo.Destination = (string[])listDestination.ToArray(typeof(string));
			return fo.Execute();
		}

		#endregion

		#region Fields

		ICDBurn objBurner;
		#endregion Fields
	}
	#endregion
}

namespace Dalretro.Windows.Forms.FileControls
{
	#region [ToolboxBitmap(typeof(DiskInfo), "Bitmap.DiskInfo.bmp")]
	/// <summary>
	/// Reads volume, free-space and drive type data for one lettered drive and caches it. Every
	/// property except Drive, Drives and VolumeLabel only returns values saved by the last SetDrive
	/// call.
	/// </summary>
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(DiskInfo), "Bitmap.DiskInfo.bmp")]
	public class DiskInfo : Component
	{
		#region Enums

		/// <summary>
		/// Numbered from zero in the same order as the values returned by GetDriveType, so the cast
		/// in SetDrive maps directly.
		/// </summary>
		public enum DriveType : int
		{
			DRIVE_UNKNOWN,
			DRIVE_NO_ROOT_DIR,
			DRIVE_REMOVABLE,
			DRIVE_FIXED,
			DRIVE_REMOTE,
			DRIVE_CDROM,
			DRIVE_RAMDISK
		}

		/// <summary>
		/// Bit values match the file system flags returned by GetVolumeInformation.
		/// </summary>
		[Flags]
		public enum FileSystemFlags :int
		{
			FILE_CASE_SENSITIVE_SEARCH = 0x00000001,
			FILE_CASE_PRESERVED_NAMES = 0x00000002,
			FILE_UNICODE_ON_DISK = 0x00000004,
			FILE_PERSISTENT_ACLS = 0x00000008,
			FILE_FILE_COMPRESSION = 0x00000010,
			FILE_VOLUME_QUOTAS = 0x00000020,
			FILE_SUPPORTS_SPARSE_FILES = 0x00000040,
			FILE_SUPPORTS_REPARSE_POINTS = 0x00000080,
			FILE_VOLUME_IS_COMPRESSED = 0x00008000,
			FILE_SUPPORTS_OBJECT_IDS = 0x00010000,
			FILE_SUPPORTS_ENCRYPTION = 0x00020000,
			FILE_NAMED_STREAMS = 0x00040000,
			FILE_READ_ONLY_VOLUME = 0x00080000
		}
		#endregion

		#region Fields

		//Drive Logic
		private char _drive = 'c';
		/// <summary>
		/// Contains only the bits that SetDrive copies from the volume information call.
		/// </summary>
		private FileSystemFlags _FileSystemFlags;
		private string _FileSystemName = "";
		private int _SectorsPerCluster = 0; 
		private int _BytesPerSector = 0;
		private int _NumberOfFreeClusters = 0;
		private int _TotalNumberOfClusters = 0;
		private DriveType _DriveType = DriveType.DRIVE_UNKNOWN;
		private int _MaxComponentLength = 0;
		private string _VolumeLabel = "";
		private string _DiskSerialNumber = "";
		#endregion
		#region Constructor

		/// <summary>
		/// Goes through the Drive setter, so the fields are loaded only if drive c exists;
		/// otherwise they keep their defaults.
		/// </summary>
		public DiskInfo()
		{
			Drive = 'c';
		}

		#endregion Constructor

		#region Methodes

		/// <summary>
		/// Makes three Win32 calls for the root path and overwrites every cached field, without
		/// checking the results of those calls.
		/// </summary>
		protected void SetDrive(char drive)
		{
			//Info of disc
			StringBuilder lpVolumeNameBuffer = new StringBuilder( 256 );
			UInt32 dwVolumeSerialNumber = 0;
			UInt32 dwMaximumComponentLength = 0;
			int dwFileSystemFlags = 0;
			StringBuilder lpFileSystemNameBuffer = new StringBuilder( 256 );

			// Example: 'c' becomes "c:\", the root path form the volume functions take.
			string DriveStr = drive + ":\\";

			WinApi.GetVolumeInformation( DriveStr ,
				lpVolumeNameBuffer,
				256 ,
				ref dwVolumeSerialNumber ,
				ref dwMaximumComponentLength ,
				ref dwFileSystemFlags ,
				lpFileSystemNameBuffer ,
				256);

			//Info of free space
			WinApi.GetDiskFreeSpace(DriveStr , 
				ref _SectorsPerCluster , ref _BytesPerSector , ref _NumberOfFreeClusters , ref _TotalNumberOfClusters);

			//Checking of drive type
			_DriveType = (DriveType)WinApi.GetDriveType(DriveStr);

			// These buffers were sized 256 characters above, and the same size was passed to the
			// call.
			_VolumeLabel = lpVolumeNameBuffer.ToString();
			// The serial number is written in uppercase hex without leading zeros, for example
			// 0x00AB12CD becomes "AB12CD".
			_DiskSerialNumber = Convert.ToString( dwVolumeSerialNumber, 16 ).ToUpper();
			_MaxComponentLength = (int)dwMaximumComponentLength;			
			_FileSystemName = lpFileSystemNameBuffer.ToString();

			//Converting of option flags
			_FileSystemFlags = 0;
			// Each step below copies one known bit from the raw value; bits not named in
			// FileSystemFlags are dropped.
			int check = 0;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_CASE_SENSITIVE_SEARCH;
			if(check == (int)FileSystemFlags.FILE_CASE_SENSITIVE_SEARCH )
				_FileSystemFlags |= FileSystemFlags.FILE_CASE_SENSITIVE_SEARCH;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_CASE_PRESERVED_NAMES;
			if(check ==(int)FileSystemFlags.FILE_CASE_PRESERVED_NAMES )
				_FileSystemFlags |= FileSystemFlags.FILE_CASE_PRESERVED_NAMES;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_UNICODE_ON_DISK;
			if(check ==(int)FileSystemFlags.FILE_UNICODE_ON_DISK )
				_FileSystemFlags |= FileSystemFlags.FILE_UNICODE_ON_DISK;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_PERSISTENT_ACLS;
			if(check ==(int)FileSystemFlags.FILE_PERSISTENT_ACLS )
				_FileSystemFlags |= FileSystemFlags.FILE_PERSISTENT_ACLS;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_FILE_COMPRESSION;
			if(check ==(int)FileSystemFlags.FILE_FILE_COMPRESSION )
				_FileSystemFlags |= FileSystemFlags.FILE_FILE_COMPRESSION;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_VOLUME_QUOTAS;
			if(check ==(int)FileSystemFlags.FILE_VOLUME_QUOTAS )
				_FileSystemFlags |= FileSystemFlags.FILE_VOLUME_QUOTAS;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_SUPPORTS_SPARSE_FILES;
			if(check ==(int)FileSystemFlags.FILE_SUPPORTS_SPARSE_FILES )
				_FileSystemFlags |= FileSystemFlags.FILE_SUPPORTS_SPARSE_FILES;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_SUPPORTS_REPARSE_POINTS;
			if(check ==(int)FileSystemFlags.FILE_SUPPORTS_REPARSE_POINTS )
				_FileSystemFlags |= FileSystemFlags.FILE_SUPPORTS_REPARSE_POINTS;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_VOLUME_IS_COMPRESSED;
			if(check ==(int)FileSystemFlags.FILE_VOLUME_IS_COMPRESSED )
				_FileSystemFlags |= FileSystemFlags.FILE_VOLUME_IS_COMPRESSED;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_SUPPORTS_OBJECT_IDS;
			if(check ==(int)FileSystemFlags.FILE_SUPPORTS_OBJECT_IDS )
				_FileSystemFlags |= FileSystemFlags.FILE_SUPPORTS_OBJECT_IDS;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_SUPPORTS_ENCRYPTION;
			if(check ==(int)FileSystemFlags.FILE_SUPPORTS_ENCRYPTION )
				_FileSystemFlags |= FileSystemFlags.FILE_SUPPORTS_ENCRYPTION;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_NAMED_STREAMS;
			if(check ==(int)FileSystemFlags.FILE_NAMED_STREAMS )
				_FileSystemFlags |= FileSystemFlags.FILE_NAMED_STREAMS ;

			check = dwFileSystemFlags & (int)FileSystemFlags.FILE_READ_ONLY_VOLUME;
			if(check ==(int)FileSystemFlags.FILE_READ_ONLY_VOLUME )
				_FileSystemFlags |= FileSystemFlags.FILE_READ_ONLY_VOLUME;
		}

		#endregion Methodes

		#region Properties

		/// <summary>
		/// Setting a letter that is not in Drives is silently ignored and leaves the previous
		/// drive's data in place.
		/// </summary>
		[Description("Gets and sets the name of the specified drive. Sets this property to get information about the disk.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public char Drive
		{
			get { return _drive; }
			set 
			{ 
				// Drives holds lowercase letters only, so 'C' is rejected while 'c' is accepted.
				if (Drives.IndexOf(value) > -1)
				{
					_drive = value; 
					SetDrive(_drive);
				}
			}
		}

		/// <summary>
		/// Rebuilt from GetLogicalDrives on each read, so it reflects drives added or removed since
		/// the last read.
		/// </summary>
		[Description("Shows all drives on the computer.")]
		public string Drives
		{
			get
			{
				int mask = WinApi.GetLogicalDrives(); 
				string drives =""; 
				for(int bit=0;bit<=31;bit++) 
				{ 
					// Bit n maps to the character 'a' + n; for example mask 13 (bits 0, 2 and 3)
					// gives "acd".
					if((mask & (1<<bit))==(1<<bit)) 
						drives += (char)( bit + 97 ); 					
				}
				return drives; 	
			}
		}

		/// <summary>
		/// Hidden from designer serialization, so setting it in the designer does not write a
		/// relabel call into generated code.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Reads and writes the label of the specified volume.")]
		public string VolumeLabel
		{
			get { return _VolumeLabel;}
			set 
			{ 
				// The cached label changes only when SetVolumeLabel reports success.
				if ( WinApi.SetVolumeLabel( _drive + ":\\", value)) 
					_VolumeLabel = value; 
			}
		}


		[Description("Returns the volume serial number.")]
		public string DiskSerialNumber
		{ get { return _DiskSerialNumber;} }


		[Description("Returns the maximum length, in characters, of a filename component supported by the specified file system. A filename component is the portion of a filename between backslashes.")]
		public int MaxComponentLength
		{ get { return _MaxComponentLength;} }


		[Description("Returns the name of the file system (such as FAT or NTFS).")]
		public string FileSystemName
		{ get { return _FileSystemName;} }


		[Description("Returns flags associated with the specified file system.")]
		public FileSystemFlags Flags
		{ get { return _FileSystemFlags;} }


		[Description("Returns number of sectors per cluster.")]
		public int SectorsPerCluster
		{ get { return _SectorsPerCluster;} }


		[Description("Returns number of bytes per sector.")]
		public int BytesPerSector
		{ get { return _BytesPerSector;} }


		[Description("Returns total number of free clusters on the disk.")]
		public int NumberOfFreeClusters
		{ get { return _NumberOfFreeClusters;} }


		[Description("Returns total number of clusters on the disk.")]
		public int TotalNumberOfClusters
		{ get { return _TotalNumberOfClusters;} }

		[Description("Returns type of the drive.")]
		public DriveType Type
		{ get { return _DriveType; } }

		#endregion Properties

	}
	#endregion
}

namespace Dalretro.Windows.Forms.FileControls
{
	#region public class DropFilesEventArgs : EventArgs

	/// <summary>
	/// Copies the dropped paths into a new StringCollection, so handlers can edit Files without
	/// changing the array passed in.
	/// </summary>
	public class DropFilesEventArgs : EventArgs
	{
		StringCollection _Files;
		Point _Location;

		public DropFilesEventArgs(string[] files, Point location)
		{
			_Files = new StringCollection();
			_Files.AddRange(files);
			_Location = location;
		}

		public StringCollection Files
		{ get { return _Files; } }

		public Point Location
		{ get { return _Location; } }
	}
	#endregion

	#region [ToolboxBitmap(typeof(DragFile), "Bitmap.DragFile.bmp")]

	/// <summary>
	/// Turns on shell file dropping for one target control, and through an application message
	/// filter turns each drop message into a DropFiles event.
	/// </summary>
	[ToolboxBitmap(typeof(DragFile), "Bitmap.DragFile.bmp")]
	[CLSCompliant(true)]
	public class DragFile : Component, IMessageFilter
	{
		#region eventdelegates

		public delegate void DropFilesEventHandler(object sender, DropFilesEventArgs e);

		#endregion eventdelegates

		#region events

		[Description("Occurs when files from Windows Explorer drag'n'drop to Target control.")]
		public event DropFilesEventHandler DropFiles;

		/// <summary>
		/// Called from PreFilterMessage for each drop on the target.
		/// </summary>
		protected virtual void OnDropFiles(DropFilesEventArgs e)
		{
			if(DropFiles != null)
				DropFiles(this, e);
		}

		#endregion events

		#region Fields

		const int WM_DROPFILES = 0x0233;

		/// <summary>
		/// Drop acceptance is on only for the control currently stored here.
		/// </summary>
		Control _TargetControl = null;

		#endregion Fields

		#region Constructor

		public DragFile()
		{
			// The filter stays registered until Dispose, which also turns off drop acceptance on
			// the target.
			Application.AddMessageFilter(this);
		}
		/// <summary>
		/// The IsHandleCreated check keeps the Handle getter from being read for a control whose
		/// window does not exist.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(!DesignMode)
				if (_TargetControl != null)
					if (_TargetControl.IsHandleCreated)
						WinApi.DragAcceptFiles(_TargetControl.Handle, false);
			// Removes the filter that the constructor registered, even in design mode.
			Application.RemoveMessageFilter(this);
			base.Dispose (disposing);
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// Turns drop acceptance off on the previous control before turning it on for the new one;
		/// setting null just turns it off on the previous control.
		/// </summary>
		public Control TargetControl
		{
			get { return _TargetControl; }
			set
			{
				// In design mode no window handles are touched, so designer surfaces do not accept
				// drops.
				if (!DesignMode)
					if (_TargetControl != null)
						WinApi.DragAcceptFiles(_TargetControl.Handle, false);
				_TargetControl = value;
				if (!DesignMode)
					if (_TargetControl != null)
						WinApi.DragAcceptFiles(_TargetControl.Handle, true);
			}
		}
		#endregion Properties

		#region IMessageFilter Members

		/// <summary>
		/// Only handles messages sent to the target's window; all other messages pass through
		/// unchanged.
		/// </summary>
		public bool PreFilterMessage(ref Message m) 
		{
			if (_TargetControl != null && _TargetControl.IsHandleCreated && m.HWnd==_TargetControl.Handle  && m.Msg==WM_DROPFILES) 
			{
				Point point = new Point(0,0);
				// Gets the drop position, which becomes Location in the event args.
				bool ok = WinApi.DragQueryPoint(m.WParam, ref point);
				// Passing -1 as the index makes DragQueryFile return the number of dropped files
				// instead of a name.
				int fileCount = WinApi.DragQueryFile(m.WParam, -1, null, 0);
				string[] fileList = new string[fileCount]; 
				for (int i=0; i<fileCount;i++)
				{
					// Each name is read into a 256-character buffer, the size passed to the call.
					StringBuilder sb = new StringBuilder(256);
					WinApi.DragQueryFile(m.WParam, i, sb, 256 );
					fileList[i] = sb.ToString();
				}
				// Handlers run before DragFinish, while the drop handle is still valid.
				OnDropFiles(new DropFilesEventArgs(fileList, point));
				// Frees the drop data; the handle in WParam must not be used after this.
				WinApi.DragFinish(m.WParam);
				// Returning true consumes the message so it is not dispatched to the target
				// control.
				return true;
			}
			return false;
		}

		#endregion
	}
	#endregion
}


namespace Dalretro.Windows.Forms.FileControls
{
	#region [ToolboxBitmap(typeof(DriveComboBox), "Bitmap.DriveComboBox.bmp")]
	/// <summary>
	/// Owner-drawn drop-down list of logical drives, showing shell display names and small icons,
	/// that can send the selection on to a FolderListBox.
	/// </summary>
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(DriveComboBox), "Bitmap.DriveComboBox.bmp")]
	public class DriveComboBox : ComboBox
	{
		#region Fields

		/// <summary>
		/// Holds a root path in the form returned by Directory.GetLogicalDrives, for example "C:\",
		/// and is compared to it without regard to case.
		/// </summary>
		private string _Drive = "";
		private FolderListBox _FolderList = null;
		#endregion Fields

		#region Constructor

		public DriveComboBox()
		{
			// The list style blocks free text entry, so Drive can only come from a listed item or
			// the setter.
			DropDownStyle = ComboBoxStyle.DropDownList;
			DrawMode = DrawMode.OwnerDrawFixed;
			ItemHeight = 16;
			RefreshDriveList();
		}
		
		#endregion Constructor

		#region Methodes

		/// <summary>
		/// Pushes the current Drive into the linked FolderListBox whenever the selection or the
		/// link changes.
		/// </summary>
		protected void UpdateFolderList()
		{
			if( _FolderList != null )
				_FolderList.Folder = Drive;
		}

		/// <summary>
		/// Rebuilds the items and reselects the one matching Drive; if none matches, the loop
		/// selects nothing.
		/// </summary>
		protected void RefreshDriveList()
		{
			BeginUpdate();
			try
			{
				Items.Clear();
				// One SHFileInfo structure is reused for every drive, and each SHGetFileInfo call
				// fills it again.
				WinApi.SHFileInfo info = new WinApi.SHFileInfo();
				uint cbSfi = (uint) Marshal.SizeOf(info) ;
				uint flags = WinApi.Flags.SHGFI_ICON | WinApi.Flags.SHGFI_SMALLICON | WinApi.Flags.SHGFI_DISPLAYNAME;
						
				foreach( string drive in Directory.GetLogicalDrives() )
				{					
					WinApi.SHGetFileInfo(drive, 0, ref info, cbSfi, flags); 
					DriveItem item = new DriveItem(drive, info.szDisplayName,0,info.hIcon ); 
					int idx = Items.Add(item); 
					// Setting SelectedIndex here raises OnSelectedIndexChanged, which updates the
					// folder list during the rebuild.
					if( drive.ToUpper() == _Drive.ToUpper() )
						SelectedIndex = idx;				
				}
			}
			finally
			{
				// Placed in finally so redrawing resumes even if a shell call throws.
				EndUpdate();
			}
		}

		/// <summary>
		/// Draws the icon at the left edge and the text 20 pixels to its right, with colours chosen
		/// by selection state.
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs e) 
		{ 
			Graphics g = e.Graphics;

			Rectangle bounds = e.Bounds;
			Rectangle r2 = new Rectangle(bounds.X + 20, bounds.Y, bounds.Width, bounds.Height); 
			int index = e.Index; 
			// A negative index means there is no item to draw, so only the base handler runs.
			if (index >= 0) 
			{ 
				string txt = Items[index].ToString();
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Center;
				DrawItemState state = DrawItemState.Selected; 
				if ((e.State & state) == DrawItemState.Selected) 
				{ 
					e.Graphics.FillRectangle(System.Drawing.Brushes.Navy, bounds ); 
					e.Graphics.DrawString( txt,Font, System.Drawing.Brushes.White,r2,sf);
					e.Graphics.DrawImage( (Items[index] as DriveItem).Bitmap, bounds.Left+1,bounds.Top );
					e.DrawFocusRectangle(); 
				} 
				else 
				{ 
					e.Graphics.FillRectangle(System.Drawing.Brushes.White, bounds ); 
					e.Graphics.DrawString( txt, Font, System.Drawing.Brushes.Black, r2, sf);
					e.Graphics.DrawImage( (Items[index] as DriveItem).Bitmap, bounds.Left+1,bounds.Top );
				}				
				sf.Dispose();
			} 
			base.OnDrawItem (e);
		}

		/// <summary>
		/// Takes Drive from the newly selected item and then updates the folder list.
		/// </summary>
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			// Runs first, so SelectedIndexChanged handlers still see the previous Drive value.
			base.OnSelectedIndexChanged (e);
			DriveItem item = SelectedItem as DriveItem;
			if ( item != null )
			{
				_Drive = item.Drive;
				UpdateFolderList();
			}
		}

		#endregion Methodes

		#region Properties

		/// <summary>
		/// Assigning a list immediately sets its Folder to the current Drive.
		/// </summary>
		[Description("Connects the drive combo box to a directory list box.")]
		public FolderListBox FolderList
		{
			get { return _FolderList; }
			set 
			{
				_FolderList = value;
				UpdateFolderList();
			}
		}

		/// <summary>
		/// Setting an equal value does nothing; a new value rebuilds the list so the matching item
		/// becomes selected.
		/// </summary>
		[Description("Indicates the currently selected drive.")]
		public string Drive
		{
			get { return _Drive; }
			set 
			{
				if ( _Drive != value )
				{
					_Drive = value;
					RefreshDriveList();
				}
			}
		}
		
		#endregion
	}
	#endregion
}


namespace Dalretro.Windows.Forms.FileControls
{
	#region [ToolboxBitmap(typeof(ExplorerListView), "Bitmap.ExplorerListView.bmp")]

	/// <summary>
	/// Adds no members to DriveComboBox and behaves exactly like it.
	/// </summary>
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(ExplorerListView), "Bitmap.ExplorerListView.bmp")]
	internal class ExplorerComboBox : DriveComboBox
	{
		#region Constructor

		public ExplorerComboBox()
		{
		}

		#endregion Constructor

	}
	#endregion
}

namespace Dalretro.Windows.Forms.FileControls
{
	#region public class FileExecuteEventArgs : EventArgs

	/// <summary>
	/// Carries a path, plus an Execute flag that handlers may change after the event is raised.
	/// </summary>
	[CLSCompliant(true)]
	public class FileExecuteEventArgs : EventArgs
	{
		#region Fields

		string _Path="";

		bool _Execute;
		
		#endregion Fields

		#region Constructor

		public FileExecuteEventArgs(string aPath, bool aExecute) : base()
		{
			_Path = aPath;
			_Execute = aExecute;
		}

		#endregion Constructor

		#region Properties

		public string Path
		{
			get { return _Path; }
		}

		/// <summary>
		/// Writable, so a handler can change the value given to the constructor.
		/// </summary>
		public bool Execute
		{
			get { return _Execute; }
			set { _Execute = value; }
		}

		#endregion Properties
	}
	#endregion

	#region public class DirectoryChangeEventArgs : EventArgs

	/// <summary>
	/// Carries a directory path that cannot be changed after construction.
	/// </summary>
	[CLSCompliant(true)]
	public class DirectoryChangeEventArgs : EventArgs
	{
		#region Fields

		string _Path="";

		#endregion Fields

		#region Constructor

		public DirectoryChangeEventArgs(string aPath) : base()
		{
			_Path = aPath;
		}

		#endregion Constructor

		#region Properties

		public string Path
		{
			get { return _Path; }
		}
		#endregion Properties
	}
	#endregion
}
