using System;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Dalretro.Audio
{
	/// <summary>
	/// This window is a part of the Mixer class for sending notification messages.
	/// The class inherits from NativeWindow, and implements IDisposable Interface.
	/// </summary>
	internal class MixerWindow: NativeWindow, IDisposable
	{
		#region Construction / Finalization
		//Конструктор
		public MixerWindow()
		{
			// Creates an invisible message-only style window whose handle receives the mixer
			// callback messages.
			CreateParams p = new CreateParams();
			CreateHandle(p);
		}
		//Dispose()
		public void Dispose()
		{
			// Handle is checked so Dispose can be called twice without destroying a handle that is
			// already gone.
			if (this.Handle!=IntPtr.Zero)
				this.DestroyHandle();
		}

		#endregion Construction / Finalization

		#region Events
		public event Mixer.ControlChangeEventHandler ControlChange;
		#endregion Events

		#region Event Handler
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				// For a control change message WParam holds the mixer handle and LParam the
				// control identifier, both passed on to subscribers.
				case (int)WinApi.MmIo.Mixm_ControlChange:
					OnControlChange((int)m.WParam, (int)m.LParam);
					break;
				// Line change messages are taken but raise no event.
				case (int)WinApi.MmIo.Mixm_LineChange:
					break;
			}
			// The base procedure still runs for every message so default window handling is kept.
			base.WndProc(ref m);
		}
		#endregion Event Handler

		#region Methods
		//OnControlChange
		protected virtual void OnControlChange(int mixerID, int controlID)
		{
			if (ControlChange!=null) ControlChange(this,new ControlChangeEventArgs(mixerID,controlID));
		}
		#endregion Methods
	}
}
