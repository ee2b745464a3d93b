/*
 * Converts PCM from a reader's format to a writer's format through a DMO, set up in two steps. The
 * constructor reads the source format, creates the DMO and sets only its input type. Convert takes
 * the target format from the WaveWriter, sets the output type and allocates streaming resources.
 * It then streams the whole source in chunks worth about one second of output and frees the
 * resources again.
 */
namespace Dalretro.Audio
{
    using System;
    using System.Runtime.InteropServices.ComTypes;

    internal class DmoResampler : DmoConvert
    {
        IAudioReader _ar;
        WinApi.IMediaObject _mo;

        public DmoResampler(IAudioReader ar)
        {
            _ar = ar;
            string DmoId = "@device:dmo:{F447B69E-1884-4A7E-8055-346F74D6EDB3}{F3602B3F-0592-48DF-A4CD-674721E7EBEB}";
            IntPtr pWaveFormat = _ar.ReadFormat();
            _mo = Init(DmoId, pWaveFormat);
        }

        /// <summary>
        /// The DMO's first listed input type is reused with majortype, subtype and formattype
        /// overwritten and the reader's format block attached. Nothing here depends on the output
        /// side.
        /// </summary>
        private static WinApi.IMediaObject Init(string DmoId, IntPtr format)
        {
            // Create a resampler DMO
            WinApi.IBaseFilter filter = CreateFilter(DmoId);
            WinApi.IMediaObject mo = filter as WinApi.IMediaObject;

            int input;
            int output;
            mo.GetStreamCount(out input, out output);

            // Set the input type of the resampler
            WinApi.AMMediaType pmt = new WinApi.AMMediaType();
            mo.GetInputType(0, 0, pmt);
            pmt.majortype = Audio;
            pmt.subtype = PCM;
            pmt.formattype = WaveEx;
            pmt.pbFormat = format;
            pmt.cbFormat = 50; // size of WAVEFORMATEX + cbSize
            
            WinApi.DMOInputStreamInfo inputStreamInfo;
            mo.GetInputStreamInfo(0, out inputStreamInfo);

            mo.SetInputType(0, pmt, WinApi.DMOSetType.None);

            int inputSize = 0;
            int maxLookahead = 0;
            int alignment = 0;
            mo.GetInputSizeInfo(0, out inputSize, out maxLookahead, out alignment);

            return mo;
        }

        /// <summary>
        /// The output type starts from the DMO's first listed output type. It keeps that type's
        /// major type and subtype, and only formattype and the format block are replaced with the
        /// writer's.
        /// </summary>
        private static void Convert(WinApi.IMediaObject mo, IAudioReader wr, WaveWriter ww)
        {
            WaveFormat inFormat = AudioCompressionManager.GetWaveFormat(wr.ReadFormat());
            IntPtr format = ww.GetFormat();
            WinApi.AMMediaType pmt = new WinApi.AMMediaType();
            mo.GetOutputType(0, 0, pmt);
            pmt.formattype = WaveEx;
            pmt.pbFormat = format;
            pmt.cbFormat = 50; // size of WAVEFORMATEX + cbSize

            mo.SetOutputType(0, pmt, WinApi.DMOSetType.None);
            WaveFormat outFormat = AudioCompressionManager.GetWaveFormat(pmt.pbFormat);

            mo.AllocateStreamingResources();

            int outputSize = 0;
            int outputAlignment = 0;
            mo.GetOutputSizeInfo(0, out outputSize, out outputAlignment);

            // Chunk size is the input length that matches one second of output. From 176400 B/s
            // input with nBlockAlign 4 to 88200 B/s output the ratio is 0.5, so each read asks for
            // 88200 / 0.5 = 176400 bytes.
            int bytes = OutputToInputSize(inFormat, outFormat, outFormat.nAvgBytesPerSec);
            int bytePos = 0;

            while (true)
            {
                byte[] inData = wr.ReadDataInBytes(bytePos, bytes);
                bytePos += bytes;

                // At the end of input a discontinuity makes the resampler give out the samples it
                // still holds for lookahead; they are drained below before the loop ends.
                bool end = inData.Length == 0;
                if (end)
                    mo.Discontinuity(0);

                WinApi.DMOInputStatusFlags statusFlags;
                mo.GetInputStatus(0, out statusFlags);

                MediaBuffer bufferIn = new MediaBuffer(inData.Length * 20);
                bufferIn.LoadData(inData, inData.Length);

                int pa1 = end ? 0 : mo.ProcessInput(
                    0,
                    bufferIn,
                    WinApi.DMOInputDataBuffer.None,
                    0,
                    0);


                // Output is pulled after every pass until the DMO has no more. A rejected block
                // is offered again on the next pass, once the output it waits on is pulled.
                if (pa1 != 0)
                    bytePos -= bytes;

                int out1Status;
                WinApi.DMOOutputDataBuffer[] od = new WinApi.DMOOutputDataBuffer[1];
                // The loop repeats while the DMO sets Incomplete, so the buffer size of 20 chunks
                // only changes how many calls are needed. dwStatus is cleared first so the test
                // sees only this call's flags.
                do
                {
                    od[0].dwStatus = WinApi.DMOOutputDataBufferFlags.None;//=0
                    MediaBuffer bufferOut = new MediaBuffer(bytes * 20);
                    od[0].pBuffer = bufferOut;
                    mo.ProcessOutput(
                    WinApi.DMOProcessOutput.None,
                    1,
                    od,
                    out out1Status);

                    if (bufferOut.Length > 0)
                    {
                        byte[] outData = new byte[bufferOut.Length];
                        bufferOut.RetrieveData(outData, 0);
                        ww.WriteData(outData);
                    }
                } while ((od[0].dwStatus & WinApi.DMOOutputDataBufferFlags.Incomplete) != 0);

                if (end)
                    break;
            }

            mo.FreeStreamingResources();
        }


        /// <summary>
        /// The writer's format must already be set, because it becomes the DMO output type. Reading
        /// starts again at byte 0 of the reader.
        /// </summary>
        public void Convert(WaveWriter ww)
        {
            Convert(_mo, _ar, ww);
        }

        public void Close()
        {
        }
        
    }    
}
