/*
 * Fills the text of a SolidLabel with a hatch pattern instead of a solid color. Each setter stores
 * its value and calls Invalidate so the next paint picks up the change, while the shadow and
 * highlight passes still come from SolidLabel.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dalretro.Windows.Forms.Labels
{
	/// <summary>
	/// HatchLabel Class. Draws the label face with a hatch pattern.
	/// </summary>
    [CLSCompliant(true)]
    [System.Drawing.ToolboxBitmap(typeof(HatchLabel),"Bitmap.HatchLabel.bmp")]
    public class HatchLabel : SolidLabel
	{
		private Color _ColorFrom = Color.Navy;
		private Color _ColorTo = Color.Blue;
		private HatchStyle _HatchStyle = HatchStyle.BackwardDiagonal ;
		
		public HatchLabel() : base(){}
		
		[System.ComponentModel.Description("Specifies foreground color of the hatch.")]
		public Color ColorFrom
		{
			get {return _ColorFrom;}
			set 
			{
				_ColorFrom = value;
				Invalidate();	
			}
		}

		[System.ComponentModel.Description("Specifies background color of the hatch.")]
		public Color ColorTo
		{
			get {return _ColorTo;}
			set 
			{
				_ColorTo = value;
				Invalidate();
			}
		}
		
		[System.ComponentModel.Description("Specifies hatch style.")]
		public HatchStyle HatchStyle
		{
			get {return _HatchStyle;}
			set 
			{
				_HatchStyle = value;
				Invalidate();
			}
		}

		protected override void DrawFace(Graphics g, Color c, Rectangle r)
		{
			// ColorFrom is the pattern's foreground and ColorTo its background. The rectangle only
			// lays out the text and does not size the pattern, and the passed color c is ignored.
			HatchBrush brush = new HatchBrush(_HatchStyle, _ColorFrom, _ColorTo);
			g.DrawString(Text, Font, brush, r);
			brush.Dispose();
		}
	}
}
