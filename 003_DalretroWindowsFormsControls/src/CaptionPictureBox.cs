/*
 * Adds an optional title bar, a sizing border and a caption-drag guard to a PictureBox.
 * CreateParams turns the ShowCaption, ToolWindow and Sizable flags into window style bits, and
 * their setters recreate the handle so those bits are read again. Dragable needs no new handle
 * because WndProc checks it on each message.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;

namespace Dalretro.Windows.Forms.Controls
{
	[ToolboxBitmapAttribute(typeof(CaptionPictureBox), "Bitmap.CaptionPictureBox.bmp")]
    [CLSCompliant(true)]
    public class CaptionPictureBox : PictureBox
	{
		bool				_ShowCaption = false;
		bool				_ToolWindow = false;
		bool				_Sizable = false;
		bool				_Dragable = false;

		public CaptionPictureBox()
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
					// ToolWindow only takes effect together with ShowCaption, because this
					// extended style is added only inside the caption branch.
					if ( _ToolWindow )
						baseParams.ExStyle |= WinApi.WS_EX_TOOLWINDOW;
				}

				// The sizing frame is added whether or not a caption is shown. For example,
				// Sizable with no caption adds only 0x00040000.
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
				// Accessing Handle forces the window to be created. The buffer holds 1000
				// characters including the null, so a longer caption is cut to 999.
				WinApi.GetWindowText(this.Handle, builder, 1000);
				return builder.ToString();
			}
			// A null caption is passed on as an empty string.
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
					// A style change only applies to a new window, hence RecreateHandle; setting
					// the same value does nothing.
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
		/// With dragging off, the HTCAPTION of a WM_NCLBUTTONDOWN is rewritten to HTCLIENT, so pressing on
		/// the caption does not start a window move.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if ( _Dragable )
				base.WndProc(ref m);
			else
			{
				// Any hit code other than HTCAPTION, and any other message, reaches the base
				// handler untouched.
				if ( m.Msg == WinApi.WM_NCLBUTTONDOWN && m.WParam.ToInt32() == WinApi.HTCAPTION )
					m.WParam = new IntPtr(WinApi.HTCLIENT);

				base.WndProc(ref m);
			}
		}
	}
}
