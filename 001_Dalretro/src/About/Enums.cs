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

    delegate void ChangeHandler(object sender, CharInputEventArgs e);

    enum Priority : ushort
    {
        Primary = 0x1,
        Secondary = 0x2,
    }
}
