using System;
using System.Runtime.InteropServices;
using System.IO;
using About;
using Strings;

namespace Dalretro.Audio
{
    /// <summary>
    /// Readers audio data from avi file
    /// </summary>
    [CLSCompliant(true)]
    public class AviReader : AudioReader
    {
        private MultimediaIo.IoProcedure ioProc = null;
        private IntPtr streamHandle;
        private IntPtr formatPtr;
        private bool hasAudio;
        private int readerHandle = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="AviReader"/> class.
        /// </summary>
        /// <param name="input">The input.</param>
        public AviReader(Stream input): base (input)
        {
            // The delegate is kept in a field so the garbage collector does not collect it while
            // native code still holds it.
            ioProc = new MultimediaIo.IoProcedure(IoProc);
            // Installs a custom IO procedure for this four-character code so AVIFile reads through
            // BaseStream instead of disk. Close removes it.
            MultimediaIo.InstallIOProc(MultimediaIo.StringToFourCC(StringTable.Text278(), MultimediaIo.MmioToUpper), ioProc, MultimediaIo.MmioInstallProc);
            NativeDefinitions.AviFileInit();

            string fileName = StringTable.Text279();
            int j = NativeDefinitions.AviFileOpen(ref this.readerHandle, fileName, 0, 0);
            if (j != 0)
                throw new AviReaderException(StringTable.Text280());

            j = NativeDefinitions.AviFileGetStream(this.readerHandle, out streamHandle, NativeDefinitions.StreamTypeAudio, 0);
            hasAudio = j == 0;
        }

        /// <summary>
        /// Message handler for the IO procedure. A read takes param2 bytes into address param1, and
        /// a seek takes param2 as the origin. Any other message returns -1.
        /// </summary>
        private Int32 IoProc(ref MultimediaIo.IoInfo mmioInfo, Int32 message, Int32 param1, Int32 param2)
        {
            switch (message)
            {
                case MultimediaIo.MmioMessageOpen:
                    mmioInfo.DiskOffset = 0;
                    return 0;

                case MultimediaIo.MmioMessageClose:
                    return 0;

                case MultimediaIo.MmioMessageRead:
                    byte[] buffer = new byte[param2];
                    this.BaseStream.Position = mmioInfo.DiskOffset;
                    // A short read copies, advances by and returns only the bytes the stream gave.
                    int read = this.BaseStream.Read(buffer, 0, param2);

                    Marshal.Copy(buffer, 0, new IntPtr(param1), read);

                    mmioInfo.DiskOffset = mmioInfo.DiskOffset + read;
                    return read;

                case MultimediaIo.MmioMessageSeek:
                    switch (param2)
                    {
                        case MultimediaIo.SeekSet:
                            mmioInfo.DiskOffset = param1;
                            break;

                        case MultimediaIo.SeekCur:
                            mmioInfo.DiskOffset = mmioInfo.DiskOffset + param1;
                            break;

                        case MultimediaIo.SeekEnd:
                            mmioInfo.DiskOffset = (Int32)this.BaseStream.Length + param1;
                            break;
                    }
                    return mmioInfo.DiskOffset;
            }

            return -1;
        }

        /// <summary>
        /// Has audio in the Avi file
        /// </summary>
        public bool HasAudio
        {
            get
            {
                return this.hasAudio;
            }
        }

        /// <summary>
        /// Read the wave format
        /// </summary>
        /// <returns>Pointer to the wave format.</returns>
        public override IntPtr ReadFormat()
        {
            if (!this.hasAudio)
                return IntPtr.Zero;

            if (this.formatPtr != IntPtr.Zero)
                return this.formatPtr;

            // The buffer is sized for the largest format the compression manager reports; it is
            // cached and never freed here.
            Int32 size = AcmMetrics.GetMaxFormatSize();
            this.formatPtr = Marshal.AllocHGlobal(size);
            NativeDefinitions.AviStreamReadFormat(this.streamHandle, 0, this.formatPtr, ref size);

            return this.formatPtr;
        }

        /// <summary>
        /// Read all audio data from Avi
        /// </summary>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public override byte[] ReadData()
        {
            Int32 duration = GetLengthInBytes();
            return this.ReadDataInBytes(0, duration);
        }

        /// <summary>
        /// Read audio data from Avi after seek operation
        /// </summary>
        /// <param name="skipSeconds">Data seek position in second</param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public override byte[] ReadData(Int32 skipSeconds)
        {
            if (!this.hasAudio)
                return new byte[0];

            Int32 duration = GetLengthInBytes();
            // The time is converted to a sample index in milliseconds, then to bytes using the
            // size of a single sample.
            Int32 skipBytes = NativeDefinitions.AviStreamTimeToSample(this.streamHandle, skipSeconds * 1000) * WaveSampleSize();
            Int32 readBytes = duration - skipBytes;

            return this.ReadDataInBytes(skipBytes, readBytes);
        }

