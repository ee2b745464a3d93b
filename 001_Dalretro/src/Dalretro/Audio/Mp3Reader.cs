/*
 * Locates MPEG audio frames in a stream and serves the bytes from the first valid frame onward as
 * audio data. ReadFormat skips a leading ID3v2 tag and scans 1000-byte windows for a frame header
 * that passes ReadFrameFormat's check. It caches both the resulting format pointer and the
 * absolute offset of that frame, and the read and length methods measure from that offset. Seconds
 * become byte offsets through the format's average byte rate, and the one-argument ReadDataInBytes
 * moves its start forward to the next frame header. The header helpers are static and use no
 * reader state.
 */
using System;

using System.IO;
using Strings;

namespace Dalretro.Audio
{
    /// <summary>
    /// Mp3 file reader
    /// </summary>
    [CLSCompliant(true)]
    public class Mp3Reader : AudioReader
    {
        /// <summary>
        /// Cached format of the first accepted frame. It stays zero until ReadFormat finds one, so
        /// a failed search is repeated on every call.
        /// </summary>
        private IntPtr mp3Format = IntPtr.Zero;
        /// <summary>
        /// Absolute stream offset of the first accepted frame header, which reads and lengths add
        /// or subtract. It stays zero until ReadFormat succeeds.
        /// </summary>
        private Int32 dataStartPos = 0;

        /// <summary>
        /// Factor for FrameLength, indexed by [mpegV, layer index]. mpegV is 0 for version bits 3
        /// and 1 otherwise, and the layer index is 3 minus the two layer bits.
        /// </summary>
        private static int[,] _versionBitRates = new int[,] {{12, 144, 144},
														    {12, 144,  72}};

        /// <summary>
        /// Multiplier by layer index; index 0, reached with layer bits 3, scales the length by 4.
        /// </summary>
        private static int[] _versionBitRateMultiplier = new int[] { 4, 1, 1 };

        /// <summary>
        /// Rows are indexed by the raw version bits and columns by the sample rate index. Row 1
        /// holds zeros, so FrameLength divides by zero for that version and ReadFrameFormat rejects
        /// the frame.
        /// </summary>
        private static int[,] _versionSampleRates = new int[,] {{11025, 12000,  8000},
															    {0,     0,		0},
															    {22050, 24000, 16000},
															    {44100, 48000, 32000}};

        /// <summary>
        /// Indexed by [mpegV, layer index, bit rate index] and multiplied by 1000 in FrameLength.
        /// Each row has 15 entries, so index 15 would be out of range, and IsFrameHeader already
        /// excludes it.
        /// </summary>
        private static short[,,] _versionLayerBitRates = new short[,,] {{   { 0,  32,  64,  96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 },
																    { 0,  32,  48,  56,  64,  80,  96, 112, 128, 160, 192, 224, 256, 320, 384 },
																    { 0,  32,  40,  48,  56,  64,  80,  96, 112, 128, 160, 192, 224, 256, 320 }},
															    {
																    { 0,  32,  48,  56,  64,  80,  96, 112, 128, 144, 160, 176, 192, 224, 256 },
																    { 0,   8,  16,  24,  32,  40,  48,  56,  64,  80,  96, 112, 128, 144, 160 },
																    { 0,   8,  16,  24,  32,  40,  48,  56,  64,  80,  96, 112, 128, 144, 160 }}};
        /// <summary>
        /// Initializes a new instance of the <see cref="Mp3Reader"/> class.
        /// </summary>
        /// <param name="input">The input.</param>
        public Mp3Reader(Stream input)
            : base(input)
        {

        }

        /// <summary>
        /// Make wave format stream,
        /// </summary>
        /// <param name="stream">Wave stream.</param>
        public void MakeWave(Stream stream)
        {
            // The format is read first because it sets dataStartPos. The frame bytes are then
            // written as stored, under the MP3 format bytes as the wave format.
            IntPtr format = this.ReadFormat();
            byte[] data = this.ReadData();

            WaveWriter writer = new WaveWriter(stream, AudioCompressionManager.FormatBytes(format));
            writer.WriteData(data);
        }

