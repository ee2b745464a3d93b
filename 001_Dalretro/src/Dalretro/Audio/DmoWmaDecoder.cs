/*
 * Decodes WMA through a DMO that is configured completely in the constructor. Init sets the input
 * type from the reader's format with the WMA subtype, accepts the DMO's first listed output type
 * and allocates streaming resources, so the output format is fixed before any data moves.
 * OutputMediaType exposes that format so a matching WaveWriter can be built before Convert streams
 * the input and frees the resources.
 */
namespace Dalretro.Audio
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices.ComTypes;

    internal class DmoWmaDecoder : DmoConvert
    {
        IAudioReader _ar;
        WinApi.IMediaObject _mo;
        int _bytes;
        DsMediaType _outputMediaType;

        public DmoWmaDecoder(IAudioReader ar)
        {
            this._ar = ar;
            string DmoId = "@device:dmo:{2EEB4ADF-4578-4D10-BCA7-BB955F56320A}{57F2DB8B-E6BB-4513-9D43-DCD2A6593125}";
            WinApi.AMMediaType pmtOut;
            _mo = Init(DmoId, _ar, out _bytes, out pmtOut);
            _outputMediaType = new DsMediaType(pmtOut);
        }

        private static WinApi.IMediaObject Init(string DmoId, IAudioReader wr, out int length, out WinApi.AMMediaType pmtOut)
        {
            // Create a Wma Decoder DMO
            WinApi.IBaseFilter filter = CreateFilter(DmoId);
            WinApi.IMediaObject mo = filter as WinApi.IMediaObject;

            int input;
            int output;
            mo.GetStreamCount(out input, out output);

            // Set the input type of the decoder
            WinApi.AMMediaType pmt = new WinApi.AMMediaType();
            mo.GetInputType(0, 0, pmt);
            IntPtr pWaveFormat = wr.ReadFormat();

            pmt.majortype = Audio;
            pmt.subtype = WMA;
            pmt.formattype = WaveEx;
            pmt.pbFormat = pWaveFormat;
            pmt.cbFormat = 50; // size of WAVEFORMATEX + cbSize

            WaveFormat inFormat = AudioCompressionManager.GetWaveFormat(pmt.pbFormat);

            WinApi.DMOInputStreamInfo inputStreamInfo;
            mo.GetInputStreamInfo(0, out inputStreamInfo);

            mo.SetInputType(0, pmt, WinApi.DMOSetType.None);
            int inputSize = 0;
            int maxLookahead = 0;
            int alignment = 0;
            mo.GetInputSizeInfo(0, out inputSize, out maxLookahead, out alignment);

            // Set the output type of the decoder
            pmtOut = new WinApi.AMMediaType();
            mo.GetOutputType(0, 0, pmtOut);
            mo.SetOutputType(0, pmtOut, WinApi.DMOSetType.None);

            AudioCompressionManager.GetWaveFormat(pmtOut.pbFormat);

            mo.AllocateStreamingResources();

            int outputSize = 0;
            int outputAlignment = 0;
            mo.GetOutputSizeInfo(0, out outputSize, out outputAlignment);

            // length carries the input nBlockAlign so each read is one whole WMA block. With
            // nBlockAlign 1000, reads start at bytes 0, 1000, 2000 and so on.
            int bytes = inFormat.nBlockAlign;
            length = bytes;

            return mo;
        }

        /// <summary>
        /// Built from the type set in Init, its Format pointer feeds the WaveWriter header in
        /// DecodeWmaDmo.
        /// </summary>
        public DsMediaType OutputMediaType
        {
            get
            {
                return _outputMediaType;
            }
        }

        /// <summary>
        /// Enumerates the output types of this instance's DMO after its own output type has already
        /// been set.
        /// </summary>
        public List<DsMediaType> GetSupportedOutputFormats()
        {
            return GetSupportedOutputFormats(_mo);
        }

        /// <summary>
        /// Streams the reader from byte 0 into ww. ww should carry OutputMediaType's format, as
        /// DecodeWmaDmo arranges.
        /// </summary>
        public void Convert(WaveWriter ww)
        {
            Convert(_ar, ww, _mo, _bytes);
        }

        /// <summary>
        /// The input is consumed in whole WMA blocks. A block the DMO refuses is skipped and
        /// produces no output. The output of each block is pulled until the DMO has no more, and
        /// at the end of input a discontinuity drains what the decoder still holds.
        /// </summary>
        private static void Convert(IAudioReader wr, WaveWriter ww, WinApi.IMediaObject mo, int bytes)
        {
            int bytePos = 0;
            while (true)
            {
                byte[] inData = wr.ReadDataInBytes(bytePos, bytes);
                bytePos += bytes;

                bool end = inData.Length == 0;
                if (end)
                    mo.Discontinuity(0);

                WinApi.DMOInputStatusFlags statusFlags;
                mo.GetInputStatus(0, out statusFlags);

                MediaBuffer bufferIn = new MediaBuffer(inData.Length * 20);
                bufferIn.LoadData(inData, inData.Length);

                // The short-circuit skips ProcessInput once the Discontinuity has been sent.
                // bytePos is not moved back on refusal, so the next read takes the following
                // block.
                if (end || mo.ProcessInput(0, bufferIn, WinApi.DMOInputDataBuffer.None, 0, 0) == 0)
                {
                    int out1Status;
                    WinApi.DMOOutputDataBuffer[] od = new WinApi.DMOOutputDataBuffer[1];
                    do
                    {
                        od[0].dwStatus = WinApi.DMOOutputDataBufferFlags.None;//=0
                        // Output capacity is 20 input blocks, and the Incomplete test asks again
                        // while the DMO has more. dwStatus is cleared first so a flag from the
                        // previous call cannot keep the loop going.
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
                }

                if (end)
                    break;
            }
            mo.FreeStreamingResources();
        }

        public void Close()
        {
        }
    }
}
