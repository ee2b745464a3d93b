using System;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Dalretro.Audio
{
	/// <summary>
	/// This window is a part of the AudioPlayer class for sending notification messages.
	/// The class inherits from NativeWindow, and implements IDisposable Interface.
	/// </summary>
	internal class PlayerWindow: NativeWindow, IDisposable
	{
		#region Event Handler
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case (int)WinApi.MmIo.WomOpen: //Открыли
					OnOpen();
					break;
				case (int)WinApi.MmIo.WomClose:	//Закрыли
					OnClose();
					break;
				case (int)WinApi.MmIo.WomDone: //Воспроизвдение закончено
					OnDone(m.LParam);
					break;
			}
			base.WndProc(ref m);
		}
		#endregion Event Handler

		#region Methods
		//OnOpen
		protected virtual void OnOpen()
		{
			// Open is raised when the output device reports it was opened.
			if (Open!=null) Open(this, System.EventArgs.Empty);
		}
		//OnClose
		protected virtual void OnClose()
		{
			// Close is raised when the output device reports it was closed.
			if (Close!=null) Close(this, System.EventArgs.Empty);
		}
		//OnDone
		protected virtual void OnDone(IntPtr header)
		{
			// The header pointer from LParam is passed on unchanged so the handler can find and
			// release the finished buffer.
			if (Done!=null) Done(this,header);
		}
		#endregion Methods

		#region Construction / Finalization
		//Конструктор
		internal PlayerWindow()
		{
			// The handle created here is the target for the device's output notifications.
			CreateParams p = new CreateParams();
			CreateHandle(p);
		}
		//Dispose()
		public void Dispose()
		{
			// Checking the handle lets Dispose run more than once.
			if (this.Handle!=IntPtr.Zero)
				this.DestroyHandle();
		}
		#endregion Construction / Finalization

		#region Events
		public event EventHandler Open; //Opened
		public event EventHandler Close;//Closed
		public event WinApi.HeaderEventHandler Done;//Done
		#endregion Events

	}
}
