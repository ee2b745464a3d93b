/*
 * Couples one recorder, one player and two mixers around a single IAudioReader, so a caller can
 * open a source, play it, record into it and follow level, position and state through
 * PropertyChanged. Open reads the format pointer and sets the chunk size. Playback is a feed loop:
 * the player's open and done events each pull the next chunk from the reader at seriesPosition.
 * Recorded buffers are written back only when the reader also implements IAudioReadWriter. Seeking
 * moves seriesPosition and stores the target time in bookmarkMS, which is added to the player's
 * own clock.
 */
using System;
using System.ComponentModel;
using About;
using Strings;

namespace Dalretro.Audio
{
	public class RecordPlayer : INotifyPropertyChanged
	{
		#region PropertyNames
		/// <summary>
		/// Names of the bindable properties, for callers that subscribe to PropertyChanged.
		/// </summary>
		public const string VolumeScaleProperty = "VolumeScale";

		public const string StateProperty = "State";
		public const string VolumeLevelProperty = "VolumeLevel";
		public const string PositionProperty = "Position";
		public const string DurationProperty = "Duration";

		public const string RecorderLinesProperty = "RecorderLines";
		public const string RecorderLinesIndexProperty = "RecorderLinesIndex";
		public const string RecorderVolumeProperty = "RecorderVolume";

		public const string PlayerVolumeMuteProperty = "PlayerVolumeMute";
		public const string PlayerVolumeProperty = "PlayerVolume";

		public const string BufferSizeInMSProperty = "BufferSizeInMS";

		public const string SilentLevelProperty = "SilentLevel";
		public const string SkipSilentProperty = "SkipSilent";
		#endregion

		#region Fields
		/// <summary>
		/// Each device has its own mixer, so playback and recording controls are reopened
		/// independently when PlayerID or RecorderID changes.
		/// </summary>
		private RecorderEx recorderEx = new RecorderEx();
		private PlayerEx playerEx = new PlayerEx();

		private Mixer mixerRecord = new Mixer();
		private Mixer mixerPlayer = new Mixer();

		/// <summary>
		/// These control references stay null until InitLines finds matching controls; the
		/// accessors below treat null as no control instead of failing.
		/// </summary>
		private MixerMuteControl playerVolumeMute;
		private MixerIntControl playerVolume;

		private MixerListControl recorderLines;//select record source
		private MixerIntControl recorderVolume;

		private int bufferSizeInMS = Constants.DefaultBufferSizeInMS;

		/// <summary>
		/// Peak sample threshold: with skipSilent on, recorded buffers whose peak is at or below
		/// this value are not written.
		/// </summary>
		private int silentLevel = 1000;
		private bool skipSilent = false;


		/// <summary>
		/// When positive, each played or recorded buffer is also recalculated into volumeData with
		/// this length; zero leaves volumeData as it was.
		/// </summary>
		private int volumeDataLength = 0;
		/// <summary>
		/// Peak of the most recent buffer, exposed as VolumeLevel.
		/// </summary>
		private int volumeDataPosition = 0;
		/// <summary>
		/// Current position in ms, clamped to Duration by SetPosition.
		/// </summary>
		private int position = 0;//in ms
		/// <summary>
		/// seriesLength is the byte size of each chunk fed to the player, set from 3000 ms in Open;
		/// seriesPosition is the byte offset of the next chunk.
		/// </summary>
		private int seriesLength = 0;
		private int seriesPosition = 0;
		/// <summary>
		/// -1 means append recorded data; any other value is the insertion point in ms, advanced
		/// after each written buffer.
		/// </summary>
		private int recordPositionMS = -1;
		/// <summary>
		/// Offset in ms added to the player's own clock, because after a seek the player counts
		/// from zero at seriesPosition.
		/// </summary>
		private int bookmarkMS = 0;
		private short[] volumeData = null;
		private WriteMode mode = WriteMode.Overwrite;

		private DeviceState deviceState = DeviceState.Closed;

		/// <summary>
		/// Native format pointer of the open source, used for every ms/byte conversion and for
		/// opening both devices.
		/// </summary>
		private IntPtr propertyDataPtr;
		private IAudioReader audioReader;

		#endregion

		#region Properties

