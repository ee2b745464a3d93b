using System;
using System.Text;
using About;

namespace Dalretro.Audio
{
    /// <summary>
    /// Raise by WaveOut api.
    /// </summary>
    [Serializable]
    public class WaveOutException : AudioException
    {
        private Int32 errorCode = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveOutException"/> class.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        public WaveOutException(Int32 errorCode)
        {
            this.errorCode = errorCode;
        }

        /// <summary>
        /// Error message of api error
        /// </summary>
        public Int32 ErrorCode
        {
            get
            {
                return this.errorCode;
            }
        }

        /// <summary>
        /// Represents the message to display when an exception is thrown.
        /// </summary>
        public override string Message
        {
            get
            {
                // 256 characters are allowed for the error text.
                Int32 size = 256;
                StringBuilder b = new StringBuilder(size);
                NativeDefinitions.WaveOutGetErrorText(this.errorCode, b, size);

                return b.ToString();
            }
        }
    }
}
