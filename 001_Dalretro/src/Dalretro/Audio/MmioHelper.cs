using System;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
	/// <summary>
	/// Multimedia input / output. Manipulation functions containing audio data files.
	/// </summary>
	internal class MmioHelper
	{
		//mmioSeek() Flags for lPosition parameter 
		public const int SEEK_SET	=0;	// Seek to an absolute position.
		/// <summary>
		/// Values match the standard C seek origins used by mmioSeek.
		/// </summary>
		public const int SEEK_CUR	=1;	// Seek to the current position plus lPosition.
		public const int SEEK_END	=2;	// Seek. Set the current position to the end of the file plus lPosition.

		//MMIOM_*** Messages for use with installable I/O procedures(Win32) 
		public const int MMIOM_READ		   = 0;
		public const int MMIOM_WRITE	   = 1;
		/// <summary>
		/// Message codes are counted up from MMIOM_READ in the order the native I/O procedure
		/// expects.
		/// </summary>
		public const int MMIOM_SEEK		   = MMIOM_READ + 2; // Indicates a seek request. The wParam parameter specifies the absolute offset to seek to. 
		public const int MMIOM_OPEN		   = MMIOM_READ + 3; // Indicates an open file request. The wParam parameter contains a far pointer to the name of the file to open
		public const int MMIOM_CLOSE	   = MMIOM_READ + 4; // Indicates a close file request.
		public const int MMIOM_WRITEFLUSH = MMIOM_READ + 5; // Indicates a request to flush a buffer containing dirty data that should be written out.

		public const string WinmmDll = "Winmm.dll";	//Windows multimedia library.

		//mmioOpen() and mmioGetInfo () Flags for dwFlags parameter
		public const int MMIO_RWMODE	 = 0x00000003;  /* Mask for the read/write mode. */
		/// <summary>
		/// The access mode is the low two bits and the sharing mode the bits under this mask, so
		/// one flag of each group can be combined.
		/// </summary>
		public const int MMIO_SHAREMODE = 0x00000070;  /* Mask for the sharing mode. */
		public const int MMIO_CREATE	 = 0x00001000;  /* Creates a new file. */
		public const int MMIO_PARSE	 = 0x00000100;  /* Parses the filename into a fully qualified path. */
		public const int MMIO_DELETE	 = 0x00000200;  /* Deletes the file. */
		public const int MMIO_EXIST	 = 0x00004000;  /* Checks whether the file exists. */
		public const int MMIO_ALLOCBUF = 0x00010000;  /* Allocates an I/O buffer using default buffer size. */
		public const int MMIO_GETTEMP	 = 0x00020000;  /* Creates a temporary file name. */
		public const int MMIO_DIRTY	 = 0x10000000;  /* The I/O buffer has been modified. */
		/// <summary>
		/// Reading is the zero value, so it is the mode used when no access bit is set.
		/// </summary>
		public const int MMIO_READ     = 0x00000000;  /* Opens for reading. */
		public const int MMIO_WRITE    = 0x00000001;  /* Opens for writing.  */
		public const int MMIO_READWRITE= 0x00000002;  /* Opens for reading and writing. */
		public const int MMIO_COMPAT   = 0x00000000;  /* Opens with compatibility mode. */
		public const int MMIO_EXCLUSIVE= 0x00000010;  /* Opens with exclusive mode. */
		public const int MMIO_DENYWRITE= 0x00000020;  /* Opens with denies write mode. */
		public const int MMIO_DENYREAD = 0x00000030;  /* Opens with denies read mode. */
		public const int MMIO_DENYNONE = 0x00000040;  /* Opens with deny none sharing mode. */
		/// <summary>
		/// Several flags share 0x10; each belongs to a different function, so their meaning depends
		/// on which call receives them.
		/// </summary>
		public const int MMIO_FHOPEN   = 0x00000010;  /* dwFlags used in mmioClose() */
		public const int MMIO_EMPTYBUF = 0x00000010;  /* mmioFlush() Empties the buffer after writing. */
		public const int MMIO_TOUPPER  = 0x00000010;  /* dwFlags used in mmioStringToFOURCC() */
		public const int MMIO_INSTALLPROC = 0x00010000; /* Install I/O procedure. */
		public const int MMIO_GLOBALPROC  = 0x10000000; /* To install a global procedure. */
		public const int MMIO_REMOVEPROC  = 0x00020000; /* Removes an I/O procedure. */
		public const int MMIO_UNICODEPROC = 0x01000000; /* It has a Unicode signature.It is characteristic of an I/O procedure. */
		public const int MMIO_FINDPROC    = 0x00040000; /* Finds an I/O procedure.*/
		public const int MMIO_FINDCHUNK   = 0x00000010; /* Finds a chunk with the specified ckid in mmioDescend().*/ 
		/// <summary>
		/// Find and create flags share values across mmioDescend and mmioCreateChunk for RIFF and
		/// LIST chunks.
		/// </summary>
		public const int MMIO_FINDRIFF    = 0x00000020; /* Finds a RIFF chunk with the RIFF form type of fccType. */
		public const int MMIO_FINDLIST    = 0x00000040; /* Finds a LIST chunk with the list type specified by fccType.*/
		public const int MMIO_CREATERIFF  = 0x00000020; /* Creates a new RIFF chunk. */
		public const int MMIO_CREATELIST  = 0x00000040; /* Creates a new list chunk.*/


		/// <summary>
		/// Installs or removes a custom I/O procedure.
		/// </summary>
		/// <param name="fccIOProc">FOURCC code identifying the custom I/O procedure to install or remove.</param>
		/// <param name="pIOProc">Specifies the callback function of type MMIOPROC to be installed. If NULL, the I/O procedure identified by the fccIOProc parameter will be removed.</param>
		/// <param name="dwFlags">Flags specifying the action to be performed. This parameter must specify any one of the following mutually exclusive flags: MMIO_INSTALLPROC, MMIO_FINDPROC, or, MMIO_REMOVEPROC. It may also include the MMIO_GLOBALPROC flag.</param>
		/// <returns>Address of the I/O procedure installed, removed or located.</returns>
		[DllImport(WinmmDll, CharSet=CharSet.Ansi)]
		public static extern MMIOProc mmioInstallIOProc(
			UInt32 fccIOProc,
			MMIOProc pIOProc, 
			int dwFlags);


		//typedef MMRESULT  (*LPMMIOPROC) (LPMMIOINFO lpmmioinfo, UINT uMsg, LPARAM lParam1, LPARAM lParam2)
		/// <summary>
		/// MMIOProc is an application-defined callback function that processes unbuffered input or output multimedia file operations for the multimedia I/O functions.
		/// </summary>
		public delegate int MMIOProc(ref MMIOINFO lpmmioinfo, int uMsg, int lParam1, int  lParam2);


		/// <summary>
		/// Multimedia file I/O information structure. The MMIOINFO structure contains data describing the open file. It is used by the multimedia file I/O functions used to retrieve or modify the settings on an open file.
		/// </summary>
		public struct MMIOINFO
		{
			#region Fields
			/// <summary>
			/// Flags specifying how a file was opened. This member can include the following values:
			/// <list type="bullet">
			/// <item><EM>MMIO_DIRTY</EM><BR>The I/O buffer has been modified.</item>
			/// <item><EM>MMIO_READ</EM><BR>The file was opened for reading only.</item>
			/// <item><EM>MMIO_READWRITE</EM><BR>The file was opened for reading and writing.</item>
			/// <item><EM>MMIO_WRITE</EM><BR>The file was opened for writing only.</item>
			/// </list>
			/// </summary>
			public int dwFlags;
			/// <summary>
			/// FOURCC code identifying I/O procedure to use with this file. This member can be NULL if a standard I/O procedure is used.
			/// </summary>
			public UInt32		fccIOProc;
			/// <summary>
			/// Specifies the MMIOProc callback function to use with this file. This member can specify NULL if a standard I/O procedure is used.
			/// </summary>
			public MMIOProc	pIOProc;
			/// <summary>
			/// Extended error value returned by mmioOpen when it fails to open the file.
			/// </summary>
			public UInt32		wErrorRet;
			/// <summary>
			/// Handle to a local I/O procedure.
			/// </summary>
			public int		hTask;
			/// <summary>
			/// Size of the I/O buffer, in bytes. It is zero if the file has no I/O buffer.
			/// </summary>
			public int			cchBuffer;
			/// <summary>
			/// Pointer to the I/O buffer of the file.
			/// </summary>
			public IntPtr			pchBuffer;
			/// <summary>
			/// Pointer to next byte to be read from buffer.
			/// </summary>
			public IntPtr		pchNext;
			/// <summary>
			/// Pointer to the byte past the last location in the buffer that can be read.
			/// </summary>
			public IntPtr		pchEndRead;
			/// <summary>
			/// Pointer to the byte past the last location in the buffer that can be written.
			/// </summary>
			public IntPtr		pchEndWrite;
			/// <summary>
			/// Reserved.
			/// </summary>
			public int			lBufOffset;
			/// <summary>
			/// Current file position, in bytes from the beginning of the file.
			/// </summary>
			public int			lDiskOffset;
			/// <summary>
			/// State information maintained by the I/O procedure.
			/// </summary>
			[ MarshalAs(UnmanagedType.ByValArray,SizeConst=3)]
			public UInt32[]	adwInfo;
			/// <summary>
			/// Reserved. Do not use.
			/// </summary>
			public UInt32 dwReserved1;
			/// <summary>
			/// Reserved. Do not use.
			/// </summary>
			public UInt32 dwReserved2;
			/// <summary>
			/// Handle to the open file.
			/// </summary>
			public int hmmio;
			#endregion Fields


		}


		//mmioDescend() and mmioCreateChunk() data
		/// <summary>
		/// Multimedia file chunk information structure.
		/// </summary>
		/// <remarks>
		/// This structure contains information about a chunk in a RIFF file. 
		/// A RIFF file consists of a sequence of information sections called chunks.
		/// </remarks>
		public struct MMCKINFO	
		{
			#region Fields
			/// <summary>
			/// Chunk ID. If this structure represents a RIFF or LIST chunk, this member is set to either "RIFF" or "LIST". 
			/// Otherwise, it is set to the value to be stored in the chunk's ckID field.
			/// </summary>
			public uint ckid;
			/// <summary>
			/// Chunk size. The size of the chunk data (size of the whole chunk minus 8 bytes for the chunk header). 
			/// When an existing chunk is opened by the mmioDescend function, 
			/// this value specifies the size of data in the chunk. 
			/// When a new chunk is created by the mmioCreateChunk function, the caller must set this value.
			/// </summary>
			public int cksize;
			/// <summary>
			/// RIFF chunk identifier. For RIFF chunks, the form type. For LIST chunks, the list type. For other chunks, this member is NULL.
			/// </summary>
			public uint fccType;
			/// <summary>
			/// The offset of the data portion of the chunk. This value represents the file position after the chunk header has been read or written.
			/// </summary>
			public uint dwDataOffset;
			/// <summary>
			/// Chunk flags. This member can be MMIO_DIRTY if the length of the chunk might have changed.
			/// </summary>
			public uint dwFlags;	

			#endregion Fields
		}


		

		/// <summary>
		/// Opens a file for unbuffered or buffered I/O.
		/// </summary>
		/// <param name="szFilename">Path name of the file to open.</param>
		/// <param name="lpmmioinfo">Structure containing mmio information.</param>
		/// <param name="dwOpenFlags">Flags for the open operation, such as MMIO_READ, MMIO_WRITE, MMIO_READWRITE, MMIO_CREATE, MMIO_ALLOCBUF, MMIO_EXCLUSIVE or MMIO_DENY* sharing flags.</param>
		/// <returns>Handle of the opened file, or 0 if the file cannot be opened. In that case the wErrorRet member of lpmmioinfo holds the error.</returns>
		/// <remarks>
		/// See Also: <see cref="M:MmioHelper.mmioClose"/>
		/// </remarks>
		[DllImport( WinmmDll, CharSet=CharSet.Ansi)]
		public static extern int mmioOpen
			( 
			string szFilename,
			ref MMIOINFO lpmmioinfo, 
			int dwOpenFlags);


		/// <summary>
		/// Descends into a chunk of a RIFF file opened by using the mmioOpen function.
		/// </summary>
		/// <param name="hmmio">Handle to an open file.</param>
		/// <param name="lpck">MMCKINFO structure that receives information about the chunk.</param>
		/// <param name="lpckParent">MMCKINFO structure for the parent chunk.</param>
		/// <param name="wFlags">Flags to use in locating the chunk. See below.</param><example>uFlags <b>MMIO_FINDCHUNK</b><P>Finds a chunk with the specified chunk identifier.</P></example>
		/// <example>uFlags <b>MMIO_FINDLIST</b><P>Finds a LIST chunk with the list type specified by fccType.</P></example>
		/// <example>uFlags <b>MMIO_FINDRIFF</b><P>Finds a RIFF chunk with the RIFF form type of fccType.</P></example>
		/// <returns>
		/// MMSYSERR_NOERROR if successful, MMIOERR_CHUNKNOTFOUND if the end of the file or parent chunk was reached before the chunk was found.
		/// </returns>
		[DllImport( WinmmDll , CharSet=CharSet.Ansi)]
		public static extern int mmioDescend
			(
			int hmmio,
			ref MMCKINFO lpck, 
			ref MMCKINFO lpckParent, 
			int wFlags);

		/// <summary>
		/// Ascends out of a chunk in a RIFF file descended into with the mmioDescend function or created with the mmioCreateChunk function.
		/// </summary>
		/// <param name="hmmio">Handle to an open file.</param>
		/// <param name="lpck">Address of a structure of type <see cref="T:MmioHelper.MMCKINFO"/>.</param>
		/// <param name="wFlags">Reserved. Must be 0.</param>
		/// <returns>Returns MMSYSERR_NOERROR if successful or an error otherwise.</returns>
		[DllImport(WinmmDll)]
		public static extern int mmioAscend(int hmmio,ref MMCKINFO lpck,int wFlags);

		/// <summary>
		/// Reads a specified number of bytes from a file opened by using the mmioOpen function.
		/// </summary>
		/// <param name="hmmio">Handle to the file to be read.</param>
		/// <param name="pch">Pointer to a buffer to contain the data read from the file.</param>
		/// <param name="cch">Number of bytes to read from the file.</param>
		/// <returns>Number of bytes actually read, 0 at the end of the file, or -1 on an error.</returns>
		[DllImport(WinmmDll)]
		public static extern int mmioRead(int hmmio, IntPtr pch, int cch);

		/// <summary>
		/// Closes a file opened by using the mmioOpen function. 
		/// </summary>
		/// <param name="hmmio">Handle to the opened file.</param>
		/// <param name="wFlags">Options for closing the file. MMIO_FHOPEN keeps the underlying file handle open.</param>
		/// <returns>If successful, it returns 0. Otherwise, it returns an error.</returns>
		/// <remarks>
		/// This function closes the specified file.
		/// </remarks>
		[DllImport( WinmmDll , CharSet=CharSet.Ansi)]
		public static extern int mmioClose(int hmmio, uint wFlags);

		/// <summary>
		/// Converts a null-terminated string to a fourcc code. 
		/// </summary>
		/// <param name="sz">Null-terminated string to convert.</param>
		/// <param name="wFlags">Flags for performing the conversion. To convert all characters to uppercase, set to MMIO_TOUPPER.</param>
		/// <returns>The fourcc code created from the string.</returns>
		[DllImport( WinmmDll)]
		public static extern uint mmioStringToFOURCC(
			string sz, 
			uint wFlags);
	}//class MmioHelper
}
