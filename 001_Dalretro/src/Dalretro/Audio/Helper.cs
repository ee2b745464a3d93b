/*
 * Shared constants and helpers for the audio code. Fixed English messages for conversion and
 * format failures sit beside a buffer-size calculation driven by a wave format read from native
 * memory. A group of static fields caches marshaled structure sizes and Type objects so callers do
 * not recompute them on each call. All of these are static, so their values are shared by every
 * user in the process.
 */
using System;

namespace Dalretro.Audio
{
	/// <summary>
	/// Defines some constant values.
	/// </summary>
	internal class Helper
	{
		/// <summary>
		/// Plain message texts; nothing here throws or formats them.
		/// </summary>
		internal const string DataformatisnotMPEGLayer3Error  = "Data format is not 'MPEG Layer-3'";
		internal const string transformError			= "It is not succeeded to transform this data format";
		internal const string CannotfinddataError        		= "Can not find data";
		internal const string InvalidheaderError		    = "Invalid header";
		internal const string InvalidformatError			= "Invalid format";
		internal const string acmFormatSuggestError   = "It is not succeeded to format conversion";
		internal const string acmStreamPrepareHeaderError = "It is not succeeded to prepare the header of the stream";
		internal const string convertError						= "Error convert";
		internal const string convertdoneError				= "Conversion wasn't done";
		internal const string acmStreamOpenError		= "It is not succeeded to open the stream of conversion of data";


		/// <summary>
		/// Calculates the size of the buffer with the specified data format and time.
		/// </summary>
		/// <param name="format">Data format type <see cref="T:Dalretro.Audio.WaveFormat"/>.</param>
		/// <param name="ms">Time interval in milliseconds.</param>
		/// <returns>Size of the buffer in bytes.</returns>
		internal static int GetBufferSizeInMs(IntPtr format, int ms)
		{
			// Example: nAvgBytesPerSec 44100, nBlockAlign 4, ms 33 gives 1455300 / 1000 = 1455,
			// then 1455 / 4 = 363 and 363 * 4 = 1452 bytes.
			int bufsize;
			var wf = AudioCompressionManager.GetWaveFormat(format);
			bufsize = (int)((wf.nAvgBytesPerSec * ms) / (1000));

			// Dividing and then multiplying by nBlockAlign rounds down to whole blocks, so a
			// buffer never ends partway through a block.
			bufsize /= wf.nBlockAlign;
			bufsize *= wf.nBlockAlign;

			// Only MPEG Layer-3 formats get the MinBufferSize floor; other formats may come out
			// smaller, even zero for very short intervals.
			if ((bufsize < NativeConstants.MinBufferSize) && (wf.wFormatTag == WinApi.WaveFormats.Mpeg3))
				bufsize = NativeConstants.MinBufferSize;

			return bufsize;
		}

		//Internal use only
		private static int GetBufferSize(IntPtr format, bool autoSizeBuffer, int bufferSize)
		{
			// A fixed size is returned as given, with no block alignment and no MP3 minimum
			// applied.
			if (!autoSizeBuffer)     //Fixed buffer size
				return bufferSize;

			// Auto size is half a second of audio. For example, 44100 bytes per second with block
			// align 4 gives 22050, which rounds down to 22048 bytes.
			return GetBufferSizeInMs(format, 500); //AutoSize
		}





		//Созданы для быстрого отсчета

		internal static System.Type typeOfMIXERCONTROL = typeof(WinApi.MIXERCONTROL);
		/// <summary>
		/// Marshal.SizeOf runs once, when the class is first initialized.
		/// </summary>
		internal static int SizeOfMIXERCONTROL       = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.MIXERCONTROL));
		internal static int SizeOfMIXERLINECONTROLS  = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.MIXERLINECONTROLS));
		internal static int SizeOfMIXERLINE          = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.MIXERLINE));
		internal static int SizeOfMIXERCAPS          = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.MIXERCAPS));
		internal static int SizeOfMIXERCONTROLDETAILS = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.MIXERCONTROLDETAILS));
		internal static int SizeOfMIXERCONTROLDETAILS_SIGNED  = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.MIXERCONTROLDETAILS_SIGNED));
		internal static System.Type typeOfMIXERCONTROLDETAILS_LISTTEXT = typeof(WinApi.MIXERCONTROLDETAILS_LISTTEXT);
		internal static int SizeOfMIXERCONTROLDETAILS_LISTTEXT = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.MIXERCONTROLDETAILS_LISTTEXT));
		internal static int SizeOfAcmFormatChoose = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.AcmFormatChoose));
		internal static int SizeOfWaveInCaps = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.WaveInCaps));
		internal static int SizeOfWaveOutCaps = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.WaveOutCaps));

		/// <summary>
		/// A mutable static rather than a const, so a change here affects every reader.
		/// </summary>
		internal static int BufferSizeInMS = 100;

		internal static System.Type typeOfWaveFormatEx = typeof(WinApi.WaveFormatEx);
		internal static System.Type typeOfWaveHdr = typeof(WinApi.WaveHdr);
		internal static int SizeOfWaveHdr = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.WaveHdr));

		internal static int SizeOfMmTime = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.MmTime));

		/// <summary>
		/// These three hold the managed wrapper types, while the sizes below come from the WinApi
		/// native structures.
		/// </summary>
		internal static System.Type typeOfFormatTagDetails = typeof(FormatTagDetails);
		internal static System.Type typeOfFormatDetails = typeof(FormatDetails);
		internal static System.Type typeOfDriverDetails = typeof(DriverDetails);
		internal static int SizeOfAcmFormatTagDetails = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.AcmFormatTagDetails));
		internal static int SizeOfAcmFormatDetails = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.AcmFormatDetails));
		internal static int SizeOfAcmDriverDetails = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WinApi.AcmDriverDetails));

	}

}
