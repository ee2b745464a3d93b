/*
 * Reads CAF audio. ReadFormat parses the file header and the audio description, then maps the
 * description to an audio format handle, which it caches. Linear data goes through GetPcmFormat;
 * three other format IDs take the first entry GetFormatList returns for a WaveFormat with tag 6, 7
 * or 17. Data reads locate the data chunk from the start of the stream, record where its bytes
 * begin, and copy a byte range, swapping sample bytes when the description marks them big-endian.
 * Methods taking seconds turn them into bytes through nAvgBytesPerSec.
 */
using System;
using System.IO;

using About;
using Strings;

namespace Dalretro.Audio
{
    [CLSCompliant(true)]
    public class CafReader : AudioReader
    {
        /// <summary>
        /// Offset of the first audio byte; it stays 0 until GetDataLength runs.
        /// </summary>
        private int begin;
        /// <summary>
        /// Set only by ReadFormat, so it is false until the format has been read.
        /// </summary>
        private bool bigEndian;

        /// <summary>
        /// Cached format handle; IntPtr.Zero means it has not been read yet.
        /// </summary>
        private IntPtr format;

        public CafReader(Stream input)
            : base(input)
        {
        }

        public override IntPtr ReadFormat()
        {
            // Once cached, later calls return at once and leave the stream position alone.
            if (this.format != IntPtr.Zero)
                return this.format;

            BaseStream.Position = 0;

            // The header, the description chunk header and the description are read in this order,
            // because each read continues where the previous one stopped.
            CafUtil.CAFFileHeader mag = CafUtil.CAFFileHeader.Read(this);
            ulong chunkSize = CafUtil.ReadChunk64(this, StringTable.Text291());
            CafUtil.CAFAudioFormat asbd = CafUtil.CAFAudioFormat.Read(this);
            // A clear flag bit of value 2 marks the samples as big-endian.
            this.bigEndian = (asbd.mFormatFlags & 2u) == 0;

            if (asbd.CheckFormat(StringTable.Text292()))
            {
                // Casts narrow the description's fields, so a rate of 44100.0 becomes 44100.
                this.format = AudioCompressionManager.GetPcmFormat(
                    (short)asbd.mChannelsPerFrame,
                    (short)asbd.mBitsPerChannel,
                    (int)asbd.mSampleRate);
                return this.format;
            }
            if (asbd.mFormatID == CafUtil.FourccBytes(StringTable.Text25()))
            {
                WaveFormat wf = new WaveFormat();
                wf.wFormatTag = 6;
                wf.nChannels = (short)asbd.mChannelsPerFrame;
                wf.nSamplesPerSec = (int)asbd.mSampleRate;

                FormatDetails[] l = AudioCompressionManager.GetFormatList(wf);
                this.format = l[0].FormatHandle;
                return this.format;
            }
            if (asbd.mFormatID == CafUtil.FourccBytes(StringTable.Text27()))
            {
                WaveFormat wf = new WaveFormat();
                wf.wFormatTag = 7;
                wf.nChannels = (short)asbd.mChannelsPerFrame;
                wf.nSamplesPerSec = (int)asbd.mSampleRate;

                FormatDetails[] l = AudioCompressionManager.GetFormatList(wf);
                this.format = l[0].FormatHandle;
                return this.format;
            }
            if (asbd.mFormatID == CafUtil.FourccBytes(StringTable.Text289()))
            {
                WaveFormat wf = new WaveFormat();
                wf.wFormatTag = 17;
                wf.nChannels = (short)asbd.mChannelsPerFrame;
                wf.nSamplesPerSec = (int)asbd.mSampleRate;

                FormatDetails[] l = AudioCompressionManager.GetFormatList(wf);
                this.format = l[0].FormatHandle;
                return this.format;
            }
            // When no format ID matches, format stays IntPtr.Zero, so the next call parses the
            // stream again.
            throw new Exception();
        }

