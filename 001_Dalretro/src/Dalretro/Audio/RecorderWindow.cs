using System;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Dalretro.Audio
{
	/// <summary>
	/// This window is a part of the AudioRecorder class for sending notification messages.
	/// The class inherits from NativeWindow, and implements IDisposable Interface.
	/// </summary>
	internal class RecorderWindow: NativeWindow, IDisposable
	{
		#region Event Handler
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				case (int)WinApi.MmIo.WimOpen: //Opened
					OnOpen();
					break;
				case (int)WinApi.MmIo.WimClose: //Closed
					OnClose();
					break;
				case (int)WinApi.MmIo.WimData:
					OnData(m.LParam);
					break;
			}

			// Every message, handled or not, is still passed to the base window procedure.
			base.WndProc(ref m);
		}
		#endregion Event Handler

		#region Methods
		protected virtual void OnOpen()
		{
			if (Open!=null) Open(this,System.EventArgs.Empty);
		}
		
		protected virtual void OnClose()
		{
			if (Close !=null) Close(this,System.EventArgs.Empty);
		}

		protected virtual void OnData(IntPtr headerPtr)
		{
			// LParam holds the header of the filled recording buffer; subscribers own reading and
			// requeueing it.
			if (Data!=null) Data(this,headerPtr);
		}

		#endregion Methods

		#region Construction / Finalization
		//Конструктор
		internal RecorderWindow()
		{
			// The handle created here receives the input device's notifications.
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
		public event WinApi.HeaderEventHandler Data;//Data
		#endregion Events

	}
}
