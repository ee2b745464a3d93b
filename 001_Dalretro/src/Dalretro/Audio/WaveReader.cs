using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
	/// <summary>
	/// Allows you to read Microsoft WAVE (RIFF waveform) files from a stream.
	/// </summary>
	/// <remarks>
	/// WAVE (RIFF waveform) files contain digital audio data. 
	/// Typically, devices such as sound cards use this method 
	/// to exchange digital audio data with application programs. 
	/// WAVE files use the resource interchange file format (RIFF).
	/// </remarks>
	/// <example>
	/// Here's an example of playing back a wave file with a PCM WaveFormat from a WaveReader.
	/// <code>
	/// using System;
	/// using System.IO;
	/// using System.Windows.Forms;
	/// using System.Threading;
	/// using Dalretro.Audio;
	/// 
	/// public class TestClass
	/// {
	///		public static void Main ()
	///		{
	///			WaveReader	reader = new WaveReader (File.OpenRead (@"C:\WINDOWS\Media\Windows XP Start.wav"));
	///			IntPtr		format = reader.ReadFormat ();
	///			byte [] 	data = reader.ReadData ();
	///			WaveOut		audioOut = new WaveOut (0, data.Length, format);
	///			audioOut.Write (data);
	///			WaveFormat	f = AudioCompressionManager.GetWaveFormat (format);
	///
	/// 		// Wait until the entire stream's written to the wave device
	///			audioOut.RemainingBytesToWriteEvent.WaitOne (((int)(((double)(data.Length * 1000) / (double)f.nAvgBytesPerSec)) * 5) , true);
	///			// Wait the sound a bit longer (won't work if the buffer is too huge, so... 10 milliseconds)
	///			System.Threading.Thread.Sleep (10);
	///			audioOut.Dispose ();
	///			reader.Close ();
	///		}
	/// }
	/// </code>
	/// </example>
	[CLSCompliant(true)]
	public class WaveReader : AudioReader
	{
        /// <summary>
        /// Stays zero until the header has been parsed once, and after that ReadFormat returns this
        /// same pointer.
        /// </summary>
        private IntPtr formatBuffer = System.IntPtr.Zero;

		/// <summary>
		/// Initializes a new instance of a WaveReader class.
		/// </summary>
		/// <param name="input">The stream where the reader will read the audio data from.</param>
		/// <remarks>
		/// Waveform-audio files are RIFF files that can contain waveform-audio data and information about the data. 
		/// The files consist of one "WAVE" form containing two chunks: a "fmt" chunk and a "data" chunk. 
		/// All values are in little-endian byte order unless otherwise specified.
		/// </remarks>
		public WaveReader(Stream input) : base (input)
		{
		}

		/// <summary>
		/// Writes the MPEG-1 and MPEG-2 Layer-3 audio data of the stream into another stream.
		/// </summary>
		/// <param name="stream">The stream of MPEG-1 and MPEG-2 Layer-3 file.</param>
		/// <remarks>
		/// The audio data is written as it is, the format of the wave stream must already be MPEG-1 and MPEG-2 Layer-3.
		/// </remarks>
		/// <example>
		/// <code>
		/// FileStream input = new FileStream ("ding.wav", FileMode.Open);
		/// FileStream output = new FileStream ("ding.mp3", FileMode.Create);
		/// WaveReader wave = new WaveReader (input);
		/// wave.MakeMP3 (output);
		/// wave.Close ();
		/// </code>
		/// </example>
		/// <exception cref="AudioException">The format is not MPEG-1 and MPEG-2 Layer-3.</exception>
		public void MakeMP3 (Stream stream)
		{
			// The data is written out unchanged with no conversion, so the format tag has to
			// match. Any other tag throws.
			IntPtr	format = ReadFormat ();
			byte [] data = ReadData ();
			WaveFormat	waveFormat = AudioCompressionManager.GetWaveFormat (format);
			// Write the MPEG-1 and MPEG-2 Layer-3 audio data, if not, throw an exception.
			if (waveFormat.wFormatTag == 0x0055)				// WAVE_FORMAT_MPEGLAYER3
			{
				BinaryWriter writer = new BinaryWriter (stream);
				writer.Write (data);
			}
			else
				throw new AudioException (Strings.StringTable.Text273 ());
		}

		/// <summary>
		/// Reads as many bytes as the ASCII form of text has, from the current position, and
		/// compares them with that text.
		/// </summary>
		private bool Compare (String text)
		{
			byte [] value = System.Text.Encoding.ASCII.GetBytes (text);
			int length = value.Length;
			byte [] b = new byte [length];
			Read (b, 0, length);
			return Compare (value, b);
		}
		private static bool Compare (byte [] buffer, byte [] with)
		{
			int len = buffer.Length;
			if (len != with.Length)
			{
				return false;
			}
			for (int i = 0; i < len; i ++)
			{
				if (buffer [i] != with [i])
				{
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Read the format of the stream.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="WaveReaderException">
        /// <para>The stream cannot be read because it may not be RIFF or waveform audio.</para>
        /// <para>-or-</para>
        /// <para>A file format error has occurred, <c>fmt</c> header not found.</para>
        /// </exception>
        public override IntPtr ReadFormat ()
        {
            // The header is only parsed on the first call, so the stream is not rewound on later
            // calls.
            if (formatBuffer == IntPtr.Zero)
            {
                formatBuffer = OpenHeader();
            }
            return formatBuffer;
        }
        private IntPtr OpenHeader()
        {
            byte[] waveHeader = System.Text.Encoding.ASCII.GetBytes(Strings.StringTable.Text274 ());
            byte[] formatHeader = System.Text.Encoding.ASCII.GetBytes(Strings.StringTable.Text275 ());
            // Always starts parsing at offset 0, whatever the stream position is at the time.
            BaseStream.Seek(0, SeekOrigin.Begin);
            if (Compare(Strings.StringTable.Text158 ()))
            {
                // Skips the 4-byte size field that comes after the leading identifier.
                ReadBytes(4);
                byte[] waveHeader_in = ReadBytes(4);	// 'WAVE'
                bool isWave = Compare(waveHeader_in, waveHeader);
                if (!isWave)
                {
                    throw new WaveReaderException(Strings.StringTable.Text276 ());
                }
                byte[] fmtHeader_in = ReadBytes(4);
                isWave = Compare(fmtHeader_in, formatHeader);	// 'fmt'
                if (isWave)
                {
                    return ReadAudioInfo();
                }
                // The format chunk may come first or come right after one other chunk. That
                // chunk's length field is used to step over it. Any further chunk in the way ends
                // the search with an exception.
                int fmtLength = ReadInt32();
                // Advanced to the specified position
                BaseStream.Position += fmtLength;
                // Read 'fmt' (again)
                fmtHeader_in = ReadBytes(4);
                isWave = Compare(fmtHeader_in, formatHeader);	// 'fmt'
                if (isWave)
                {
                    return ReadAudioInfo();
                }
                else
                {
                    throw new WaveReaderException(Strings.StringTable.Text277 ());
                }
            }
            else
            {
                throw new WaveReaderException(Strings.StringTable.Text276 ());
            }
        }
        /// <summary>
        /// Reads the 4-byte format length and copies that many bytes into newly allocated unmanaged
        /// memory.
        /// </summary>
        private IntPtr ReadAudioInfo()
        {
            int formatLength = base.ReadInt32();
            // Rejects a negative length and any length longer than what is left in the stream, so
            // a corrupt size can't cause an oversized allocation.
            if (formatLength < 0 || formatLength > BaseStream.Length - BaseStream.Position)
            {
                throw new WaveReaderException(Strings.StringTable.Text276 ());
            }
            byte[] buffer = new byte[formatLength];
			base.Read (buffer, 0, formatLength);
            IntPtr format = Marshal.AllocHGlobal(formatLength);
            Marshal.Copy (buffer, 0, format, formatLength);
			return format;
		}

		/// <summary>
		/// Fetches the duration of the stream in milliseconds.
		/// </summary>
		/// <returns>The duration of the stream in milliseconds. (-1 if there's an error).</returns>
		/// <exception cref="AudioException">An audio exception occurred.</exception>
		public override int GetDurationInMS ()
		{
			IntPtr format = ReadFormat ();
			WaveFormat info = AudioCompressionManager.GetWaveFormat (format);

			int length = GetLengthInBytes ();
			if (length == -1)
				return -1;
			// The multiplication is done in long to avoid overflow. For example, 10584000 bytes at
			// 176400 B/s gives 60000 ms, and 10584000 times 1000 would not fit in an int.
			long value = (length * 1000L) / info.nAvgBytesPerSec;
			return (int) value; // returns pos in milliseconds
		}
		/// <summary>
		/// Rewinds and scans byte by byte for the data chunk id. On success the stream is left
		/// right after the size field, which is where the samples begin.
		/// </summary>
		private int GetLengthInBytes (int def)
		{
			this.BaseStream.Seek (0,System.IO.SeekOrigin.Begin);
			String dataHeaderString = Strings.StringTable.Text153 ();
			byte [] dataHeader = System.Text.Encoding.ASCII.GetBytes (dataHeaderString);
			int length = dataHeader.Length;
			byte [] window = new byte [length];
			bool ok = SeekChunk (dataHeader, length, window);
			if (ok)
			{
				return this.ReadInt32 ();	// size of 'data' chunk
			}
			else
			{
				return -1;
			}
		}
		/// <summary>
		/// Reads the stream until the end of the stream has been reached.
		/// </summary>
		/// <returns>The audio data read.</returns>
		/// <remarks>
		/// <b>Note</b>
		/// <font face="Arial" color='#36648B' size="++0">     To skip a number of seconds, call the <see cref="ReadData(Int32)"/> method.</font>
		/// </remarks>
		/// <example>
		/// Here's an example of playing back a wave file with a PCM WaveFormat from a WaveReader.
		/// <code>
		/// using System;
		/// using System.IO;
		/// using System.Windows.Forms;
		/// using System.Threading;
		/// using Dalretro.Audio;
		/// 
		/// public class TestClass
		/// {
		///		public static void Main ()
		///		{
		///			WaveReader	reader = new WaveReader (File.OpenRead (@"C:\WINDOWS\Media\Windows XP Start.wav"));
		///			IntPtr		format = reader.ReadFormat ();
		///			byte [] 	data = reader.ReadData ();
		///			WaveOut		audioOut = new WaveOut (0, data.Length, format);
		///			audioOut.Write (data);
		///			WaveFormat	f = AudioCompressionManager.GetWaveFormat (format);
		///
		/// 		// Wait until the entire stream's written to the wave device
		///			audioOut.RemainingBytesToWriteEvent.WaitOne (((int)(((double)(data.Length * 1000) / (double)f.nAvgBytesPerSec)) * 5) , true);
		///			// Wait the sound a bit longer (won't work if the buffer is too huge, so... 10 milliseconds)
		///			System.Threading.Thread.Sleep (10);
		///			audioOut.Dispose ();
		///			reader.Close ();
		///		}
		/// }
		/// </code>
		/// </example>
		/// <exception cref="AudioException">An audio exception occurred.</exception>
		/// <seealso cref="WaveReader.ReadData(Int32)"/>
		public override byte [] ReadData ()
		{
			return ReadData (0);
		}
		/// <summary>
		/// Reads the stream from the specified point to the end of the stream.
		/// </summary>
		/// <param name="skipSeconds">The amount of seconds where the reader should skip before reading.</param>
		/// <returns>The amount of bytes read.</returns>
		public override byte [] ReadData (int skipSeconds)
		{
			WaveFormat	info = AudioCompressionManager.GetWaveFormat (ReadFormat ());
			int skipBytes = AudioCompressionManager.Seconds2Bytes (info, skipSeconds);
			// This has to run after the format is read and before the seek below, because the seek
			// is relative to where this call leaves the stream.
			int length = GetLengthInBytes (0);
			int size = length - skipBytes;
			// Returns an empty array when the data chunk is missing or the skip reaches or passes
			// its end.
			if (length == -1 || size <= 0)
			{
				return new byte [0];
			}
			byte [] buffer = new byte [size];
			if (skipBytes > 0)
			{
				this.BaseStream.Seek (skipBytes, System.IO.SeekOrigin.Current);
			}
			// If the stream ends early, Read can fill fewer than size bytes, and the rest of the
			// buffer stays zero.
			this.Read (buffer, 0, size);
			return buffer;
		}
		/// <summary>
		/// Reads the stream at the specified point and for a specified number of seconds.
		/// </summary>
		/// <param name="skipSeconds">The amount of seconds where the reader should skip before reading.</param>
		/// <param name="readSeconds">The amount of seconds to read after skipping the skipSeconds.</param>
		/// <returns>The amount of bytes read.</returns>
		public override byte [] ReadData (int skipSeconds, int readSeconds)
		{
			IntPtr format = ReadFormat ();
			WaveFormat	info = AudioCompressionManager.GetWaveFormat (format);
			int skipBytes = AudioCompressionManager.Seconds2Bytes (info,skipSeconds);
			// int.MaxValue is passed through without conversion and means read to the end of the
			// data chunk.
			int readBytes = readSeconds == int.MaxValue ? int.MaxValue : AudioCompressionManager.Seconds2Bytes (info, readSeconds);
			int length = GetLengthInBytes (0);
			int size = length - skipBytes;
			if (length == -1 || size <= 0)
			{
				return new byte [0];
			}
			// The read is cut to readBytes only after the part left after the skip has been worked
			// out.
			if (size > readBytes) size = readBytes;
			byte [] buffer = new byte [size];
			if (skipBytes > 0)
			{
				this.BaseStream.Seek (skipBytes, System.IO.SeekOrigin.Current);
			}
			this.Read (buffer, 0, size);
			return buffer;
		}
		/// <summary>
		/// Retrieves the length of the audio data.
		/// </summary>
		/// <returns>The length of the audio data. Returns -1 if it can't be determined.</returns>
		public override int GetLengthInBytes ()
		{
			return GetLengthInBytes (0);
		}

		/// <summary>
		/// Retrieves audio data from the stream, skipping the specified number of bytes at the beginning of the stream.
		/// </summary>
		/// <param name="skipBytes">The amount of audio data in bytes to be skipped from the beginning of the stream.</param>
		/// <returns>The audio data read.</returns>
		public override byte [] ReadDataInBytes (int skipBytes)
		{
			ReadFormat ();
			int length = GetLengthInBytes (0);
			int size = length - skipBytes;
			if (length == -1 || size <= 0)
			{
				return new byte [0];
			}
			byte [] buffer = new byte [size];
			if (skipBytes > 0)
			{
				this.BaseStream.Seek (skipBytes, System.IO.SeekOrigin.Current);
			}
			this.Read (buffer, 0, size);
			return buffer;
		}

		/// <summary>
		/// Reads the stream, skipping the specified number of bytes at the beginning of the stream, and also limits the data to the specified amount of length to read.
		/// </summary>
		/// <param name="skipBytes">The amount of length to skip from the beginning of the stream.</param>
		/// <param name="readBytes">The amount of data to read (in bytes).</param>
		/// <returns>The audio data read.</returns>
		public override byte [] ReadDataInBytes (int skipBytes, int readBytes)
		{
			ReadFormat ();
			int length = GetLengthInBytes (0);
			int size = length - skipBytes;
			if (length == -1 || size <= 0)
			{
				return new byte [0];
			}
			if (size > readBytes) size = readBytes;
			byte [] buffer = new byte [size];
			if (skipBytes > 0)	// valid range only
			{
				this.BaseStream.Seek (skipBytes, System.IO.SeekOrigin.Current);
			}
			this.Read (buffer, 0, size);
			return buffer;
		}

		// Reads on until the last bytes read match the chunk id
		private bool SeekChunk (byte [] chunkId, int length, byte [] window)
		{
			// Uses a sliding window. Each byte read shifts the window left by one, so the chunk id
			// can be matched at any byte offset.
			while (true)
			{
				for (int i = 0; i < length - 1; i ++)
				{
					window [i] = window [i + 1];
				}

				try
				{
					// Returns false at the end of the stream. On a match, the stream is left just
					// past the id.
					window [length - 1] = ReadByte ();
				}
				catch (EndOfStreamException)
				{
					return false;
				}

				if (Compare (window, chunkId))
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Reads the RIFF Info list tag.
		/// </summary>
		/// <returns></returns>
		public Dictionary<WaveInfo, String> ReadInfoTag ()
		{
			// Passes -1 as the starting offset, by reference, to LoadInfo.
			int offset=-1;
			return AudioCompressionManager.LoadInfo (this, ref offset);
		}
	}
}
