/*
 * Runs audio through DirectX Media Objects reached by COM display names. CreateFilter binds a name
 * to a filter that is used as an IMediaObject. Callers then set input and output media types, call
 * AllocateStreamingResources, push blocks from a wave reader through ProcessInput, pull
 * ProcessOutput into WaveWriter instances and free the resources. The GUID fields fill those media
 * types, and the type enumerators and OutputToInputSize serve the resampler and WMA decoder
 * subclasses. EncodeWmaDmo and DecodeWmaDmo return a whole converted stream as a format pointer
 * plus raw bytes.
 */
namespace Dalretro.Audio
{
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Dalretro.Audio;
    using System.Runtime.InteropServices;

    internal abstract class DmoConvert : IDisposable
    {
        /// <summary>
        /// The static GUIDs below go into AMMediaType.majortype (Audio), subtype (PCM, WMA) and
        /// formattype (WaveEx) before a type is set on a DMO.
        /// </summary>
        internal static readonly Guid PCM = new Guid(1, 0, 16, 128, 0, 0, 170, 0, 56, 155, 113);

        internal static readonly Guid Audio = new Guid("{73647561-0000-0010-8000-00AA00389B71}");

        internal static readonly Guid WaveEx = new Guid("{05589f81-c356-11ce-bf01-00aa0055595a}");

        internal static readonly Guid WMA = new Guid("{00000161-0000-0010-8000-00aa00389b71}");
        internal static readonly Guid WMA9 = new Guid("{00000162-0000-0010-8000-00aa00389b71}");

        private static void DecodeWMSpeechDmo(string fileName)
        {
            ConvertDmo("@device:dmo:{874131CB-4ECC-443B-8948-746B89595D20}{00000000-0000-0000-0000-000000000000}", fileName);
        }

        private static void EncodeWMSpeechDmo(string fileName)
        {
            ConvertDmo("@device:dmo:{1F1F4E1A-2252-4063-84BB-EEE75F8856D5}{33D9A761-90C8-11D0-BD43-00A0C911CE86}", fileName);
        }

