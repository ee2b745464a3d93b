using System.Windows.Forms;
using System.ComponentModel.Design;

namespace Dalretro.Windows.Forms.Controls
{
	/// <summary>
	/// Whether a bevel looks sunken or raised.
	/// </summary>
	public enum Style 
	{ 
		Lowered, 
		
		Raised
	}

	/// <summary>
	/// Which edges of the bevel are drawn.
	/// </summary>
	public enum Shape	
	{ 
		Box, 
		
		BottomLine, 
		
		Frame, 
		
		LeftLine, 
		
		RightLine, 
		
		TopLine 
	}
}
