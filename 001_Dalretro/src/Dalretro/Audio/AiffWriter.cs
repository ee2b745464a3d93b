using System;
using System.IO;
using System.Text;
using System.ComponentModel;

using Strings;
using About;

namespace Dalretro.Audio 
{
	/// <summary>
	/// Writes AIFF (Audio Interchange File Format) data to the stream.
	/// </summary>
	[Description("Writes AIFF (Audio Interchange File Format) data to the stream.")]
	[System.CLSCompliant(true)]
	public class AiffWriter : AudioWriter
	{
		private IntPtr hFormat;
		private int m_nDataSizePosition;
		private static int m_nSampleCountPosition;
		private int m_nSampleCount = 0;
		/// <summary>
		/// Initializes a new instance of the AiffWriter class.
		/// </summary>
		public AiffWriter(Stream output, IntPtr format) : base(output)
		{
			hFormat = format;
			WaveFormat waveFormat = AudioCompressionManager.GetWaveFormat(hFormat);

			// Only PCM is accepted. AIFF stores samples raw, and ChangeSizeInfo works out frame
			// counts from the bit depth.
			if (waveFormat.wFormatTag != 1)
				throw new System.Exception();

			if (waveFormat.wBitsPerSample != 16 && waveFormat.wBitsPerSample != 8)
				throw new System.Exception();

			// The form chunk size is written as 0 here and patched by ChangeSizeInfo each time
			// data is written.
			CafUtil.WriteChunk32(this, StringTable.Text284(), 0u);  //Chunk size to be determine
			CafUtil.WriteChunk(this, StringTable.Text286());
			CafUtil.WriteFverChunk(this);
			
			WriteCommonChunk(this, waveFormat);
			
			CafUtil.WriteChunk32(this, StringTable.Text283(), 0u);
			// m_nDataSizePosition is the offset of the sound data chunk's size field, 4 bytes
			// before the current position just after its header.
			m_nDataSizePosition = (int)(BaseStream.Position - 4);
			// The 8 zero bytes fill both the offset and the block size fields of the sound data
			// chunk.
			Write((long)0);  //Sound Offset and Block Size
			ChangeSizeInfo(0);
		}
		
		private void ChangeSizeInfo(int addSize)
		{
			Seek(4, SeekOrigin.Begin);
			// The form size counts everything after its 8-byte header: the bytes before the sound
			// data size field, that field, the offset and block size fields and the data. With
			// m_nDataSizePosition 50 and 1000 data bytes it is 50 - 8 + 4 + 8 + 1000 = 1054.
			uint size = (uint)(m_nDataSizePosition + 4 + addSize);
			Write(CafUtil.ReverseBytes(size));
			
			Seek(m_nSampleCountPosition, SeekOrigin.Begin);
			WaveFormat waveFormat = AudioCompressionManager.GetWaveFormat(hFormat);
			// Frame size is bytes per sample times channels, for example 16-bit stereo gives 16 /
			// 8 * 2 = 4 bytes, so 1000 bytes make 250 frames.
			int frameSize = waveFormat.wBitsPerSample / 8 * waveFormat.nChannels;
			uint numSampleFrames = (uint)(frameSize > 0 ? addSize / frameSize : 0);
			Write(CafUtil.ReverseBytes(numSampleFrames));
			
			// The sound data chunk size counts its offset and block size fields and the data.
			Seek(m_nDataSizePosition, SeekOrigin.Begin);
			Write(CafUtil.ReverseBytes((uint)(8 + addSize)));
		}
		
		private static void WriteCommonChunk(BinaryWriter writer, WaveFormat waveFormat)
		{
			ushort numChannels = (ushort)waveFormat.nChannels;
			uint numSampleFrames = 0; //Number of Sample Frames is written later
			ushort sampleSize = (ushort)waveFormat.wBitsPerSample;
			string[] cf = CafUtil.AiffFormats[(int)waveFormat.wFormatTag];
			byte stringLength = (byte)cf[1].Length;
			// The 22 bytes of fixed fields plus the length byte and the name; the 2 extra covers
			// the terminating text appended below.
			uint chunkSize = 22u + stringLength + 2u;

			CafUtil.WriteChunk32(writer, StringTable.Text287(), chunkSize);
			writer.Write(CafUtil.ReverseBytes(numChannels));

			//sample position will be saved later
			m_nSampleCountPosition = (int)writer.BaseStream.Position;
			writer.Write(CafUtil.ReverseBytes(numSampleFrames));

			writer.Write(CafUtil.ReverseBytes(sampleSize));
			uint sampleRate = (uint)waveFormat.nSamplesPerSec;
			writer.Write(CafUtil.UIntToExtended(sampleRate));
			writer.Write(CafUtil.FourccBytes(cf[0])); //AIFF-C
			writer.Write(stringLength);
			byte[] data = System.Text.Encoding.ASCII.GetBytes(cf[1] + StringTable.Text271());
			writer.Write(data);
		}

		/// <summary>
		/// Writes the specified buffer which containing a sound sample.
		/// </summary>
		///<param name="buffer">
		///The byte array contiaining the values of each sample.
		///</param>
		public override void WriteData(byte[] buffer)
		{
			int bytesIn = buffer.Length;
			if (bytesIn == 0)
				return;
			
			base.Seek(0, SeekOrigin.End);
			WaveFormat waveFormat = AudioCompressionManager.GetWaveFormat(hFormat);
			// AIFF stores samples big-endian, so 16-bit data is byte-swapped in place. This
			// changes the caller's buffer.
			if (waveFormat.wFormatTag == 1 && waveFormat.wBitsPerSample == 16) // big endian
			{
				CafUtil.ReverseData16(buffer);
			}
			Write(buffer);
			m_nSampleCount += bytesIn;
			// All size fields are rewritten after every write, so the file stays consistent if
			// writing stops at any point.
			ChangeSizeInfo(m_nSampleCount);
		}
		
		/// <summary>
		/// Is not supported on this class.
		/// </summary>
		/// <param name="position"></param>
		/// <param name="buffer"></param>
		public override long WriteData(byte[] buffer, long position)
		{
			throw new System.Exception(StringTable.Text157());
		}

		/// <summary>
		/// Is not supported on this class.
		/// </summary>
		/// <param name="position"></param>
		/// <param name="buffer"></param>
		/// <param name="mode"></param>
		public override long WriteData(byte[] buffer, long position, WriteMode mode)
		{
			throw new System.Exception(StringTable.Text157());
		}
	}
}
