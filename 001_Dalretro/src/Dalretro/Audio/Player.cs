using System;
using System.ComponentModel;
using System.Text;
using System.IO;
using Strings;
using About;
using System.Drawing;

namespace Dalretro.Audio 
{
	/// <summary>
	/// Implements wave play services (mci), read or write some properties of 
	/// the multimedia device.
	/// </summary>
	[System.Drawing.ToolboxBitmap(typeof(Player), "Bitmap.Player.ico")]
	[System.CLSCompliant(true)]
	public class Player : System.ComponentModel.Component
	{
		string m_szFileName = string.Empty; 
		NativeStreamReader m_waveStream = null;
		
		/// <summary>
		/// Initializes a new instance of the Player class.
		/// </summary>
		public Player()
		{
		}
		
		/// <summary>
		/// Gets or sets file name for playing.
		/// </summary>
		[Description("Gets or sets file name for playing.")]
		public string FileName
		{
			get
			{
				return m_szFileName;
			}

			set
			{
				m_szFileName = value;
			}
		}

		/// <summary>
		/// Suspends playing or recording (does not automatically restart after pausing)
		/// </summary>
		public int Pause()
		{
			// Every command goes to a fixed MCI alias, so all Player instances drive the same
			// device and affect each other.
			return NativeDefinitions.MciSendString(AudioCompressionManager.Pause, null, 0, 0);
		}

		/// <summary>
		/// Closes the previous playback and plays the specified wave data.
		/// </summary>
		public int Play(byte[] waveData)
		{
			//close previous
			int err = Close();
			
			MemoryStream ms = new MemoryStream(waveData);
			// The reader must stay referenced until Close, because the MCI device reads the data
			// through it while playing.
			m_waveStream = new NativeStreamReader(ms);
			
			// Each result code overwrites the previous one, so the return value reports only the
			// final play command.
			err = NativeDefinitions.MciSendString(StringTable.Text52(), null, 0, 0);
			err = NativeDefinitions.MciSendString(AudioCompressionManager.Play, null, 0, 0);
			return err;
		}

		/// <summary>
		/// Closes the previous playback and plays the file specified by FileName.
		/// </summary>
		public int Play()
		{
			//close previous
			int err = Close();
			
			err = NativeDefinitions.MciSendString(StringTable.Text53() + m_szFileName + 
				StringTable.Text54(), null, 0, 0);
			err = NativeDefinitions.MciSendString(AudioCompressionManager.Play, null, 0, 0);
			return err;
		}

		/// <summary>
		/// Stops playing, etc. Must be done before closing or reopening the
		/// device, or after system notification that play or record has been
		/// completed.
		/// </summary>
		/// <returns></returns>
		public int Stop()
		{
			return NativeDefinitions.MciSendString(AudioCompressionManager.Stop, null, 0, 0);
		}
		
		/// <summary>
		/// Stops and Closes the Player.
		/// </summary>
		public int Close()
		{
			int err = NativeDefinitions.MciSendString(AudioCompressionManager.Close, null, 0, 0);
			if (m_waveStream != null)
			{
				m_waveStream.Close();
				// Closing the reader comes after the MCI close so the device no longer reads from
				// it.
				m_waveStream = null; //wait for garbage collection release memory allocated
			}
			return err;
		}

		/// <summary>
		/// Resumes playing.
		/// </summary>
		public int Resume()
		{
			 return NativeDefinitions.MciSendString(AudioCompressionManager.Resume, null, 0, 0);
		}

		/// <summary>
		/// Gets the current device name being used to play.
		/// </summary>
		/// <returns></returns>
		[Description("Gets the current device name being used to play.")]
		public string DeviceName
		{
			get
			{
				int capacity = 128;
				StringBuilder result = new StringBuilder(capacity);
				int err = NativeDefinitions.MciSendString(StringTable.Text55(), result, capacity, 0);
				return result.ToString();
			}
		}

		/// <summary>
		/// Gets or Sets the current speed of the device in frames per second.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or Sets the current speed of the device in frames per second.")]
		public int Speed 
		{
			get
			{
				try
				{
					int capacity = 128;
					StringBuilder result = new StringBuilder(capacity);
					int err = NativeDefinitions.MciSendString(StringTable.Text56(), result, capacity, 0);
					// Parse failures, including an empty reply when nothing is open, are caught
					// and reported as -1.
					return Int32.Parse(result.ToString());
				}
				catch
				{
					return -1;
				}
			}
			set
			{
				int err = NativeDefinitions.MciSendString(StringTable.Text57() + value.ToString(), null, 0, 0);
			}
		}

