using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Permissions;
using About;

#pragma warning disable 1591

namespace Dalretro.Audio
{
	public class MixerLine
	{
		private const uint VolumeControlType = 0x50030001;
		private const uint MuteControlType = 0x20010002;
		private const uint MuxControlType = 0x70010001;

		private NativeDefinitions.MIXERLINE mixerLine;
		private int mixerID;
		private MixerControl[] controls;

		internal MixerLine(NativeDefinitions.MIXERLINE mixerLine, int mixerID)
		{
			this.mixerLine = mixerLine;
			this.mixerID = mixerID;
		}

		public int Channels { get { return (int)mixerLine.cChannels; } }

		/// <summary>
		/// Identifies the mixer line
		/// </summary>
		public int MixerLineID { get { return (int)mixerLine.dwLineID; } }

		/// <summary>
		/// Full name of the mixer line
		/// </summary>
		public string Name { get { return mixerLine.szName; } }

		public override string ToString()
		{
			return mixerLine.szName;
		}
		/// <summary>
		/// Short name of the mixer line
		/// </summary>
		public string ShortName { get { return mixerLine.szShortName; } }

		/// <summary>
		/// Identifies the mixer device
		/// </summary>
		public int MixerID { get { return mixerID; } }

		/// <summary>
		/// The control type field picks the wrapper; any type not listed becomes a bool control.
		/// </summary>
		private MixerControl CreateControl(NativeDefinitions.FileHeader m)
		{
			if (m.Reserved == VolumeControlType)
				return new MixerIntControl(this, m);
			else
				if (m.Reserved == MuteControlType)
				return new MixerMuteControl(this, m);
			else
					if (m.Reserved == MuxControlType)
				return new MixerListControl(this, m);
			else
				return new MixerBoolControl(this, m);
		}

		public MixerControl[] Controls
		{
			get
			{
				// Loaded once from the native mixer and cached for the life of this line.
				if (controls == null)
				{
					controls = new MixerControl[mixerLine.cControls];

					if (mixerLine.cControls > 0)
					{
						IntPtr ptr = IntPtr.Zero;
						try
						{
							//retrieve array of MIXERCONTROL
							NativeDefinitions.EventRecord mlc = new NativeDefinitions.EventRecord();
							mlc.Size = Constants.EventRecordSize;
							int size = Constants.FileHeaderSize;
							mlc.Index = size;
							mlc.Reserved = this.mixerLine.dwLineID;
							mlc.Count = (int)mixerLine.cControls;
							// Native array sized as one control record per control; it is freed in
							// finally even if the native call fails.
							ptr = Marshal.AllocHGlobal(size * (int)mixerLine.cControls);
							mlc.Handle = ptr;

							Mixer.CheckResult(NativeDefinitions.mixerGetLineControlsA(mixerID, ref mlc, 0u));

							for (int i = 0; i < mixerLine.cControls; i++)
							{
								NativeDefinitions.FileHeader mc = (NativeDefinitions.FileHeader)Marshal.PtrToStructure(new IntPtr(ptr.ToInt64() + size * i), Constants.FileHeaderType);

								MixerControl control = CreateControl(mc);

								controls[i] = control;
							}
						}
						finally
						{
							if (ptr != IntPtr.Zero)
								Marshal.FreeHGlobal(ptr);
						}
					}
				}


				return controls;
			}
		}
	}
	public class DestinationLine : MixerLine
	{
		private MixerLine[] sources;
		private int index;
		private int count;

		internal DestinationLine(NativeDefinitions.MIXERLINE mixerLine, int mixerID, int index, int count)
			: base(mixerLine, mixerID)
		{
			this.index = index;
			this.count = count;
		}

		/// <summary>
		/// Enumerates all the source lines connected to a destination line
		/// </summary>
		public MixerLine[] Sources
		{
			get
			{
				// Source lines are read once and cached; a failing native call throws and leaves
				// sources as an array with null entries.
				if (sources == null)
				{
					sources = new MixerLine[count];
					NativeDefinitions.MIXERLINE m = new NativeDefinitions.MIXERLINE();
					m.cbStruct = Constants.MixerLineSize;

					for (int i = 0; i < count; i++)
					{
						// Both fields must be set on each pass because the native call overwrites
						// the structure.
						m.dwDestination = this.index;
						m.dwSource = i;

						Mixer.CheckResult(NativeDefinitions.mixerGetLineInfoA((uint)this.MixerID, ref m, 1u));

						sources[i] = new MixerLine(m, this.MixerID);
					}
				}

				return sources;
			}
		}

	}

}

#pragma warning restore 1591
