using System;
using System.ComponentModel;
using System.Drawing;

using Strings;
using About;

namespace Dalretro.Audio 
{
	/// <summary>
	/// This class provides mixing services for Player and Recorder.
	/// </summary>
	[ToolboxBitmap(typeof(Mixer), "Bitmap.Mixer.bmp")]
	[CLSCompliant(true)]
	public class Mixer : System.ComponentModel.Component
	{
		/// <summary>
		/// Mixer Line type Playback. If you want to use the mixer to control
		/// the Player than you must specify this as the deviceType property.
		/// <seealso cref="PlayerEx.DeviceType">PlayerEx.DeviceType</seealso>
		/// </summary>
		public static readonly int Playback = (int)NativeDefinitions.MixerLineComponentType.DestinationSpeakers;

		/// <summary>
		/// Mixer Line type Recording. If you want to use the mixer to control
		/// the Recorder than you must specify this as the deviceType property.
		/// <seealso cref="RecorderEx.DeviceType">RecorderEx.DeviceType</seealso>
		/// </summary>
		public static readonly int Recording = (int)NativeDefinitions.MixerLineComponentType.DestinationWaveIn;

		/// <summary>
		/// get the default Mixer id.
		/// </summary>
		/// <param name="c">instance of PlayerEx to know the deviceId.</param>
		/// <returns>int</returns>
		internal static int OpenPlayer(PlayerEx c)
		{
			return OpenDevice(c.PlayerID, false);
		}
	
		/// <summary>
		/// get the default Mixer id.
		/// </summary>
		/// <param name="c">instance of RecorderEx to know the deviceId.</param>
		/// <returns>int</returns>
		internal static int OpenRecorder(RecorderEx c)
		{
			return OpenDevice(c.RecorderID, true);
		}
		
		/// <summary>
		/// get the default Mixer id.
		/// </summary>
		/// <param name="deviceId">The recorder or player device id</param>
		/// <param name="recording">if true the deviceId is for recording otherwise for playback</param>
		/// <returns>int</returns>
		internal static int OpenDevice(int deviceId, bool recording)
		{
			// hStream and hMixer start at zero so the finally block closes only the handles that
			// were actually opened; a failure partway through leaves the rest at zero.
			int hStream = 0;
			int hMixer = 0;
			WaveFormat wf;
			FormatDetails[] fd;
			IntPtr pFormat;
			int flag;
			
			try
			{
				//describe a simple pcm format
				wf = new WaveFormat();
				// A format tag of 1 is PCM. The 8 kHz, 8-bit mono format exists only so a wave
				// device can be opened, since no audio is ever sent through it.
				wf.wFormatTag = 1;
				wf.nChannels = 1; //mono
				wf.nSamplesPerSec = 8000;
				wf.wBitsPerSample = 8; //resolution
				//get compatible format list
				fd = AudioCompressionManager.GetFormatList(wf);
				
				// With no compatible format no stream can be opened, so -1 is returned to signal
				// that no mixer is available.
				if (fd.Length == 0)
					return -1; //return unavailable mixer id
				
				//get the first format
				pFormat = fd[0].FormatHandle;
				
				
				// A deviceId of -1 opens with flags 0; any other id passes 4 as the open flag.
				flag = (deviceId == -1) ? 0 : 4;
				
				if (recording)
					RecorderEx.CheckResult(NativeDefinitions.WaveInOpen(ref hStream, (uint)deviceId, pFormat, IntPtr.Zero, IntPtr.Zero, flag));
				else
					PlayerEx.CheckResult(NativeDefinitions.WaveOutOpen(ref hStream, (uint)deviceId, pFormat, IntPtr.Zero, IntPtr.Zero, flag));

				// The mixer is opened on the stream handle just created, so the id it reports
				// belongs to the same physical device. The recording and playback branches differ
				// only in the open flag.
				if (recording)
					CheckResult(NativeDefinitions.MixerOpen(ref hMixer, hStream, IntPtr.Zero, IntPtr.Zero, (uint)NativeDefinitions.MixerObjectFlags.HWaveIn));
				else
					CheckResult(NativeDefinitions.MixerOpen(ref hMixer, hStream, IntPtr.Zero, IntPtr.Zero, (uint)NativeDefinitions.MixerObjectFlags.HWaveOut));
				
				// MixerGetId overwrites deviceId, so the value returned is the mixer id rather
				// than the wave device id passed in.
				CheckResult(NativeDefinitions.MixerGetId(hMixer, ref deviceId, NativeDefinitions.MixerObjectFlags.Mixer));
					
				return deviceId;
			}
			finally
			{
				//clean stuff
				if (hMixer != 0)
					NativeDefinitions.MixerClose(hMixer);

				// The stream is closed after the mixer because the mixer was opened from the
				// stream handle.
				if (hStream != 0)
				{
					if (recording)
						NativeDefinitions.WaveInClose(hStream);
					else
						NativeDefinitions.WaveOutClose(hStream);
				}
			}
		}
		