		public int VolumeScale
		{
			get
			{
				return playerEx.VolumeScale;
			}
			set
			{
				playerEx.VolumeScale = value;
			}
		}
		public int SilentLevel
		{
			get
			{
				return silentLevel;
			}
			set
			{
				silentLevel = value;
			}
		}
		public bool SkipSilent
		{
			get
			{
				return skipSilent;
			}
			set
			{
				skipSilent = value;
			}
		}
		/// <summary>
		/// destination line
		/// </summary>
		public int RecorderVolume
		{
			get
			{
				return GetValue(recorderVolume);
			}
			set
			{
				SetValue(recorderVolume, value);
			}
		}

		public bool CanRecord
		{
			get
			{
				return (audioReader as IAudioReadWriter != null);
			}
		}

		/// <summary>
		/// destination line
		/// </summary>
		public int PlayerVolume
		{
			get
			{
				return GetValue(playerVolume);
			}
			set
			{
				SetValue(playerVolume, value);
			}
		}

		/// <summary>
		/// Both helpers make a missing mixer control harmless: reads give 0 and writes are ignored.
		/// </summary>
		private static void SetValue(MixerIntControl ctrl, int value)
		{
			if (ctrl != null)
				ctrl.Value = value;
		}
		private static int GetValue(MixerIntControl ctrl)
		{
			return ctrl != null ? ctrl.Value : 0;
		}
		/// <summary>
		/// destination line
		/// </summary>
		public bool PlayerVolumeMute
		{
			get
			{
				// Any nonzero control value counts as muted.
				return playerVolumeMute != null ? !(playerVolumeMute.Value == 0) : false;
			}
			set
			{
				if (playerVolumeMute != null)
					playerVolumeMute.Value = value ? 1 : 0;
			}
		}

		public MixerLine[] RecorderLines
		{

			// Without a list control callers get an empty array and index -1 rather than null.
			get { return recorderLines != null ? recorderLines.Lines : new MixerLine[0]; }
		}
		public int RecorderLinesIndex
		{
			get { return recorderLines != null ? recorderLines.Value : -1; }
			set
			{
				if (recorderLines != null)
					recorderLines.Value = value;
			}
		}

		public int PlayerID
		{
			get { return playerEx.PlayerID; }
			set
			{
				// The player id is set first because the mixer number is looked up from it;
				// assigning MixerNo closes any earlier mixer handle and change window.
				playerEx.PlayerID = value;
				mixerPlayer.MixerNo = playerEx.GetMixerNo();
				// If a MixerException escapes, the playback controls are dropped and their
				// properties notified.
				try
				{
					DestinationLine playerLine = mixerPlayer.GetDestination(Mixer.Playback);

					InitLines(playerLine, false);
				}
				catch (MixerException)
				{
					playerVolumeMute = null;
					playerVolume = null;
					OnPropertyChanged(StringTable.Text43());
					OnPropertyChanged(StringTable.Text44());
				}
			}
		}

		/// <summary>
		/// Keeps references to the controls of a destination line that the volume, mute and line
		/// properties use; a null line clears that side's references. If several controls of one
		/// kind exist, the last one in the array wins.
		/// </summary>
		private void InitLines(DestinationLine playerLine, bool isRecordLine)
		{
			if (playerLine == null)
			{
				if (isRecordLine)
				{
					recorderVolume = null;
					OnPropertyChanged(StringTable.Text45());
				}
				else
				{
					playerVolumeMute = null;
					OnPropertyChanged(StringTable.Text43());
					playerVolume = null;
					OnPropertyChanged(StringTable.Text44());
				}
				return;
			}

			MixerControl[] ctrls = playerLine.Controls;

			for (int i = 0; i < ctrls.Length; i++)
			{
				MixerControl c = ctrls[i];

				MixerListControl slCtrl = c as MixerListControl;

				// A list control becomes the record-source selector whichever side is scanned;
				// OnRecorderLines then picks the volume control of the selected source.
				if (slCtrl != null)
				{
					recorderLines = slCtrl;
					OnRecorderLines();
					OnPropertyChanged(StringTable.Text46());
					OnPropertyChanged(StringTable.Text47());
				}
				else
				{
					MixerMuteControl muteCtrl = c as MixerMuteControl;
					// Mute controls are only kept on the playback side.
					if (!isRecordLine && muteCtrl != null)
					{
						playerVolumeMute = muteCtrl;
						OnPropertyChanged(StringTable.Text43());
					}
					else
					{
						MixerIntControl intCtrl = c as MixerIntControl;
						if (intCtrl != null)
						{
							if (isRecordLine)
							{
								recorderVolume = intCtrl;
								OnPropertyChanged(StringTable.Text45());
							}
							else
							{
								playerVolume = intCtrl;
								OnPropertyChanged(StringTable.Text44());
							}

						}
					}
				}
			}
		}
		public int RecorderID
		{
			get { return recorderEx.RecorderID; }
			set
			{
				// Same order as PlayerID, but without a catch around the line lookup.
				recorderEx.RecorderID = value;
				mixerRecord.MixerNo = recorderEx.GetMixerNo();


				DestinationLine recordLine = mixerRecord.GetDestination(Mixer.Recording);

				InitLines(recordLine, true);
			}
		}

