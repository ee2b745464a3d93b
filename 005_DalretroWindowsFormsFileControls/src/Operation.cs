/*
 * Lists file operation kinds; numbering starts at one, so zero matches none.
 */
namespace Dalretro.Windows.Forms.FileControls
{
	using System.Resources;
	using System.Drawing.Design;

	public enum Operation
	{
		Move = 1,
		Copy = 2,
		Delete = 3,
		Rename = 4
	}
}
