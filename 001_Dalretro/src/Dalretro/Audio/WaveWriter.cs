using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;

namespace Dalretro.Audio
{
	/// <summary>
	/// Allows you to write Microsoft WAVE (RIFF waveform) files to a stream.
	/// </summary>
	/// <remarks>
	/// WAVE (RIFF waveform) files contain digital audio data. 
	/// Typically, devices such as sound cards use this method 
	/// to exchange digital audio data with application programs. 
	/// WAVE files use the resource interchange file format (RIFF).
	/// </remarks>
	/// <example>
	/// Here's an example of copying a wave file into a WaveWriter.
	/// <code>
	/// using System;
	/// using System.IO;
	/// using Dalretro.Audio;
	/// 
	/// public class TestClass
	/// {
	///		public static void Main ()
	///		{
	///			WaveReader	reader = new WaveReader (File.OpenRead (@"C:\WINDOWS\Media\Windows XP Start.wav"));
	///			WaveWriter	writer = new WaveWriter (File.Create (@"C:\newWave.wav"), AudioCompressionManager.FormatBytes (reader.ReadFormat ()));
	///			writer.WriteData (reader.ReadData ());
	///			reader.Close ();
	///			writer.Close ();
	///		}
	/// }
	/// </code>
	/// </example>

	[Description ("Writes WAVE (waveform audio format) data to the stream.")]
	[CLSCompliant(true)]
	public class WaveWriter : AudioWriter
	{
		/// <summary>
		/// The raw format block. It is written after its 4-byte length, and its length fixes every
		/// offset used below.
		/// </summary>
		private byte []	formatHeader;
		private int	length = 0;

		/// <summary>
		/// Writes no header. The given length is used as the starting data length for later writes.
		/// </summary>
		internal WaveWriter (Stream output, byte [] format, int length) : base (output) 
		{
			this.formatHeader = format;
			this.length = length;
		}
		/// <summary>
		/// Initializes a new instance of WaveWriter.
		/// </summary>
		/// <param name="output">The stream to be written.</param>
		/// <param name="formatHeader">The format's header of the stream.</param>
		/// <remarks>
		/// Waveform-audio files (version 1.0 and later) are RIFF files that can 
		/// contain waveform-audio data and information about the data. 
		/// The files consist of one "WAVE" form containing two chunks: 
		/// a "fmt" chunk and a "data" chunk. All values are in little-endian byte order 
		/// unless otherwise specified.
		/// </remarks>
		public WaveWriter (Stream output, byte [] formatHeader) : base (output)
		{
			// The header is written as soon as the writer is created, so the output stream has to
			// be empty and at position 0.
			this.formatHeader = formatHeader;
			WriteHeader ();
		}
		private void WriteHeader ()
		{
			WriteFileHeader ();
			WriteFormat ();
			WriteDataHeader ();
		}

		private void WriteFileHeader ()
		{
			String fileHeader = Strings.StringTable.Text269 ();
			Write (fileHeader);
		}

		private void WriteFormat ()
		{
			int count = formatHeader.Length;
			Write (count);
			Write (formatHeader, 0, count);
		}

		private void WriteDataHeader ()
		{
			String fileDataHeader = Strings.StringTable.Text270 ();
			Write (fileDataHeader);
		}
		private void Write (String str)
		{
			byte [] buffer = System.Text.Encoding.ASCII.GetBytes (str);
			int count = buffer.Length;
			Write (buffer, 0, count);
		}
		/// <summary>
		/// The offsets assume the two header strings keep their current lengths. For example, with
		/// a 16-byte format and 1000 data bytes, 1036 is written at offset 4 and 1000 at offset 40.
		/// </summary>
		private void SetLengthOfAudioData (int length)
		{
			int formatLength = formatHeader.Length;
			int riffLength = length + formatLength + 12 + 8;
            Seek (4, SeekOrigin.Begin);
			Write (riffLength);

			// Overwrite, position it by 24 bytes
            Seek(formatLength + 24, SeekOrigin.Begin);
			// The data length field sits 24 bytes past the format block. It has to be rewritten
			// after every change in length.
			Write (length);
		}

