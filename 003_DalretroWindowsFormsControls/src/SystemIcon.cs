/*
 * Shows a stock Windows system icon, chosen by Type and stretched over the client area. The setter
 * only invalidates when the value changes. OnPaint maps the enum to a SystemIcons member on each
 * paint, so nothing is cached between paints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Dalretro.Windows.Forms.Controls
{
    [CLSCompliant(true)]
    [ToolboxBitmapAttribute(typeof(SystemIcon), "Bitmap.SystemIcon.bmp")]
    public class SystemIcon : Control
	{
		public enum IconType
		{
			Application, 

			Asterisk, 

			Error,

			Exclamation, 

			Hand, 

			Information, 

			Question, 

			Warning, 

			WinLogo
		}

		IconType _Type = IconType.Application;

		public SystemIcon()
		{
			// Together these styles make the control paint itself into an off-screen buffer and
			// repaint on resize, so a stretched icon is redrawn without flicker.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.UserPaint, true);

			// The default of 32 by 32 matches the standard large icon size, so the icon is not
			// scaled until the control is resized.
			Width = 32;
			Height = 32;
		}

		[Description("Specifies icon type.")]
		public IconType Type
		{
			get => _Type;

			set
			{
				if ( _Type != value )
				{
					_Type = value;
					Invalidate();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Icon icon = null;

			switch(_Type)
			{
				case IconType.Asterisk:
					icon = SystemIcons.Asterisk;
					break;
				case IconType.Error:
					icon = SystemIcons.Error;
					break;
				case IconType.Exclamation:
					icon = SystemIcons.Exclamation;
					break;
				case IconType.Hand:
					icon = SystemIcons.Hand;
					break;
				case IconType.Information:
					icon = SystemIcons.Information;
					break;
				case IconType.Question:
					icon = SystemIcons.Question;
					break;
				case IconType.Warning:
					icon = SystemIcons.Warning;
					break;
				case IconType.WinLogo:
					icon = SystemIcons.WinLogo;
					break;
				// Application and any value outside the enum both end up here, so an integer cast
				// to IconType still draws an icon.
				default:
					icon = SystemIcons.Application;
					break;
			}

			// DrawIcon scales the icon to the full client rectangle, so a non-square control
			// distorts it.
			pe.Graphics.DrawIcon(icon, ClientRectangle);
		}
	}
}
