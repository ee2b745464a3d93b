using System;

namespace Dalretro.Audio
{
	/// <summary>
	/// The ID3v1 tag of an MP3 stream.
	/// </summary>
	[CLSCompliant(true)]
	public class ID3v1
	{
		public string Title;
		public string Artist;
		public string Album;
		public string Year;
		public string Comment;
		public byte Genre;
	}
}
