using System;
using System.IO;

namespace Dalretro.Audio
{
    /// <summary>
    /// MPEG Audio Layer-3 file reader/writer
    /// </summary>
    public class Mp3ReadWriter : Mp3Reader, IAudioReadWriter, IAudioReader, IAudioWriter
    {
        private Mp3Writer writer;

        private IntPtr format = IntPtr.Zero;

        /// <summary>
        /// Initializes a new instance of the <see cref="Mp3ReadWriter"/> class.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="format">The format.</param>
        public Mp3ReadWriter(Stream input, IntPtr format)
            : base(input)
        {
            // The writer shares the reader's stream.
            writer = new Mp3Writer(input);
            this.format = format;
        }

        /// <summary>
        /// Returns the current audio format of the reader.
        /// </summary>
        /// <returns></returns>
        public IntPtr GetFormat()
        {
            // A format passed to the constructor takes precedence over the parsed one.
            if (format == IntPtr.Zero)
                return base.ReadFormat();
            else
                return format;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mp3ReadWriter"/> class.
        /// </summary>
        /// <param name="input">The input.</param>
        public Mp3ReadWriter(Stream input)
            : base(input)
        {
            writer = new Mp3Writer(input);
        }

        /// <summary>
        /// Closes the Mp3 stream.
        /// </summary>
        public override void Close()
        {
            // The reader is closed before the writer.
            base.Close();
            writer.Close();
        }

        /// <summary>
        /// Writes audio data into Mp3 stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        public void WriteData(byte[] buffer)
        {
            writer.WriteData(buffer);
        }

        /// <summary>
        /// Writes audio data into Mp3 stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="position">The position.</param>
        /// <returns>
        /// Size of an audio bytes
        /// </returns>
        public long WriteData(byte[] buffer, long position)
        {
            return writer.WriteData(buffer, position);
        }

        /// <summary>
        /// Writes audio data into Mp3 stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="position">The position.</param>
        /// <param name="mode">The mode.</param>
        /// <returns>
        /// Size of an audio bytes
        /// </returns>
        public long WriteData(byte[] buffer, long position, WriteMode mode)
        {
            return writer.WriteData(buffer, position, mode);
        }

        /// <summary>
        /// Writes the audio tag into ID3v1 format
        /// </summary>
        /// <param name="tag">ID3v1 tag.</param>
        public void WriteID3v1Tag(ID3v1 tag)
        {
            writer.WriteId3v1(tag);
        }
    }

}
