using System;
using System.IO;
using System.Runtime.InteropServices;
using About;
using Strings;

namespace Dalretro.Audio
{
    /// <summary>
    /// Reads most of the audio formats.
    /// </summary>
    public class DsReader : IAudioReader, IDisposable
    {
        /// <summary>
        /// HRESULT returned by every graph wrapper below when no graph exists, so callers get a
        /// failure code instead of a null dereference.
        /// </summary>
        private const int E_HANDLE = unchecked((int)0x80070006);
        /// <summary>
        /// Stream status codes; a pending sample must be waited on with SetFlag, and end of stream
        /// is turned into 1 so it still counts as success but stops the read loop.
        /// </summary>
        private const int MS_S_PENDING = 0x40001;
        private const int MS_S_ENDOFSTREAM = 0x40003;

        private NativeDefinitions.IMultiMediaStream graph;
        private NativeDefinitions.IGraphBuilder filterGraph;
        private NativeDefinitions.WaveFormatEx format;
        private NativeDefinitions.IAudioMediaStream audioStream;
        private NativeDefinitions.IAudioData audioData;
        private NativeDefinitions.IAudioStreamSample sample;
        private bool hasAudio;

        /// <summary>
        /// Milliseconds to audio buffer size in bytes
        /// </summary>
        /// <param name="milliseconds">Duration in milliseconds</param>
        /// <returns>Audio buffer size in bytes</returns>
        public Int32 Milliseconds2Bytes(Int32 milliseconds)
        {
            // Each call builds a fresh PCM format from the cached stream bounds, and frees it.
            IntPtr format = ReadFormat();
            try
            {
                return AudioCompressionManager.Milliseconds2Bytes(format, milliseconds);
            }
            finally
            {
                Marshal.FreeHGlobal(format);
            }
        }

        private bool IsGraphCreated
        {
            get
            {
                return graph != null;
            }
        }

        /// <summary>
        /// Creates the multimedia stream once per reader; a second call throws, so Open must be the
        /// only caller. Returns the first failing HRESULT, or 0 with filterGraph set.
        /// </summary>
        private int CreateGraph(NativeDefinitions.StreamType c, int d, NativeDefinitions.IGraphBuilder e)
        {
            if (this.IsGraphCreated)
                throw new DsReaderException(StringTable.Text255());

            NativeDefinitions.MultiMediaStream stream = new NativeDefinitions.MultiMediaStream();
            graph = (NativeDefinitions.IMultiMediaStream)stream;

            int i = graph.Initialize(c, d, e);

            if (i == 0)
                i = graph.GetFilterGraph(out filterGraph);

            return i;

        }