        /// <summary>
        /// Read audio data from Avi after seek operation
        /// </summary>
        /// <param name="skipSeconds">Data seek position in second</param>
        /// <param name="readSeconds">Data length</param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public override byte[] ReadData(Int32 skipSeconds, Int32 readSeconds)
        {
            if (!this.hasAudio)
                return new byte[0];

            Int32 sampleSize = WaveSampleSize();
            Int32 skipBytes = NativeDefinitions.AviStreamTimeToSample(this.streamHandle, skipSeconds * 1000) * sampleSize;
            Int32 readBytes = NativeDefinitions.AviStreamTimeToSample(this.streamHandle, readSeconds * 1000) * sampleSize;

            return ReadDataInBytes(skipBytes, readBytes);
        }

        /// <summary>
        /// Read audio data from Avi after seek operation
        /// </summary>
        /// <param name="skipBytes">Data seek position</param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public override byte[] ReadDataInBytes(Int32 skipBytes)
        {
            Int32 duration = this.GetLengthInBytes();
            Int32 readBytes = duration - skipBytes;

            return ReadDataInBytes(skipBytes, readBytes);
        }

        /// <summary>
        /// Read audio data from Avi after seek operation
        /// </summary>
        /// <param name="skipBytes">Data seek position</param>
        /// <param name="readBytes">Data length in bytes</param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public override byte[] ReadDataInBytes(Int32 skipBytes, Int32 readBytes)
        {
            if (!this.hasAudio)
                return new byte[0];

            Int32 sampleSize = WaveSampleSize();
            // Byte offsets are rounded down to whole samples, for example 1003 bytes with 4-byte
            // samples gives sample 250.
            Int32 seekPos = skipBytes / sampleSize;
            Int32 sampleCount = readBytes / sampleSize;

            IntPtr bufferReadBytes = Marshal.AllocHGlobal(readBytes);
            try
            {
                // A short read returns fewer bytes than were allocated, so the copy is sized by
                // the actual count.
                Int32 szBufferLength = ReadSample(seekPos, sampleCount, bufferReadBytes, readBytes);
                byte[] buffer = new byte[szBufferLength];

                Marshal.Copy(bufferReadBytes, buffer, 0, buffer.Length);
                return buffer;
            }
            finally
            {
                Marshal.FreeHGlobal(bufferReadBytes); 
            }
        }


        private Int32 ReadSample(Int32 seekPos, Int32 sampleCount, IntPtr buffer, Int32 readBytes)
        {
            Int32 readByteSize = 0;
            Int32 readSample = 0;

            Int32 errorValue = NativeDefinitions.AviStreamRead(this.streamHandle, seekPos, sampleCount, buffer, readBytes, ref readByteSize, ref readSample);

            if(errorValue != 0)
                throw new AviReaderException(StringTable.Text281());
            
            return readByteSize;
        }

        /// <summary>
        /// Reading one sample with a null buffer only reports the size it needs; this is used as
        /// bytes per sample.
        /// </summary>
        private Int32 WaveSampleSize()
        {
            return this.ReadSample(0, 1, IntPtr.Zero, 0);
        }

        /// <summary>
        /// Len of audio in milliseconds.
        /// </summary>
        /// <returns>Len of audio in milliseconds.</returns>
        public override int GetDurationInMS()
        {
            if (!this.hasAudio)
                return 0;

            Int32 waveLength = WaveLength();
            Int32 duration = NativeDefinitions.AviStreamSampleToTime(this.streamHandle, waveLength);

            return duration;
        }

        /// <summary>
        /// Get the duration of audio.
        /// </summary>
        /// <returns>Duration of the audio in bytes</returns>
        public override Int32 GetLengthInBytes()
        {
            if (!this.hasAudio)
                return 0;

            return WaveSampleSize() * WaveLength();
        }

        private int WaveLength()
        {
            if (!this.hasAudio)
                return 0;

            Int32 sampleLength = NativeDefinitions.AviStreamLength(this.streamHandle);
            return sampleLength;
        }

        /// <summary>
        /// Closes resources of Avi 
        /// </summary>
        public override void Close()
        {
            // Closes the file, ends the AVIFile library and then uninstalls the IO procedure,
            // releasing them in the reverse order of the constructor.
            NativeDefinitions.AviFileRelease(this.readerHandle);
            NativeDefinitions.AviFileExit();
            MultimediaIo.InstallIOProc(MultimediaIo.StringToFourCC(StringTable.Text278(), MultimediaIo.MmioToUpper), null, MultimediaIo.MmioRemoveProc);
            base.Close();
        }
    }
}