        private static Int32 ReadID3v2Header(BinaryReader binaryReader)
        {
            byte[] header = binaryReader.ReadBytes(10);

            if (header[0] == 'I' && header[1] == 'D' && header[2] == '3')
            {
                // The four size bytes carry 7 bits each. Bytes 00 00 02 01 give 2 * 128 + 1 = 257,
                // so the tag spans 267 bytes, or 277 when bit 0x10 of byte 5 is set.
                Int32 tagSize = header[6] * 0x200000;
                tagSize += header[7] * 0x4000;
                tagSize += header[8] * 0x80;
                tagSize += header[9];

                Int32 ret = tagSize + ((header[5] & 0x10) == 0x10 ? 20 : 10);
                binaryReader.BaseStream.Position += ret - 10;

                return ret;
            }
            else
            {
                binaryReader.BaseStream.Position -= 10;
                return 0;
            }
        }


        /// <summary>
        /// Reads audio format of the mp3 stream.
        /// </summary>
        /// <returns>Retrieving a pointer that points to the contents of a structure allocated by the <b>IMalloc.Alloc</b> method.</returns>
        public override IntPtr ReadFormat()
        {
            if (this.mp3Format != IntPtr.Zero)
                return this.mp3Format;

            this.BaseStream.Seek(0, SeekOrigin.Begin);
            ReadID3v2Header(this);

            Int32 maxFindSize = 1000;
            return FindFirstMp3SyncBytes(maxFindSize);
        }

        /// <summary>
        /// Returns the absolute offset of the first accepted header at or after dataStartPos, or -1
        /// once fewer than 4 bytes remain. On success the stream is left at the end of the window
        /// that was scanned.
        /// </summary>
        internal static Int32 FindMp3SyncBytes(Int32 maxFindSize, BinaryReader reader, Int32 dataStartPos)
        {

            reader.BaseStream.Seek(dataStartPos, SeekOrigin.Begin);

            while (true)
            {
                try
                {
                    Byte[] buffer = reader.ReadBytes(maxFindSize);

                    if (buffer.Length < 4)
                        return -1;

                    for (Int32 i = 0; i < buffer.Length - 3; i++)
                    {
                        if (IsFrameHeader(buffer, i))
                        {
                            IntPtr audioFormat = ReadFrameFormat(buffer, i);

                            if (audioFormat != IntPtr.Zero)
                            {
                                dataStartPos = dataStartPos + i;
                                return dataStartPos;
                            }
                        }
                    }
                    // The next window begins 3 bytes back so that a header split across two
                    // windows is still seen. With 1000-byte windows starting at 0, the second
                    // starts at 997.
                    dataStartPos += buffer.Length - 3;
                    reader.BaseStream.Seek(-3, SeekOrigin.Current);
                }
                catch (Exception)
                {
                    // Any exception while reading or checking a window surfaces as
                    // Mp3ReaderException.
                    throw new Mp3ReaderException(StringTable.Text282());
                }
            }
        }

        private IntPtr FindFirstMp3SyncBytes(Int32 maxFindSize)
        {
            Int32 dataStartPos = 0;

            while (true)
            {
                try
                {
                    // Each later window starts 3 bytes back, as in FindMp3SyncBytes. This also
                    // applies to the first window when a skipped ID3v2 tag left the position past
                    // 3.
                    if (this.BaseStream.Position > 3)
                        this.BaseStream.Seek(-3, SeekOrigin.Current);

                    Byte[] buffer = this.ReadBytes(maxFindSize);

                    if (buffer.Length < 4)
                        return IntPtr.Zero;

                    for (Int32 i = 0; i < buffer.Length - 3; i++)
                    {
                        if (IsFrameHeader(buffer, i))
                        {
                            IntPtr audioFormat = ReadFrameFormat(buffer, i);

                            if (audioFormat != IntPtr.Zero)
                            {
                                this.mp3Format = audioFormat;
                                // Position is at the end of the window, so subtracting its length
                                // and adding i gives the frame's absolute offset.
                                dataStartPos = (int)(this.BaseStream.Position - buffer.Length + i);

                                this.dataStartPos = dataStartPos;

                                return audioFormat;
                            }
                        }
                    }
                    dataStartPos += buffer.Length - 3;
                }
                catch (Exception)
                {
                    throw new Mp3ReaderException(StringTable.Text282());
                }
            }
        }

