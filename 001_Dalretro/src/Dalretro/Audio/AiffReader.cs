using System;
using System.IO;
using About;
using Strings;

namespace Dalretro.Audio
{
	#region AiffReader
	/// <summary>
	/// Interface methods to read .Aiff file
	/// </summary>
	[CLSCompliant(true)]
	public class AiffReader : AudioReader
	{
		private const short PcmFormatTag = 1;
		private const short ALawFormatTag = 6;
		private const short MuLawFormatTag = 7;
		private const short ImaAdpcmFormatTag = 17;
		private const short Gsm610FormatTag = 49;

		//AIFF format data
		IntPtr aiffWaveFormatFormat = IntPtr.Zero;
		int dataBytePosition = 0;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="input">Input stream</param>
		public AiffReader(Stream input)
			: base(input)
		{
		}
		/// <summary>
		/// Returns the count of sample bytes, the data chunk's size less its offset and block size
		/// fields, or -1 when its marker is missing, and records where the sample bytes start.
		/// </summary>
		private int SeekToData()
		{
			//Seek to data

			this.BaseStream.Seek(0, SeekOrigin.Begin);

			bool b = CafUtil.SeekChunk(this, StringTable.Text283());

			if (b)
			{
				uint size = base.ReadUInt32();
				// The sample bytes begin 8 bytes after the size field, past two 32-bit header
				// values.
				dataBytePosition = (int)base.BaseStream.Position + 8;

				// AIFF stores integers big-endian, so values read with little-endian readers are
				// byte-swapped.
				uint len = CafUtil.ReverseBytes(size);

				return (int)len - 8;
			}
			else
				return -1;
		}
		/// <summary>
		/// Retrieves a pointer to a WAVEFORMATEX structure as setting in the audio source
		/// </summary>
		/// <returns>Pointer to a WAVEFORMATEX structure</returns>
		public override IntPtr ReadFormat()
		{
			// The format is built once and cached; later calls do not reread the file.
			if (aiffWaveFormatFormat != IntPtr.Zero)
				return aiffWaveFormatFormat;

			this.BaseStream.Position = 0;

			CafUtil.SeekChunkData(this, StringTable.Text284());
			uint pcmFormId = CafUtil.FourccBytes(StringTable.Text285());
			uint compressedFormId = CafUtil.FourccBytes(StringTable.Text286());
			uint ulFileID = base.ReadUInt32();

			if (ulFileID == pcmFormId)
			{
				uint chunkId = base.ReadUInt32();
				uint chunkSize = base.ReadUInt32();
				ushort numChannels = base.ReadUInt16();
				uint numSampleFrames = base.ReadUInt32();
				ushort sampleSize = base.ReadUInt16();

				ushort channels = CafUtil.ReverseBytes(numChannels);
				ushort bitsPerSample = CafUtil.ReverseBytes(sampleSize);

				byte[] sampleRateBytes = base.ReadBytes(10);
				// AIFF stores the sample rate as an 80-bit extended float.
				int sampleRate = CafUtil.ExtendedToInt(sampleRateBytes);

				aiffWaveFormatFormat = AudioCompressionManager.GetPcmFormat(
					(short)channels,
					(short)bitsPerSample,
					sampleRate);

				return aiffWaveFormatFormat;
			}
			else
				if (ulFileID == compressedFormId)
			{
				if (!CafUtil.ReadFverChunk(this))
					throw new Exception();

				CafUtil.SeekChunkData(this, StringTable.Text287());
				ushort numChannels = base.ReadUInt16();
				uint numSampleFrames = base.ReadUInt32();
				ushort sampleSize = base.ReadUInt16();

				ushort channels = CafUtil.ReverseBytes(numChannels);
				ushort bitsPerSample = CafUtil.ReverseBytes(sampleSize);

				byte[] sampleRateBytes = base.ReadBytes(10);
				int sampleRate = CafUtil.ExtendedToInt(sampleRateBytes);

				uint compressionType = base.ReadUInt32();

				uint pcmTag = CafUtil.FourccBytes(StringTable.Text23());
				uint muLawTag = CafUtil.FourccBytes(StringTable.Text27());
				uint aLawTag = CafUtil.FourccBytes(StringTable.Text25());

				if (compressionType == pcmTag)
				{
					aiffWaveFormatFormat = AudioCompressionManager.GetPcmFormat(
						(short)channels,
						(short)bitsPerSample,
						sampleRate);

					return aiffWaveFormatFormat;
				}
				else
					if (compressionType == muLawTag)
					{
						WaveFormat format = new WaveFormat();
						format.wFormatTag = MuLawFormatTag;
						format.nChannels = (short)channels;
						format.nSamplesPerSec = sampleRate;
						FormatDetails[] fmts = AudioCompressionManager.GetFormatList(format);
						// The first format the codec manager lists for this tag, channel count and
						// rate is used; an empty list throws.
						aiffWaveFormatFormat = fmts[0].FormatHandle;
						return aiffWaveFormatFormat;
					}
					else
						if (compressionType == aLawTag)
					{

						WaveFormat format = new WaveFormat();
						format.wFormatTag = ALawFormatTag;
						format.nChannels = (short)channels;
						format.nSamplesPerSec = sampleRate;
						FormatDetails[] fmts = AudioCompressionManager.GetFormatList(format);
						aiffWaveFormatFormat = fmts[0].FormatHandle;
						return aiffWaveFormatFormat;

					}
					else
						if (compressionType == CafUtil.FourccBytes(StringTable.Text288()))
					{

						WaveFormat format = new WaveFormat();
						format.wFormatTag = Gsm610FormatTag;
						format.nChannels = (short)channels;
						format.nSamplesPerSec = sampleRate;
						FormatDetails[] fmts = AudioCompressionManager.GetFormatList(format);
						aiffWaveFormatFormat = fmts[0].FormatHandle;
						return aiffWaveFormatFormat;

					}
					else
						if (compressionType == CafUtil.FourccBytes(StringTable.Text289()))
					{

						WaveFormat format = new WaveFormat();
						format.wFormatTag = ImaAdpcmFormatTag;
						format.nChannels = (short)channels;
						format.nSamplesPerSec = sampleRate;
						FormatDetails[] fmts = AudioCompressionManager.GetFormatList(format);
						aiffWaveFormatFormat = fmts[0].FormatHandle;
						return aiffWaveFormatFormat;

					}
					else return IntPtr.Zero;
			}
			else return IntPtr.Zero;


		}
		/// <summary>
		/// Retrieves the audio sample data from source
		/// </summary>
		/// <returns>A buffer containing data of audio source</returns>
		public override byte[] ReadData()
		{
			return ReadData(0);
		}
		/// <summary>
		/// Get the duration of audio source in millisecond
		/// </summary>
		/// <returns>the duration of audio source in millisecond</returns>
		public override int GetDurationInMS()
		{
			IntPtr pFormat = ReadFormat();
			WaveFormat format = AudioCompressionManager.GetWaveFormat(pFormat);

			// Duration uses the data chunk size; a missing chunk gives -1 and so a negative or
			// zero duration.
			int ret = this.SeekToData();

			long duration = ret * 1000L / format.nAvgBytesPerSec;
			return (int)duration;
		}
		/// <summary>
		/// Get the length of audio source in bytes
		/// </summary>
		/// <returns>the length of audio source in bytes</returns>
		public override int GetLengthInBytes()
		{
			return this.SeekToData();
		}
		/// <summary>
		/// Retrieves the audio sample data from a source
		/// </summary>
		/// <param name="skipSeconds">Time to skip</param>		
		/// <returns>A buffer containing data of audio source</returns>
		public override byte[] ReadData(int skipSeconds)
		{
			IntPtr pFormat = ReadFormat();
			WaveFormat format = AudioCompressionManager.GetWaveFormat(pFormat);

			int byteCount = skipSeconds * format.nAvgBytesPerSec;

			return ReadDataInBytes(byteCount);
		}