        /// <summary>
        /// Returns the count of data bytes, the chunk size less the 4-byte edit count that opens the
        /// chunk, and sets begin to the first byte after that count. Returns -1 when there is no
        /// data chunk.
        /// </summary>
        private int GetDataLength()
        {
            bool ok = this.ReadAudioChunk();
            if (ok)
            {
                // CAF stores the 64-bit size big-endian, so it is read raw and byte-reversed
                // below.
                ulong chunkSize = base.ReadUInt64();

                // Position now sits just past the size field; the extra 4 bytes step over the edit
                // count.
                this.begin = (int)base.BaseStream.Position + 4;

                ulong size = CafUtil.ReverseBytes(chunkSize);

                // For example, a chunk size of 1004 yields 1000 data bytes.
                return (int)size - 4;
            }

            return -1;
        }

        private bool ReadAudioChunk()
        {
            // The search always restarts at the stream start, so it does not depend on where
            // earlier reads left the position.
            base.BaseStream.Seek(0, SeekOrigin.Begin);
            bool sw = CafUtil.SeekChunk(this, StringTable.Text153());
            return sw;
        }

        /// <summary>
        /// Computes bytes times 1000 over the average bytes per second; long keeps the product from
        /// overflowing. For example, 352800 bytes at 176400 per second gives 2000 ms.
        /// </summary>
        public override int GetDurationInMS()
        {
            IntPtr format = ReadFormat();
            WaveFormat wf = AudioCompressionManager.GetWaveFormat(format);

            int len = GetDataLength();
            long msLen = ((long)len * 1000) / wf.nAvgBytesPerSec;

            return (int)msLen;
        }

        public override int GetLengthInBytes()
        {
            return GetDataLength();
        }

        public override byte[] ReadData()
        {
            return ReadData(0);
        }

        /// <summary>
        /// Seconds become bytes: skipping 2 s at 176400 bytes per second skips 352800 bytes.
        /// </summary>
        public override byte[] ReadData(int skipSeconds)
        {
            IntPtr format = ReadFormat();
            WaveFormat wf = AudioCompressionManager.GetWaveFormat(format);

            int skipData = skipSeconds * wf.nAvgBytesPerSec;

            return ReadDataInBytes(skipData);
        }

        /// <summary>
        /// Reads everything from the skip point to the end of the data.
        /// </summary>
        public override byte[] ReadDataInBytes(int skipBytes)
        {
            int readData = GetLengthInBytes() - skipBytes;

            return ReadDataInBytes(skipBytes, readData);
        }

        public override byte[] ReadData(int skipSeconds, int readSeconds)
        {
            IntPtr format = ReadFormat();
            WaveFormat wf = AudioCompressionManager.GetWaveFormat(format);

            int skipData = skipSeconds * wf.nAvgBytesPerSec;
            int readData = readSeconds * wf.nAvgBytesPerSec;

            return ReadDataInBytes(skipData, readData);
        }

        /// <summary>
        /// Clamps readBytes to what the stream holds after begin plus skipBytes. A negative
        /// remainder yields an empty buffer.
        /// </summary>
        public override byte[] ReadDataInBytes(int skipBytes, int readBytes)
        {
            if (this.begin == 0)
            {
                GetLengthInBytes();
            }

            long available = this.BaseStream.Length - (this.begin + (long)skipBytes);
            if (readBytes > available)
            {
                readBytes = (int)Math.Max(0L, available);
            }

            byte[] buffer = new byte[readBytes];

            this.BaseStream.Seek(this.begin + skipBytes, SeekOrigin.Begin);
            this.BaseStream.Read(buffer, 0, readBytes);

            // Ensures bigEndian has been set before the swap decision below.
            if (this.format == IntPtr.Zero)
                ReadFormat();
            WaveFormat wf = AudioCompressionManager.GetWaveFormat(this.format);

            // Samples wider than a byte are swapped, one sample width at a time.
            if (bigEndian && wf.wBitsPerSample > 8)
                for (int i = 0, width = wf.wBitsPerSample / 8; i + width <= buffer.Length; i += width)
                    Array.Reverse(buffer, i, width);

            return buffer;
        }
    }
}
