using System;
using System.IO; 
using System.ComponentModel; 
using System.Windows.Forms; 
using System.Drawing; 

namespace Dalretro.Windows.Forms.FileControls 
{ 
	public class FileFindedEventArgs : EventArgs 
   	{ 
		private string _Path;

		internal FileFindedEventArgs(string aPath)
		{
			_Path = aPath;
		}

		public string Path
		{
			get {return _Path;}
		}
	} 

	///<summary>Search for files.</summary>
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(FileFind), "Bitmap.FileFind.bmp")]
	public class FileFind : Component 
	{ 
		#region Events

		public delegate void FileFindedEventHandler(object sender, FileFindedEventArgs e); 
		public delegate void ChangeDirectoryEventHandler(object sender, FileFindedEventArgs e); 


		// FileFinded 
		
		///<summary>Occurs when a file is found.</summary>
		public event FileFindedEventHandler FileFinded; 
		
		///<summary>Generates the FileFinded event.</summary>
		protected virtual void OnFileFinded(FileFindedEventArgs e) 
		{ 
			if (FileFinded != null) 
				FileFinded (this,e); 
		} 

		
		// ChangeDirectory 
		
		///<summary>Occurs when the search must continue in another folder.</summary>
		public event ChangeDirectoryEventHandler ChangeDirectory; 
		
		///<summary>Generates the ChangeDirectory event.</summary>
		protected virtual void OnChangeDirectory(FileFindedEventArgs e) 
		{ 
			if (ChangeDirectory != null) 
				ChangeDirectory (this,e); 
		} 

		// Started , Stopped 
		
		///<summary>Occurs when search file started.</summary>
		public event EventHandler Started; 
		
		///<summary>Generates the Started event.</summary>
		protected void OnStarted (EventArgs e)
		{ 
			if (Started != null) 
				Started (this,e); 
		} 
		
		///<summary>Occurs when search file stoped.</summary>
		public event EventHandler Stopped; 
		
		///<summary>Generates the Stopped event</summary> 
		protected void OnStopped(EventArgs e) 
		{ 
			if (Stopped != null) 
				Stopped (this,e); 
		} 

		#endregion;

		// Stop
		
		///<summary>Stops search.</summary>
		public void Stop() 
		{ 
			_IsStopped = true; 
		} 
		
		protected override void Dispose(bool disposing) 
		{  
			Stop(); 
			base.Dispose(disposing); 
		} 

		// Mask 
		private string _Mask = "*.*";

		///<summary>Indicates mask for search files.</summary>
		[DefaultValue("*.*")]
		public string Mask
		{
			get {return _Mask;}
			set {_Mask = value;}
		}

		// Path 
		// The full path's root is c:\ on Windows and the file-system root elsewhere.
		private string _Path = System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath("c:\\"));

		///<summary>Indicates path in which to search.</summary>
		[DefaultValue(@"c:\")]
		public string Path
		{
			get {return _Path;}
			set {_Path = value;}
		}

		// IncludeSubDirs 
		private bool _IncludeSubDirs=false;

		///<summary>This property sets search files in subdirectories.</summary>
		[Description("Find files in subdirectories.")]
		[DefaultValue(false)]
		public bool IncludeSubDirs
		{
			get {return _IncludeSubDirs;}
			set {_IncludeSubDirs = value;}
		}

		// Start 
		private bool _IsStopped=true;

		///<summary>Get value is search stoped. </summary>
		public bool IsStopped
		{
			get {return _IsStopped;}
		}
		
		
		///<summary>Starts search.</summary>
		public void Start() 
		{ 
			// The flag is set before Started so a Stop from a Started handler is cancelled by the
			// reset that follows.
			_IsStopped = true; 

			OnStarted(EventArgs.Empty);

			this._IsStopped = false; 

			// Runs on the calling thread; the search is synchronous and returns only after all
			// folders have been walked. A search that an error ends is stopped all the same.
			try
			{
				SearchPath(this._Path, _Mask);
			}
			finally
			{
				this._IsStopped = true; 
			
				OnStopped(EventArgs.Empty);
			}
		} 
		
		/// <summary>
		/// Initializes a new instance of the FileFind class.
		/// </summary>
		public FileFind() 
		{ 
		} 

		///<summary>Find file in path.</summary>
		protected void SearchPath(string path, string mask) 
		{ 
			string[] fileNames = Directory.GetFiles(path, mask); 

			foreach (string fileName in fileNames) 
			{ 
				// Pumps messages so the UI stays responsive and a Stop click can be handled during
				// the search.
				Application.DoEvents(); 

				if (_IsStopped)
					return; 
				
				OnFileFinded(new FileFindedEventArgs(fileName)); 
			} 

			if (!_IncludeSubDirs) 
				return; 

			string[] directoryNames = Directory.GetDirectories(path); 

			foreach (string directoryName in directoryNames) 
			{ 
				Application.DoEvents();
			
				// Stopping inside a subfolder also ends the outer loops, since every level checks
				// the same flag.
				if (_IsStopped) 
					break;
				
				OnChangeDirectory(new FileFindedEventArgs(directoryName)); 
				
				// The recursion goes as deep as the folder tree, and errors from GetFiles or
				// GetDirectories, such as access denied, end the whole search.
				SearchPath(directoryName, mask); 
			} 
     
		} 
   } 
} 
