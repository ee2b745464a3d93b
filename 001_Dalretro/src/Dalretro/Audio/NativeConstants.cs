using System;
using System.Runtime.InteropServices;
using About;

namespace Dalretro.Audio
{
	/// <summary>
	/// Result check and sizes shared by the ACM stream calls.
	/// </summary>
	internal class NativeConstants
	{
		/// <summary>
		/// Checks whether there's an exception.
		/// </summary>
		/// <param name="err">Exception code.</param>
		/// <param name="errStr">Exception text.</param>
		/// <exception cref="AudioException"></exception>
		internal static void CheckResult(int err, string errStr)
		{
			// Any code other than MMSYSERR_NOERROR (0) becomes an AudioException carrying the
			// given text, so callers need no return check.
			if (err == 0)
				return;
			else 
				throw new AudioException(errStr);
		}

		/// <summary>
		/// Byte floor for conversion buffers.
		/// </summary>
		internal static int MinBufferSize = 4000;

		internal static int StreamHeaderSize = Marshal.SizeOf(typeof(NativeDefinitions.AcmStreamHeader));
	}

	/// <summary>
	/// Sizes the audio compression manager reports.
	/// </summary>
	internal class AcmMetrics
	{
		private const int MaxSizeFormat = 50; // ACM_METRIC_MAX_SIZE_FORMAT

		internal static int GetMaxFormatSize()
		{
			int maxsize = 0;
			// Asks the codec manager for the largest format structure any installed codec may
			// fill, so a buffer of this size fits every format.
			NativeDefinitions.AcmMetrics(IntPtr.Zero, MaxSizeFormat, ref maxsize); //Maximum length of data structure WaveFormatEx
			int minsize  = Marshal.SizeOf(typeof(WaveFormat));  // Минимальный размер
			// The reported size is raised to at least the managed WaveFormat size, so marshalling
			// into the buffer never overruns it.
			if (maxsize < minsize)//Может понадобиться минимальный размер
				maxsize = minsize;
			return maxsize;
		}
	}
}
