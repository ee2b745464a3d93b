/*
 * Declares a COM interface identified by its GUID with IUnknown layout, so the methods must stay
 * in vtable order.
 */
namespace Dalretro.Windows.Forms.FileControls
{
	using System;
	using System.Text;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComImport, Guid("3D73A659-E5D0-4D42-AFC0-5121BA425C8D"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ICDBurn
	{
      /// <summary>
      /// Writes the drive into the caller's buffer, whose capacity cch gives.
      /// </summary>
      void GetRecorderDriveLetter([Out,MarshalAs(UnmanagedType.LPWStr)]StringBuilder pszDrive, int cch);	
      void Burn(IntPtr hwnd);
      void HasRecordableDrive(ref int pfHasRecorder);
	}
	
}
