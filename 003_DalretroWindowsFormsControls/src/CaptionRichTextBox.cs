/*
 * Wraps a RichTextBox with an optional title bar and sizing frame, and can block moving the
 * control by its caption. The ShowCaption, ToolWindow and Sizable setters recreate the handle, so
 * CreateParams can add the matching style bits to the new window. Dragable only changes how
 * WndProc treats caption presses, so that setter only stores the value.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;

namespace Dalretro.Windows.Forms.Controls
{
	[ToolboxBitmapAttribute(typeof(CaptionRichTextBox), "Bitmap.CaptionRichTextBox.bmp")]
    [CLSCompliant(true)]
    public class CaptionRichTextBox : RichTextBox
	{
		bool				_ShowCaption = false;
		bool				_ToolWindow = false;
		bool				_Sizable = false;
		bool				_Dragable = false;

		public CaptionRichTextBox()
		{
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams baseParams = base.CreateParams;

				if ( _ShowCaption )
				{
					baseParams.Style |= WinApi.WS_CAPTION;
					// WS_EX_TOOLWINDOW is added only inside this branch, so a tool-window caption
					// requires ShowCaption to be true.
					if ( _ToolWindow )
						baseParams.ExStyle |= WinApi.WS_EX_TOOLWINDOW;
				}

				// The thick frame is added whether or not a caption is shown. For example, Sizable
				// with no caption adds only 0x00040000.
				if ( _Sizable )
					baseParams.Style |= WinApi.WS_THICKFRAME;

				return baseParams;
			}
		}

		[Description("Specifies Caption text of the control.")]
		public string Caption
		{
			get
			{
				StringBuilder builder = new StringBuilder(1000);
				// Touching Handle creates the window if it has none yet. The 1000-character buffer
				// includes the null, so the caption read is at most 999 characters.
				WinApi.GetWindowText(this.Handle, builder, 1000);
				return builder.ToString();
			}
			// A null value is written as an empty string.
			set => WinApi.SetWindowText(this.Handle, WinApi.NullStr(value));
		}

		[Description("Defines to show caption or not.")]
		public bool ShowCaption
		{
			get => _ShowCaption;

			set
			{
				if ( _ShowCaption != value )
				{
					_ShowCaption = value;
					// Windows only reads styles when a window is created, so the handle is
					// rebuilt. Setting an unchanged value skips the rebuild.
					this.RecreateHandle();
				}
			}
		}

		[Description("Defines if control could change its size at run-time.")]
		public bool Sizable
		{
			get => _Sizable;

			set
			{
				if ( _Sizable != value )
				{
					_Sizable = value;
					this.RecreateHandle();
				}
			}
		}

		[Description("Defines if control has small caption.")]
		public bool ToolWindow
		{
			get => _ToolWindow;

			set
			{
				if ( _ToolWindow != value )
				{
					_ToolWindow = value;
					this.RecreateHandle();
				}
			}
		}

		[Description("Defines if control is dragable at run-time.")]
		public bool Dragable
		{
			get => _Dragable;
			set
			{
				if ( _Dragable != value )
					_Dragable = value;
			}
		}

		/// <summary>
		/// With dragging off, the HTCAPTION of a WM_NCLBUTTONDOWN is passed on as HTCLIENT, so the
		/// caption cannot be used to move the control.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if ( _Dragable )
				base.WndProc(ref m);
			else
			{
				// Other messages and other hit codes go to the base handler unchanged, including
				// presses on a sizing border.
				if ( m.Msg == WinApi.WM_NCLBUTTONDOWN && m.WParam.ToInt32() == WinApi.HTCAPTION )
					m.WParam = new IntPtr(WinApi.HTCLIENT);

				base.WndProc(ref m);
			}
		}
	}
}
