/*
 * Hidden native window whose handle serves as a target for mixer notifications: message 977
 * becomes a ControlChange event with the mixer id from wParam and the control id from lParam, and
 * every message still reaches the base handler.
 */
namespace About
{
	using System;
	using System.Security.Permissions;
	using System.Windows.Forms;
	using Dalretro.Audio;

	internal class MixerChangeWindow : NativeWindow, IDisposable
	{
		private event Mixer.ControlChangeEventHandler ControlChange;

		public void AddControlChangeHandler(Mixer.ControlChangeEventHandler value)
		{
			ControlChange += value;
		}
		public void RemoveControlChangeHandler(Mixer.ControlChangeEventHandler value)
		{
			ControlChange -= value;
		}
		public MixerChangeWindow()
		{
			CreateParams createParams = new CreateParams();
			// The handle exists from construction until Dispose destroys it.
			base.CreateHandle(createParams);
		}
		public void Dispose()
		{
			if (base.Handle != IntPtr.Zero)
			{
				base.DestroyHandle();
			}
		}
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		protected override void WndProc(ref Message m)
		{
			int msg = m.Msg;
			if (msg != 976)
			{
				if (msg == 977)
				{
					this.OnControlChange(m.WParam.ToInt32(), m.LParam.ToInt32());
				}
			}
			base.WndProc(ref m);
		}
		protected virtual void OnControlChange(int mixerId, int controlId)
		{
			Mixer.ControlChangeEventHandler handler = this.ControlChange;
			if (handler != null)
			{
				handler(this, new ControlChangeEventArgs(mixerId, controlId));
			}
		}
	}
}
