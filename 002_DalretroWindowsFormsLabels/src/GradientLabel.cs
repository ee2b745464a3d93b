/*
 * Fills the text of a SolidLabel with a linear gradient instead of a solid color. Each property
 * setter stores its value and calls Invalidate, so the next paint runs DrawFace with the new
 * colors or direction. The shadow and highlight passes inherited from SolidLabel stay solid.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dalretro.Windows.Forms.Labels
{
	/// <summary>
	/// GradientLabel Class. Draws the label face with a linear gradient.
	/// </summary>
    [CLSCompliant(true)]
    [System.Drawing.ToolboxBitmap(typeof(GradientLabel),"Bitmap.GradientLabel.bmp")]
    public class GradientLabel : SolidLabel
	{
		private Color _ColorFrom = Color.Navy;
		private Color _ColorTo = Color.Blue;
		private LinearGradientMode _GradientMode = LinearGradientMode.Vertical;
		
		public GradientLabel() : base(){}
		
		[System.ComponentModel.Description("Specified the start color of gradient.")]
		public Color ColorFrom
		{
			get {return _ColorFrom;}
			set 
			{
				_ColorFrom = value;
				Invalidate();	
			}
		}

		[System.ComponentModel.Description("Specified the end color of gradient.")]
		public Color ColorTo
		{
			get {return _ColorTo;}
			set 
			{
				_ColorTo = value;
				Invalidate();
			}
		}
		
		[System.ComponentModel.Description("Specifies gradient mode.")]
		public LinearGradientMode GradientMode
		{
			get {return _GradientMode;}
			set 
			{
				_GradientMode = value;
				Invalidate();
			}
		}

		protected override void DrawFace(Graphics g, Color c, Rectangle r)
		{
			// The passed color c is ignored. The gradient spans the whole face rectangle r, not
			// just the text bounds, so in Vertical mode the top of the control gets ColorFrom and
			// the bottom gets ColorTo, and short text shows only part of the blend.
			LinearGradientBrush brush = new LinearGradientBrush(r, _ColorFrom, _ColorTo, _GradientMode);
			g.DrawString(Text, Font, brush, r);
			brush.Dispose();
		}
	}
}