		/// <summary>
		/// Retrieves the audio sample data from a source
		/// </summary>
		/// <param name="skipBytes">Length of data to skip in bytes counting</param>
		/// <returns>A buffer containing data of audio source</returns>
		public override byte[] ReadDataInBytes(int skipBytes)
		{
			int dataLen = GetLengthInBytes() - skipBytes;

			return ReadDataInBytes(skipBytes, dataLen);

		}
		/// <summary>
		/// Retrieves the audio sample data from a source
		/// </summary>
		/// <param name="skipSeconds">Length of data to skip in seconds counting</param>
		/// <param name="readSeconds">Length of data to read in seconds counting</param>
		/// <returns>A buffer containing data of audio source</returns>
		public override byte[] ReadData(int skipSeconds, int readSeconds)
		{
			IntPtr pFormat = ReadFormat();
			WaveFormat format = AudioCompressionManager.GetWaveFormat(pFormat);

			int byteToSkip = skipSeconds * format.nAvgBytesPerSec;
			int dataLen = readSeconds * format.nAvgBytesPerSec;

			return ReadDataInBytes(byteToSkip, dataLen);

		}
		/// <summary>
		/// Retrieves the audio sample data from a source
		/// </summary>
		/// <param name="skipBytes">Length of data to skip in bytes counting</param>
		/// <param name="readBytes">Length of data to read in bytes counting</param>
		/// <returns>A buffer containing data of audio source</returns>
		public override byte[] ReadDataInBytes(int skipBytes, int readBytes)
		{
			if (dataBytePosition == 0)
			{
				this.SeekToData();
			}

			// The read is clamped to what remains in the stream, and a negative request becomes an
			// empty buffer.
			long available = this.BaseStream.Length - ((long)dataBytePosition + skipBytes);
			if (readBytes > available)
				readBytes = (int)Math.Max(0L, available);
			if (readBytes < 0)
				readBytes = 0;

			byte[] bufferByte = new byte[readBytes];

			this.BaseStream.Seek(dataBytePosition + skipBytes, SeekOrigin.Begin);
			base.Read(bufferByte, 0, readBytes);

			if (aiffWaveFormatFormat == IntPtr.Zero)
				this.ReadFormat();

			WaveFormat format = AudioCompressionManager.GetWaveFormat(aiffWaveFormatFormat);


			// 16-bit PCM in AIFF is big-endian, so samples are swapped to the little-endian order
			// the wave format expects.
			if (format.wFormatTag == PcmFormatTag &&
				format.wBitsPerSample == 16)
				CafUtil.ReverseData16(bufferByte);

			return bufferByte;
		}



	}

	#endregion
}