		/// <summary>
		/// Gets or sets the average volume to the left and right speaker.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets the average volume to the left and right speaker.")]
		public int Volume
		{
			get
			{
				try
				{
					int capacity = 128;
					StringBuilder result = new StringBuilder(capacity);
					int err = NativeDefinitions.MciSendString(StringTable.Text58(), result, capacity, 0);
					return Int32.Parse(result.ToString());
				}
				catch
				{
					return -1;
				}
			}
			set
			{
				int err = NativeDefinitions.MciSendString(StringTable.Text59() + value.ToString(), null, 0, 0);
			}
		}
		
		/// <summary>
		/// Gets or sets the average volume to the left speaker.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets the average volume to the left speaker.")]
		public int LeftVolume
		{
			get
			{
				try
				{
					int capacity = 128;
					StringBuilder result = new StringBuilder(capacity);
					int err = NativeDefinitions.MciSendString(StringTable.Text60(), result, capacity, 0);
					return Int32.Parse(result.ToString());
				}
				catch
				{
					return -1;
				}
			}
			set
			{
				int err = NativeDefinitions.MciSendString(StringTable.Text61() + value, null, 0, 0);
			}
		}

		/// <summary>
		/// Gets or sets the average volume to the right speaker.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets the average volume to the right speaker.")]
		public int RightVolume
		{
			get
			{
				try
				{
					int capacity = 128;
					StringBuilder result = new StringBuilder(capacity);
					int err = NativeDefinitions.MciSendString(StringTable.Text62(), result, capacity, 0);
					return Int32.Parse(result.ToString());
				}
				catch
				{
					return -1;
				}
			}
			set
			{
				int err = NativeDefinitions.MciSendString(StringTable.Text63() + value, null, 0, 0);
			}
		}

		/// <summary>
		/// Gets the current position in milliseconds.
		/// </summary>
		[Description("Gets the current position in milliseconds.")]
		public int PositionInMS
		{
			get
			{
				try
				{
					int capacity = 128;
					StringBuilder result = new StringBuilder(capacity);
					// The first command sets the time format so the status reply is in
					// milliseconds; the order matters.
					int err = NativeDefinitions.MciSendString(StringTable.Text64(), null, 0, 0);
					err = NativeDefinitions.MciSendString(StringTable.Text65(), result, capacity, 0);
					return Int32.Parse(result.ToString());
				}
				catch
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// Changes or resumes playing at specified millisecond position.
		/// If it was playing it continues from new position.
		/// </summary>
		public int ChangePosition(int mS)
		{
			// The playing and stopped cases use different commands, so a stopped device only moves
			// to the new position and does not start playing.
			if (IsPlaying)
			{
				return NativeDefinitions.MciSendString(StringTable.Text66() + mS, null, 0, 0);
			}
			else
			{
				return NativeDefinitions.MciSendString(StringTable.Text67() + mS, null, 0, 0);
			}
		}
		
		/// <summary>
		/// Returns true if playing or false otherwise.
		/// </summary>
		[Description("Returns true if playing or false otherwise.")]
		public bool IsPlaying
		{
			get
			{
				// This compares the status string from a separate MCI query, so it can change
				// between the check and the command that follows.
				return Status == StringTable.Text68();
			}
		}
		
		/// <summary>
		/// Gets current device status.
		/// </summary>
		[Description("Gets current device status.")]
		public string Status
		{
			get
			{
				int capacity = 128;
				StringBuilder result = new StringBuilder(capacity);
				int err = NativeDefinitions.MciSendString(StringTable.Text69(), result, capacity, 0);
				return result.ToString();
			}
		}

		/// <summary>
		/// Closes all IO audio devices which mmsystem protect from two applications using (exclusive)
		/// the same device
		/// </summary>
		public int CloseAudioDevices()
		{
			// This closes all MCI devices opened by the process, not only this player's.
			return NativeDefinitions.MciSendString(AudioCompressionManager.CloseAll, null, 0, 0);
		}

		/// <summary>
		/// Gets audio file duration in milliseconds.
		/// </summary>
		[Description("Gets audio file duration in milliseconds.")]
		public int DurationInMS 
		{
			get
			{
				try
				{
					int capacity = 128;
					StringBuilder result = new StringBuilder(capacity);
					int err = NativeDefinitions.MciSendString(StringTable.Text70(), result, capacity, 0);
					return Int32.Parse(result.ToString());
				}
				catch
				{
					return -1;
				}
			}
		}
		
		/// <summary>
		/// Gets the error message for the specified error code.
		/// </summary>
		/// <returns></returns>
		public static string GetErrorString(int err)
		{
			int capacity = 256;
			StringBuilder result = new StringBuilder(capacity);
			// The length returned is ignored; an unknown code gives whatever text the buffer
			// holds, possibly empty.
			int cb = NativeDefinitions.MciGetErrorString(err, result, capacity);
			return result.ToString();
		}
	}
}
