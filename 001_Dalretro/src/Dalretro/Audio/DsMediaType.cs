/*
 * Wraps a media type and turns its format block into a label for Name and ToString: tag, bits,
 * channel text, sample rate and kbps. At 16 bits, stereo, 44100 Hz and 176400 B/s the label ends
 * "16bit - Stereo - 44100Hz - 1411kbps", because 176400 * 8 / 1000 is cut to 1411.
 */
namespace Dalretro.Audio
{
    using System;
    using Dalretro.Audio;

    internal class DsMediaType : IDisposable
    {
        private WinApi.AMMediaType _pmt;

        internal DsMediaType(WinApi.AMMediaType pmt)
        {
            _pmt = pmt;
        }

        internal WinApi.AMMediaType MediaType
        {
            get
            {
                return _pmt;
            }
        }

        /// <summary>
        /// Only 1 and 2 get words; other counts print as a number, so 6 gives "6 channels".
        /// </summary>
        private static string GetChannelsText(WaveFormat wf)
        {
            switch (wf.nChannels)
            {
                case 2:
                    return "Stereo";
                case 1:
                    return "Mono";
                default:
                    return string.Format("{0} channels", wf.nChannels);
            }
        }

        public override string ToString()
        {
            return GetName();
        }

        public IntPtr Format
        {
            get
            {
                return _pmt.pbFormat;
            }
        }

        public string Name
        {
            get
            {
                return GetName();
            }
        }

        private string GetName()
        {
            WaveFormat wf = AudioCompressionManager.GetWaveFormat(Format);
            return string.Format("{0} - {1}bit - {2} - {3}Hz - {4}kbps",
                wf.wFormatTag, wf.wBitsPerSample, GetChannelsText(wf),
                wf.nSamplesPerSec, (wf.nAvgBytesPerSec * 8) / 1000);
        }


        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
