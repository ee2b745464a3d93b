/*
 * Converts audio from an IAudioReader through a DirectX Media Object bound from a moniker path and
 * writes the result to a WaveWriter. The constructor creates the object, sets its input type from
 * the reader's format labeled as PCM, and sets its output type to the first one it offers. It then
 * allocates streaming resources and records that output format. Setting CurrentStream clears and
 * replaces the output type. TranscodeTo pulls chunks from the reader by byte offset, pushes each
 * into the object, pulls any ready output on the same pass, and frees the streaming resources at
 * the end.
 */
using System;
using System.Collections.Generic;
using About;
using Dalretro.Audio;

namespace Transcoding
{
    internal class WaveTranscoder : AudioHelpers
    {
        private IAudioReader reader;
        private NativeDefinitions.IMediaObjectTypes transform;
        private StreamFormat stream;

        public WaveTranscoder(IAudioReader reader)
        {
            this.reader = reader;
            string source = Strings.StringTable.Text258();
            transform = CreateTransform(source, reader);
            stream = ReadOutputFormat(transform);
        }

        private static StreamFormat ReadOutputFormat(NativeDefinitions.IMediaObjectTypes format)
        {
            NativeDefinitions.DmoMediaType mediaType = new NativeDefinitions.DmoMediaType();
            // Reads the type at index 0 of output stream 0, which is also what CreateTransform set
            // as output.
            int result = format.GetOutputType(0, 0, mediaType);

            return new StreamFormat(mediaType);
        }

        /// <summary>
        /// Gets or sets the output format of the transform
        /// </summary>
        public StreamFormat CurrentStream
        {
            get
            {
                return stream;
            }
            set
            {
                SetStream(value);
            }
        }

        private void SetStream(StreamFormat value)
        {
            // The output type is cleared before the new one is set. stream takes the new value
            // whatever the two calls return.
            int result = transform.SetOutputType(0, null, NativeDefinitions.DmoSetTypeFlags.Clear);
            result = transform.SetOutputType(0, value.GetMediaType(), NativeDefinitions.DmoSetTypeFlags.None);
            stream = value;
        }

        /// <summary>
        /// Create the transform object and set its input and output types
        /// </summary>
        /// <param name="path"></param>
        /// <param name="media"></param>
        /// <returns></returns>
        private static NativeDefinitions.IMediaObjectTypes CreateTransform(string path, IAudioReader media)
        {
            NativeDefinitions.IMediaObject mediaObject = AudioHelpers.BindFileMoniker(path);
            NativeDefinitions.IMediaObjectTypes result = mediaObject as NativeDefinitions.IMediaObjectTypes;

            int inputStreams, outputStreams;
            int hr = result.GetStreamCount(out inputStreams, out outputStreams);

            NativeDefinitions.DmoMediaType inputType = new NativeDefinitions.DmoMediaType();
            hr = result.GetInputType(0, 0, inputType);

            // The reader's format pointer goes into the input type as is.
            IntPtr format = media.ReadFormat();
            inputType.MajorType = AudioHelpers.MediaTypeAudioGuid;
            inputType.SubType = AudioHelpers.SubTypePcmGuid;
            inputType.FormatType = AudioHelpers.FormatTypeGuid;
            inputType.FormatPointer = format;
            inputType.FormatSize = 50;

            NativeDefinitions.DmoMediaType currentType;
            hr = result.GetInputCurrentType(0, out currentType);
            // Input is set before output index 0 is read and set, and resources are allocated
            // last; Transcode frees them at its end.
            hr = result.SetInputType(0, inputType, NativeDefinitions.DmoSetTypeFlags.None);

            int size, lookahead, alignment;
            hr = result.GetInputSizeInfo(0, out size, out lookahead, out alignment);

            NativeDefinitions.DmoMediaType outputType = new NativeDefinitions.DmoMediaType();
            hr = result.GetOutputType(0, 0, outputType);
            hr = result.SetOutputType(0, outputType, NativeDefinitions.DmoSetTypeFlags.None);

            hr = result.AllocateStreamingResources();

            int outputSize, outputAlignment;
            hr = result.GetOutputSizeInfo(0, out outputSize, out outputAlignment);

            return result;
        }

