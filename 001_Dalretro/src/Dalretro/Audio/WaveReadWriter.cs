using System;
using System.Collections.Generic;
using System.IO;

namespace Dalretro.Audio
{
    /// <summary>
    /// Wave file reader/writer
    /// </summary>
    public class WaveReadWriter : WaveReader, IAudioReadWriter, IAudioReader, IAudioWriter
    {
        private WaveWriter writer;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveReadWriter"/> class.
        /// </summary>
        /// <param name="input">Sound stream to read and write.</param>
        /// <param name="formatHeader">The format header.</param>
        public WaveReadWriter(Stream input, byte[] formatHeader)
            : base(input)
        {
            // Both the reader and the writer share the same stream, so their positions affect each
            // other.
            writer = new WaveWriter(input, formatHeader);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveReadWriter"/> class.
        /// </summary>
        /// <param name="input">Sound stream to read and write.</param>
        public WaveReadWriter(Stream input)
            : base(input)
        {
            // The header is rebuilt from the parsed format and the current data length.
            writer = new WaveWriter(input, AudioCompressionManager.FormatBytes(ReadFormat()), GetLengthInBytes());
        }

        /// <summary>
        /// Writes audio data into Wave stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        public void WriteData(byte[] buffer)
        {
            writer.WriteData(buffer);
        }

        /// <summary>
        /// Writes audio data into Wave stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="position">The position.</param>
        /// <returns>Size of an audio bytes</returns>
        public long WriteData(byte[] buffer, long position)
        {
            return writer.WriteData(buffer, position);
        }

        /// <summary>
        /// Writes audio data into Wave stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="position">The position.</param>
        /// <param name="mode">The mode.</param>
        /// <returns>Size of an audio bytes</returns>
        public long WriteData(byte[] buffer, long position, WriteMode mode)
        {
            return writer.WriteData(buffer, position, mode);
        }

        /// <summary>
        /// Closes the Wave stream.
        /// </summary>
        public override void Close()
        {
            // The reader is closed before the writer.
            base.Close();
            writer.Close();
        }

        /// <summary>
        /// Writes the audio info tag into Wave stream, an empty tag removes the existing one
        /// </summary>
        /// <param name="tag">Audio riff tag as dictionary.</param>
        public void WriteInfoTag(Dictionary<WaveInfo, String> tag)
        {
            // Read sets the offset of an existing INFO chunk and leaves -1 when there is none.
            Int32 sizeOfInfoData = -1;
            AudioCompressionManager.LoadInfo(this, ref sizeOfInfoData);

            if (sizeOfInfoData > -1)
            {
                if (tag != null && tag.Count > 0)
                {
                    // The old chunk is cut off and the new one written in its place.
                    writer.BaseStream.SetLength(sizeOfInfoData);
                    writer.WriteInfo(tag);
                }
                else
                {
                    // An empty or null tag truncates the stream at the old chunk start, which
                    // removes the chunk.
                    writer.BaseStream.SetLength(sizeOfInfoData);
                }
            }
            else if (tag != null && tag.Count > 0)
            {
                writer.WriteInfo(tag);
            }
        }
    }
}
