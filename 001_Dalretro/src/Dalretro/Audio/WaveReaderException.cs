/*
 * An exception whose Message returns the stored string instead of the base message. The
 * parameterless constructor stores StringTable.Text0().
 */
#region Using Directives

using System;

using Strings;

#endregion

namespace Dalretro.Audio {
    // WaveReaderException
    [Serializable]
    public class WaveReaderException: AudioException {
        private string message = StringTable.Text0();

        public WaveReaderException(string message) {
            this.message = message;
        }

        public WaveReaderException() : this(StringTable.Text0()) {
        }

        #region Public Properties

        public override string Message {
            get {
                return this.message;
            }
        }

        #endregion
    }
}
