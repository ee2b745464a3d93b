// Stand-in for the Windows shell's CD-burning COM class (CLSID FBEB8A05-BEEE-4442-804E-409D6C4515E9).
// COM does not exist here: it reports no recordable drive, and Burn does nothing.
using System;
using System.Text;

namespace Dalretro.Windows.Forms.FileControls
{
	internal class CDBurnClass : ICDBurn
	{
		public void GetRecorderDriveLetter(StringBuilder pszDrive, int cch)
		{
			pszDrive.Length = 0;
		}

		public void Burn(IntPtr hwnd)
		{
		}

		public void HasRecordableDrive(ref int pfHasRecorder)
		{
			pfHasRecorder = 0;
		}
	}
}