		/// <summary>
		/// Appends a buffer of data to the end of the stream.
		/// </summary>
		/// <param name="buffer">The buffer containing the data to be written to the stream.</param>
		public override void WriteData (byte [] buffer)
		{
			int count = buffer.Length;
            // An empty buffer returns early so the stream and both size fields stay unchanged.
            if (count == 0) 
            {
                return;
            }
            // Appends at the physical end of the stream, and then both size fields are patched.
            Seek(0, SeekOrigin.End);
			Write (buffer);
			length += count;
			SetLengthOfAudioData (length);
		}


		/// <summary>
		/// Writes a buffer of data at a specific location int the current stream.
		/// </summary>
		/// <param name="buffer">The buffer containing the data to be written to the stream.</param>
		/// <param name="position">The location within the current stream where the writing begins.</param>
		/// <remarks>
		/// <h2><font face="Arial" color='#36648B' size="++1">How to use this function</font></h2>
		/// <p>You can use this function to overwrite an audio data seamlessly.</p>
		/// </remarks>
		/// <returns>The position of the end of the written data, or -1 if the buffer is empty.</returns>
		public override long WriteData (byte [] buffer, long position) 
		{
			return WriteData (buffer, position, WriteMode.Overwrite);
		}

        /// <summary>
        /// Writes a buffer of data at a specific location in the current stream according to a specific <see cref="WriteMode"/>.
        /// </summary>
        /// <param name="buffer">The buffer containing the data to be written to the stream.</param>
        /// <param name="position">The location within the current stream where the writing begins.</param>
        /// <param name="mode">Whether it should overwrite or insert data.</param>
        /// <returns>The position of the end of the written data, or -1 if the buffer is empty.</returns>
        public override long WriteData(byte[] buffer, long position, WriteMode mode)
		{
			switch (mode)
			{
			case WriteMode.Overwrite:
				return Overwrite (buffer, position);
			case WriteMode.Insert:
				return Insert (buffer, position);
			default:
				return Overwrite (buffer, position);
			}
		}

		/// <summary>
		/// Holds everything from the insert point to the end of the stream in memory, writes the
		/// new buffer, then writes that tail back after it.
		/// </summary>
		private long Insert (byte [] buffer, long position) 
		{
			// The data starts after the RIFF, fmt and data chunk headers and the format block.
			int dataStart	= formatHeader.Length + 28;
			
			// The samples start at the format length plus 28. For example, a 16-byte format puts
			// the first sample byte at offset 44.
			int count = buffer.Length;			
			if (count == 0)
				return - 1;

			Seek ((int)(position + dataStart), SeekOrigin.Begin);
			byte [] oldBuffer = new byte [(BaseStream.Length - (position + dataStart))];	// reallocate
			BaseStream.Read (oldBuffer, 0, oldBuffer.Length);

			Seek ((int)(position + dataStart), SeekOrigin.Begin);
			Write (buffer);
			// Positions are relative to the start of the data. For example, inserting 5 bytes at
			// position 10 returns 15.
			long outPosition = OutStream.Position - dataStart;
			Write (oldBuffer);
			length += buffer.Length;
			SetLengthOfAudioData (length);
	
			return outPosition;
		}

		/// <summary>
		/// Writes over existing bytes in place and only grows the data length when the write goes
		/// past the current end.
		/// </summary>
		private long Overwrite (byte [] buffer, long position) 
		{
			// The data starts after the RIFF, fmt and data chunk headers and the format block.
			int dataStart	= formatHeader.Length + 28;

			int count = buffer.Length;
			if (count == 0)
				return - 1;

			Seek ((int)(position + dataStart), SeekOrigin.Begin);
			Write (buffer);
			// For example, with a length of 100, position 90 and 20 bytes, grown is 10 and the new
			// length is 110.
			int grown = (int)(position + count - length);
			long outPosition = OutStream.Position - dataStart;
			if (grown > 0)
			{
				length += grown;
				SetLengthOfAudioData (length);
			}

			return outPosition;
		}

