/*
 * Declares an empty internal class with only a constructor.
 */
namespace Dalretro.Windows.Forms.FileControls
{
	internal class FileUtils
	{
		public FileUtils()
		{
		}
	}
}
