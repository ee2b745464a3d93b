using System;

namespace Dalretro.Audio {
    /// <summary>
    /// Represents errors that occur during application audio execution.
    /// </summary>
    [Serializable]
    public class AudioException : System.Exception {
        /// <summary>
        /// Holds the default message from the string table until a constructor replaces it.
        /// </summary>
        private System.String m_clsMessage = Strings.StringTable.Text0();

        /// <summary>
        /// Initiailizes an instance of <c>AudioException</c> with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AudioException(System.String message) {
            m_clsMessage = message;
        }

        /// <summary>
        /// Initiailizes an instance of <c>AudioException</c>.
        /// </summary>
        public AudioException()
            : this(Strings.StringTable.Text0()) {
        }

        /// <summary>
        /// Represents the error that occurs during application audio execution.
        /// </summary>
        public override System.String Message {
            // Returns the stored text instead of the base Exception message.
            get {
                return m_clsMessage;
            }
        }
    }


    /// <summary>
    /// Represents errors that occur during WaveIn execution.
    /// </summary>
    [Serializable]
    public class WaveInException : AudioException {
        /// <summary>
        /// The native wave-in error code. Message is built from this code on every read.
        /// </summary>
        private int m_clsId = 0;

        /// <summary>
        /// Initiailizes an instance of <c>WaveInException</c> with a specified error code.
        /// </summary>
        /// <param name="errorCode"></param>
        public WaveInException(int errorCode) {
            m_clsId = errorCode;
        }

        /// <summary>
        /// Gets an error code describing the cause of the exception.
        /// </summary>
        public int ErrorCode {
            get {
                return m_clsId;
            }
        }

        /// <summary>
        /// Represents the error that occurs during WaveIn execution.
        /// </summary>
        public override System.String Message {
            // The text is fetched from the native error table each time it is read, into a buffer
            // of 256 characters.
            get {
                int MAXERRORLENGTH = 256;
                System.Text.StringBuilder text = new System.Text.StringBuilder(MAXERRORLENGTH);
                global::About.NativeDefinitions.WaveInGetErrorText(m_clsId, text, MAXERRORLENGTH);
                return text.ToString();
            }
        }
    }
}