        /// <summary>
        /// Lists the output formats of the transform
        /// </summary>
        public List<StreamFormat> GetStreams()
        {
            return AudioHelpers.EnumerateSources(transform);
        }

        /// <summary>
        /// Transcodes all audio data into the writer
        /// </summary>
        public void TranscodeTo(WaveWriter writer)
        {
            Transcode(reader, writer, transform);
        }

        private static void Transcode(IAudioReader reader, WaveWriter writer, NativeDefinitions.IMediaObjectTypes format)
        {
            int result = 0;
            NativeDefinitions.DmoMediaType inputType = new NativeDefinitions.DmoMediaType();
            result = format.GetInputType(0, 0, inputType);
            // Both formats are read back from the transform, so the chunk size follows what it
            // currently holds, including an output set through CurrentStream.
            WaveFormat inputFormat = AudioCompressionManager.GetWaveFormat(inputType.FormatPointer);

            NativeDefinitions.DmoMediaType outputType = new NativeDefinitions.DmoMediaType();
            result = format.GetOutputType(0, 0, outputType);
            WaveFormat outputFormat = AudioCompressionManager.GetWaveFormat(outputType.FormatPointer);

            int chunkSize = AudioHelpers.ScaleByteCount(inputFormat, outputFormat, outputFormat.nBlockAlign);
            int readOffset = 0;
            int emptyReads = 0;
            int failures = 0;

            while (true)
            {
                // Chunks are addressed by offset in the reader, at 0, 4096, 8192 with 4096-byte
                // chunks. A rejected chunk rolls the offset back, so the same offset is read
                // again.
                byte[] data = reader.ReadDataInBytes(readOffset, chunkSize);
                readOffset += chunkSize;

                if (data.Length == 0)
                {
                    // With no failures, the first two empty reads each feed a zero-filled chunk,
                    // and the third stops the loop since 2 > 0 + 1.
                    if (emptyReads > failures + 1)
                        break;

                    data = new byte[chunkSize];
                    emptyReads++;
                }

                NativeDefinitions.DmoInputStatus status;
                result = format.GetInputStatus(0, out status);

                MediaBuffer input = new MediaBuffer(data.Length * 20);
                input.LoadData(data, data.Length);

                int processed = format.ProcessInput(0, input, NativeDefinitions.DmoInputFlags.None, 0L, 0L);
                // A rejected input counts as a failure, which also lets the loop accept more empty
                // reads before stopping; it is offered again on the next pass, once the output the
                // DMO holds is pulled below.
                if (processed != 0)
                {
                    failures++;
                    readOffset -= chunkSize;
                }

                NativeDefinitions.DmoOutputDataBuffer output = new NativeDefinitions.DmoOutputDataBuffer();
                output.Status = NativeDefinitions.DmoInputDataFlags.None;
                MediaBuffer outputBuffer = new MediaBuffer(data.Length * 20);
                output.Buffer = outputBuffer;

                NativeDefinitions.DmoOutputDataBuffer[] outputs = new NativeDefinitions.DmoOutputDataBuffer[1];
                outputs[0] = output;

                int outputStatus;
                // Output is pulled on every pass, including after a rejected input or a
                // zero-filled chunk.
                int produced = format.ProcessOutput(default(NativeDefinitions.DmoStreamIndex), 1, outputs, out outputStatus);

                // Only passes that produced bytes write to the WaveWriter.
                if (outputBuffer.Length > 0)
                {
                    byte[] decoded = new byte[outputBuffer.Length];
                    outputBuffer.RetrieveData(decoded, 0);
                    writer.WriteData(decoded);
                }
            }

            // Pairs with AllocateStreamingResources in CreateTransform.
            result = format.FreeStreamingResources();
        }

        /// <summary>
        /// Release all source
        /// </summary>
        public void Release()
        {
        }
    }
}
