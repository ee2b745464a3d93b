/*
 * Event argument types for the audio classes: DataEventArgs carries a byte array, DoneEventArgs
 * adds whether playback has ended, and ControlChangeEventArgs names a mixer and one of its
 * controls by id.
 */
using System;
using System.ComponentModel;

namespace Dalretro.Audio
{
	/// <summary>
	/// Provides data for Data event.
	/// </summary>
	[Description("Provides data for Data event."), CLSCompliant(true)]
	public class DataEventArgs : EventArgs
	{
		private byte[] data;

		public DataEventArgs(byte[] data)
		{
			// Only the reference is stored, so handlers see the same array the sender holds,
			// including any later change to it.
			this.data = data;
		}

		/// <summary>
		/// Gets byte data array.
		/// </summary>
		[Description("Gets byte data array.")]
		public byte[] Data
		{
			get { return this.data; }
		}
    }

    public class DoneEventArgs : DataEventArgs
    {
        private bool IsEnd;

        public DoneEventArgs(byte[] data, bool isEndPlaying)
            : base(data)
        {
            this.IsEnd = isEndPlaying;
        }


        public bool IsEndPlaying
        {
            get { return IsEnd; }
        }
    }

    public class ControlChangeEventArgs : EventArgs
    {
        private int mixerID;
        private int controlID;

        public ControlChangeEventArgs(int mixerID, int controlID)
        {
            this.mixerID = mixerID;
            this.controlID = controlID;
        }

        public int MixerID
        {
            get { return mixerID; }
        }

        public int ControlID
        {
            get { return controlID; }
        }
    }
}
