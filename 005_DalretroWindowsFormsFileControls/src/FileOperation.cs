using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Dalretro.Windows.Forms.FileControls
{

	///<summary>The file operation component is used by the File Controls to perform file system operations, such as copying, deleting, or moving files.</summary>
	[ToolboxBitmap(typeof(FileOperation), "Bitmap.FileOperation.bmp")]
	public class FileOperation : Component
	{
		public FileOperation()
		{
		}

		//AnyOperationsAborted 

		bool _AnyOperationsAborted;

		///<summary>Specifies if any operations were aborted before they were completed.</summary>
		public bool AnyOperationsAborted
		{
			get {return _AnyOperationsAborted;}
		}
		

		///<summary>Specifies the operation to be performed.</summary>
		[DefaultValue(Operation.Copy)]
		public Operation Operation
		{
			get {return _Operation;}
			set {_Operation = value;}
		}
		private Operation _Operation=Operation.Copy;

		// Flags 

		private Flags _Flags;
		
		///<summary>Controls the operation of the file operation component</summary>
		public Flags Flags
		{
			get {return _Flags;}
			set {_Flags = value;}
		}

		// Execute

		///<summary>Execute the file system operation.</summary>
		public bool Execute()
		{
			WinApi.SHFILEOPSTRUCT FileOp = new WinApi.SHFILEOPSTRUCT();
			FileOp.Wnd = 0;
			FileOp.wFunc = (int)Operation;
			// The shell expects a list of paths separated by null characters and ended by two
			// nulls, e.g. {"a","b"} becomes "a\0b\0\0".
			FileOp.pFrom = String.Join('\0'.ToString(), Source) + '\0' + '\0';
			// A delete needs no destination, and none set is an empty list.
			FileOp.pTo = String.Join('\0'.ToString(), Destination ?? new string[0]) + '\0' + '\0';
			// The flags are cut to 16 bits to fit the shell structure's flags field.
			FileOp.fFlags = (short)Flags;
			FileOp.fAnyOperationsAborted = _AnyOperationsAborted;
			FileOp.hNameMappings = 0;
			FileOp.lpszProgressTitle = ProgressTitle;

			// The shell returns zero on success, and any other value is treated as failure.
			bool res = (WinApi.SHFileOperation(ref FileOp)==0);

			// Read back after the call because the shell sets this when the user cancels part of
			// the operation.
			_AnyOperationsAborted = FileOp.fAnyOperationsAborted;

			return res;
		}

		// ProgressTitle

		string _ProgressTitle=string.Empty;

		///<summary>Specifies the title of the progress dialog.</summary>
		public string ProgressTitle
		{
			get {return _ProgressTitle;}
			set {_ProgressTitle = value;}
		}

		//Source 

		///<summary>Specifies the source paths for the operation.</summary>
		public string[] Source
		{
			get {return _Source;}
			set {_Source = value;}
		}
		private string[] _Source;

		// Destination
		///<summary>Specifies the destination path for the operation.</summary>
		public string[] Destination
		{
			get {return _Destination;}
			set {_Destination = value;}
		}
		private string[] _Destination;
	}
}
