using System;
using System.ComponentModel;
using System.IO;

using About;
using Strings;

namespace Dalretro.Audio
{
    [Description("Writes CAF (Core Audio Format) data to the stream.")]
    [CLSCompliant(true)]
    public class CafWriter : AudioWriter
    {
        private IntPtr format;
        private int markPosition;
        private int length = 0;

        /// <summary>
        /// Accepts only PCM (tag 1) at 16 bits; any other format throws.
        /// </summary>
        public CafWriter(Stream output, IntPtr format)
            : base(output)
        {
            this.format = format;

            WaveFormat wf = AudioCompressionManager.GetWaveFormat(this.format);

            if(wf.wFormatTag != 1)
                throw new Exception();

            if(wf.wBitsPerSample != 16)
                throw new Exception();

            byte[] header = CafHelpers.AudioFileMagic.GetBytes();
            Write(header);
            CafHelpers.WriteChunk(this, StringTable.Text291(), 32ul);

            byte[] contain = CafWriter.GetFormatBytes(wf);
            Write(contain);

            // The data chunk is written with size 0; markPosition records its 8-byte size field so
            // it can be patched later.
            CafHelpers.WriteChunk(this, StringTable.Text153(), 0ul);

            this.markPosition = (int)(base.BaseStream.Position - 8);
        }

        private static byte[] GetFormatBytes(WaveFormat wf)
        {
            CafHelpers.AudioStreamBasicDescription nfo = new CafHelpers.AudioStreamBasicDescription();

            nfo.sampleRate = wf.nSamplesPerSec;
            nfo.formatID = CafHelpers.GetFormatId(StringTable.Text292());
            // Flag 2 is the same bit the reader tests; when set, the reader treats samples as
            // little-endian.
            nfo.formatFlags = 2u;
            nfo.bytesPerPacket = (uint)wf.nBlockAlign;
            nfo.framesPerPacket = 1;
            nfo.channelsPerFrame = (uint)wf.nChannels;
            nfo.bitsPerChannel = (uint)wf.wBitsPerSample;

            CafHelpers.AudioStreamBasicDescription de = nfo.Copy();

            byte[] buffer = CafHelpers.GetBytes(de);

            return buffer;
        }

        /// <summary>
        /// After each append the running total is written back into the data chunk size.
        /// </summary>
        public override void WriteData(byte[] buffer)
        {
            int count = buffer.Length;
            if (count == 0) return;

            Seek(0, SeekOrigin.End);
            Write(buffer);

            this.length += count;

            this.WriteLength(this.length);
        }

        /// <summary>
        /// Seeks away from the end; WriteData seeks back to the end before the next append.
        /// </summary>
        private void WriteLength(int length)
        {
            this.Seek(this.markPosition, SeekOrigin.Begin);
            this.Write((long)length);
        }

        public override long WriteData(byte[] buffer, long position)
        {
            throw new Exception(StringTable.Text157());
        }

        public override long WriteData(byte[] buffer, long position, WriteMode mode)
        {
            throw new Exception(StringTable.Text157());
        }
    }
}
