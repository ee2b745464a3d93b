using Strings;
using About;
using System;
using System.Text;
using System.ComponentModel;
using System.Drawing;

namespace Dalretro.Audio
{
    /// <summary>
    /// Represents a record device.
    /// </summary>
    [CLSCompliant(true), ToolboxBitmap(typeof(Recorder), "Bitmap.Recorder.ico")]
    public class Recorder : Component
    {
        #region ctor
        /// <summary>
        /// Creates a new instance of Recorder.
        /// </summary>
        public Recorder() : base() { }
        #endregion

        #region Methods
        /// <summary>
        /// Opens a device.
        /// </summary>
        /// <returns>An error value.</returns>
        public int Open()
        {
            // Sends the command string unchanged. The result is the raw MCI error code, 0 on
            // success, which GetErrorString turns into text.
            int i = NativeDefinitions.mciSendString(StringTable.Text226(), null, 0, 0);
            return i;
        }
        /// <summary>
        /// Sets an device properties, format and channel.
        /// </summary>
        /// <param name="channel">Channel.</param>
        /// <param name="bitsPerSample">Bits per sample.</param>
        /// <param name="samplesPerSec">Sanples per second.</param>
        /// <returns>An error value.</returns>
        public int Configure(Channel channel, BitsPerSample bitsPerSample, SamplesPerSec samplesPerSec)
        {
            int c = (int)channel;
            int b = (int)bitsPerSample;
            int s = (int)samplesPerSec;
            // Bytes per frame across all channels. Stereo 16-bit gives 2 * 16 / 8 = 4, and mono
            // 8-bit gives 1.
            int blockAlign = (c * b) / 8;
            // Average data rate. At 44100 samples per second and a block align of 4, this is
            // 176400 bytes per second.
            int bytesPerSec = s * blockAlign;

            // The format arguments go in this order: channels, sample rate, byte rate, block
            // align, bits. The placeholders in the table string must follow the same order.
            int i = NativeDefinitions.mciSendString(string.Format(
                StringTable.Text227(), 
                c, s, bytesPerSec, blockAlign, b),
                null, 0, 0);

            return i;
        }
        public int Record()
        {
            int i = NativeDefinitions.mciSendString(AudioCompressionManager.RecordCommand, null, 0, 0);
            return i;
        }
        /// <summary>
        /// Stops a recording or a playing audio.
        /// </summary>
        public int Stop()
        {
            int i = NativeDefinitions.mciSendString(AudioCompressionManager.StopCommand, null, 0, 0);
            return i;
        }
        /// <summary>
        /// Saves record data to a file.
        /// </summary>
        public int Save(string fileName)
        {
            // The file name goes between two fixed command parts exactly as given, with nothing
            // added around it here.
            int i = NativeDefinitions.mciSendString(
                StringTable.Text228() + fileName + StringTable.Text229(),
                null, 0, 0);
            return i;
        }
        /// <summary>
        /// Closes an opened device.
        /// </summary>
        public int Close()
        {
            int i = NativeDefinitions.mciSendString(AudioCompressionManager.CloseCommand, null, 0, 0);
            return i;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns true if recording or false otherwise.
        /// </summary>
        [Description("Returns true if recording or false otherwise.")]
        public bool IsRecording
        {
            get
            {
                // Compares the whole status reply to one fixed string, so any other reply reads as
                // not recording.
                return (Status == StringTable.Text230());
            }
        }
        /// <summary>
        /// Gets current device status.
        /// </summary>
        [Description("Gets current device status.")]
        public string Status
        {
            get
            {
                // The reply is limited to this many characters, including the terminating null.
                int stringNP = 128;
                StringBuilder stringBuilder = new StringBuilder(stringNP);
                NativeDefinitions.mciSendString(AudioCompressionManager.StatusCommand, stringBuilder, stringNP, 0);

                return stringBuilder.ToString();
            }
        }
        #endregion

        #region Helpers
        public static string GetErrorString(int err)
        {
            // Room for 256 characters of error text.
            int stringNP = 0x100;
            StringBuilder stringBuilder = new StringBuilder(stringNP);
            NativeDefinitions.mciGetErrorString(err, stringBuilder, stringNP);

            return stringBuilder.ToString();
        }

        public enum Channel
        {
            /// <summary>
            /// The value is the channel count and is used directly in the block-align arithmetic.
            /// </summary>
            Mono = 1,
            Stereo = 2
        }
        /// <summary>
        /// Represents a sample per second.
        /// </summary>
        public enum SamplesPerSec
        {
            /// <summary>
            /// 8 kHZ
            /// </summary>
            Sps8000 = 8000,
            /// <summary>
            /// If you don’t need to use sound — just to give your users the idea, I would think that optimum is [at least] 11000 Hz.
            /// </summary>
            Sps11025 = 11025,
            /// <summary>
            /// Good voice quality
            /// </summary>
            Sps22050 = 22050,
            /// <summary>
            /// Standard CD quality
            /// </summary>
            Sps44100 = 44100,
            /// <summary>
            /// 48 kHz; Digital Audio and DVD audio
            /// </summary>
            Sps48000 = 48000,
            /// <summary>
            /// 96 kHz. Stereo 16-bit at this rate needs 4 * 96000 = 384000 bytes per second.
            /// </summary>
            Sps96000 = 96000
        }
        public enum BitsPerSample
        {
            /// <summary>
            /// The value is the bit depth and is divided by 8 to get block align, so only multiples
            /// of 8 give whole bytes.
            /// </summary>
            Bps8 = 8,
            Bps16 = 16
        }
        #endregion
    }
}