        /// <summary>
        /// Converts one PCM wave file in a single run. The input type is built from the file's own
        /// format, and the output type is the first one the DMO lists, taken unchanged. Output is
        /// written to fileName + ".wav" and each refused block to fileName + "1.wav", so "a.wav"
        /// yields "a.wav.wav" and "a.wav1.wav".
        /// </summary>
        private static void ConvertDmo(string DmoId, string fileName)
        {
            // create wmspeech DMO
            WinApi.IBaseFilter filter = CreateFilter(DmoId);
            WinApi.IMediaObject mo = filter as WinApi.IMediaObject;

            int input;
            int output;
            mo.GetStreamCount(out input, out output);

            // set input and output types
            WinApi.AMMediaType pmt = new WinApi.AMMediaType();
            mo.GetInputType(0, 0, pmt);
            FileStream wstream = File.OpenRead(fileName);
            WaveReader wr = new WaveReader(wstream);
            IntPtr pWaveFormat = wr.ReadFormat();
            pmt.majortype = Audio;
            pmt.subtype = PCM;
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

            WinApi.AMMediaType pmtOut = new WinApi.AMMediaType();
            mo.GetOutputType(0, 0, pmtOut);
            mo.SetOutputType(0, pmtOut, WinApi.DMOSetType.None);

            AudioCompressionManager.GetWaveFormat(pmtOut.pbFormat);

            // Streaming resources must be allocated after both types are set. They are released,
            // and the files closed, when the loop ends or fails.
            mo.AllocateStreamingResources();

            int outputSize = 0;
            int outputAlignment = 0;
            mo.GetOutputSizeInfo(0, out outputSize, out outputAlignment);

            Stream ostream = File.Create(fileName + ".wav");
            WaveWriter ww = new WaveWriter(ostream, AudioCompressionManager.FormatBytes(pmtOut.pbFormat));
            Stream dstream = File.Create(fileName + "1.wav");
            WaveWriter ww1 = new WaveWriter(dstream, AudioCompressionManager.FormatBytes(pmt.pbFormat));

            int bytePos = 0;
            // Each read takes one input block: for 16-bit stereo PCM nBlockAlign is 4, so reads
            // start at bytes 0, 4, 8 and so on.
            int bytes = inFormat.nBlockAlign;
            long zeroFrames = 0;
            // readFrames counts refused blocks, not reads, and it sets how much silence is fed
            // after the input ends.
            long readFrames = 0;

            try
            {
                while (true)
                {
                    byte[] inData = wr.ReadDataInBytes(bytePos, bytes);
                    bytePos += bytes;

                    // An empty read means the input is used up, and zero-filled blocks are then
                    // fed so the DMO can give out what it holds. With readFrames 2 the test is
                    // zeroFrames > 3, so silence is fed at zeroFrames 0 to 3 and the fifth empty
                    // read breaks. A refused silence block raises readFrames and extends this.
                    if (inData.Length == 0)
                    {
                        if (zeroFrames > readFrames + 1)
                            break;
                        inData = new byte[bytes];
                        zeroFrames++;
                    }

                    WinApi.DMOInputStatusFlags statusFlags;
                    mo.GetInputStatus(0, out statusFlags);

                    MediaBuffer bufferIn = new MediaBuffer(inData.Length * 20);
                    bufferIn.LoadData(inData, inData.Length);

                    int pa1 = mo.ProcessInput(
                        0,
                        bufferIn,
                        WinApi.DMOInputDataBuffer.None,
                        0,
                        0);

                    // A nonzero HRESULT, such as E_NotAccepting, means the DMO did not take the block.
                    // The block is counted and logged, the output the DMO holds is pulled below, and
                    // the block is offered again on the next pass.
                    if (pa1 != 0)
                    {
                        readFrames++;
                        ww1.WriteData(inData);
                        bytePos -= bytes;
                    }

                    int out1Status;
                    WinApi.DMOOutputDataBuffer od = new WinApi.DMOOutputDataBuffer();
                    od.dwStatus = WinApi.DMOOutputDataBufferFlags.None;//=0
                    MediaBuffer bufferOut = new MediaBuffer(inData.Length * 20);
                    od.pBuffer = bufferOut;
                    // Only one ProcessOutput call is made per pass, so output still held in the
                    // DMO is taken on later passes.
                    mo.ProcessOutput(
                    WinApi.DMOProcessOutput.None,
                    1,
                    new[] { od },
                    out out1Status);

                    if (bufferOut.Length > 0)
                    {
                        byte[] outData = new byte[bufferOut.Length];
                        bufferOut.RetrieveData(outData, 0);
                        ww.WriteData(outData);
                    }
                }
            }
            finally
            {
                mo.FreeStreamingResources();

                wr.Close();
                ww.Close();
                ww1.Close();
            }
        }

        /// <summary>
        /// The writer is created with the encoder's output format. After Convert fills it,
        /// WaveReader parses the same MemoryStream back into a format pointer and data bytes.
        /// </summary>
        public static void EncodeWmaDmo(IAudioReader ar, out IntPtr format, out byte[] data)
        {
            DmoWmaEncoder encoder = new DmoWmaEncoder(ar);
            MemoryStream memoryStream = new MemoryStream();

            IntPtr format2 = encoder.OutputMediaType.Format;
            WaveWriter io2 = new WaveWriter(memoryStream,
                AudioCompressionManager.FormatBytes(format2));
            encoder.Convert(io2);
            encoder.Close();

            WaveReader wr = new WaveReader(memoryStream);
            format = wr.ReadFormat();
            data = wr.ReadData();
            io2.Close();
            wr.Close();
        }

