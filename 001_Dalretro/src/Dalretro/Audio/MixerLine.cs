/*
 * Wraps one mixer line's MIXERLINE data for a mixer device and builds its controls on first use.
 * Controls asks the mixer for all of the line's MIXERCONTROL records in one buffer and picks a
 * wrapper class by control type; DestinationLine adds Sources, which asks for each source line of
 * one destination by index. Both lists are fetched once and then cached, and a failed native call
 * ends in whatever Mixer.CheckResult throws.
 */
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
		private const uint VolumeControlType = (uint)NativeDefinitions.MixerControlType.Volume;
		private const uint MuteControlType = (uint)NativeDefinitions.MixerControlType.Mute;
		private const uint MuxControlType = (uint)NativeDefinitions.MixerControlType.Mux;

		private NativeDefinitions.MIXERLINE mixerLine;
		private int mixerID;
		private MixerControl[] controls;

		/// <summary>
		/// The line data and mixer id are stored as given; the controls and source lists are filled
		/// in later from them.
		/// </summary>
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
		/// Volume, mute and mux types get their own wrappers; any other control type falls back to
		/// MixerBoolControl.
		/// </summary>
		private MixerControl CreateControl(NativeDefinitions.MixerControlInfo m)
		{
			if (m.ControlType == VolumeControlType)
				return new MixerIntControl(this, m);
			else
				if (m.ControlType == MuteControlType)
				return new MixerMuteControl(this, m);
			else
					if (m.ControlType == MuxControlType)
				return new MixerListControl(this, m);
			else
				return new MixerBoolControl(this, m);
		}

		public MixerControl[] Controls
		{
			get
			{
				if (controls == null)
				{
					// With a cControls of 0 the array stays empty and no native call is made.
					controls = new MixerControl[mixerLine.cControls];

					if (mixerLine.cControls > 0)
					{
						IntPtr ptr = IntPtr.Zero;
						try
						{
							//retrieve array of MIXERCONTROL
							NativeDefinitions.MixerLineControls mlc = new NativeDefinitions.MixerLineControls();
							mlc.Size = Constants.MixerLineControlsSize;
							int size = Constants.MixerControlInfoSize;
							mlc.ControlSize = size;
							mlc.LineId = this.mixerLine.dwLineID;
							mlc.ControlCount = (int)mixerLine.cControls;
							// One buffer holds every record back to back, each ControlSize bytes
							// long, so the native call can fill them all at once.
							ptr = Marshal.AllocHGlobal(size * (int)mixerLine.cControls);
							mlc.Controls = ptr;

							// Flag 0 asks for all controls of the line named by LineId.
							Mixer.CheckResult(NativeDefinitions.mixerGetLineControlsA(mixerID, ref mlc, 0u));

							for (int i = 0; i < mixerLine.cControls; i++)
							{
								// Record i starts i record sizes past the buffer start, e.g. the
								// third record at 2 * size.
								NativeDefinitions.MixerControlInfo mc = (NativeDefinitions.MixerControlInfo)Marshal.PtrToStructure(new IntPtr(ptr.ToInt64() + size * i), Constants.MixerControlInfoType);

								MixerControl control = CreateControl(mc);

								controls[i] = control;
							}
						}
						finally
						{
							// The buffer is freed whether the native call or the reading fails or
							// not; the records read from it are already copied into managed
							// values.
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
				if (sources == null)
				{
					sources = new MixerLine[count];
					NativeDefinitions.MIXERLINE m = new NativeDefinitions.MIXERLINE();
					m.cbStruct = Constants.MixerLineSize;

					for (int i = 0; i < count; i++)
					{
						// The destination index and the source number together pick the line; flag
						// 1 asks for a source line by these two.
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