		private int m_nMixerNo = 0;
		private int m_nMixerId = 0;
		
		private MixerChangeWindow m_changeWindow;
		private NativeDefinitions.MixerCaps m_caps;
		
		/// <summary>
		/// Initializes a new instance of the Mixer class.
		/// </summary>
		public Mixer()
		{
			// Setting MixerNo in the constructor reads the device caps and opens the mixer with a
			// change window, so every new instance is bound to device 0.
			MixerNo = 0;
		}

		/// <summary>
		/// Gets the device name associated with this index.
		/// </summary>
		/// <param name="index">mixer index</param>
		/// <returns>string</returns>
		public static string GetMixerName(int index)
		{
			return GetCaps(index).ProductName;
		}

		/// <summary>
		/// Gets the mixer capabilities structure for the device.
		/// <param name="index">mixer index</param>
		/// <returns>MixerCaps</returns>
		/// </summary>
		private static NativeDefinitions.MixerCaps GetCaps(int index)
		{
			NativeDefinitions.MixerCaps caps = new NativeDefinitions.MixerCaps();
			// The result code is ignored, so an invalid index returns a zero-filled caps structure
			// rather than throwing.
			int cano = NativeDefinitions.MixerGetDevCaps((uint)index, ref caps, NativeSizes.MixerCapsSize);
			return caps;
		}
		
		/// <summary>
		/// Gets the number of mixer devices present in the system.
		/// </summary>
		/// <returns>int</returns>
		public static int MixerCount
		{
			get
			{
				return NativeDefinitions.MixerGetNumDevs();
			}
		}
		
		/// <summary>
		/// Gets the mixer id associated with this instance.
		/// </summary>
		/// <returns>int</returns>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MixerID
		{
			get
			{
				return m_nMixerId;
			}
		}
		
		/// <summary>
		/// Gets or sets the device number associated with this instance.
		/// </summary>
		/// <returns>int</returns>
		[DefaultValue(0)]
		public int MixerNo
		{
			get
			{
				return m_nMixerNo;
			}
			
			set
			{
				// Every assignment closes the handle and window of an earlier one, then creates a
				// new change window and opens the mixer again.
				CloseMixer();
				m_nMixerNo = value;
				m_caps = new NativeDefinitions.MixerCaps();
				NativeDefinitions.MixerGetDevCaps((uint)m_nMixerNo, ref m_caps, NativeSizes.MixerCapsSize);
				m_szMixerName = m_caps.ProductName;
				
				m_changeWindow = new MixerChangeWindow();
				m_changeWindow.AddControlChangeHandler(new ControlChangeEventHandler(mixerProc));
				// The change window handle is passed as the callback, so control changes arrive
				// through mixerProc and are raised as ControlChange. The result code is ignored,
				// so m_nMixerId may stay unset if the open fails.
				int cano = NativeDefinitions.MixerOpen(ref m_nMixerId, m_nMixerNo, m_changeWindow.Handle, IntPtr.Zero, 0x80010000u);
			}
		}
		
