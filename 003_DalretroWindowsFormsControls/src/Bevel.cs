using System.Drawing;
using System.ComponentModel;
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

	/// <summary>
	/// Draws a sunken or raised box, frame or line on the edges its Shape names.
	/// </summary>
	[System.CLSCompliant(true)]
	[ToolboxBitmapAttribute(typeof(Bevel), "Bitmap.Bevel.bmp")]
	public class Bevel : Control
	{
		Style	_Style = Style.Lowered;
		Shape	_Shape = Shape.Box;

		public Bevel()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		[Description("Specifies whether the bevel looks sunken or raised.")]
		public Style Style
		{
			get => _Style;

			set
			{
				_Style = value;
				this.Invalidate();
			}
		}

		[Description("Specifies which edges of the bevel are drawn.")]
		public Shape Shape
		{
			get => _Shape;

			set
			{
				_Shape = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Box draws a one-pixel edge, dark at the top and left when Lowered and light when Raised;
		/// Frame and the lines draw two-pixel etched or bumped edges.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			bool lowered = _Style == Style.Lowered;
			Pen first = lowered ? SystemPens.ControlDark : SystemPens.ControlLightLight;
			Pen second = lowered ? SystemPens.ControlLightLight : SystemPens.ControlDark;
			int r = this.ClientSize.Width - 1, b = this.ClientSize.Height - 1;

			switch ( _Shape )
			{
				case Shape.Box:
					g.DrawLine(first, 0, 0, r, 0);
					g.DrawLine(first, 0, 0, 0, b);
					g.DrawLine(second, 0, b, r, b);
					g.DrawLine(second, r, 0, r, b);
					break;
				case Shape.Frame:
					g.DrawRectangle(first, 0, 0, r - 1, b - 1);
					g.DrawRectangle(second, 1, 1, r - 1, b - 1);
					break;
				case Shape.TopLine:
					g.DrawLine(first, 0, 0, r, 0);
					g.DrawLine(second, 0, 1, r, 1);
					break;
				case Shape.BottomLine:
					g.DrawLine(first, 0, b - 1, r, b - 1);
					g.DrawLine(second, 0, b, r, b);
					break;
				case Shape.LeftLine:
					g.DrawLine(first, 0, 0, 0, b);
					g.DrawLine(second, 1, 0, 1, b);
					break;
				case Shape.RightLine:
					g.DrawLine(first, r - 1, 0, r - 1, b);
					g.DrawLine(second, r, 0, r, b);
					break;
			}
		}
	}
}