        internal static bool IsFrameHeader(Byte[] buffer, Int32 offset)
        {
            // Byte 0 is 0xFF, the top three bits of byte 1 are set, and the high nibble of byte 2,
            // the bit rate index, is not 15.
            return buffer[offset] == 0xff &&
                      (buffer[(1 + offset)] & 0xe0) == 0xe0 &&
                      (buffer[(2 + offset)] & 0xF0) != 0xF0;
        }

        internal static IntPtr ReadFrameFormat(Byte[] buffer, Int32 offset)
        {
            try
            {
                // Channel mode 3 gives one channel; every other mode counts as two.
                Int32 channelMode = (buffer[3 + offset] >> 6) & 3;
                Int16 channels = (Int16)(channelMode == 3 ? 1 : 2);

                Int32 version = (buffer[1 + offset] >> 3) & 3;
                Int32 layer = (buffer[1 + offset] >> 1) & 3;
                Int32 bitRateIndex = (buffer[2 + offset] >> 4) & 0xF;

                Int32 mpegV = version == 3 ? 0 : 1;
                // Layer bits 0 give index 3, outside the table. The IndexOutOfRangeException is
                // caught below and the frame rejected.
                Int16 bitRate = _versionLayerBitRates[mpegV, 3 - layer, bitRateIndex];

                Int32 sampleRateIndex = (buffer[2 + offset] >> 2) & 3;
                Int32 samplesPerSecond = _versionSampleRates[version, sampleRateIndex];

                Int32 padding = (buffer[2 + offset] >> 1) & 1;

                try
                {
                    // For mpegV 0, layer bits 1 (index 2), bit rate 128 and 44100 with no padding:
                    // (144 * 128 * 1000 / 44100 + 0) * 1 = 417 bytes in integer division.
                    Int32 frameLength = FrameLength(mpegV, 3 - layer, bitRate, samplesPerSecond, padding);
                    // The frame is confirmed only when another header follows it. If the next
                    // frame would start past the buffer, the check is skipped and the frame is
                    // accepted.
                    if (offset + frameLength + 2 < buffer.Length && !IsFrameHeader(buffer, offset + frameLength))
                    {
                        return IntPtr.Zero;
                    }
                }
                catch
                {
                    // Any error in the length check, such as division by a zero sample rate,
                    // rejects the frame.
                    return IntPtr.Zero;
                }

                return AudioCompressionManager.GetMp3Format(channels, bitRate, samplesPerSecond);
            }
            catch (IndexOutOfRangeException)
            {
                return IntPtr.Zero;
            }
        }

        private static Int32 FrameLength(Int32 version, Int32 layer, Int32 bitRate, Int32 samplesPerSec, Int32 padding)
        {
            return (((_versionBitRates[version, layer] * bitRate * 1000) / samplesPerSec) + padding) * _versionBitRateMultiplier[layer];
        }

        /// <summary>
        /// Read audio data from Mp3 after seek operation
        /// </summary>
        /// <param name="skipSeconds">Data seek position</param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public override byte[] ReadData(Int32 skipSeconds)
        {
            WaveFormat format = AudioCompressionManager.GetWaveFormat(this.ReadFormat());
            Int32 skipBytes = AudioCompressionManager.Seconds2Bytes(format, skipSeconds);

            // ReadDataInBytes adds the data start itself.
            return this.ReadDataInBytes(skipBytes);
        }

        /// <summary>
        /// Read audio data from Mp3 after seek operation
        /// </summary>
        /// <param name="skipBytes">Data seek position</param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public override byte[] ReadDataInBytes(Int32 skipBytes)
        {
            // Moves the start forward to the next frame header at or after the requested point and
            // makes it relative to the data start again. Everything from there to the end of the
            // stream is returned.
            skipBytes = FindMp3SyncBytes(1000, this, skipBytes + this.dataStartPos) - this.dataStartPos;

            this.BaseStream.Seek(skipBytes + this.dataStartPos, SeekOrigin.Begin);
            int readBytes = (Int32)(this.BaseStream.Length - skipBytes - this.dataStartPos);

            return this.ReadBytes(readBytes);
        }