		public int BufferSizeInMS
		{
			get { return bufferSizeInMS; }
			set { SetBufferSizeInMS(value); }
		}

		private void SetBufferSizeInMS(int bufferSizeInMS)
		{
			// Only forwards to the devices when the value actually changes.
			if (this.bufferSizeInMS != bufferSizeInMS)
			{
				this.bufferSizeInMS = bufferSizeInMS;
				playerEx.BufferSizeInMS = bufferSizeInMS;
				recorderEx.BufferSizeInMS = bufferSizeInMS;
			}
		}

		#endregion

		#region Constructors
		public RecordPlayer()
		{
			// All state, position and level changes are driven by these device and mixer events.
			recorderEx.Open += RecorderOpenHandler;
			recorderEx.Data += RecordDoneHandler;
			recorderEx.Close += RecorderCloseHandler;

			playerEx.Open += PlayerOpenHandler;
			playerEx.Done += PlayDoneHandler;
			playerEx.Close += PlayerCloseHandler;

			mixerPlayer.ControlChange += MixerPlayerControlChangeHandler;
			mixerRecord.ControlChange += MixerRecordControlChangeHandler;
		}
		#endregion

		#region Methods

		#region Mixer

		private void MixerRecordControlChangeHandler(object sender, ControlChangeEventArgs e)
		{
			// Both the control id and the mixer id must match the stored control; a change of the
			// source selector also re-resolves recorderVolume for the newly selected line.
			if (recorderLines != null && e.ControlID == recorderLines.ControlID && e.MixerID == recorderLines.MixerID)
			{
				OnRecorderLines();
				OnPropertyChanged(StringTable.Text47());
			}
			else
				if (recorderVolume != null && e.ControlID == recorderVolume.ControlID && e.MixerID == recorderVolume.MixerID)
			{
				OnPropertyChanged(StringTable.Text45());
			}
		}
		private void OnRecorderLines()
		{
			// Precondition: recorderLines.Value is a valid index into Lines. The selected line's
			// id is searched among the sources of the list's destination line; that source's int
			// controls become recorderVolume, the last one winning, and the search stops at the
			// first match.
			int recorderLineID = recorderLines.Lines[recorderLines.Value].MixerLineID;

			MixerLine[] lines = ((DestinationLine)recorderLines.MixerLine).Sources;

			int c = 0;

			for (int i = 0; i < lines.Length; i++)
			{
				MixerLine l = lines[i];
				if (l.MixerLineID == recorderLineID)
				{
					MixerControl[] ctrls = lines[i].Controls;

					for (int k = 0; k < ctrls.Length; k++)
					{
						MixerControl ctrl = ctrls[k];
						MixerIntControl intCtrl = ctrl as MixerIntControl;
						if (intCtrl != null)
							recorderVolume = intCtrl;
						else
							c++;
					}
					return;
				}
			}
		}

		private void MixerPlayerControlChangeHandler(object sender, ControlChangeEventArgs e)
		{
			if (playerVolumeMute != null && e.ControlID == playerVolumeMute.ControlID && e.MixerID == playerVolumeMute.MixerID)
			{
				OnPropertyChanged(StringTable.Text43());
			}
			else
				if (playerVolume != null && e.ControlID == playerVolume.ControlID && e.MixerID == playerVolume.MixerID)
			{
				OnPropertyChanged(StringTable.Text44());
			}
		}
		#endregion