		private void CloseMixer()
		{
			if (m_changeWindow == null)
				return;
			NativeDefinitions.MixerClose(m_nMixerId);
			m_changeWindow.Dispose();
			m_changeWindow = null;
		}

		/// <summary>
		/// Closes the mixer handle and the change window.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			CloseMixer();
			base.Dispose(disposing);
		}

		private string m_szMixerName;
		/// <summary>
		/// Gets the mixer name associated with this instance.
		/// </summary>
		/// <returns>string</returns>
		public string MixerName
		{
			get
			{
				return m_szMixerName;
			}
		}

		/// <summary>
		/// check for exceptions.
		/// </summary>
		internal static void CheckResult(int result)
		{
			if (result != 0)
				throw new MixerException(result);
		}

		/// <summary>
		/// Gets destination line associated to speakers.
		/// If you want to control audio info out from computer you must
		/// need this method.
		/// For controlling wave input use the Recording line type.
		/// </summary>
		/// <param name="lineType">an integer value of the mixer line type</param>
		/// <returns>DestinationLine</returns>
		public DestinationLine GetDestination(int lineType)
		{
			NativeDefinitions.MixerLineInfo mlout = new NativeDefinitions.MixerLineInfo();
			mlout.Size = NativeSizes.MixerLineSize;
			// The line type (Playback 4, Recording 7) is passed as the component type; query flag
			// 3 asks for the line by that component type.
			mlout.ComponentType = (NativeDefinitions.MixerLineComponentType)lineType;
			
			try
			{
				CheckResult(NativeDefinitions.MixerGetLineInfo((uint)m_nMixerNo, ref mlout, 3u));
				// Lines are queried by device number, but the returned line gets the opened mixer
				// id for its later control calls.
				return new DestinationLine(mlout, m_nMixerId, mlout.Channels, mlout.Connections);
			}
			catch (System.Exception)
			{
				return null;
			}
		}
		
		/// <summary>
		/// delegate for event ControlChange.
		/// </summary>
		public delegate void ControlChangeEventHandler(object sender, ControlChangeEventArgs e);

		private ControlChangeEventHandler m_controlChangeEventHandler = null;
        
		/// <summary>
		/// Occurs when a mixer control is changed.
		/// </summary>
		public event ControlChangeEventHandler ControlChange
		{
			// Lock-free add: the delegate is combined and swapped in with CompareExchange,
			// retrying when another thread changed the field in between.
			add
			{
				ControlChangeEventHandler target = m_controlChangeEventHandler;
				ControlChangeEventHandler compareTarget;
				do
				{
					compareTarget = target;
					ControlChangeEventHandler newTarget = 
						((ControlChangeEventHandler)System.Delegate.Combine(compareTarget, value));
					target = System.Threading.Interlocked.CompareExchange(ref m_controlChangeEventHandler, 
						newTarget, compareTarget);
				}
				while (target != compareTarget);
			}

			// Remove uses the same compare-and-swap loop as add.
			remove
			{
				ControlChangeEventHandler target = m_controlChangeEventHandler;
				ControlChangeEventHandler compareTarget;
				do
				{
					compareTarget = target;
					ControlChangeEventHandler newTarget = 
						((ControlChangeEventHandler)System.Delegate.Remove(compareTarget, value));
					target = System.Threading.Interlocked.CompareExchange(ref m_controlChangeEventHandler, 
						newTarget, compareTarget);
				}
				while (target != compareTarget);
			}
		}

		/// <summary>
		/// Handles the ControlChange event.
		/// </summary>
		protected virtual void OnControlChange(int mixerID, int controlID)
		{
			// A handler removed on another thread between this check and the call can still be
			// invoked once.
			if (m_controlChangeEventHandler != null)
			{
				m_controlChangeEventHandler(this, new ControlChangeEventArgs(mixerID, controlID));
			}
		}
		
		private void mixerProc(object sender, ControlChangeEventArgs e)
		{
			OnControlChange(e.MixerID, e.ControlID);
		}
	}
}
