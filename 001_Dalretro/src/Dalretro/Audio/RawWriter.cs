using System;
using System.ComponentModel;

namespace Dalretro.Audio
{
    /// <summary>
    /// Writes an audio data to the headerless stream. Slinear, Gsm, A-law, mu-law etc.
    /// </summary>        
    [Description("Writes an audio data to the headerless stream. Slinear, Gsm, A-law, mu-law etc."), CLSCompliant(true)]
    public class RawWriter : AudioWriter
    {
        #region ctor
        /// <summary>
        /// Creates a new instance of RawWriter.
        /// </summary>
        public RawWriter(System.IO.Stream output) : base(output) { }
        #endregion

        #region Methods
        /// <summary>
        /// Appends a buffer to the end of the stream. Use this method when you record a sound.
        /// </summary>
        public override void WriteData(byte[] buffer)
        {
            int bytesCount = buffer.Length;

            // An empty buffer returns at once without seeking, so the stream position does not
            // move.
            if (bytesCount == 0)
                return;

            //always write data to the end of the file
            this.Seek(0, System.IO.SeekOrigin.End);

            // The seek to the end runs before every write, so appends land after any data written
            // by position.
            this.Write(buffer);
        }
        /// <summary>
        /// Writes the buffer to the stream by the specified position.
        /// </summary>
        public override long WriteData(byte[] buffer, long position, WriteMode mode)
        {
            // The mode is not consulted. This overload writes at position exactly as the
            // two-argument one does.
            return WriteData(buffer, position);
        }
        /// <summary>
        /// Writes the buffer to the stream by the specified position. Use this method
        /// when the BlockAlign property of the WaveFormat is greater than 1.
        /// </summary>
        public override long WriteData(byte[] buffer, long position)
        {

            int bytesCount = buffer.Length;

            // Empty input returns -1 and leaves the stream and its position untouched.
            if (bytesCount == 0)
                return -1;

            this.BaseStream.Seek(position, System.IO.SeekOrigin.Begin);
            //write the buffer
            this.Write(buffer);

            /*position is always being updated after the writing is finished*/
            return OutStream.Position;
        }
        #endregion
    }
}
