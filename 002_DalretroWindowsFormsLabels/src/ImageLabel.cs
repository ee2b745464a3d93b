using System;
using System.Drawing;

namespace Dalretro.Windows.Forms.Labels
{
	/// <summary>
	/// ImageLabel Class. Draws the label face with the label's image as texture.
	/// </summary>
    [System.Drawing.ToolboxBitmap(typeof(ImageLabel),"Bitmap.ImageLabel.bmp" ) ]
    [CLSCompliant(true)]
    public class ImageLabel : SolidLabel
	{
		public ImageLabel() : base(){}

		protected override void DrawFace(Graphics g, Color c, Rectangle r)
		{
			// Without an image the face falls back to a plain ForeColor fill. With one, the image
			// is tiled through the glyphs.
			if (Image == null)
				base.DrawFace(g, c, r);
			else
				DrawImage(g, r);
		}
		
		protected void DrawImage(Graphics g, Rectangle r)
		{
			using (TextureBrush brush = new TextureBrush(this.Image))
				g.DrawString(Text, Font, brush, r);
		}
	}
}
