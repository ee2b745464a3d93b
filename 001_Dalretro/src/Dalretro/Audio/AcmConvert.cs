/*
 * Bit flags for audio conversion calls, combinable through Flags.
 */
using System;

namespace Dalretro.Audio
{
	[Flags]
	enum AcmConvert
	{
		None,
		BlockAlign = 0x04,
		Start      = 0x10,
		End        = 0x20
	}
}