		#region Play and record control

		private void PlayerCloseHandler(object sender, EventArgs e)
		{
			// Only falls back to Stopped when no recording is running and the player is not in the
			// Opened state, so closing the player while recording does not override the recorder's
			// state.
			if (recorderEx.State != DeviceState.InProgress && playerEx.State != DeviceState.Opened)
			{
				volumeDataPosition = 0;
				volumeData = null;
				OnPropertyChanged(StringTable.Text48());

				SetState(DeviceState.Stopped);
			}
		}

		private void Reset()
		{
		}

		private void PlayDoneHandler(object sender, DoneEventArgs e)
		{
			// Each finished buffer reads and queues the next chunk, which keeps playback going.
			PlayNextSampleData();
			short[] data = AudioCompressionManager.RecalculateData(playerEx.Format, e.Data, -1);
			
			// The peak of the decoded samples becomes VolumeLevel.
			volumeDataPosition = GetValue(data);

			if (volumeDataLength > 0)
				volumeData = AudioCompressionManager.RecalculateData(playerEx.Format, e.Data, volumeDataLength);

			OnPropertyChanged(StringTable.Text48());
			// Example: after Play(5000) the player counts from zero, so a device position of 1200
			// ms gives 6200 ms. A result of zero or less leaves the position unchanged.
			int songPositionInSeconds = (int)(playerEx.GetPosition(TimeFormat.Milliseconds) + bookmarkMS);

			if (songPositionInSeconds > 0)
				SetPosition(songPositionInSeconds);

			// The last buffer closes the player, and PlayerCloseHandler then sets Stopped.
			if (e.IsEndPlaying)
			{
				playerEx.ClosePlayer();
				Reset();
			}

		}
		private void PlayNextSampleData()
		{
			// Nothing is read once the player is closed or stopped.
			if (playerEx.State == DeviceState.Closed || playerEx.State == DeviceState.Stopped)
				return;

			byte[] soundData = audioReader.ReadDataInBytes(seriesPosition, seriesLength);

			// An empty read ends the feed loop; seriesPosition stays where it is.
			if (soundData.Length == 0)
				return;

			// Advance by what was actually read, which near the end of the source can be less than
			// seriesLength.
			seriesPosition += soundData.Length;

			playerEx.AddData(soundData);

		}

		private void RecorderOpenHandler(object sender, EventArgs e)
		{
			SetState(DeviceState.InProgress);
		}
		private void RecorderCloseHandler(object sender, EventArgs e)
		{
			// Closing the recorder clears the level meter and rewinds the position to 0.
			volumeDataPosition = 0;
			volumeData = null;
			OnPropertyChanged(StringTable.Text48());

			SetState(DeviceState.Stopped);
			SetPosition(0);
		}

		public int VolumeDataLength
		{
			get
			{
				return volumeDataLength;
			}
			set
			{
				volumeDataLength = value;
			}
		}

		public short[] VolumeData
		{
			get { return volumeData; }
		}

		private void RecordDoneHandler(object sender, DataEventArgs e)
		{
			if (CanRecord)
			{
				short[] data = AudioCompressionManager.RecalculateData(recorderEx.Format, e.Data, -1);
		
				volumeDataPosition = GetValue(data);

				if (volumeDataLength > 0)
					volumeData = AudioCompressionManager.RecalculateData(recorderEx.Format, e.Data, volumeDataLength);

				OnPropertyChanged(StringTable.Text48());

				byte[] recordData = e.Data;

				// With skipSilent set, a buffer whose peak is at or below silentLevel still
				// updates the meter but is not written.
				if ((skipSilent && volumeDataPosition <= silentLevel))
					return;

				IAudioReadWriter dataIO = audioReader as IAudioReadWriter;

				if (dataIO != null)
				{
					// Writing changes the data under the player, so an open player is closed
					// first.
					if (playerEx.State != DeviceState.Closed)
						playerEx.ClosePlayer();

					int dataOut;

					// A set recordPositionMS writes at that position in the chosen mode; -1
					// appends through the plain WriteData call.
					if (recordPositionMS > -1)
						dataOut = InsertData(recordData, dataIO);
					else
						dataOut = OverwriteData(recordData, dataIO);

					// The position after a write comes straight from dataOut, so the seek offset
					// is cleared.
					bookmarkMS = 0;

					SetPosition(dataOut);

					OnPropertyChanged(StringTable.Text49());
				}
			}

		}

