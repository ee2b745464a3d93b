/*
 * Serves audio from a stream that has no header, using a caller-given format pointer for every
 * size and time calculation. The read methods turn seconds into bytes and all end in the clamped
 * byte read.
 */
using System;
using System.IO;

namespace Dalretro.Audio
{
	/// <summary>
	/// Reads audio data from a headerless stream in the format it is given.
	/// </summary>
	[CLSCompliant(true)]
	public class RawReader : AudioReader
	{
		private IntPtr format;

		public RawReader(Stream input, IntPtr format) : base(input)
		{
			this.format = format;
		}

		public override IntPtr ReadFormat()
		{
			return format;
		}

		public override int GetLengthInBytes()
		{
			return (int)BaseStream.Length;
		}

		public override int GetDurationInMS()
		{
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(format);
			// Length times 1000 over bytes per second, e.g. 8000 bytes of 16-bit mono at 8000 Hz
			// (16000 bytes per second) give 500 ms.
			return (int)(GetLengthInBytes() * 1000L / wf.nAvgBytesPerSec);
		}

		public override byte[] ReadData()
		{
			return ReadDataInBytes(0);
		}

		public override byte[] ReadData(int skipSeconds)
		{
			return ReadDataInBytes(AudioCompressionManager.Seconds2Bytes(AudioCompressionManager.GetWaveFormat(format), skipSeconds));
		}

		public override byte[] ReadData(int skipSeconds, int readSeconds)
		{
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(format);
			return ReadDataInBytes(AudioCompressionManager.Seconds2Bytes(wf, skipSeconds), AudioCompressionManager.Seconds2Bytes(wf, readSeconds));
		}

		public override byte[] ReadDataInBytes(int skipBytes)
		{
			return ReadDataInBytes(skipBytes, GetLengthInBytes() - skipBytes);
		}

		public override byte[] ReadDataInBytes(int skipBytes, int readBytes)
		{
			// The read is clamped to what the stream holds after the skip.
			long available = BaseStream.Length - skipBytes;
			// A skip past the end makes available negative, so readBytes becomes 0 and an empty
			// array comes back.
			if (readBytes > available)
				readBytes = (int)Math.Max(0L, available);
			if (readBytes <= 0)
				return new byte[0];
			// skipBytes counts from the start of the stream, not from the current position.
			BaseStream.Seek(skipBytes, SeekOrigin.Begin);
			return ReadBytes(readBytes);
		}
	}
}
