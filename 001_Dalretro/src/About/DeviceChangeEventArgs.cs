using System;
using Strings;

namespace About
{
    internal class StateEventArgs : EventArgs
    {
        private uint firstId;
        private uint secondId;
        /// <summary>
        /// Starts false until a handler sets it.
        /// </summary>
        private bool handled = false;

        public StateEventArgs(uint firstId, uint secondId)
        {
            this.firstId = firstId;
            this.secondId = secondId;
        }

        public uint FirstId()
        {
            return firstId;
        }

        public uint SecondId()
        {
            return secondId;
        }

        public bool IsHandled()
        {
            return handled;
        }

        public void SetHandled(bool value)
        {
            handled = value;
        }
    }

    internal class DriveChangeEventArgs : EventArgs
    {
        private DriveChangeKind kind;
        private char drive;

        public DriveChangeEventArgs(char drive, DriveChangeKind kind)
        {
            this.drive = drive;
            this.kind = kind;
        }

        public char Drive()
        {
            return drive;
        }

        public DriveChangeKind Kind()
        {
            return kind;
        }
    }

    /// <summary>
    /// DEV_BROADCAST_VOLUME. Filled by copying from a message pointer, so field order and sizes
    /// must match the native layout. The private fields still hold their places.
    /// </summary>
    internal struct DeviceBroadcastVolume
    {
        public uint Size;
        public DeviceType DeviceType;
        private uint reserved;
        private uint unitMask;
        public VolumeFlags Flags;

        /// <summary>
        /// Gets the drive letters set in the unit mask.
        /// </summary>
        public char[] GetLetters()
        {
            string letters = StringTable.Text0();
            for (char letter = 'A'; letter <= 'Z'; letter++)
            {
                // Bit 0 stands for A, bit 1 for B, and so on, so a mask of 0x5 gives A and C. Bits
                // above 25 are never read.
                if ((unitMask & (1 << (letter - 'A'))) != 0)
                {
                    letters += letter;
                }
            }
            return letters.ToCharArray();
        }
    }
}
