/*
 * Mirrors an ACM format tag description as public fields. It orders by FormatTagName through
 * IComparable, and ToString returns that name so lists display it.
 */
#region Using Directives

using System;
using System.ComponentModel;

#endregion

namespace Dalretro.Audio {
    // Details about the ACM audio format tag
    [CLSCompliant(true)]
    [Description("The FormatTagDetails structure details a waveform-audio format tag for an ACM driver.")]
    public struct FormatTagDetails: IComparable {
        #region IComparable Members

        /// <summary>
        /// Explicit implementation, so it is reached only through IComparable, as Array.Sort does.
        /// Any object that is not a FormatTagDetails compares equal, returning 0. A null
        /// FormatTagName on this instance throws, while a null name on the other sorts before this
        /// one.
        /// </summary>
        int IComparable.CompareTo(object obj) {
            if (obj is FormatTagDetails) {
                FormatTagDetails ftd = (FormatTagDetails) obj;
                return FormatTagName.CompareTo(ftd.FormatTagName);
            } else {
                return 0;
            }
        }

        #endregion

        [Description(
             "Index of the format tag for which details will be retrieved. The index ranges from zero to one less than the number of format tags supported by an ACM driver."
             )]
        public int FormatTagIndex;

        [Description("Waveform-audio format tag that the FormatTagDetails structure describes.")]
        public int FormatTag;

        [Description(
             "Largest total size in bytes of the waveform-audio format of the FormatTag type. For example, this member will be 16 for PCM and 50 for ADPCM."
             )]
        public int FormatSize;

        [Description("Driver-support flags specific to the format tag.")]
        public int Support;

        [Description(
             "Number of standard formats of the FormatTag type; that is, the combination of all sample rates, bits per sample, channels, and so on. This value can specify all formats supported by the driver, but not necessarily."
             )]
        public int StandardFormats;

        [Description("String that describes the FormatTag type.")]
        public string FormatTagName;

        public int Driver;

        public override string ToString() {
            return FormatTagName;
        }
    }
}
