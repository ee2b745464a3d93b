using System;
using System.IO;

namespace Dalretro.Audio
{
	/// <summary>
	/// Serves as base class for a writer for an audio format.
	/// </summary>
	[CLSCompliant(true)]
	public abstract class AudioWriter : BinaryWriter, IAudioWriter
	{
		/// <summary>
		/// Creates an AudioWriter class.
		/// </summary>
		/// <param name="output">A stream where the data or part of the data will be writen.</param>
		public AudioWriter (Stream output) : base (output, System.Text.Encoding.ASCII)
		{
		}

		/// <summary>
		/// Writes a buffer of data.
		/// </summary>
		/// <param name="buffer">The buffer containing the data to be written to the stream.</param>
		public abstract void WriteData (byte [] buffer);
		/// <summary>
		/// Writes a buffer of data at a specific location in the current stream.
		/// </summary>
		/// <param name="buffer">The buffer containing the data to be written to the stream.</param>
		/// <param name="position">The location within the current stream where the writing begins.</param>
		public abstract long WriteData (byte [] buffer, long position);
        /// <summary>
        /// Writes a buffer of data at a specific location in the current stream according to a specific <see cref="WriteMode"/>.
        /// </summary>
        /// <param name="buffer">The buffer containing the data to be written to the stream.</param>
        /// <param name="position">The location within the current stream where the writing begins.</param>
        /// <param name="mode">Whether it should overwrite or insert data.</param>
        public abstract long WriteData(byte[] buffer, long position, WriteMode mode);
	}
}