		private int OverwriteData(byte[] recordData, IAudioReadWriter dataIO)
		{
			dataIO.WriteData(recordData);
			// After an append the position is the new end of the data.
			return Duration;
		}

		private int InsertData(byte[] recordData, IAudioReadWriter dataIO)
		{
			// An insertion point past the end is clamped to the current end.
			if (recordPositionMS > Duration)
				recordPositionMS = Duration;

			int bytePos = Milliseconds2Bytes(propertyDataPtr, recordPositionMS);

			// The returned length is converted back to ms and stored, so the next buffer is
			// written right after this one. Example: at 16000 average bytes per second, 32000
			// bytes give 32000 * 1000 / 16000 = 2000 ms.
			long returnLen = dataIO.WriteData(recordData, bytePos, mode);

			int returnMS = (int)Bytes2MilliSeconds(propertyDataPtr, returnLen);

			recordPositionMS = returnMS;

			return returnMS;
		}

		private long Bytes2MilliSeconds(IntPtr formatPtr, long value)
		{
			WaveFormat format = AudioCompressionManager.GetWaveFormat(formatPtr);

			// value is a long, so value * 1000 is computed in 64 bits before the division.
			long temp = value * 1000 / format.nAvgBytesPerSec;

			return temp;
		}

		private int Milliseconds2Bytes(IntPtr formatPtr, int position)
		{
			return AudioCompressionManager.Milliseconds2Bytes(formatPtr, position);
		}

		private static int GetValue(short[] data)
		{
			// Starting at 0 means an empty buffer or all-negative samples give a peak of 0.
			int result = 0;
			foreach (short i in data)
				result = Math.Max(result, i);
			return result;
		}
		private void PlayerOpenHandler(object sender, EventArgs e)
		{
			// The first chunk is queued as soon as the player opens; done events continue from
			// there.
			PlayNextSampleData();
			SetState(DeviceState.InProgress);
		}

		public DeviceState State
		{
			get { return deviceState; }
		}

		public void Open(IAudioReader readWriter)
		{
			audioReader = readWriter;

			// A source without an audio track leaves state, format and position as they were,
			// although the reader is already stored.
			if (audioReader is DsReader && !((DsReader)audioReader).HasAudio)
				return;
			if (audioReader is AviReader && !((AviReader)audioReader).HasAudio)
				return;

			// MP3 readers supply their format through GetFormat instead of ReadFormat.
			if (audioReader is Mp3ReadWriter)
				propertyDataPtr = ((Mp3ReadWriter)audioReader).GetFormat();
			else
				propertyDataPtr = audioReader.ReadFormat();
			seriesPosition = 0;
			// Playback starts from the first byte and is fed in chunks worth 3000 ms of this
			// format.
			seriesLength = Milliseconds2Bytes(propertyDataPtr, 3000);
			// Recording uses the same format as the opened source.
			recorderEx.Format = propertyDataPtr;

			SetState(DeviceState.Opened);
			
			bookmarkMS = 0;
			SetPosition(0);

			OnPropertyChanged(StringTable.Text49());
		}

		private void SetState(DeviceState state)
		{
			deviceState = state;
			OnPropertyChanged(StringTable.Text50());
		}

		public FormatDetails FormatDetails
		{
			get
			{
				FormatDetails format = AudioCompressionManager.GetFormatDetails(propertyDataPtr, true);

				return format;
			}

		}

		public void Play()
		{


			// A paused player resumes where it stopped; otherwise the player is opened anew and
			// starts at the current seriesPosition, as set by Open, Forward, Backward or
			// Play(int).
			if (playerEx.State == DeviceState.Paused)
			{
				playerEx.ResumePlay();
				SetState(DeviceState.InProgress);
			}
			else
			{
				playerEx.OpenPlayer(propertyDataPtr);
				playerEx.StartPlay();
			}
		}

		public void Record()
		{
			Record(-1);
		}

		public void Record(int positionInMS)
		{
			Record(positionInMS, WriteMode.Overwrite);
		}

