using System;
using System.Windows.Forms;

namespace About
{
    enum SwitchState
    {
        Off,
        On,
    }

    delegate void StatusHandler(object sender, StateEventArgs e);

    enum RecordKind : uint
    {
        Alpha,
        Beta,

        Gamma,
        Delta,

        Epsilon,
    }

    struct RecordHeader
    {
        /// <summary>
        /// Kind is uint-backed, so the header's fields are all 32-bit.
        /// </summary>
        public uint Length;
        public RecordKind Kind;
        private uint reserved;
    }

    /// <summary>
    /// Shared, Append and Exclusive are distinct bits, so they combine with bitwise OR; None is
    /// zero and tests false against any flag.
    /// </summary>
    [Flags]
    enum AccessFlags
    {
        None = 0,
        Shared = 0x4,
        Append = 0x10,
        Exclusive = 0x20,
    }

    delegate void ChangeHandler(object sender, CharInputEventArgs e);

    enum Priority : ushort
    {
        Primary = 0x1,
        Secondary = 0x2,
    }
}