		/// <summary>
		/// Read the format header of the stream.
		/// </summary>
		/// <returns>A pointer to the format header's memory location.</returns>
		public IntPtr GetFormat ()
		{
			// Each call makes a new unmanaged copy, which the caller has to free.
			int count = formatHeader.Length;
			IntPtr format = Marshal.AllocHGlobal (count);
			Marshal.Copy (formatHeader, 0, format, count);
			return format;
		}
		private static Dictionary<WaveInfo, String> CreateMapping ()
		{
			Dictionary<WaveInfo, String> mapping = new Dictionary<WaveInfo, String>();
			{
				// assign the ID's when creating the mapping table
				mapping [WaveInfo.ArchivalLocation]	= Strings.StringTable.Text161 ();
				mapping [WaveInfo.Artist]			= Strings.StringTable.Text162 ();
				mapping [WaveInfo.Commissioned]	= Strings.StringTable.Text163 ();
				mapping [WaveInfo.Comments]			= Strings.StringTable.Text164 ();
				mapping [WaveInfo.Copyright]		= Strings.StringTable.Text165 ();
				mapping [WaveInfo.CreationDate]		= Strings.StringTable.Text166 ();
				mapping [WaveInfo.Cropped]			= Strings.StringTable.Text167 ();
				mapping [WaveInfo.Dimensions]		= Strings.StringTable.Text168 ();
				mapping [WaveInfo.DotsPerInch]		= Strings.StringTable.Text169 ();
				mapping [WaveInfo.Engineer]			= Strings.StringTable.Text170 ();
				mapping [WaveInfo.Genre]			= Strings.StringTable.Text171 ();
				mapping [WaveInfo.Keywords]			= Strings.StringTable.Text172 ();
				mapping [WaveInfo.Lightness]		= Strings.StringTable.Text173 ();
				mapping [WaveInfo.Medium]			= Strings.StringTable.Text174 ();
				mapping [WaveInfo.Name]				= Strings.StringTable.Text175 ();
				mapping [WaveInfo.PaletteSetting]	= Strings.StringTable.Text176 ();
				mapping [WaveInfo.Product]			= Strings.StringTable.Text177 ();
				mapping [WaveInfo.Subject]			= Strings.StringTable.Text178 ();
				mapping [WaveInfo.Software]			= Strings.StringTable.Text179 ();
				mapping [WaveInfo.Sharpness]		= Strings.StringTable.Text180 ();
				mapping [WaveInfo.Source]			= Strings.StringTable.Text181 ();
				mapping [WaveInfo.SourceForm]		= Strings.StringTable.Text182 ();
				mapping [WaveInfo.Technician]		= Strings.StringTable.Text183 ();
			}
            return mapping;
		}
		/// <summary>
		/// Appends a LIST chunk at the end of the stream, then goes back to patch both the list
		/// length and the size at offset 4.
		/// </summary>
		private static void WriteInfoTag(BinaryWriter writer, Dictionary<WaveInfo, String> info)
		{
			// Seek the position
            writer.BaseStream.Seek(0, SeekOrigin.End);

            writer.Write(System.Text.Encoding.ASCII.GetBytes(Strings.StringTable.Text159 ()));
            long listLengthPosition = writer.BaseStream.Position;
			// Starts at 4 so the list type id written next is included in the list length.
			int listLength = 4;
            writer.Write(listLength);
            writer.Write(System.Text.Encoding.ASCII.GetBytes(Strings.StringTable.Text160 ()));

            // Every key has to be in mapping. An unmapped WaveInfo throws KeyNotFoundException.
            foreach (WaveInfo key in info.Keys)
			{
				// Write chunk ID
				writer.Write (System.Text.Encoding.ASCII.GetBytes (mapping [key]));
				// Write chunk size			
				int size = info [key].Length;
                // The result is always even. A 3-character value becomes 4, and a 2-character
                // value also becomes 4. The padding string written below matches this.
                int chunkSize = size + (size%2 == 0 ? 2 : 1);	// if odd (padded with a zero), else, even (padded with two zeroes)

				// Each entry adds 8 bytes for its id and size fields plus the padded value.
				listLength += (8 + chunkSize);
				writer.Write (chunkSize);
				// Write value
                writer.Write(System.Text.Encoding.ASCII.GetBytes(info[key] + ((size % 2 == 0) ? Strings.StringTable.Text272 () : Strings.StringTable.Text271 ())));
			}
			// Adjust length
			writer.BaseStream.Position = listLengthPosition;
			writer.Write (listLength);
			// Adjust size
			writer.BaseStream.Seek (4, SeekOrigin.Begin);
			// The total size is the stream length minus 8.
			writer.Write ((int)(writer.BaseStream.Length - 8));
		}
		internal void WriteInfo (Dictionary<WaveInfo, String> info)
		{
			WriteInfoTag (this, info);
		}

		/// <summary>
		/// Built once when the type initializes and shared by every writer.
		/// </summary>
		internal static readonly Dictionary<WaveInfo, String> mapping = CreateMapping ();
	}
}
