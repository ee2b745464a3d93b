using System;
using System.Windows.Forms;

namespace About
{
    enum DriveChangeKind
    {
        Arrival,
        Removal,
    }

    delegate void StatusHandler(object sender, StateEventArgs e);

    enum DeviceType : uint
    {
        Oem,
        DevNode,

        Volume,
        Port,

        Network,
    }

    /// <summary>
    /// DEV_BROADCAST_HDR.
    /// </summary>
    struct DeviceBroadcastHeader
    {
        /// <summary>
        /// DeviceType is uint-backed, so the header's fields are all 32-bit.
        /// </summary>
        public uint Size;
        public DeviceType DeviceType;
        private uint reserved;
    }

    delegate void DriveChangeHandler(object sender, DriveChangeEventArgs e);

    enum VolumeFlags : ushort
    {
        Media = 0x1,
        Network = 0x2,
    }
}
