using System;
using System.Collections.Generic;
using About;
using Dalretro.Audio;
using Strings;

namespace Transcoding
{
    /// <summary>
    /// Feeds a source reader through a native media object one block at a time and writes what
    /// comes out.
    /// </summary>
    internal class StreamReaderAdapter : AudioHelpers
    {
        #region Private Members

        IAudioReader reader;
        NativeDefinitions.IMediaObjectTypes mObject;
        AudioStream MType;
        int SampleLength;
        #endregion
        #region ctor
        /// <summary>
        /// Creates a new instance of StreamReaderAdapter.
        /// </summary>
        public StreamReaderAdapter(IAudioReader source)
        {
            this.reader = source;

            string moniker = StringTable.Text268();
            NativeDefinitions.DmoMediaType targetType;
            mObject = CreateMediaObject(moniker, reader, out SampleLength, out targetType);
            MType = new AudioStream(targetType);
        }
        #endregion

        static NativeDefinitions.IMediaObjectTypes CreateMediaObject(string moniker, IAudioReader source, out int sampleLength, out NativeDefinitions.DmoMediaType targetType)
        {
            NativeDefinitions.IMediaObject mediaObject = AudioHelpers.BindFileMoniker(moniker);
            NativeDefinitions.IMediaObjectTypes dmo = mediaObject as NativeDefinitions.IMediaObjectTypes;

            int iP, oP;

            int hr = dmo.GetStreamCount(out iP, out oP);

            NativeDefinitions.DmoMediaType mt = new NativeDefinitions.DmoMediaType();
            hr = dmo.GetInputType(0, 0, mt);

            // Set the input media type.
            mt.majortype = AudioHelpers.MediaTypeAudioGuid;
            mt.subtype = AudioHelpers.SubTypePcmGuid;
            mt.formattype = AudioHelpers.FormatTypeGuid;
            // Source's wave format
            IntPtr Ptr = source.ReadFormat();
            mt.cbFormat = Ptr;
            mt.lSampleSize = 50;

            // This is the source format, read from the pointer just set as the input format. Its
            // block align sets the read size.
            WaveFormat t_fmt = AudioCompressionManager.GetWaveFormat(mt.cbFormat);

            // set Source Format
            NativeDefinitions.DmoMediaType currentType;
            hr = dmo.GetInputCurrentType(0, out currentType);
            // The input type is set before the output type is chosen, because the output types the
            // object offers can depend on its input.
            hr = dmo.SetInputType(0, mt, NativeDefinitions.DmoSetTypeFlags.None);

            int pcItemsIn; int pcItemsOut; int dwFlags;
            hr = dmo.GetInputSizeInfo(0, out pcItemsIn, out pcItemsOut, out dwFlags);


            //***** target type
            NativeDefinitions.DmoMediaType t_type = new NativeDefinitions.DmoMediaType();
            hr = dmo.GetOutputType(0, 0, t_type);
            hr = dmo.SetOutputType(0, t_type, NativeDefinitions.DmoSetTypeFlags.None);

            WaveFormat MFormat = AudioCompressionManager.GetWaveFormat(t_type.cbFormat);


            hr = dmo.Flush();


            int inStream, outStream;


            hr = dmo.GetOutputSizeInfo(0, out inStream, out outStream);

           
            // Each read takes one source block. A 16-bit stereo source has a block align of 4, so
            // each read is 4 bytes.
            sampleLength = t_fmt.nBlockAlign;

            
            targetType = t_type;
            return dmo;
        }

        /// <summary>
        /// Returns the output type chosen when the object was created.
        /// </summary>
        public AudioStream Format()
        {
            return MType;
        }

        public List<AudioStream> Formats()
        {

            return AudioHelpers.EnumerateSources(mObject);

        }

        #region Methods
        /// <summary>
        /// Writes a data from the source to the destination
        /// </summary>
        public void WriteTo(WaveWriter destination)
        {
            Convert(reader, destination, mObject, SampleLength);
            
        }
        static void Convert(IAudioReader reader, WaveWriter destination, NativeDefinitions.IMediaObjectTypes What2Pro, int SampleLength)
        {
            int hr;

            int pos = 0;

            while (true)
            {
                // pos advances by SampleLength whatever the read returned. The loop ends on an
                // empty read, once the output the object still holds is drained.
                byte[] data = reader.ReadDataInBytes(pos, SampleLength);
                
                pos += SampleLength;

                // End of the source data: a discontinuity makes the object give out what it holds
                bool end = data.Length == 0;
                if (end)
                {
                    hr = What2Pro.Discontinuity(0);
                }
                

                NativeDefinitions.DmoInputStatus inputStatus;
                hr = What2Pro.GetInputStatus(0, out inputStatus);
                // The buffer holds 20 times the input, so a 4-byte block gets 80 bytes.
                var mediaBuffer = new MediaBuffer(data.Length * 20);

                mediaBuffer.LoadData(data, data.Length);

                hr = end ? 0 : What2Pro.ProcessInput(0, mediaBuffer, NativeDefinitions.DmoInputFlags.None, 0L, 0L);

                // The input buffer was not accepted; it is offered again on the next pass, once
                // the output the object holds is pulled below.
                if (hr != 0)
                {
                    pos -= SampleLength;
                }

                NativeDefinitions.DmoOutputDataBuffer[] outputBuffer = new NativeDefinitions.DmoOutputDataBuffer[1];
                do
                {
                    outputBuffer[0].dwStatus = NativeDefinitions.DmoInputDataFlags.None;

                    // Output room is sized the same way, at 20 times the block.
                    var sourceBuffer = new MediaBuffer(SampleLength * 20);
                    outputBuffer[0].pBuffer = sourceBuffer;

                    int pcItemsOut;
                    hr = What2Pro.ProcessOutput(NativeDefinitions.DmoStreamIndex.None, 1, outputBuffer, out pcItemsOut);

                    // The object sets the length it filled. Nothing is written when it produced no
                    // output for this block; it is asked again while it says more is left.
                    if (sourceBuffer.Length > 0)
                    {
                        byte[] buffer = new byte[sourceBuffer.Length];
                        sourceBuffer.RetrieveData(buffer, 0);

                        destination.WriteData(buffer);

                    }
                } while ((outputBuffer[0].dwStatus & NativeDefinitions.DmoInputDataFlags.Incomplete) != 0);

                if (end)
                {
                    break;
                }
            }

            // Runs once, after the empty read ends the loop.
            hr = What2Pro.FreeStreamingResources();

            
        }

        public void Flush()
        {
            
        }
        #endregion
    }
}
