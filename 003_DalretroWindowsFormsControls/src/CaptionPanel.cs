/*
 * Gives a Panel an optional Win32 title bar, a sizing border and a way to stop the caption from
 * moving it. ShowCaption, ToolWindow and Sizable feed CreateParams, and each of their setters
 * recreates the handle so the new style bits are applied. Dragable is read by WndProc on each
 * message instead, so changing it needs no new handle.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;

namespace Dalretro.Windows.Forms.Controls
{
	[ToolboxBitmapAttribute(typeof(CaptionPanel), "Bitmap.CaptionPanel.bmp")]
    [CLSCompliant(true)]
    public class CaptionPanel : Panel
	{
		bool				_ShowCaption = false;
		bool				_ToolWindow = false;
		bool				_Sizable = false;
		bool				_Dragable = false;

		public CaptionPanel()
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
					// The tool-window extended style is only added inside the caption branch, so
					// ToolWindow alone has no effect.
					if ( _ToolWindow )
						baseParams.ExStyle |= WinApi.WS_EX_TOOLWINDOW;
				}

				// Sizable does not depend on the caption: with both on, Style gains 0x00C00000 |
				// 0x00040000 = 0x00C40000.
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
				// Reading Handle creates the window if it does not exist yet. The count of 1000
				// includes the terminating null, so at most 999 characters come back.
				WinApi.GetWindowText(this.Handle, builder, 1000);
				return builder.ToString();
			}
			// NullStr turns a null value into an empty string before it reaches SetWindowText.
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
					// Window styles are only read when the window is created, so the handle is
					// rebuilt. The equality test avoids a needless rebuild.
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
		/// When dragging is off, the HTCAPTION of a WM_NCLBUTTONDOWN is passed on as
		/// HTCLIENT. A press on the caption is then handled like a client-area press, so the window
		/// does not move.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if ( _Dragable )
				base.WndProc(ref m);
			else
			{
				// Only a left press on the caption is rewritten; presses on other non-client
				// parts, such as a sizing border, pass through unchanged.
				if ( m.Msg == WinApi.WM_NCLBUTTONDOWN && m.WParam.ToInt32() == WinApi.HTCAPTION )
					m.WParam = new IntPtr(WinApi.HTCLIENT);

				base.WndProc(ref m);
			}
		}
	}
}