        /// <param name="ar">IN reader.</param>
        /// <param name="format">WaveEx format.</param>
        /// <param name="data">OUT data.</param>
        public static void DecodeWmaDmo(IAudioReader ar, out IntPtr format, out byte[] data)
        {
            DmoWmaDecoder decoder = new DmoWmaDecoder(ar);
            MemoryStream memoryStream = new MemoryStream();

            // The decoder's first listed output type, chosen in its constructor, decides the
            // returned format. The rest is the same MemoryStream round trip as EncodeWmaDmo.
            IntPtr format2 = decoder.OutputMediaType.Format;
            WaveWriter io2 = new WaveWriter(memoryStream,
                AudioCompressionManager.FormatBytes(format2));
            decoder.Convert(io2);
            decoder.Close();

            WaveReader wr = new WaveReader(memoryStream);
            format = wr.ReadFormat();
            data = wr.ReadData();
            io2.Close();
            wr.Close();
        }

        /// <summary>
        /// Asks for input stream 0 types at index 0, 1, 2 and so on until GetInputType returns any
        /// nonzero HRESULT, such as E_NoMoreItems past the last index. A DMO listing three types
        /// yields indices 0 to 2 and stops at 3, and a failure at index 0 yields an empty list.
        /// </summary>
        internal static List<DsMediaType> GetSupportedInputFormats(WinApi.IMediaObject mo)
        {
            List<DsMediaType> formats = new List<DsMediaType>();

            int hr = 0;
            for (int i = 0; hr == 0; i++)
            {
                WinApi.AMMediaType pmt = new WinApi.AMMediaType();
                hr = mo.GetInputType(0, i, pmt);
                if (hr == 0)
                {
                    formats.Add(new DsMediaType(pmt));
                }
            }
            return formats;
        }

        /// <summary>
        /// Same enumeration over output stream 0 through GetOutputType.
        /// </summary>
        internal static List<DsMediaType> GetSupportedOutputFormats(WinApi.IMediaObject mo)
        {
            List<DsMediaType> formats = new List<DsMediaType>();

            int hr = 0;
            for (int i = 0; hr == 0; i++)
            {
                WinApi.AMMediaType pmt = new WinApi.AMMediaType();
                hr = mo.GetOutputType(0, i, pmt);
                if (hr == 0)
                {
                    formats.Add(new DsMediaType(pmt));
                }
            }
            return formats;
        }

        /// <summary>
        /// Turns an output byte count into the input bytes covering the same time, using the ratio
        /// of average byte rates, and rounds down to whole input blocks. Input at 176400 B/s with
        /// nBlockAlign 4 and output at 88200 B/s give ratio 0.5, so 1001 output bytes become 2002,
        /// cut to 2000.
        /// </summary>
        internal static int OutputToInputSize(WaveFormat inputFormat, WaveFormat outputFormat, long outputSize)
        {
            double num = (double)outputFormat.nAvgBytesPerSec / (double)inputFormat.nAvgBytesPerSec;
            int num1 = (int)((double)outputSize / num);
            if (num1 % inputFormat.nBlockAlign != 0)
                num1 -= num1 % inputFormat.nBlockAlign;
            return num1;
        }

        /// <summary>
        /// Parses the display name into a moniker in a new bind context and binds it, asking for
        /// the IBaseFilter interface. Failing HRESULTs from CreateBindCtx and MkParseDisplayName
        /// become exceptions. The bind context and moniker are released either way, while the
        /// returned filter belongs to the caller.
        /// </summary>
        internal static WinApi.IBaseFilter CreateFilter(string displayName)
        {
            WinApi.IBaseFilter baseFilter = null;
            IBindCtx ppbc = null;
            IMoniker moniker = null;

            try
            {
                Marshal.ThrowExceptionForHR(WinApi.CreateBindCtx(0, out ppbc));
                int pchEaten;
                Marshal.ThrowExceptionForHR(WinApi.MkParseDisplayName(ppbc, displayName, out pchEaten, out moniker));
                Guid guid = typeof(WinApi.IBaseFilter).GUID;
                object ppvResult;
                moniker.BindToObject(ppbc, null, ref guid, out ppvResult);
                baseFilter = (WinApi.IBaseFilter)ppvResult;
            }
            finally
            {
                if (ppbc != null)
                    Marshal.ReleaseComObject(ppbc);
                if (moniker != null)
                    Marshal.ReleaseComObject(moniker);
            }

            return baseFilter;
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
