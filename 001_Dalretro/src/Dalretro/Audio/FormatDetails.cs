using System;

namespace Dalretro.Audio
{
	/// <summary>
	/// A waveform-audio format an ACM driver supports.
	/// </summary>
	[CLSCompliant(true)]
	public struct FormatDetails
	{
		/// <summary>
		/// Pointer to the format's WAVEFORMATEX block.
		/// </summary>
		public IntPtr FormatHandle;
	}
}
