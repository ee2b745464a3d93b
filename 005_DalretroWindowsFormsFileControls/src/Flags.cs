/*
 * Defines option bits that combine with bitwise OR, and names an editor type so a designer can
 * edit combined values.
 */
namespace Dalretro.Windows.Forms.FileControls
{
	using System;
	using System.ComponentModel;
	using System.Resources;
	using System.Drawing.Design;

	[Flags()]
	[Editor("Dalretro.Windows.Forms.FileControls.FlagsEnumEditor", typeof(UITypeEditor))]
	public enum Flags
	{
		/// <summary>
		/// Zero, so this is the value when no bit is set.
		/// </summary>
		None = 0,
		MultidestFiles = 0x00000001,
		Silent = 0x00000004,
		RenameOnCollision = 0x00000008,
		NoConfirmation = 0x00000010,
		AllowUndo = 0x00000040,
		FilesOnly = 0x00000080,
		SimpleProgress = 0x00000100,
		NoConfirmMKDir = 0x00000200,
		NoErrorUI = 0x00000400
	}
}
