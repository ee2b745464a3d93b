using System;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
	/// <summary>
	/// The WAVEFORMATEX structure: the format of waveform-audio data.
	/// </summary>
	[CLSCompliant(true)]
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct WaveFormat
	{
		public short wFormatTag;
		public short nChannels;
		public int nSamplesPerSec;
		public int nAvgBytesPerSec;
		public short nBlockAlign;
		public short wBitsPerSample;
		public short cbSize;
	}
}