		public void Record(int positionInMS, WriteMode mode)
		{
			if (CanRecord)
			{
				this.mode = mode;
				this.recordPositionMS = positionInMS;

				// Both branches start recording; only resuming from pause sets InProgress here,
				// while a fresh start reaches it through RecorderOpenHandler.
				if (recorderEx.State == DeviceState.Paused)
				{
					recorderEx.StartRecord();
					SetState(DeviceState.InProgress);
				}
				else
				{
					recorderEx.StartRecord();
				}
			}
		}

		public void Pause()
		{
			if (deviceState == DeviceState.InProgress)
			{
				// Playback takes priority: an open player is paused, otherwise an active recording
				// is.
				if (playerEx.State != DeviceState.Closed)
				{
					playerEx.PausePlay();
					SetState(DeviceState.Paused);
				}
				else
					if (CanRecord && recorderEx.State == DeviceState.InProgress)
				{
					recorderEx.PauseRecord();
					SetState(DeviceState.Paused);
				}
			}
		}
		/// <summary>
		/// Stop all record and play
		/// </summary>
		public void Stop()
		{
			// The new state arrives through the recorder and player close handlers, not here.
			if (recorderEx.State == DeviceState.InProgress ||
				recorderEx.State == DeviceState.Paused)
				recorderEx.StopRecord();

			if (playerEx.State != DeviceState.Closed)
			{
				playerEx.ClosePlayer();

				Reset();
			}

			bookmarkMS = 0;
		}

		private void SetPosition(int inMilliseconds)
		{
			int temp = Duration;
			// Position never exceeds Duration; reaching it while the player is open closes the
			// player.
			this.position = (inMilliseconds >= temp) ? temp : inMilliseconds;
			OnPropertyChanged(StringTable.Text51());

			if (playerEx.State != DeviceState.Closed && Position == Duration)
			{
				playerEx.ClosePlayer();
				Reset();
			}
		}
		public int Duration
		{
			// Any failure from the reader, including no reader after Close, reads as 0 ms.
			get { try { return audioReader.GetDurationInMS(); } catch { return 0; } }
		}

		public int VolumeLevel
		{
			get { return volumeDataPosition; }
		}
		/// <summary>
		/// Position to control Player, in millisecond
		/// </summary>
		public int Position
		{
			get { return position; }
			set
			{
				// Ignored while closed. Zero or less calls Play() without a position, which
				// resumes or starts at seriesPosition; values at or past Duration are ignored.
				if (State != DeviceState.Closed)
				{
					if (value <= 0)
					{
						Play();
					}
					else if (value < Duration)
					{
						Play(value);
					}
				}
			}
		}
		public void Play(int positionInMS)
		{
			if (positionInMS < Duration)
			{
				// bookmarkMS is set before StartPlay, so the first done event already adds the
				// seek offset.
				seriesPosition = Milliseconds2Bytes(propertyDataPtr, positionInMS);

				if (playerEx.State != DeviceState.Closed)
					playerEx.ClosePlayer();

				playerEx.OpenPlayer(propertyDataPtr);

				bookmarkMS = positionInMS;
				playerEx.StartPlay();
			}
		}

		public void Forward(int ms)
		{
			// Forward and Backward only move the read offset and the position and set Paused; the
			// next Play picks them up. Forward ignores steps that would reach Duration, Backward
			// stops at 0.
			int newPosition = position + ms;
			if (newPosition < Duration)
			{
				seriesPosition = Milliseconds2Bytes(propertyDataPtr, newPosition);

				bookmarkMS = newPosition;

				SetPosition(newPosition);

				SetState(DeviceState.Paused);
			}
		}

		public void Backward(int ms)
		{
			int newPosition = position - ms;
			newPosition = newPosition > 0 ? newPosition : 0;

			seriesPosition = Milliseconds2Bytes(propertyDataPtr, newPosition);

			bookmarkMS = newPosition;

			SetPosition(newPosition);

			SetState(DeviceState.Paused);
		}
		/// <summary>
		/// Close reader
		/// </summary>
		public void Close()
		{
			// After Close, Duration reads 0 and Open must be called again before playing or
			// recording.
			audioReader.Close();
			audioReader = null;
			SetState(DeviceState.Closed);
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
		#endregion
	}
}
