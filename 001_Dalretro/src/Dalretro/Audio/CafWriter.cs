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

            byte[] header = CafUtil.CAFFileHeader.CreateBytes();
            Write(header);
            CafUtil.WriteChunk64(this, StringTable.Text291(), 32ul);

            byte[] contain = CafWriter.GetFormatBytes(wf);
            Write(contain);

            // The data chunk is written with size 0; markPosition records its 8-byte size field so
            // it can be patched later. The chunk opens with a 4-byte edit count of 0.
            CafUtil.WriteChunk64(this, StringTable.Text153(), 0ul);

            this.markPosition = (int)(base.BaseStream.Position - 8);
            Write(0u);
            this.WriteLength(0);
        }

        private static byte[] GetFormatBytes(WaveFormat wf)
        {
            CafUtil.CAFAudioFormat nfo = new CafUtil.CAFAudioFormat();

            nfo.mSampleRate = wf.nSamplesPerSec;
            nfo.mFormatID = CafUtil.FourccBytes(StringTable.Text292());
            // Flag 2 is the same bit the reader tests; when set, the reader treats samples as
            // little-endian.
            nfo.mFormatFlags = 2u;
            nfo.mBytesPerPacket = (uint)wf.nBlockAlign;
            nfo.mFramesPerPacket = 1;
            nfo.mChannelsPerFrame = (uint)wf.nChannels;
            nfo.mBitsPerChannel = (uint)wf.wBitsPerSample;

            return CafUtil.ToArray(nfo.CreateReversed());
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
        /// Seeks away from the end; WriteData seeks back to the end before the next append. The
        /// size counts the edit count and the data, and is stored big-endian, as CAF stores it and
        /// CafReader reads it.
        /// </summary>
        private void WriteLength(int length)
        {
            this.Seek(this.markPosition, SeekOrigin.Begin);
            this.Write(CafUtil.ReverseBytes((ulong)length + 4));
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