        /// <summary>
        /// Returns 0 when a graph was released and 1 when there was none; reference counts from
        /// ReleaseComObject are discarded.
        /// </summary>
        private int ReleaseGraph()
        {
            int result = 1;
            if (IsGraphCreated)
            {
                if (filterGraph != null)
                    result = Marshal.ReleaseComObject(filterGraph);

                result = Marshal.ReleaseComObject(graph);
                filterGraph = null;
                graph = null;
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Duration comes back in 100-nanosecond units; c stays 0 when there is no graph.
        /// </summary>
        private int GetDuration(out long c)
        {
            c = 0;

            int i = E_HANDLE;
            if (IsGraphCreated)
                i = graph.GetDuration(out c);

            return i;
        }

        private int Seek(long c)
        {
            int i = E_HANDLE;
            if (IsGraphCreated)
                i = graph.Seek(c);

            return i;
        }

        /// <summary>
        /// The filter graph is fetched here too in case CreateGraph did not obtain it.
        /// </summary>
        private int RenderFile(string c, int d)
        {
            int i = E_HANDLE;
            if (IsGraphCreated)
            {
                i = graph.OpenFile(c, d);
                if (i == 0 && filterGraph == null)
                    i = graph.GetFilterGraph(out filterGraph);
            }

            return i;
        }

        private int AddMediaStream(object c, Guid d, int e, out NativeDefinitions.IMediaStream f)
        {
            f = null;
            int i = E_HANDLE;
            if (IsGraphCreated)
            {
                i = graph.AddMediaStream(c, d, e, out f);
            }

            return i;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DsReader"/> class.
        /// </summary>
        /// <param name="fileName">Audio file name.</param>
        public DsReader(String fileName)
        {
            // A failed open leaves HasAudio false rather than throwing, unless a native call
            // raised an exception.
            hasAudio = Open(fileName);
        }

        /// <summary>
        /// Read the wave format
        /// </summary>
        /// <returns>Retrieving a pointer that points to the contents of a structure allocated by the <b>IMalloc::Alloc</b> method.</returns>
        public IntPtr ReadFormat()
        {
            if (!HasAudio)
                return IntPtr.Zero;

            // Builds a PCM format from the stream's rate, bit depth and channel count as kept in
            // the format fields.
            return AudioCompressionManager.GetPcmFormat(format.Channels, format.BitsPerSample, format.SamplesPerSec);
        }

        /// <summary>
        /// Get the duration of audio.
        /// </summary>
        /// <returns>Duration of the audio in bytes</returns>
        public Int32 GetLengthInBytes()
        {
            // For example 2500 ms at 176400 bytes/s gives ceil(441000) = 441000 bytes.
            Int32 duration = (Int32)Math.Ceiling(GetDurationMs() * format.AvgBytesPerSec / 1000d);
            return duration;
        }

        /// <summary>
        /// Read the audio data
        /// </summary>
        /// <param name="skipBytes"> Data seek position</param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public Byte[] ReadDataInBytes(Int32 skipBytes)
        {
            return ReadDataInBytes(skipBytes, -1);
        }

        /// <summary>
        /// Read the audio data
        /// </summary>
        /// <param name="skipBytes"> Data seek position</param>
        /// <param name="readBytes">
        /// Data length
        /// </param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public Byte[] ReadDataInBytes(Int32 skipBytes, Int32 readBytes)
        {
            // The seek is rounded down to whole seconds, so any byte remainder below one second of
            // audio is dropped. For example 200000 bytes at 176400 bytes/s seeks to 1 s =
            // 10,000,000 units.
            Int64 seconds = (Int64)skipBytes / format.AvgBytesPerSec;
            Int64 position = seconds * 10000000L;

            // The seek result is ignored; a failed seek reads from the current position.
            Int32 result = this.Seek(position);
            return this.ReadSamples(readBytes);
        }

        /// <summary>
        /// Read the audio data
        /// </summary>
        /// <param name="skipSeconds">
        /// Data seek position
        /// </param>
        /// <param name="readSeconds">
        /// Data length
        /// </param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public Byte[] ReadData(Int32 skipSeconds, Int32 readSeconds)
        {
            // The multiplication is done in Int64 because skipSeconds is promoted by the long
            // literal, so large offsets do not overflow.
            Int64 position = skipSeconds * 10000000L;

            Int32 result = this.Seek(position);
            Int32 size = readSeconds * format.AvgBytesPerSec;

            return this.ReadSamples(size);
        }

        /// <summary>
        /// Read the audio data
        /// </summary>
        /// <param name="skipSeconds">
        /// Data seek position
        /// </param>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public Byte[] ReadData(Int32 skipSeconds)
        {
            Int64 position = skipSeconds * 10000000L;

            Int32 result = this.Seek(position);

            return this.ReadSamples(-1);
        }

        /// <summary>
        /// Read the audio data
        /// </summary>
        /// <returns>Data as <see cref="Array"/> of bytes</returns>
        public Byte[] ReadData()
        {
            return ReadData(0);
        }

        /// <summary>
        /// With c == -1 the whole remainder is read in repeated chunks the size of the full
        /// duration; otherwise a single buffer of c bytes is filled once.
        /// </summary>
        private Byte[] ReadSamples(Int32 c)
        {
            Boolean d = c == -1;

            MemoryStream output = new MemoryStream();

            if (c == -1)
            {
                c = (Int32)Math.Ceiling(GetDurationMs() * format.AvgBytesPerSec / 1000d);
            }

            // A zero request, for example from a zero duration, falls back to a 16384-byte buffer
            // so AllocHGlobal and ReadBuffer get a positive size.
            c = c == 0 ? 16384 : c;
            IntPtr e = Marshal.AllocHGlobal(c);

            try
            {
                do
                {
                    // ReadBuffer overwrites c with the bytes actually filled; a short final read
                    // therefore shrinks the chunk size for any later iteration.
                    Int32 result = this.ReadBuffer(e, ref c, 2, -1);

                    // A nonzero result covers both errors and the end-of-stream value 1, either of
                    // which ends the loop.
                    if (result != 0 || c <= 0)
                        break;

                    Byte[] chunk = new Byte[c];
                    Marshal.Copy(e, chunk, 0, chunk.Length);
                    output.Write(chunk, 0, chunk.Length);

                } while (d);

                return output.ToArray();
            }
            finally
            {

                Marshal.FreeHGlobal(e);
            }
        }

        /// <summary>
        /// Release all resources.
        /// </summary>
        public void Close()
        {
            // The sample is released before the graph, because the stream objects belong to the
            // graph.
            if (hasAudio)
            {
                ReleaseSample();
            }
            ReleaseGraph();
        }

        private bool IsStreamAttached
        {
            get
            {
                return audioStream != null;
            }
        }

        /// <summary>
        /// Attaches the primary audio stream once, reads its format into the field and creates an
        /// AudioData object with that format. On a format failure the stream reference is dropped
        /// so the reader stays unattached.
        /// </summary>
        private int AttachStream(NativeDefinitions.IMediaStream c)
        {
            int i;
            if (c == null)
                throw new ArgumentNullException(StringTable.Text256());

            if (IsStreamAttached)
                throw new DsReaderException(StringTable.Text255());

            i = E_HANDLE;
            audioStream = c as NativeDefinitions.IAudioMediaStream;

            if (audioStream != null)
            {
                i = audioStream.GetFormat(out format);
                if (i == 0)
                {
                    NativeDefinitions.AudioData data = new NativeDefinitions.AudioData();
                    audioData = (NativeDefinitions.IAudioData)data;
                    i = audioData.SetFormat(ref format);
                }
                else
                    audioStream = null;
            }

            return i;
        }

        /// <summary>
        /// The sample, if one was created, is completed first, and the COM objects are released
        /// only if that succeeds; on failure they remain attached.
        /// </summary>
        private int ReleaseSample()
        {
            int i = 1;
            if (IsStreamAttached)
            {
                // The flag value 4 is passed to CompleteSample with an infinite timeout.
                i = sample == null ? 0 : CompleteSample(4, -1);
                if (NativeDefinitions.HResult.Succeeded(i))
                {
                    int sampleCount = sample == null ? 0 : Marshal.ReleaseComObject(sample);
                    int dataCount = Marshal.ReleaseComObject(audioData);
                    int streamCount = Marshal.ReleaseComObject(audioStream);

                    sample = null;
                    audioData = null;
                    audioStream = null;
                }
            }
            return i;
        }

        /// <summary>
        /// The sample is created lazily on the first read and reused afterwards. On success size
        /// becomes the number of bytes that were filled.
        /// </summary>
        private int ReadBuffer(IntPtr buffer, ref int size, int flags, int timeout)
        {
            if (buffer == IntPtr.Zero || size <= 0)
                throw new ArgumentNullException(StringTable.Text257());

            Int32 i = E_HANDLE;
            if (IsStreamAttached)
            {
                i = 0;
                if (sample == null)
                    i = audioStream.CreateSample(audioData, 0, out sample);

                if (i == 0)
                {
                    // The SetBuffer result is overwritten by the result of Attach.
                    i = audioData.SetBuffer(size, buffer, 0);
                    i = sample.Update(1, IntPtr.Zero, null, 0);
                    if (i == MS_S_PENDING)
                        i = sample.CompletionStatus(flags, timeout);

                    // End of stream is mapped to 1, which still counts as success so that GetInfo
                    // reports the final partial size.
                    if (i == MS_S_ENDOFSTREAM)
                        i = 1;

                    if (NativeDefinitions.HResult.Succeeded(i))
                    {
                        Int32 startTime;
                        IntPtr stopTime;
                        i = audioData.GetInfo(out startTime, out stopTime, out size);
                    }
                }
            }
            return i;
        }

        private int CompleteSample(Int32 c, Int32 d)
        {
            int i = E_HANDLE;
            if (IsStreamAttached)
            {
                if (sample != null)
                {
                    i = sample.CompletionStatus(c, d);
                    if (i == MS_S_ENDOFSTREAM)
                    {
                        i = 1;
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Len of audio in milliseconds.
        /// </summary>
        /// <returns>Len of audio in milliseconds.</returns>
        public Int32 GetDurationInMS()
        {
            Double c = GetDurationMs();
            return (Int32)c;
        }

        private Double GetDurationMs()
        {
            Int64 c;
            int i = GetDuration(out c);

            // Converts 100-nanosecond units to milliseconds: 10000 units per ms.
            return c / 10000d;
        }

        /// <summary>
        /// Has audio in the file
        /// </summary>
        public bool HasAudio
        {
            get
            {
                return hasAudio;
            }
        }

        private bool Open(String c)
        {
            try
            {
                NativeDefinitions.IMediaStream d = null;

                // Intermediate results are overwritten, so only the RenderFile and AttachStream
                // results decide success.
                int i = CreateGraph(NativeDefinitions.StreamType.Read, 1, null);
                i = AddMediaStream(null, NativeDefinitions.PurposeIds.PrimaryAudio, 0, out d);
                i = RenderFile(c, 8);

                if (i == 0)
                {
                    i = AttachStream(d);
                    if (i == 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any native exception is rethrown with only its message; the original stack trace
                // is lost.
                throw new DsReaderException(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Release all resources.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    }

}
