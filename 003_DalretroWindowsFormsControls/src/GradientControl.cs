/*
 * Fills its client area with a linear gradient from ForeColor to BackColor, running in the
 * direction Mode names.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Dalretro.Windows.Forms.Controls
{
    [CLSCompliant(true)]
    [ToolboxBitmapAttribute(typeof(GradientControl), "Bitmap.GradientControl.bmp")]
    public class GradientControl : Control
	{
		LinearGradientMode		_Mode = LinearGradientMode.Horizontal;

		public GradientControl()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		[Description("Specifies gradient mode.")]
		public LinearGradientMode Mode
		{
			get => _Mode;

			set {
					_Mode = value;
					this.Invalidate();
				}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// A new brush is built on each paint because it is sized to the current
			// ClientRectangle; ResizeRedraw makes a resize repaint with the new bounds.
			LinearGradientBrush	brush = new LinearGradientBrush(
				this.ClientRectangle, 
				this.ForeColor, 
				this.BackColor, 
				_Mode);

			pe.Graphics.FillRectangle(brush, this.ClientRectangle);
		}
	}
}