        /// <summary>
        /// Read all audio data from Mp3
        /// </summary>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public override byte[] ReadData()
        {
            return ReadData(0);
        }

        /// <summary>
        /// Read audio data from Mp3 after seek operation
        /// </summary>
        /// <param name="skipSeconds">Data seek position in second</param>
        /// <param name="readSeconds">Data length</param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public override byte[] ReadData(Int32 skipSeconds, Int32 readSeconds)
        {
            IntPtr format = ReadFormat();
            WaveFormat mp3Format = AudioCompressionManager.GetWaveFormat(format);

            // The offset is made absolute here, and no header search is done, so the start is not
            // aligned to a frame header.
            Int32 skipBytes = AudioCompressionManager.Seconds2Bytes(mp3Format, skipSeconds) + this.dataStartPos;
            Int32 readBytes = readSeconds == Int32.MaxValue ? Int32.MaxValue : AudioCompressionManager.Seconds2Bytes(mp3Format, readSeconds);

            Int32 streamSize = (Int32)this.BaseStream.Length;
            Int32 dataSize = streamSize - skipBytes;

            // An offset at or past the end gives an empty array. Otherwise the size is capped at
            // readBytes: 10000 bytes left and 4000 asked gives 4000.
            if (streamSize == -1 || dataSize <= 0)
                return new byte[0];

            if (dataSize > readBytes)
                dataSize = readBytes;

            Byte[] buffer = new Byte[dataSize];
            this.BaseStream.Seek(skipBytes, SeekOrigin.Begin);
            this.Read(buffer, 0, dataSize);

            return buffer;
        }

        /// <summary>
        /// Read audio data from Mp3 after seek operation
        /// </summary>
        /// <param name="skipBytes">Data seek position</param>
        /// <param name="readBytes">Data length in bytes</param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public override byte[] ReadDataInBytes(Int32 skipBytes, Int32 readBytes)
        {
            // Called for its effect of setting dataStartPos. skipBytes is relative to the first
            // frame.
            ReadFormat();

            skipBytes += this.dataStartPos;
            Int32 streamSize = (Int32)this.BaseStream.Length;
            Int32 dataSize = streamSize - skipBytes;

            if (streamSize == -1 || dataSize <= 0)
                return new byte[0];

            if (dataSize > readBytes)
                dataSize = readBytes;

            Byte[] buffer = new Byte[dataSize];
            this.BaseStream.Seek(skipBytes, SeekOrigin.Begin);
            this.Read(buffer, 0, dataSize);

            return buffer;
        }

        /// <summary>
        /// Get the duration of audio.
        /// </summary>
        /// <returns>Duration of the audio in bytes</returns>
        public override int GetLengthInBytes()
        {
            ReadFormat();
            return (Int32)this.BaseStream.Length - this.dataStartPos;
        }

        /// <summary>
        /// Len of audio in milliseconds.
        /// </summary>
        /// <returns>Len of audio in milliseconds.</returns>
        public override int GetDurationInMS()
        {
            if (this.BaseStream.Length == 0)
                return 0;

            IntPtr format = ReadFormat();
            WaveFormat mp3Format = AudioCompressionManager.GetWaveFormat(format);

            Int32 waveStreamLen = (Int32)this.BaseStream.Length - this.dataStartPos;
            // Multiplying as long keeps the product from overflowing: 4,000,000 bytes at 16,000
            // bytes per second gives 250,000 ms.
            Int64 duration = (waveStreamLen * 1000L) / mp3Format.nAvgBytesPerSec;

            return (Int32)duration;
        }

        /// <summary>
        /// Read tag as ID3v1
        /// </summary>
        /// <returns>The ID3v1 tag.</returns>
        public ID3v1 ReadID3v1Tag()
        {
            return AudioCompressionManager.Read(this);
        }
    }
}
