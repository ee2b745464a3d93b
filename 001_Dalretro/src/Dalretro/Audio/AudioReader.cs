using System;
using System.IO;

namespace Dalretro.Audio
{
	/// <summary>
	/// Serves as the base class for a reader for an audio format.
	/// </summary>
	[CLSCompliant(true)]
	public abstract class AudioReader : BinaryReader, IAudioReader
	{
		/// <summary>
		/// Creates an AudioReader class.
		/// </summary>
		/// <param name="input">The input stream to read the audio data from.</param>
		/// <exception cref="ArgumentNullException"><paramref name="input"/> is null.</exception>
		public AudioReader (Stream input) : base (input, System.Text.Encoding.ASCII)
		{
		}

		/// <summary>
		/// Reads the format of the stream.
		/// </summary>
		/// <returns>A memory location pointing to the format of the stream.</returns>
		public abstract IntPtr ReadFormat ();
		/// <summary>
		/// Reads all the audio data contained on the stream.
		/// </summary>
		/// <returns>The stream read.</returns>
		/// <exception cref="AudioException">An audio exception occurred.</exception>
		public abstract byte [] ReadData ();

		/// <summary>
		/// Fetches the duration of the stream in milliseconds.
		/// </summary>
		/// <returns>The duration of the stream in milliseconds. (-1 if there's an error).</returns>
		public abstract int GetDurationInMS ();

		/// <summary>
		/// Converts a certain amount of milliseconds using the format of the stream.
		/// </summary>
		/// <param name="milliseconds">The amount of milliseconds to convert into bytes using the format of the stream.</param>
		/// <returns>The amount of bytes converted.</returns>
		/// <exception cref="AudioException">An audio exception occurred.</exception>
		public virtual int Milliseconds2Bytes (int milliseconds)
		{
			// Every call gets the format again through ReadFormat. In WaveReader the format is
			// parsed once and then cached, so repeated conversions don't reread the header. The
			// returned byte count depends entirely on the stream's format, so the same
			// milliseconds give different sizes for different formats.
			IntPtr format = ReadFormat ();
			return AudioCompressionManager.Milliseconds2Bytes (format, milliseconds);
		}

		/// <summary>
		/// Retrieves the length (size) of the audio data in bytes.
		/// </summary>
		/// <returns>The length (size) of the audio data in bytes. (-1 if the length cannot be determined.)</returns>
		public abstract int GetLengthInBytes ();

		/// <summary>
		/// Retrieves audio data from the stream, skipping the specified number of seconds at the beginning of the stream.
		/// </summary>
		/// <param name="skipSeconds">The amount of audio data in seconds to be skipped from the beginning of the stream.</param>
		/// <returns>The audio data.</returns>
		/// <exception cref="AudioException">An audio exception occurred.</exception>
		public abstract byte [] ReadData (int skipSeconds);

		/// <summary>
		/// Retrieves audio data from the stream, skipping the specified number of bytes at the beginning of the stream.
		/// </summary>
		/// <param name="skipBytes">The amount of audio data in bytes to be skipped from the beginning of the stream.</param>
		/// <returns>The audio data.</returns>
		/// <exception cref="AudioException">An audio exception occurred.</exception>
		public abstract byte [] ReadDataInBytes (int skipBytes);

		/// <summary>
		/// Retrieves audio data from the stream, skipping the specified number of seconds at the beginning of the stream and limiting the data to the specified amount of length to retrieve.
		/// </summary>
		/// <param name="skipSeconds">The amount of audio data in seconds to be skipped from the beginning of the stream.</param>
		/// <param name="readSeconds">The amount of audio data to read, represented in seconds.</param>
		/// <returns>The audio data.</returns>
		/// <exception cref="AudioException">An audio exception occurred.</exception>
		public abstract byte [] ReadData (int skipSeconds, int readSeconds);

		/// <summary>
		/// Retrieves audio data from the stream, skipping the specified number of bytes at the beginning of the stream and limiting the data to the specified amount of length to retrieve.
		/// </summary>
		/// <param name="skipBytes">The amount of audio data in bytes to be skipped from the beginning of the stream.</param>
		/// <param name="readBytes">The amount of audio data to read, represented in bytes.</param>
		/// <returns>The audio data.</returns>
		/// <exception cref="AudioException">An audio exception occurred.</exception>
		public abstract byte [] ReadDataInBytes (int skipBytes, int readBytes);
	}
}
