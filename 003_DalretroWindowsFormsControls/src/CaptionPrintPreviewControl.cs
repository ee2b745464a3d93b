/*
 * Gives a PrintPreviewControl an optional title bar and sizing border, and keeps its caption from
 * moving the control unless Dragable is set. The three style flags are turned into style bits by
 * CreateParams, and changing any of them recreates the handle so those bits are read again.
 * WndProc reads Dragable on each message, so that setter only stores the value.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;

namespace Dalretro.Windows.Forms.Controls
{
	[ToolboxBitmapAttribute(typeof(CaptionPrintPreviewControl), "Bitmap.CaptionPrintPreviewControl.bmp")]
    [CLSCompliant(true)]
    public class CaptionPrintPreviewControl : PrintPreviewControl
	{
		bool				_ShowCaption = false;
		bool				_ToolWindow = false;
		bool				_Sizable = false;
		bool				_Dragable = false;

		public CaptionPrintPreviewControl()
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
					// The small tool-window caption is requested only when a caption is shown at
					// all.
					if ( _ToolWindow )
						baseParams.ExStyle |= WinApi.WS_EX_TOOLWINDOW;
				}

				// Applied on its own, independent of the caption flags; with a caption too, the
				// added bits are 0x00C00000 | 0x00040000 = 0x00C40000.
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
				// Using Handle here creates the window if needed. GetWindowText copies at most 999
				// characters, because the count of 1000 includes the terminator.
				WinApi.GetWindowText(this.Handle, builder, 1000);
				return builder.ToString();
			}
			// NullStr maps null to an empty string before the text is written.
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
					// Recreating the handle makes Windows read CreateParams again. The change
					// check prevents a rebuild when the value is unchanged.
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
		/// When not dragable, the HTCAPTION of a WM_NCLBUTTONDOWN becomes HTCLIENT, so a caption press is treated
		/// as a client press and no move begins.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if ( _Dragable )
				base.WndProc(ref m);
			else
			{
				// The wParam of WM_NCLBUTTONDOWN holds the hit-test code. Only the caption code is
				// replaced, so other non-client presses behave as before.
				if ( m.Msg == WinApi.WM_NCLBUTTONDOWN && m.WParam.ToInt32() == WinApi.HTCAPTION )
					m.WParam = new IntPtr(WinApi.HTCLIENT);

				base.WndProc(ref m);
			}
		}
	}
}
