/*
 * Fills the text of a SolidLabel with a gradient that runs from the edges of the face rectangle in
 * toward its middle. The setters store the color and call Invalidate, and the shadow and highlight
 * passes are inherited unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dalretro.Windows.Forms.Labels
{
	/// <summary>
	/// PathGradientLabel Class. Draws the label face with a path gradient.
	/// </summary>
	[CLSCompliant(true)]
    [System.Drawing.ToolboxBitmap(typeof(PathGradientLabel),"Bitmap.PathGradientLabel.bmp")]
    public class PathGradientLabel : SolidLabel
	{
		private Color _ColorFrom = Color.Navy;
		private Color _ColorTo = Color.Blue;
		
		public PathGradientLabel() : base(){}
		
		[System.ComponentModel.Description("Specifies start color of the path gradient.")]
		public Color ColorFrom
		{
			get {return _ColorFrom;}
			set 
			{
				_ColorFrom = value;
				Invalidate();	
			}
		}

		[System.ComponentModel.Description("Specifies end color of the path gradient.")]
		public Color ColorTo
		{
			get {return _ColorTo;}
			set 
			{
				_ColorTo = value;
				Invalidate();
			}
		}
		
		protected override void DrawFace(Graphics g, Color c, Rectangle r)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(r);
			PathGradientBrush brush = new PathGradientBrush(path);
			// ColorTo sits at the center, and the single SurroundColors entry applies to every
			// boundary point of the rectangle path, so all edges get ColorFrom. For r = (0, 0,
			// 100, 40) the center is (50, 20); integer division truncates, so a width of 101 also
			// gives 50.
			brush.CenterColor = _ColorTo;
			Color [] clrs = {_ColorFrom};
			brush.SurroundColors = clrs;
			brush.CenterPoint = new Point(r.Left + r.Width / 2, 
                                          r.Top + r.Height / 2);
			
			g.DrawString(Text, Font, brush, r);
			brush.Dispose();
		}
		
	}
}
